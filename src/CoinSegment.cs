/*
 * Lays out coins along the spline of the parent MapFragment, one every Distance units from this
 * object's spline position, Length / Distance + 1 in all; Length 100 and Distance 10 give 11
 * coins.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CoinSegment : MonoBehaviour 
{
	public float Length = 100;
	public float Distance = 10;
	float lastLength;
	float lastDistance;

	MapFragment BaseFragment;

	public Coin CoinPrefab;

	void UpdateCoins()
	{
		int count = (int)(Length / Distance) + 1;

		List<Coin> oldCoins = new List<Coin>(GetComponentsInChildren<Coin>());
		if(!BaseFragment) 
		{ 
			BaseFragment = this.FindParent<MapFragment>(); 
			if(!BaseFragment) 
			{
				Debug.LogError("!BaseFragment"); 
				return;
			}
		}

		// Surplus coins are destroyed from the end, and missing ones are instantiated under this
		// transform, before all are positioned.
		while (oldCoins.Count > count)
		{
			DestroyImmediate(oldCoins[oldCoins.Count-1].gameObject);
			oldCoins.RemoveAt(oldCoins.Count-1);
		}
		
		while (oldCoins.Count < count)
		{
			var newCoin = Instantiate(CoinPrefab) as Coin;
			newCoin.transform.parent = transform;
			newCoin.transform.localPosition = Vector3.zero;
			oldCoins.Add(newCoin);
		}

		float coinSegmentSplineDist;
		float spn = BaseFragment.Spline.GetSplineValOfPoint(transform.position, out coinSegmentSplineDist);
		if(spn < 0) 
		{
			Debug.LogError("SplineVal < 0. Maybe Edit mode turned off on the splne?");
			return;
		}

		for (int i = 0; i < oldCoins.Count; i++)
		{
			var pos = BaseFragment.Spline.CalculateFuturePosition(spn, coinSegmentSplineDist, spn + i * Distance);
			oldCoins[i].transform.position = pos;
		}
	}
}
