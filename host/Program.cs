// The platform's part (what the Android project did): it starts App, has the splash screen's listener show the
// interstitial ad, makes the carousel's buttons as the renderer would and taps those named on standard input.
using AppMapDFv2;
using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

// Creates the local application data folder if it is missing, because App.Database opens its file
// there on first use.
Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
var app = new App();
IAdInterstitial adInterstitial = new AdInterstitial();
adInterstitial.LoadAd();
// The ad is shown only if the interstitial reports it has loaded (1).
MessagingCenter.Subscribe<string[]>(app, "Listener_ActivitySplashScreen_ShowAd", _ =>
{
    if (adInterstitial.InterIsLoaded() == 1)
        adInterstitial.ShowAd();
});
var pagina = (MainPage)app.MainPage;

// Reaches the carousel by position: the first child of the last StackLayout in "fondo". Changing
// MainPage's layout breaks this cast.
var carrusel = (CarouselView)((StackLayout)pagina.FindByName<Grid>("fondo").Children.Last()).Children[0];
var botones = carrusel.ItemsSource.Cast<object>().SelectMany(item =>
{
    // One view per item, as the renderer would build it. ToDictionary throws if two buttons share
    // a ClassId.
    var vista = (StackLayout)carrusel.ItemTemplate.CreateContent();
    vista.BindingContext = item;
    return vista.Children;
}).ToDictionary(boton => boton.ClassId);
var imgs = pagina.FindByName<Grid>("imgs");
var panLock = pagina.FindByName<StackLayout>("panLock");

// Waits before and after Appearing so the page's background work finishes first.
Esperar();
pagina.SendAppearing();
Esperar();
string linea;
while ((linea = Console.ReadLine()) != null)
{
    if (!botones.TryGetValue(linea.Trim(), out var boton))
    {
        Console.WriteLine($"{linea}: botón desconocido");
        continue;
    }
    ((TapGestureRecognizer)boton.GestureRecognizers[0]).SendTapped(boton);
    Esperar();
    Console.WriteLine($"{linea}:");
    Console.WriteLine("  capas (abajo a arriba): " + string.Join(", ", imgs.Children.Select(img => $"{((Image)img).Source?.File} {img.Opacity}")));
    Console.WriteLine("  panel Dibujando...: " + (panLock.IsVisible ? "visible" : "oculto"));
    Console.WriteLine("  botones: " + string.Join(", ", botones.Values.Select(b => $"{b.ClassId} {b.Opacity}")));
}

// Espera a que la página acabe su trabajo en segundo plano: al reordenar las capas oculta el panel "Dibujando...".
void Esperar()
{
    // Sleeps once before checking, so a panel shown just after the tap is still waited for.
    do
        Thread.Sleep(300);
    while (panLock.IsVisible);
}
