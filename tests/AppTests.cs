/*
 * xUnit tests that start the whole app on a fresh database and drive it as the platform would, by
 * raising Appearing and tapping carousel buttons. Each test rebuilds App through Iniciar after the
 * Config rows are reset. The page's background work is awaited either by polling with Esperar or
 * by fixed sleeps.
 */
using AppMapDFv2.Controls;
using AppMapDFv2.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppMapDFv2.Tests
{
    // Application.Current, App.Database y MessagingCenter son estáticos: estas pruebas no corren en paralelo.
    public class AppTests
    {
        static readonly string carpeta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        static AppTests()
        {
            // On Linux, .NET takes LocalApplicationData from XDG_DATA_HOME, so App.Database puts
            // its file in carpeta, as the first test checks.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", carpeta);
            // A higher pool minimum lets queued background work start at once while test threads
            // block in Wait, SpinUntil or Sleep.
            ThreadPool.SetMinThreads(16, 16);
        }

        /// <summary>
        /// Fails the test when the condition is still false after 10 seconds.
        /// </summary>
        internal static void Esperar(Func<bool> condicion) => Assert.True(SpinWait.SpinUntil(condicion, 10000));

        static MainPage Iniciar(params DateTime[] inicios)
        {
            // Config is emptied and reseeded, blocking on each write, before App builds the page,
            // so the page starts from exactly the given start dates.
            App.Database.database.DeleteAllAsync<Config>().Wait();
            foreach (var inicio in inicios)
                App.Database.database.InsertAsync(new Config { _nFechaInicioApp = inicio }).Wait();
            return (MainPage)new App().MainPage;
        }

        static CarouselView Carrusel(MainPage pagina) => (CarouselView)((StackLayout)pagina.FindByName<Grid>("fondo").Children.Last()).Children[0];

        static int PedidosDeAnuncio(MainPage pagina)
        {
            var pedidos = 0;
            MessagingCenter.Subscribe<string[]>(pagina, "Listener_ActivitySplashScreen_ShowAd", _ => Interlocked.Increment(ref pedidos));
            // The sleeps give startup work, and then the Appearing handler, time to send their ad
            // requests before the count is read.
            Thread.Sleep(500);
            pagina.SendAppearing();
            Thread.Sleep(500);
            return pedidos;
        }

        [Fact]
        public void Inicio_ConstruyeLaPaginaDesdeXamlYGuardaElPrimerInicio()
        {
            var pagina = Iniciar();
            var imgs = pagina.FindByName<Grid>("imgs");
            var imgMetroBus = pagina.FindByName<Image>("imgMetroBus");
            var capas = new[] { "imgMetro", "imgMexiBus", "imgMetroBus", "imgSubUrbano", "imgTrenLigero", "imgMexicable" };
            Assert.Equal<View>(capas.Select(pagina.FindByName<Image>).ToArray(), imgs.Children);
            var pantalla = DeviceDisplay.MainDisplayInfo;
            Assert.Equal(pantalla.Width / pantalla.Density, imgs.WidthRequest);
            // With the 1080-wide, density-3 display, the grid is 360 wide and 360 × 1.55333333 ≈
            // 559.2 high.
            Assert.Equal(pantalla.Width / pantalla.Density * 1.55333333, imgs.HeightRequest);
            Esperar(() => imgMetroBus.Source != null);
            Assert.Equal("CDMX_MetroBus.png", imgMetroBus.Source.File);
            Assert.Equal(0, imgMetroBus.Opacity);
            Assert.Equal(new[] { "btnMetro", "btnSubUrbano" }, Carrusel(pagina).ItemsSource.Cast<BtnMaps>().Select(b => b.Name1));
            Esperar(() => App.Database.GetConfigMyApps().Count == 1);
            Assert.True(File.Exists(Path.Combine(carpeta, "AppMapDFv2.db3")));
        }

        [Fact]
        public void Aparecer_PideElAnuncioUnaVezYDosPasadosSieteDias()
        {
            Assert.Equal(1, PedidosDeAnuncio(Iniciar()));
            // A first start six days back still gives one request; eight days back gives two.
            Assert.Equal(1, PedidosDeAnuncio(Iniciar(DateTime.Now.AddDays(-6))));
            Assert.Equal(2, PedidosDeAnuncio(Iniciar(DateTime.Now.AddDays(-8))));
        }

        [Fact]
        public void Tocar_MuestraLaCapaArribaYLaOcultaAlSegundoToque()
        {
            var pagina = Iniciar();
            var imgs = pagina.FindByName<Grid>("imgs");
            var imgMetroBus = pagina.FindByName<Image>("imgMetroBus");
            var panLock = pagina.FindByName<StackLayout>("panLock");
            var carrusel = Carrusel(pagina);
            // The first carousel item's view is built and bound as the renderer would do it, and
            // the button is then picked by ClassId.
            var vista = (StackLayout)carrusel.ItemTemplate.CreateContent();
            vista.BindingContext = carrusel.ItemsSource.Cast<object>().First();
            var btnMetroBus = vista.Children.Single(b => b.ClassId == "btnMetroBus");
            void Tocar() => ((TapGestureRecognizer)btnMetroBus.GestureRecognizers[0]).SendTapped(btnMetroBus);
            Esperar(() => imgMetroBus.Source != null);
            // Before any tap the button sits at 0.5 while its layer is hidden.
            Assert.Equal(0.5, btnMetroBus.Opacity);

            Tocar();
            Assert.Equal(1, btnMetroBus.Opacity);
            // The panel shows during the tap itself and hides once the background work has made
            // the layer the last child of the grid.
            Assert.True(panLock.IsVisible);
            Esperar(() => !panLock.IsVisible);
            Assert.Same(imgMetroBus, imgs.Children.Last());
            Assert.Equal(1, imgMetroBus.Opacity);

            Tocar();
            Assert.Equal(0.5, btnMetroBus.Opacity);
            Assert.Equal(0, imgMetroBus.Opacity);

            Tocar();
            Thread.Sleep(500);
            Assert.False(panLock.IsVisible);
            Assert.Same(imgMetroBus, imgs.Children.Last());
            Assert.Equal(1, imgMetroBus.Opacity);
        }
    }
}
