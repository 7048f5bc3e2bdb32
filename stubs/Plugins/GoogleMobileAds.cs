// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): ads load at once and play at once; a switch makes loading fail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>Test switches and records for the ad stand-ins (not part of the real SDK).</summary>
    public static class AdsStandIn
    {
        /// <summary>When true every LoadAd fails (OnAdFailedToLoad with FailMessage). Default false: ads load.</summary>
        public static bool LoadFails;
        public static string FailMessage = "No fill";
        /// <summary>Ads shown so far, as "rewarded", "interstitial" or "banner".</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>
        /// The loaded or failed handler runs before LoadAd returns, whereas the real SDK raises
        /// these events later, once its ad request ends.
        /// </summary>
        internal static bool Load(object sender, string kind, AdRequest request, EventHandler<EventArgs> loaded, EventHandler<AdFailedToLoadEventArgs> failed)
        {
            if (LoadFails)
            {
                Debug.Log("[Ads] " + kind + " failed to load: " + FailMessage);
                failed?.Invoke(sender, new AdFailedToLoadEventArgs { Message = FailMessage });
                return false;
            }
            Debug.Log("[Ads] " + kind + " loaded" + (request != null && request.Extras.Count > 0 ? " " + string.Join(",", request.Extras) : ""));
            loaded?.Invoke(sender, EventArgs.Empty);
            return true;
        }
    }

    public static class MobileAds
    {
        /// <summary>
        /// This only logs, whereas the real call starts the SDK.
        /// </summary>
        public static void Initialize(string appId) { Debug.Log("[Ads] MobileAds.Initialize " + appId); }
    }

    public class AdRequest
    {
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

        public class Builder
        {
            private readonly AdRequest _request = new AdRequest();
            public Builder AddExtra(string key, string value) { _request.Extras[key] = value; return this; }
            public AdRequest Build() => _request;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs { }

    public class Reward : EventArgs { }

    /// <summary>The rewarded video singleton: a loaded ad, when shown, opens, starts, rewards and closes at once.</summary>
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        private RewardBasedVideoAd() { }
        internal bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>
        /// This is never raised here; the real SDK raises it when a click on the ad takes the user
        /// out of the app.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded() => loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (loaded) return;
            loaded = AdsStandIn.Load(this, "rewarded video " + adUnitId, request, OnAdLoaded, OnAdFailedToLoad);
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            AdsStandIn.Shown.Add("rewarded");
            Debug.Log("[Ads] rewarded video shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _loaded;
        public InterstitialAd(string adUnitId) { _adUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded() => _loaded;
        public void LoadAd(AdRequest request) { _loaded = AdsStandIn.Load(this, "interstitial " + _adUnitId, request, OnAdLoaded, OnAdFailedToLoad); }

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            AdsStandIn.Shown.Add("interstitial");
            Debug.Log("[Ads] interstitial shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// No constructor takes an ad unit id, size or position as the real BannerView does, and
    /// OnAdOpening, OnAdClosed and OnAdLeavingApplication are never raised.
    /// </summary>
    public class BannerView
    {
        public bool Visible { get; private set; }
        public bool Loaded { get; private set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>A loaded banner shows itself, as the SDK's banners do.</summary>
        public void LoadAd(AdRequest request)
        {
            Loaded = AdsStandIn.Load(this, "banner", request, OnAdLoaded, OnAdFailedToLoad);
            if (Loaded) Show();
        }

        public void Show()
        {
            if (!Visible) AdsStandIn.Shown.Add("banner");
            Visible = true;
        }
    }
}
