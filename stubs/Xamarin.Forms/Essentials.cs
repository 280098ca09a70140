// Stand-in for Xamarin.Essentials: the main thread runs each action at once, one at a time, and the display is
// that of a stand-in phone.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        static readonly object hilo = new object();

        /// <summary>
        /// Runs the action on the calling thread; Xamarin.Essentials runs it on the UI thread.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Action action)
        {
            lock (hilo)
                action();
            return Task.CompletedTask;
        }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) => (Width, Height, Density) = (width, height, density);
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 2160, 3);
    }
}
