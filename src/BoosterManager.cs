using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The pre-run boosters: which are active this run, and one Booster per type with its value, on
/// an object kept across scene loads.
/// </summary>
public class BoosterManager : MonoBehaviour
{
	public static List<Booster.eBoosterType> activeBoosters = new List<Booster.eBoosterType>();

	/// <summary>
	/// Value of each pre-run booster: bugs added at the start, a flag, revivals, every n-th alien is
	/// golden, coins times 3, score multiplier + 1, pickups last 1.5 times as long.
	/// </summary>
	static readonly Dictionary<Booster.eBoosterType, float> values = new Dictionary<Booster.eBoosterType, float> {
		{ Booster.eBoosterType.packOfBugs, 5f },
		{ Booster.eBoosterType.headStart, 1f },
		{ Booster.eBoosterType.relayHero, 1f },
		{ Booster.eBoosterType.goldenAlien, 3f },
		{ Booster.eBoosterType.coinMultiplier, 3f },
		{ Booster.eBoosterType.scoreMultiplier, 1f },
		{ Booster.eBoosterType.powerupDurationBoost, 1.5f }
	};

	static BoosterManager instance;
	CharacterBoosters boosters;

	public static BoosterManager Instance {
		get {
			if (!instance) create();
			return instance;
		}
	}

	/// <summary>
	/// Makes the manager once, then (on every call) clears the active list and restores every
	/// value, such as the relay charges a run used up.
	/// </summary>
	public static void Init()
	{
		if (!instance) create();
		activeBoosters.Clear();
		foreach (Booster b in instance.GetComponents<Booster>()) {
			b.Value = values[b.type];
		}
	}

	static void create()
	{
		GameObject go = new GameObject("BoosterManager");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<BoosterManager>();
		instance.boosters = go.AddComponent<CharacterBoosters>();
		foreach (KeyValuePair<Booster.eBoosterType, float> kv in values) {
			Booster b = go.AddComponent<Booster>();
			b.type = kv.Key;
			b.Value = kv.Value;
		}
	}

	public bool IsBoosterActive(Booster.eBoosterType t)
	{
		return activeBoosters.Contains(t);
	}

	/// <summary>
	/// The booster of type t, active or not.
	/// </summary>
	public Booster GetBooster(Booster.eBoosterType t)
	{
		return boosters.GetBooster(t);
	}
}
