// Stand-in for the MoPub Unity SDK on Android (MoPubAndroid and the MoPubManager events):
// an ad stand-in that initialises, loads on a later frame, shows and dismisses (a later frame after
// the show). Nothing is drawn. HostFailLoads makes every load fail ("No fill").
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class MoPubAndroid
{
	/// <summary>Screen anchors; the same values as src's MoPubAdPosition, so a cast converts.</summary>
	public enum AdPosition { BottomCenter = 5 }

	public static bool IsSdkInitialized { get; private set; }

	public static event Action<string> OnSdkInitializedEvent;
	public static event Action<string> OnInterstitialLoadedEvent;
	public static event Action<string, string> OnInterstitialFailedEvent;
	public static event Action<string> OnInterstitialShownEvent;
	public static event Action<string> OnInterstitialDismissedEvent;
	/// <summary>
	/// This event is never raised in this stub, since nothing is shown that could be clicked; the
	/// SDK raises it when the user clicks an interstitial.
	/// </summary>
	public static event Action<string> OnInterstitialClickedEvent;
	public static event Action<string> OnRewardedVideoLoadedEvent;
	public static event Action<string, string> OnRewardedVideoFailedEvent;
	public static event Action<string, float> OnAdLoadedEvent;
	public static event Action<string, string> OnAdFailedEvent;

	// ---- host ----
	public static bool HostFailLoads;
	/// <summary>Host: the ad unit ids of the interstitials shown, in order.</summary>
	public static readonly List<string> HostShown = new List<string>();

	public static bool HostBannerVisible(string adUnitId)
	{
		Banner b;
		return banners.TryGetValue(adUnitId, out b) && b.Loaded && b.Visible;
	}

	public static void HostReset()
	{
		IsSdkInitialized = false; HostFailLoads = false; HostShown.Clear();
		interstitials.Clear(); rewarded.Clear(); banners.Clear(); generation++;
		OnSdkInitializedEvent = null; OnInterstitialLoadedEvent = null; OnInterstitialFailedEvent = null;
		OnInterstitialShownEvent = null; OnInterstitialDismissedEvent = null; OnInterstitialClickedEvent = null;
		OnRewardedVideoLoadedEvent = null; OnRewardedVideoFailedEvent = null;
		OnAdLoadedEvent = null; OnAdFailedEvent = null;
	}

	private enum AdState { Loading, Ready, Showing }
	private class Banner { public bool Loaded; public bool Visible; }

	private static readonly Dictionary<string, AdState> interstitials = new Dictionary<string, AdState>();
	private static readonly Dictionary<string, AdState> rewarded = new Dictionary<string, AdState>();
	private static readonly Dictionary<string, Banner> banners = new Dictionary<string, Banner>();
	private static int generation;

	/// <summary>Runs on the next frame unless HostReset came in between.</summary>
	private static void Later(Action a)
	{
		int g = generation;
		MainThreadDispatcher.Post(() => { if (g == generation) a(); });
	}

	private static string LoadError()
	{
		if (!IsSdkInitialized) return "SDK not initialized";
		if (HostFailLoads) return "No fill";
		return null;
	}

	/// <summary>Loads an interstitial or a rewarded video on a later frame, unless one is showing.</summary>
	private static void Request(Dictionary<string, AdState> ads, string adUnitId, Action loaded, Action<string> failed)
	{
		AdState s;
		if (ads.TryGetValue(adUnitId, out s) && s == AdState.Showing) return;
		ads[adUnitId] = AdState.Loading;
		Later(() =>
		{
			AdState now;
			if (!ads.TryGetValue(adUnitId, out now) || now != AdState.Loading) return;
			string error = LoadError();
			if (error != null)
			{
				Debug.Log("MoPub: " + adUnitId + " failed to load: " + error);
				ads.Remove(adUnitId);
				failed(error);
				return;
			}
			ads[adUnitId] = AdState.Ready;
			loaded();
		});
	}

	private static bool IsReady(Dictionary<string, AdState> ads, string adUnitId)
	{
		AdState s;
		return ads.TryGetValue(adUnitId, out s) && s == AdState.Ready;
	}

	// ---- SDK ----
	public static void InitializeSdk(string anyAdUnitId)
	{
		Debug.Log("MoPub: InitializeSdk " + anyAdUnitId);
		Later(() =>
		{
			IsSdkInitialized = true;
			if (OnSdkInitializedEvent != null) OnSdkInitializedEvent(anyAdUnitId);
		});
	}

	// ---- interstitials ----
	public static void RequestInterstitialAd(string adUnitId)
	{
		Debug.Log("MoPub: RequestInterstitialAd " + adUnitId);
		Request(interstitials, adUnitId,
			() => { if (OnInterstitialLoadedEvent != null) OnInterstitialLoadedEvent(adUnitId); },
			error => { if (OnInterstitialFailedEvent != null) OnInterstitialFailedEvent(adUnitId, error); });
	}

	public static bool IsInterstitialReady(string adUnitId)
	{
		return IsReady(interstitials, adUnitId);
	}

	public static void ShowInterstitialAd(string adUnitId)
	{
		if (!IsInterstitialReady(adUnitId))
		{
			Debug.Log("MoPub: ShowInterstitialAd " + adUnitId + ": not ready");
			if (OnInterstitialFailedEvent != null) OnInterstitialFailedEvent(adUnitId, "Interstitial not ready");
			return;
		}
		Debug.Log("MoPub: ShowInterstitialAd " + adUnitId);
		interstitials[adUnitId] = AdState.Showing;
		HostShown.Add(adUnitId);
		if (OnInterstitialShownEvent != null) OnInterstitialShownEvent(adUnitId);
		// Dismissal comes on the next frame with no user action, whereas in the SDK it waits until
		// the user closes the ad.
		Later(() =>
		{
			interstitials.Remove(adUnitId);
			if (OnInterstitialDismissedEvent != null) OnInterstitialDismissedEvent(adUnitId);
		});
	}

	// ---- rewarded videos ----
	public static void RequestRewardedVideo(string adUnitId)
	{
		Debug.Log("MoPub: RequestRewardedVideo " + adUnitId);
		Request(rewarded, adUnitId,
			() => { if (OnRewardedVideoLoadedEvent != null) OnRewardedVideoLoadedEvent(adUnitId); },
			error => { if (OnRewardedVideoFailedEvent != null) OnRewardedVideoFailedEvent(adUnitId, error); });
	}

	public static bool HasRewardedVideo(string adUnitId)
	{
		return IsReady(rewarded, adUnitId);
	}

	// ---- banners ----
	/// <summary>position: src's MoPubAdPosition (the plug-in's enum, which lives in src) or AdPosition; the same values.</summary>
	public static void CreateBanner(string adUnitId, Enum position)
	{
		// AdPosition names only BottomCenter here, so any other position is logged as its number,
		// while the SDK's enum names each anchor.
		AdPosition at = (AdPosition)Convert.ToInt32(position);
		Debug.Log("MoPub: CreateBanner " + adUnitId + " at " + at);
		Banner b = new Banner { Visible = true };
		banners[adUnitId] = b;
		Later(() =>
		{
			Banner now;
			if (!banners.TryGetValue(adUnitId, out now) || now != b) return;
			string error = LoadError();
			if (error != null)
			{
				banners.Remove(adUnitId);
				if (OnAdFailedEvent != null) OnAdFailedEvent(adUnitId, error);
				return;
			}
			b.Loaded = true;
			// The height passed is always 50 in this stub, whatever the banner, whereas the SDK
			// reports the loaded banner's own height.
			if (OnAdLoadedEvent != null) OnAdLoadedEvent(adUnitId, 50f);
		});
	}

	public static void ShowBanner(string adUnitId, bool shouldShow)
	{
		Banner b;
		if (banners.TryGetValue(adUnitId, out b)) b.Visible = shouldShow;
	}

	public static void DestroyBanner(string adUnitId)
	{
		banners.Remove(adUnitId);
	}
}
