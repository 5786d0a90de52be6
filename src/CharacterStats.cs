/*
 * Caches each character's status and booster levels in a static dictionary keyed by character ID.
 * Each entry is loaded from PlayerPrefs on its first GetStats call and written back through
 * SaveStats, and callers change the returned object in place before saving it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// status and booster levels of a character
/// <para> provides static method to read and write local storage </para>
/// </summary>
public class CharacterStats
{

	public eCharacterStatus status;

	public CharacterBoosterLevels boosterLevels;

	private static Dictionary<int, CharacterStats> stats;

	private static void load(int characterID)
	{
		if (stats == null)
		{
			stats = new Dictionary<int, CharacterStats>();
		}

		CharacterStats tmpStats;

		if (stats.ContainsKey(characterID))
		{
			tmpStats = stats[characterID];
		}
		else
		{
			tmpStats = new CharacterStats();
			stats.Add(characterID, tmpStats);
		}

		string bugName = getBugName(characterID);


		string boostersString = PlayerPrefs.GetString(bugName + "boosters", string.Empty);
		tmpStats.boosterLevels = CharacterBoosterLevels.Parse(boostersString);

		// The keys are "Bug<id>_STATUS" and "Bug<id>_boosters"; a missing status reads as enum
		// value 0.
		tmpStats.status = (eCharacterStatus)PlayerPrefs.GetInt(bugName + "STATUS", 0);

		// The character with defaultBugID is promoted to leader whenever its stored status is
		// locked.
		if (characterID == defaultBugID && tmpStats.status == eCharacterStatus.locked)
		{
			tmpStats.status = eCharacterStatus.leader;
		}
	}

    public static int defaultBugID = 3;

	public static CharacterStats GetStats(int characterID)
	{
		if (stats != null)
		{
			if (stats.ContainsKey(characterID))
			{
				return stats[characterID];
			}
		}

		load(characterID);

		return stats[characterID];
	}

	public static void SaveStats(int characterID, bool saveNow)
	{
		if (stats == null)
		{
			return;
		}

		// Only cached entries are written, so GetStats must have run for that ID; saveNow decides
		// whether PlayerPrefs.Save writes to disk right away.
		if (!stats.ContainsKey(characterID))
		{
			return;
		}
		CharacterStats thisStats = stats[characterID];

		string boostersString = CharacterBoosterLevels.Parse(thisStats.boosterLevels);

		string bugName = getBugName(characterID);

		PlayerPrefs.SetString(bugName + "boosters", boostersString);
		PlayerPrefs.SetInt(bugName + "STATUS", (int)thisStats.status);

		if (saveNow)
		{
			PlayerPrefs.Save();
		}
	}

	private static string getBugName(int characterID)
	{
		return "Bug" + characterID + "_";
	}
}
