/*
 * Lets the user show, hide and bring to front transit map layers stacked in the imgs layout inside
 * scrollMaps. Tapping a StackLayout flips its opacity. Its ClassId picks the map to show or hide,
 * and the scroll offset is saved first. Raising a map can show panLock. Imgs_ChildrenReordered
 * later restores the saved offset and hides panLock. The constructor also records the first launch
 * date in the Config table and subscribes MainPage_Appearing, which sends a MessagingCenter
 * message.
 */
using AppMapDFv2.Controls;
using AppMapDFv2.Models;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace AppMapDFv2
{

    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
	{
        /// <summary>
        /// The StackLayout most recently tapped in Button_Click.
        /// </summary>
        Layout<View> btn;
        /// <summary>
        /// Scroll offsets saved in Button_Click before any reorder, so Imgs_ChildrenReordered can
        /// scroll back to them.
        /// </summary>
        double x;
        double y;
        public MainPage()
        {
            InitializeComponent();
            _ = new Xamarin.Forms.IndicatorView();
            Task.Run(() =>
            {
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    imgMetroBus.Source = "CDMX_MetroBus.png";
                    lblLock.BackgroundColor = Color.FromRgba(255, 255, 255, 250);
                });
            });
            Task.Run(() => {
                // Blocks on Result, but only inside this background task. The first row by _nID
                // holds the stored launch date.
                var lst_config = App.Database.database.Table<Config>().OrderBy(c => c._nID).ToListAsync().Result;
                if (lst_config.Count == 0)
                {
                    Config newConfig = new Config()
                    {
                        _nFechaInicioApp = DateTime.Now
                    };
                    App.Database.InsertConfig(newConfig);
                }
                else
                {
                    // Whole and fractional days since the stored launch date. For example, 7.5
                    // days passes the check below, and exactly 7 does not.
                    var cdias_mensaje = (DateTime.Now - lst_config[0]._nFechaInicioApp).TotalDays;
                    if (cdias_mensaje > 7)
                    {
                        MainThread.InvokeOnMainThreadAsync(() =>
                         {
                             this.Appearing += MainPage_Appearing;
                         });
                    }
                }
            });
            this.Appearing += MainPage_Appearing;


            // Sizes the map stack to the screen width in device-independent units, with height
            // fixed at width times 1.55333333. For example, 1080 px at density 3 gives width 360
            // and height about 559.2.
            double multiplicador = 1.55333333;
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var widthDevice = displayInfo.Width / displayInfo.Density;
            var heightDev = widthDevice * multiplicador;
            imgs.WidthRequest = widthDevice;
            imgs.HeightRequest = heightDev;
        }

        private void MainPage_Appearing(object sender, EventArgs e)
        {
            Task.Run(() => {
                MainThread.InvokeOnMainThreadAsync(() => {
                    MessagingCenter.Send(new[] { "MainPage_Appearing" }, "Listener_ActivitySplashScreen_ShowAd");
                });
            });
        }

        public void VisibleImg(Image imgCurrent)
        {
            // The last child of imgs is drawn on top. panLock covers the maps only when the chosen
            // image is not already the last child.
            if (!imgs.Children.Last().Equals(imgCurrent))
            {
                panLock.IsVisible = true;
            }
        }

        private void Imgs_ChildrenReordered(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                // Waits 200 ms on a pool thread before scrolling back and unlocking, so the UI
                // thread is not blocked.
                Task.Delay(200).Wait();

                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    this.scrollMaps.ScrollToAsync(x, y, false);
                    this.panLock.IsVisible = false;
                });
            });
        }

        private void raiseChild(Image img)
        {
            Task.Run(() =>
            {
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // An image with no source yet gets CDMX_Metro.png before it is raised.
                    if (img.Source == null)
                    {
                        img.Source = "CDMX_Metro.png";
                    }
                    imgs.RaiseChild(img);
                });
            });
        }

        private void Button_Click(object sender, EventArgs e)
        {
            btn = (StackLayout)sender;
            // Opacity 1 means the layer is on and 0.5 means off. A tap on a layout at 1 sets it to
            // 0.5, and the branch below then hides the map.
            btn.Opacity = btn.Opacity == 1 ? 0.5 : 1;

            // Captured before RaiseChild can change the layout's scroll position.
            x = scrollMaps.ScrollX;
            y = scrollMaps.ScrollY;

            if (btn.ClassId == "btnMetro")
            {
                if (btn.Opacity == 1)
                {
                    VisibleImg(imgMetro);
                    raiseChild(imgMetro);
                    imgMetro.Opacity = 1;
                }
                else
                {
                    imgMetro.Opacity = 0;
                }
                // Each matching ClassId returns here. A ClassId with no match only changes the
                // tapped layout's opacity.
                return;
            }

            if (btn.ClassId == "btnMexiBus")
            {
                if (btn.Opacity == 1)
                {
                    VisibleImg(imgMexiBus);
                    raiseChild(imgMexiBus);
                    imgMexiBus.Opacity = 1;
                }
                else
                {
                    imgMexiBus.Opacity = 0;
                }
                return;
            }

            if (btn.ClassId == "btnMetroBus")
            {
                if (btn.Opacity == 1)
                {
                    VisibleImg(imgMetroBus);
                    raiseChild(imgMetroBus);
                    imgMetroBus.Opacity = 1;
                }
                else
                {
                    imgMetroBus.Opacity = 0;
                }
                return;
            }

            // This branch and the two after it call imgs.RaiseChild directly on the calling thread
            // instead of through raiseChild, so no default source is applied.
            if (btn.ClassId == "btnSubUrbano")
            {
                if (btn.Opacity == 1)
                {
                    VisibleImg(imgSubUrbano);
                    imgs.RaiseChild(imgSubUrbano);
                    imgSubUrbano.Opacity = 1;
                }
                else
                {
                    imgSubUrbano.Opacity = 0;
                }
                return;
            }

            if (btn.ClassId == "btnTrenLigero")
            {
                if (btn.Opacity == 1)
                {
                    VisibleImg(imgTrenLigero);
                    imgs.RaiseChild(imgTrenLigero);
                    imgTrenLigero.Opacity = 1;
                }
                else
                {
                    imgTrenLigero.Opacity = 0;
                }
                return;
            }

            if (btn.ClassId == "btnMexicable")
            {
                if (btn.Opacity == 1)
                {
                    VisibleImg(imgMexicable);
                    imgs.RaiseChild(imgMexicable);
                    imgMexicable.Opacity = 1;
                }
                else
                {
                    imgMexicable.Opacity = 0;
                }
            }
        }
    }
}
