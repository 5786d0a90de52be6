// Stand-in for the Heyzap ads SDK (HZInterstitialAd, HZIncentivizedAd): no ad is ever available.
using UnityEngine;

// Showing with no ad fetched fails at once: the display listener hears "failed".
public static class HZInterstitialAd
{
	public delegate void AdDisplayListener(string state, string tag);
	private static AdDisplayListener listener;

	public static void setDisplayListener(AdDisplayListener l) { listener = l; }
	public static bool isAvailable(string tag) { return false; }

	public static void show(string tag)
	{
		Debug.Log("Heyzap: no interstitial available");
		if (listener != null)
			listener("failed", tag);
	}
}

public static class HZIncentivizedAd
{
	public static bool isAvailable(string tag) { return false; }
	public static void fetch(string tag) { Debug.Log("Heyzap: no video to fetch"); }

	public static void show(string tag)
	{
		Debug.Log("Heyzap: no video available");
	}
}
