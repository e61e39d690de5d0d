// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): the SDK and its ad service can't
// be had here. LoadAd raises AdLoaded at once; Show and Hide set whether the banner is shown.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        public static bool IsShown; // host side: what the screen shows
        public event EventHandler<EventArgs> AdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { AdLoaded?.Invoke(this, EventArgs.Empty); }
        public void Show() { IsShown = true; }
        public void Hide() { IsShown = false; }
    }
}
