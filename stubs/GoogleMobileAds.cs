// Stand-in for the Google Mobile Ads plug-in: there is no ad service; a loaded interstitial only
// prints "ad <unit id>" when shown.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        private readonly string _unitId;
        private bool _loaded;

        public InterstitialAd(string unitId) => _unitId = unitId;

        public void LoadAd(AdRequest request) => _loaded = true;

        public bool IsLoaded() => _loaded;

        public void Show() => Engine.Print("ad " + _unitId);

        public void Destroy() => _loaded = false;
    }
}
