using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One booster: a hero's (on its CharacterBoosters object; Value follows the saved level) or a
/// pre-run one (held by BoosterManager). The game reads Value.
/// </summary>
public class Booster : MonoBehaviour
{
	public enum eBoosterType
	{
		none, packOfBugs, headStart, relayHero, respawn, coinMultiplier, scoreMultiplier, coinBonus,
		goldenAlien, gemFreq, pickupFreq, powerupDurationBoost, powerupMagnet, powerupFillrateMagnet,
		powerupRocket, powerupFillrateRocket, powerupShield, powerupFillrateShield, powerupShoot,
		powerupFillrateShoot
	}

	public const int MaxLevel = 5;

	/// <summary>
	/// Coins to raise a hero's booster from level i to i + 1.
	/// </summary>
	public static readonly int[] UpgradePrices = { 500, 1000, 2000, 4000, 8000 };

	/// <summary>
	/// A hero booster's Value at levels 0 to 5; level 0 does nothing. Callers add Value - 1 for the
	/// multipliers, add Value for scoreMultiplier, take Value as seconds to respawn (-1: none) and as
	/// coins for coinBonus. Pickup frequency and fill rate scale a time and a coin count, so less is
	/// better.
	/// </summary>
	public static readonly Dictionary<eBoosterType, float[]> LevelValues = new Dictionary<eBoosterType, float[]> {
		{ eBoosterType.respawn, new float[] { -1f, 60f, 45f, 30f, 20f, 10f } },
		{ eBoosterType.coinMultiplier, new float[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f } },
		{ eBoosterType.scoreMultiplier, new float[] { 0f, 0.25f, 0.5f, 0.75f, 1f, 1.25f } },
		{ eBoosterType.coinBonus, new float[] { 0f, 50f, 100f, 150f, 200f, 300f } },
		{ eBoosterType.gemFreq, new float[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f } },
		{ eBoosterType.pickupFreq, new float[] { 1f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f } },
		{ eBoosterType.powerupMagnet, new float[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f } },
		{ eBoosterType.powerupRocket, new float[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f } },
		{ eBoosterType.powerupShield, new float[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f } },
		{ eBoosterType.powerupShoot, new float[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f } },
		{ eBoosterType.powerupFillrateMagnet, new float[] { 1f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f } },
		{ eBoosterType.powerupFillrateRocket, new float[] { 1f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f } },
		{ eBoosterType.powerupFillrateShield, new float[] { 1f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f } },
		{ eBoosterType.powerupFillrateShoot, new float[] { 1f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f } }
	};

	public eBoosterType type;
	public int level;
	public float Value;

	public void SetLevel(int newLevel)
	{
		level = newLevel;
		Value = LevelValues[type][newLevel];
	}
}
