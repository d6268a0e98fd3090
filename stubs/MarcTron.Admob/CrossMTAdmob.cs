// Stand-in for the MarcTron.Admob plugin: the ad service answers as one that never loads an ad, and the banner stays empty.
using Xamarin.Forms;

namespace MarcTron.Plugin
{
    public interface IMTAdmob
    {
        bool UserPersonalizedAds { get; set; }
        void LoadRewardedInterstitial(string adUnitId, object options);
        bool IsRewardedInterstitialLoaded();
        void ShowRewardedInterstitial();
    }

    public static class CrossMTAdmob
    {
        public static IMTAdmob Current { get; } = new NoAds();

        sealed class NoAds : IMTAdmob
        {
            public bool UserPersonalizedAds { get; set; }
            public void LoadRewardedInterstitial(string adUnitId, object options) { }
            public bool IsRewardedInterstitialLoaded() { return false; }
            public void ShowRewardedInterstitial() { }
        }
    }
}

namespace MarcTron.Plugin.Controls
{
    /// <summary>The banner: it holds its ad unit and shows nothing.</summary>
    public class MTAdView : View
    {
        public string AdsId { get; set; }
        public bool? PersonalizedAds { get; set; }
    }
}
