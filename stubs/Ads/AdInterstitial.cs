// Stand-in for the interstitial ad service (an ad network's SDK on the phone): it fetches and shows no ad, it
// only says what the service would do.
using System;

namespace AppMapDFv2
{
    public class AdInterstitial : IAdInterstitial
    {
        bool cargado;

        public void LoadAd()
        {
            cargado = true;
            Console.WriteLine("Anuncio intersticial cargado");
        }

        public void ShowAd() => Console.WriteLine("Anuncio intersticial mostrado");

        public int InterIsLoaded() => cargado ? 1 : 0;
    }
}
