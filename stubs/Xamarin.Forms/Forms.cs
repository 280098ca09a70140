// Stand-in for Xamarin.Forms: the views, layouts and services that the app calls, as plain C# properties
// (no bindable properties, no renderer). Layouts keep their children in one list that all their views share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    /// <summary>
    /// Elements also hold what the XAML loader in Extensions records for them: bindings to a single
    /// property name, attached values such as Grid.Row, and the name table that FindByName reads.
    /// </summary>
    public class Element
    {
        object contexto;
        internal readonly List<(PropertyInfo propiedad, string ruta)> enlaces = new();
        internal readonly Dictionary<string, object> adjuntas = new();
        internal NameScope nombres;

        public Element Parent { get; set; }
        public string ClassId { get; set; }

        public object BindingContext
        {
            get => contexto;
            set
            {
                contexto = value;
                // A bad path throws here, and only Layout children get the context, which replaces
                // their own; Xamarin.Forms does not throw on bad paths and lets a child keep a
                // context it set itself.
                foreach (var (propiedad, ruta) in enlaces)
                    propiedad.SetValue(this, Extensions.Convertir(value?.GetType().GetProperty(ruta).GetValue(value), propiedad.PropertyType));
                if (this is Layout layout)
                    foreach (var hijo in layout.hijos)
                        hijo.BindingContext = value;
            }
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.nombres[name];
    }

    public class VisualElement : Element
    {
        Style style;

        public double Opacity { get; set; } = 1;
        public bool IsVisible { get; set; } = true;
        public Color BackgroundColor { get; set; }
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;

        public Style Style
        {
            get => style;
            set
            {
                style = value;
                // TargetType is never checked here; Xamarin.Forms rejects a style whose TargetType
                // does not fit the element.
                foreach (var setter in value?.Setters ?? new List<Setter>())
                {
                    var propiedad = GetType().GetProperty(setter.Property);
                    propiedad.SetValue(this, Extensions.Convertir(setter.Value, propiedad.PropertyType));
                }
            }
        }
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    public class Page : VisualElement
    {
        public event EventHandler Appearing;

        public void SendAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
    }

    public class ContentPage : Page
    {
        public View Content { get; set; }
    }

    public class Application : Element
    {
        public Application() => Current = this;

        public static Application Current { get; set; }
        public Page MainPage { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    public class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    class Hijos : Collection<View>, Grid.IGridList<View>, RelativeLayout.IRelativeList<View>
    {
        readonly Layout padre;

        public Hijos(Layout padre) => this.padre = padre;

        protected override void InsertItem(int index, View item)
        {
            item.Parent = padre;
            base.InsertItem(index, item);
        }
    }

    public abstract class Layout : View
    {
        internal readonly Hijos hijos;

        protected Layout() => hijos = new Hijos(this);

        public IReadOnlyList<Element> Children => hijos;
        public Thickness Padding { get; set; }
        public event EventHandler ChildrenReordered;

        public void RaiseChild(View view)
        {
            if (hijos.Last() == view)
                return;
            hijos.Remove(view);
            hijos.Add(view);
            ChildrenReordered?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        public new IList<T> Children => (IList<T>)hijos;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class Grid : Layout<View>
    {
        public interface IGridList<T> : IList<T> where T : View { }

        public new IGridList<View> Children => hijos;
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(View view, int value) => view.adjuntas["Grid.Row"] = value;
        public static void SetColumn(View view, int value) => view.adjuntas["Grid.Column"] = value;
        public static void SetRowSpan(View view, int value) => view.adjuntas["Grid.RowSpan"] = value;
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class RelativeLayout : Layout<View>
    {
        public interface IRelativeList<T> : IList<T> where T : View { }

        public new IRelativeList<View> Children => hijos;
    }

    public class ScrollView : View
    {
        public View Content { get; set; }
        public ScrollOrientation Orientation { get; set; }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }

        /// <summary>
        /// animated is ignored here; Xamarin.Forms animates the scroll when it is true.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            (ScrollX, ScrollY) = (x, y);
            return Task.CompletedTask;
        }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class ImageSource
    {
        public string File { get; set; }

        public static implicit operator ImageSource(string file) => new ImageSource { File = file };
    }

    public class Label : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class CarouselView : View
    {
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public IndicatorView IndicatorView { get; set; }
    }

    public class IndicatorView : View
    {
        public IndicatorShape IndicatorsShape { get; set; }
        public Color IndicatorColor { get; set; }
        public Color SelectedIndicatorColor { get; set; }
        public double IndicatorSize { get; set; }
    }

    public class DataTemplate
    {
        readonly Func<object> crear;

        public DataTemplate(Func<object> loadTemplate) => crear = loadTemplate;

        public object CreateContent() => crear();
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : IGestureRecognizer
    {
        public event EventHandler Tapped;

        public void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
    }

    public static class MessagingCenter
    {
        static readonly List<(string mensaje, Delegate accion)> suscripciones = new();

        /// <summary>
        /// subscriber is ignored, so callbacks stay registered for the life of the process;
        /// Xamarin.Forms holds the subscriber weakly and removes its callbacks on Unsubscribe.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
        {
            lock (suscripciones)
                suscripciones.Add((message, callback));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            lock (suscripciones)
                foreach (var (mensaje, accion) in suscripciones.ToList())
                    if (mensaje == message && accion is Action<TSender> callback)
                        callback(sender);
        }
    }

    public struct Color
    {
        public static readonly Color Transparent = default, White = FromRgba(255, 255, 255, 255), Black = FromRgba(0, 0, 0, 255);

        public double R, G, B, A;

        public static Color FromRgba(int r, int g, int b, int a) => new Color { R = r / 255.0, G = g / 255.0, B = b / 255.0, A = a / 255.0 };

        public static implicit operator Color(string hex)
        {
            var rgb = Convert.ToInt32(hex.Substring(1), 16);
            return FromRgba(rgb >> 16, rgb >> 8 & 255, rgb & 255, 255);
        }
    }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;

        /// <summary>
        /// Only one or four comma-separated numbers work here; Xamarin.Forms also takes two,
        /// horizontal then vertical.
        /// </summary>
        public static implicit operator Thickness(string valor)
        {
            var v = Array.ConvertAll(valor.Split(','), p => double.Parse(p, CultureInfo.InvariantCulture));
            return v.Length == 1 ? new Thickness { Left = v[0], Top = v[0], Right = v[0], Bottom = v[0] } : new Thickness { Left = v[0], Top = v[1], Right = v[2], Bottom = v[3] };
        }
    }

    public struct GridLength
    {
        public double Value;
        public GridUnitType GridUnitType;

        /// <summary>
        /// A star length with a factor, such as 2*, fails to parse here; Xamarin.Forms reads it.
        /// </summary>
        public static implicit operator GridLength(string valor) => valor == "*" ? new GridLength { Value = 1, GridUnitType = GridUnitType.Star }
            : valor.ToLowerInvariant() == "auto" ? new GridLength { Value = 1, GridUnitType = GridUnitType.Auto } : new GridLength { Value = double.Parse(valor, CultureInfo.InvariantCulture) };
    }

    public enum GridUnitType { Absolute, Star, Auto }
    public enum LayoutOptions { Start, Center, End, FillAndExpand }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both }
    public enum TextAlignment { Start, Center, End }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum IndicatorShape { Circle, Square }
}

namespace Xamarin.Forms.Internals
{
    public class NameScope : Dictionary<string, object> { }
}
