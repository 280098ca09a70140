/*
 * Copies property values by reflection from a source object onto an existing clone, descending
 * into Content and layout children. Writable properties are assigned directly, so reference-typed
 * values end up shared rather than duplicated. The clone must already match the source's shape,
 * because content and children are paired by position, not created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.ZoomScrollView;

namespace AppMapDFv2.Tool
{
    public class CloneFull
    {
        /// <summary>
        /// Reset at the start of every call, recursive ones included, and incremented once per
        /// writable property handled.
        /// </summary>
        private int i;

        public object ClonarCampos(object sender, PropertyInfo[] properties, object clon)
        {
            i = 0;
            foreach (PropertyInfo prop in properties)
            {
                // Parent is never copied, so the clone is not attached to the source's parent.
                if (prop.CanWrite && prop.Name != "Parent")
                {
                    if (prop.Name == "Content")
                    {
                        var content = prop.GetValue(sender);
                        var contentClone = prop.GetValue(clon);
                        // Content is not reassigned; its properties are copied into the clone's
                        // existing content, so both source and clone content must be non-null.
                        ClonarCampos(content, content.GetType().GetProperties(), contentClone);
                    }
                    else if (prop.Name != "BackgroundColor")
                    {
                        // Remaining writable properties are assigned straight across, while
                        // BackgroundColor is skipped so the clone keeps its own colour.
                        var value = prop.GetValue(sender);
                        prop.SetValue(clon, value);
                    }
                    i++;
                }
                else
                {
                    // Children cannot be assigned, so each source child is copied recursively into
                    // the clone's child at the same index.
                    if (prop.Name == "Children")
                    {
                        if (sender is Layout)
                        {
                            IReadOnlyList<Element> children = (sender as Layout).Children;
                            IReadOnlyList<Element> childrenClone = (clon as Layout).Children;

                            // For example, three source children are copied into clone children 0,
                            // 1 and 2, and a clone with fewer children makes indexing throw.
                            for (int i = 0; i < children.Count(); i++)
                            {
                                var childrenElement = children[i];
                                var childrenCloneElement = childrenClone[i];
                                ClonarCampos(childrenElement, childrenElement.GetType().GetProperties(), childrenCloneElement);
                            }
                        }
                        else if (sender.GetType().Name == "RelativeLayout")
                        {
                            RelativeLayout.IRelativeList<View> children = (sender as RelativeLayout).Children;
                            RelativeLayout.IRelativeList<View> childrenClone = (clon as RelativeLayout).Children;

                            for (int i = 0; i < children.Count(); i++)
                            {
                                var childrenElement = children[i];
                                var childrenCloneElement = childrenClone[i];
                                ClonarCampos(childrenElement, childrenElement.GetType().GetProperties(), childrenCloneElement);
                            }
                        }
                        else if (sender.GetType().Name == "Grid")
                        {
                            Grid.IGridList<View> children = (sender as Grid).Children;
                            Grid.IGridList<View> childrenClone = (clon as Grid).Children;

                            for (int i = 0; i < children.Count(); i++)
                            {
                                var childrenElement = children[i];
                                var childrenCloneElement = childrenClone[i];
                                ClonarCampos(childrenElement, childrenElement.GetType().GetProperties(), childrenCloneElement);
                            }
                        }
                    }
                }

            }

            // Returns the same clone instance it was given, now filled in.
            return clon;
        }


    }
}
