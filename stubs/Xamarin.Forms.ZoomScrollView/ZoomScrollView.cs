// Stand-in for Xamarin.Forms.ZoomScrollView: a ScrollView with its zoom bounds; no zooming without a screen.
namespace Xamarin.Forms.ZoomScrollView
{
    public class ZoomScrollView : ScrollView
    {
        public double MinimumZoomScale { get; set; }
        public double MaximumZoomScale { get; set; }
    }
}
