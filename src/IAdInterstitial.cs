/*
 * Declares loading, showing and an integer status check for interstitial ads.
 */
namespace AppMapDFv2
{
    public interface IAdInterstitial
    {
        void LoadAd();
        void ShowAd();
        int InterIsLoaded();
    }
}
