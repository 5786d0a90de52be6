using UnityEngine;

/// <summary>
/// Shows one Heyzap interstitial. onInterstitialOver is raised once, on the frame after the ad is
/// closed or fails (MainMenu raises its ad layer after ShowInterstitial returns), then the object
/// removes itself.
/// </summary>
public class Interstitial : MonoBehaviour
{
	public static Interstitial Instance { get; private set; }

	public event System.Action onInterstitialOver;

	bool adDone;

	void Awake()
	{
		Instance = this;
		HZInterstitialAd.setDisplayListener(onAdDisplay);
	}

	public void ShowInterstitial()
	{
		HZInterstitialAd.show("default");
	}

	void onAdDisplay(string state, string tag)
	{
		if (state == "hide" || state == "failed") {
			adDone = true;
		}
	}

	void Update()
	{
		if (!adDone) return;

		adDone = false;
		HZInterstitialAd.setDisplayListener(null);
		if (onInterstitialOver != null) {
			onInterstitialOver();
		}
		Destroy(gameObject);
	}
}
