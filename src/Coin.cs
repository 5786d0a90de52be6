/*
 * Handles collectible coins and gems: every instance registers in a static list, and
 * UpdateAllCoins drives them all each frame with a shared spin. A picked item is reparented to the
 * camera's coin target and flies there over one second; then gems are destroyed and coins return
 * to the prefab pool. While MagnetOn is set, nearby items are pulled toward Raj and collected. The
 * coin total lives in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class Coin : IResetable 
{
	public static bool MagnetOn = false;
	
	bool picked = false;
	public enum eCoinType {coin, gem}
	float flytime = 1.0f;
	float t = 0;//flytimer
	Vector3 flystartpos;

	public eCoinType coinType;

	Animation anim;
	
	public Transform visual {get;private set;}
	Transform visual2;
	
	static Vector3 coinRot = new Vector3(300,300);
	static Quaternion actCoinRot = Quaternion.identity;
	
	/// <summary>
	/// Setting the total saves it under the Coins key and passes the previous and new totals to
	/// CoinsChanged.
	/// </summary>
	public static int Picked 
	{	get { return PlayerPrefs.GetInt("Coins"); }
		set 
		{ 	var diff = Picked;
			PlayerPrefs.SetInt("Coins", value);
			if (CoinsChanged != null)
				CoinsChanged(diff, value);
		}
	}
		
	public static System.Action<int, int> CoinsChanged {get;set;}
	
	void Awake()
	{
		visual = transform.GetChild(0);
		visual2 = visual.GetChild(0);
		gameObject.layer = LayerMask.NameToLayer("Coin");
		
		if (coinType == eCoinType.gem)
			anim = this.GetComponentInChildren<Animation>();
	}
	
	void Start () 
	{
		OnCreated();
	}
	
	float magnetTime = 0;
	float magnetDist = 2000; // distance from the player when the coin will come...
	bool magneted = false;
	
	void OnTriggerEnter(Collider col)
	{
		if( !picked )
		{
			picked = true;
			Gamelogic.Instance.CoinPicked(coinType);
			picked = true;
			collider.enabled = false;
			transform.parent = Cam.Instance.cointarget;
			flystartpos = transform.localPosition;
			
			AudioManager.Play(AudioManager.SFX.coin);
		}
	}
	
	bool justCreated = false;

	void UpdateCoin(float deltaTime, Quaternion rott)
	{
		// A coin reports itself to PickupManager once, on its first update after creation or
		// reuse.
		if (justCreated && coinType == Coin.eCoinType.coin && PickupManager.Instance != null)
		{
			justCreated = false;
			PickupManager.Instance.CoinPlaced(this);   
		}

		if (coinType == Coin.eCoinType.coin)
			visual2.localRotation = rott;
		
		if (picked)
		{
			t += deltaTime;
			if (t > flytime)
			{
				if (coinType == Coin.eCoinType.gem)
					Destroy(gameObject);
				else
					PrefabPool.Push(Gamelogic.Instance.coinPrefab, gameObject);
			}
			else
			{
				float d = t/flytime;
				transform.localPosition = Vector3.Lerp(flystartpos, Vector3.zero, d);
			}
		}
		else if (MagnetOn)
		{
			var diff = Raj.Instance.transform.position - visual.transform.position;
			// Magnet collection ends after 0.2 seconds of pull or within a squared distance of 10.
			// Pulling starts when the squared z gap is under 2000, about 44.7 units, and each
			// second the visual moves 4 to 19 times the gap, faster when closer.
			if (magnetTime > 0.2f || diff.sqrMagnitude < 10) // make sure the magnet has limits
				OnTriggerEnter(null);
			else if (magneted || diff.z*diff.z < magnetDist)
			{
				magneted = true;
				magnetTime += deltaTime;
				
				var move = diff * (4 + Mathf.Clamp01(1-diff.sqrMagnitude/magnetDist)*15);
				visual.transform.position += move * deltaTime;
			}
		}
	}
	
	static List<Coin> allCoins = new List<Coin>();
	static List<int> allCoinIDs = new List<int>();
	/// <summary>
	/// Walks the lists backwards so destroyed coins can be removed in place. allCoins and
	/// allCoinIDs are parallel, so each removal drops the same index from both.
	/// </summary>
	public static void UpdateAllCoins(float deltaTime)
	{
		actCoinRot *= Quaternion.Euler(coinRot * deltaTime);
		for (int i = allCoins.Count-1; i >= 0; i--)
		{
			if (allCoins[i] == null)
			{
				allCoins.RemoveAt(i);
				allCoinIDs.RemoveAt(i);
			}
			else
				allCoins[i].UpdateCoin(deltaTime, actCoinRot);
		}
	}
	
	/// <summary>
	/// Registers the instance once by instance ID and resets pickup and magnet state, so pooled
	/// coins start fresh when reused.
	/// </summary>
	public override void OnCreated()
	{
		if (!allCoinIDs.Contains(GetInstanceID()))
		{
			allCoins.Add(this);
			allCoinIDs.Add(GetInstanceID());
		}
		
		if (coinType == Coin.eCoinType.coin && visual != null)
			visual.Rotate(new Vector3(Random.Range(300, 500), Random.Range(300, 500)));
		else if (anim != null)
			anim.Play();
		
		t = 0;//flytimer
		collider.enabled = true;
		picked = false;
		
		magneted = false;
		magnetTime = 0;
		
		if (visual != null)
			visual.localPosition = Vector3.zero;
		
		
		if (coinType == eCoinType.gem)
		{
			GetComponentInChildren<Animation>().Play();
		}

		justCreated = true;
	}
	
	public override void OnRecycled()
	{
		base.OnRecycled();
		int toRemove = allCoinIDs.IndexOf(this.GetInstanceID());
		if (toRemove > -1)
		{
			allCoins.RemoveAt(toRemove);
			allCoinIDs.RemoveAt(toRemove);
		}
	}
	
	public override void OnRecreated()
	{
		OnCreated();
	}
}
