// Stand-in for the Tapjoy SDK entry point (TapjoyPlugin): there is no offer wall here.
using UnityEngine;

public static class TapjoyPlugin
{
	public static void ShowOffers()
	{
		Debug.Log("Tapjoy: offer wall not available");
	}
}
