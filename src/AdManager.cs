/*
 * Wraps Google Mobile Ads for banner, interstitial and rewarded-video ads. Awake initializes the
 * SDK with the active settings' app id and hooks the shared rewarded-video instance's closed and
 * rewarded events, so it must run before any Request or Show call. Each Request method retries
 * itself every two seconds while the device has no network, then loads a fresh AdRequest. A closed
 * rewarded video triggers the next load, and a granted reward raises the static
 * rewardedVideoCompleted event for listeners elsewhere.
 */
using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;


[Serializable]
public class AdSettings
{
    public Enums.OS OS;
    public string appId;
    public string bannerId;
    public string interstitialId;
    public string rewardedVideoId;
}

public class AdManager : MonoBehaviour
{

    public AdSettings androidSettings;
    public AdSettings iOSSettings;

    public delegate void AdAction();
    /// <summary>
    /// Static, so subscribers attach to the class and need no reference to this component.
    /// </summary>
    public static event AdAction rewardedVideoCompleted;

    private AdSettings activeSettings;

    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;

    void Awake()
    {
        Debug.Log("AdManager initialized.");

        activeSettings = androidSettings;

        // Every later ad id is read from activeSettings, which is assigned just above.
        MobileAds.Initialize(activeSettings.appId);

        rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the user should be rewarded for watching the video.
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        
    }

    public void RequestBanner()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            // Invoke finds the method by name, so renaming RequestBanner silently stops this
            // retry; it repeats every 2 seconds until the network is reachable.
            Invoke("RequestBanner", 2f);
            return;
        }
        if (bannerView != null)
        {
            // The old banner is destroyed before it is replaced, so at most one banner view exists
            // at a time.
            bannerView.Destroy();
        }
        bannerView = new BannerView(activeSettings.bannerId, AdSize.Banner, AdPosition.Bottom);

        AdRequest request = new AdRequest.Builder().Build();

        bannerView.LoadAd(request);
    }

    public void RequestInterstitial()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            Invoke("RequestInterstitial", 2f);
            return;
        }
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(activeSettings.interstitialId);

        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    public void RequestRewardBasedVideo() {
        
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            Invoke("RequestRewardBasedVideo", 2f);
            return;
        }
        AdRequest request = new AdRequest.Builder().Build();
        // The rewarded-video object is a shared instance, so the ad unit id is passed with each
        // load instead of at construction.
        rewardBasedVideo.LoadAd(request, activeSettings.rewardedVideoId);
    }

    public bool ShowInterstitial()
    {
        // Returns false without loading anything; the caller must call RequestInterstitial
        // beforehand.
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
            return true;
        }
        else
        {
            Debug.Log("Interstitial is not ready yet");
            return false;
        }
    }

    public bool IsRewardVideoLoaded() {
        return rewardBasedVideo.IsLoaded();
    }

    public bool ShowRewardedVideo()
    {
        if (rewardBasedVideo.IsLoaded()) {
            rewardBasedVideo.Show();
            return true;
        } else {
            return false;
        }
    }

    void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Reloading as soon as one video closes keeps the next one ready for ShowRewardedVideo.
        RequestRewardBasedVideo();
    }

    void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount + " " + type);

        OnRewardedVideoCompleted();
    }

    static void OnRewardedVideoCompleted() {
        // Raising an event with no subscribers would throw a NullReferenceException, hence the
        // check.
        if (rewardedVideoCompleted != null) {
            rewardedVideoCompleted();
        }
    }
}
