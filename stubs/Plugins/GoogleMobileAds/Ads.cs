// Stand-in for Google Mobile Ads' (AdMob) banner, interstitial and rewarded video: no ad service is reached; a load gives a
// blank ad. A banner is up from its load, and stays up until hidden.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    // The shared part of the three ad kinds: load a blank ad, show it (opening, then closed).
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        protected string adUnitId;
        bool loaded;

        protected void Load(AdRequest request)
        {
            if (request == null)
            {
                loaded = false;
                if (OnAdFailedToLoad != null)
                {
                    AdFailedToLoadEventArgs args = new AdFailedToLoadEventArgs();
                    args.Message = "Invalid request";
                    OnAdFailedToLoad(this, args);
                }
                return;
            }
            loaded = true;
            Debug.Log(GetType().Name + " loaded a blank ad for " + adUnitId + Describe());
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        protected virtual string Describe()
        {
            return string.Empty;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public virtual void Show()
        {
            if (!loaded) return;
            loaded = false;
            // Opening and closed are raised back to back in this stub, unlike Google Mobile Ads,
            // where closed waits until the user dismisses the ad.
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        // Releases the ad: it is no longer loaded and raises no more events.
        public void Destroy()
        {
            loaded = false;
            OnAdLoaded = null;
            OnAdFailedToLoad = null;
            OnAdOpening = null;
            OnAdClosed = null;
        }
    }

    public class BannerView : AdBase
    {
        readonly AdSize size;
        readonly AdPosition position;
        bool shown;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            size = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            shown = request != null;
            Load(request);
        }

        protected override string Describe()
        {
            return " (" + size.width + "x" + size.height + ", " + position + "), shown";
        }

        public override void Show()
        {
            if (!IsLoaded() || shown) return;
            shown = true;
            Debug.Log("BannerView shown");
        }

        public void Hide()
        {
            if (!shown) return;
            shown = false;
            Debug.Log("BannerView hidden");
        }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load(request);
        }
    }

    public class RewardBasedVideoAd : AdBase
    {
        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            Load(request);
        }
    }
}
