/*
 * Extends ZoomScrollView with a Clone method that returns a shallow memberwise copy.
 */
using Xamarin.Forms.ZoomScrollView;

namespace AppMapDFv2.Controls
{
    public class ZoomScrollViewCustom : ZoomScrollView
    {
        public ZoomScrollViewCustom Clone()
        {
            return (ZoomScrollViewCustom)this.MemberwiseClone();
        }
    }
}
