// Stand-in for the Google Mobile Ads SDK (stubs/): no network and no ad server. Loading an ad unit
// marks it loaded, showing one prints a line and clears it; nothing unloaded is shown or rewarded.
using System;
using UnityEngine;

namespace GoogleMobileAds
{
    public abstract class AdUnit
    {
        private readonly string kind;
        private string unitId;
        private bool loaded;

        protected AdUnit(string kind, string unitId)
        {
            this.kind = kind;
            this.unitId = unitId;
        }

        /// <summary>Marks the ad loaded, for the given unit when one is named.</summary>
        protected void Load(string unitId = null)
        {
            this.unitId = unitId ?? this.unitId;
            loaded = true;
            Engine.Print($"ads: {kind} {this.unitId} loaded");
        }

        public bool IsLoaded() => loaded;

        /// <summary>Shows a loaded ad once; false when none is loaded.</summary>
        protected bool ShowLoaded()
        {
            if (!loaded)
            {
                return false;
            }
            loaded = false;
            Engine.Print($"ads: {kind} {unitId} shown");
            return true;
        }

        public void Destroy() => loaded = false;

        internal static void Reset() => Api.RewardBasedVideoAd.Instance = new Api.RewardBasedVideoAd();
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Engine.Print($"ads: initialized for {appId}");
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    /// <summary>A banner is on screen once it has loaded.</summary>
    public class BannerView : AdUnit
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner", adUnitId)
        {
        }

        public void LoadAd(AdRequest request) => Load();
    }

    public class InterstitialAd : AdUnit
    {
        public InterstitialAd(string adUnitId) : base("interstitial", adUnitId)
        {
        }

        public void LoadAd(AdRequest request) => Load();

        public void Show() => ShowLoaded();
    }

    /// <summary>One shared rewarded video; showing a loaded one rewards, then closes it.</summary>
    public class RewardBasedVideoAd : AdUnit
    {
        internal RewardBasedVideoAd() : base("rewarded video", null)
        {
        }

        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId);

        public void Show()
        {
            if (ShowLoaded())
            {
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
