/*
 * Keeps the player's stats as static fields, and the static constructor loads them from
 * PlayerPrefs the first time the class is touched. IngameSessionStart clears the per-run counters
 * and multipliers before a run. IngameSessionEnd folds them into the stored bests and totals,
 * reports leaderboard scores when the local social user is authenticated, triggers achievements
 * past their thresholds, and then calls SaveStats. SaveStats writes the persistent fields back
 * under the same keys LoadStats reads, so a key renamed on one side only makes that value fall
 * back to its default on the next launch.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Facebook;

/// <summary>
/// Manages the stats of the user across the entire application
/// </summary> 
public static class UserStats
{
	/// <summary>
	/// Field initializers run before the static constructor's LoadStats call, so the values for
	/// ScoreLevel and nextUnlockingHeroID come from PlayerPrefs, with defaults of 1 when the key is
	/// absent. The two multipliers are never saved; IngameSessionStart puts them back to 1 for each
	/// run.
	/// </summary>
	public static float CoinMultiplier = 1.0f;
	public static float ScoreMultiplier = 1.0f;
	public static int ScoreLevel = 1;
	public static int nextUnlockingHeroID = -1;
	
	/// <summary>
	/// Per-run counters, none of them written to PlayerPrefs. IngameSessionStart zeroes them and
	/// IngameSessionEnd reads them, so their values are lost if the app closes mid-run.
	/// </summary>
	public static int SessionScore;
	public static int SessionCoins;
	public static int SessionGems;
	public static int SessionBugsSaved;
	public static float SessionDistance;
	public static float SessionTime;
	public static int SessionAliensKilled;
	public static int TeleportCount;
	/// <summary>
	/// Extra coins for a run, kept only if SessionDistance reaches 1000 by the time
	/// IngameSessionEnd runs.
	/// </summary>
	public static int CoinBonus;
	
	/// <summary>
	/// Persistent balances, bests and lifetime totals, all loaded in LoadStats and written in
	/// SaveStats.
	/// </summary>
	public static int Coins;
	public static int Gems;
	public static int BestScore;
	public static int BestBugsSaved;
	public static float BestDistance;
	public static float TotalSessionTime;
	public static int PlayedSessions;
	public static float NextFreeGemTime;
	public static int TotalAliensKilled;
	public static int BestAliensKilled;
	public static int BestSessionCoins;
	public static int BestSessionGems;
	public static int TotalBugsSaved;
	public static float TotalDistance;
	public static int AllTimeCoins;
	public static int AllTimeGems;
	public static int previewHero;

	/// <summary>
	/// Persistent counters that are loaded and saved here but never changed by this class.
	/// </summary>
	public static int bHeadStartCount;
	public static int bGoldenAlienCount;
	public static int bDoubleCoinCount;
	public static int bScoreMultiCount;
	public static int bPowerupBoostCount;
	public static int bRelayHeroCount;
	public static int AllTimeHeadStarts;
	public static int AllTimeGoldenAliens;
	public static int AllTimeRelayHeroes;
	public static int AllTimeScoreBoosters;
	public static int AllTimePowerUps;
	public static int otherTutorials;
	/// <summary>
	/// Stored as an int under the key "HDC", 1 for true and 0 for false.
	/// </summary>
	public static bool HasDoubleCoin;
	public static bool IsPaidUser;
	public static int SaveMeCredit;
	public static bool wasUserConnectedToFacebook;
	public static bool wasUserAuthenticatedWithSocialNetwork;
	/// <summary>
	/// PlayerPrefs has no long setter, so this is saved as a string and parsed back in LoadStats.
	/// </summary>
	public static long lastDailyVideo;

	public static bool didCompleteSurvey;
	public static bool didLikeOnFacebook;
	public static bool didFollowOnTwitter;
	public static bool didSubscribeOnYouTube;

	/// <summary>
	/// Settings are stored as ints rather than bools, and these defaults match the defaults
	/// LoadStats passes to PlayerPrefs.
	/// </summary>
	public static int settings_musicOn = 1;
	public static int settings_soundOn = 1;
	public static int settings_control = 0;			// Default to using swipe control
	public static int settings_tutorial = 1;			// Default to having tutorial on as default
	public static int settings_qualityHigh = 0;			// Default to fast!

	// Boot: the saved stats load once, the first time anything touches UserStats.
	static UserStats() { LoadStats(); }

	/// <summary>
	/// Every read passes a default for a missing key. A fresh install therefore gets zeros and
	/// false everywhere except ScoreLevel, nextUnlockingHeroID, music, sound and tutorial, which
	/// start at 1. Calling this again drops any in-memory changes not yet saved.
	/// </summary>
	public static void LoadStats ()
	{
		BestScore = PlayerPrefs.GetInt ("BestScore", 0);
		Coins = PlayerPrefs.GetInt ("Coins", 0);
		Gems = PlayerPrefs.GetInt ("Gems", 0);
		BestBugsSaved = PlayerPrefs.GetInt ("BestBugsSaved", 0);
		BestDistance = PlayerPrefs.GetFloat ("BestDistance", 0);
		TotalSessionTime = PlayerPrefs.GetFloat ("TotalSessionTime", 0);
		PlayedSessions = PlayerPrefs.GetInt ("PlayedSessions", 0);
		NextFreeGemTime = PlayerPrefs.GetFloat ("NextFreeGemTime", 0);
		TotalAliensKilled = PlayerPrefs.GetInt ("TotalAliensKilled", 0);
		BestAliensKilled = PlayerPrefs.GetInt ("BestAliensKilled", 0);
		BestSessionCoins = PlayerPrefs.GetInt ("BestSessionCoins", 0);
		BestSessionGems = PlayerPrefs.GetInt ("BestSessionGems", 0);
		TotalBugsSaved = PlayerPrefs.GetInt ("TotalBugsSaved", 0);
		TotalDistance = PlayerPrefs.GetFloat ("TotalDistance", 0);
		AllTimeCoins = PlayerPrefs.GetInt ("AllTimeCoins", 0);
		AllTimeGems = PlayerPrefs.GetInt ("AllTimeGems", 0);
		// Booleans are read as ints, so any nonzero stored value counts as true.
		HasDoubleCoin = PlayerPrefs.GetInt ("HDC", 0) != 0;
		ScoreLevel = PlayerPrefs.GetInt("ScoreLevel", 1);
		previewHero = PlayerPrefs.GetInt("PreviewHero", 0);
		nextUnlockingHeroID = PlayerPrefs.GetInt("nextUnlockingHeroID", 1);
		// A missing key parses "0" to 0, but a stored string that is not a valid long, such as
		// "abc", sets the field to Int64.MaxValue.
		if(!long.TryParse(PlayerPrefs.GetString("LastDailyVideo", "0"), out lastDailyVideo)) {
			lastDailyVideo = System.Int64.MaxValue;
		}

		 didCompleteSurvey = PlayerPrefs.GetInt("ECIComplete", 0) != 0;
		 didLikeOnFacebook = PlayerPrefs.GetInt("ECILike", 0) != 0;
		 didFollowOnTwitter = PlayerPrefs.GetInt("ECIFollow", 0) != 0;
		 didSubscribeOnYouTube = PlayerPrefs.GetInt("ECISubscribe", 0) != 0;

		settings_musicOn = PlayerPrefs.GetInt ("settings_musicOn", 1);
		settings_soundOn = PlayerPrefs.GetInt ("settings_soundOn", 1);
		settings_control = PlayerPrefs.GetInt ("settings_control", 0);
		settings_tutorial = PlayerPrefs.GetInt ("settings_tutorial", 1);
		settings_qualityHigh = PlayerPrefs.GetInt ("settings_qualityHigh", 0);
		
		bHeadStartCount = PlayerPrefs.GetInt("bHeadStartCount", 0);
		bGoldenAlienCount = PlayerPrefs.GetInt("bGoldenAlienCount",0);
		bDoubleCoinCount = PlayerPrefs.GetInt("bDoubleCoinCount",0);
		bScoreMultiCount = PlayerPrefs.GetInt("bScoreMultiCount",0);
		bPowerupBoostCount = PlayerPrefs.GetInt("bPowerupBoostCount",0);
		bRelayHeroCount = PlayerPrefs.GetInt("bRelayHeroCount",0);
		AllTimeHeadStarts = PlayerPrefs.GetInt("AllTimeHeadStarts", 0);
		AllTimeGoldenAliens = PlayerPrefs.GetInt("AllTimeGoldenAliens",0);
		AllTimeRelayHeroes = PlayerPrefs.GetInt("AllTimeRelayHeroes",0);
		AllTimeScoreBoosters = PlayerPrefs.GetInt("AllTimeScoreBoosters",0);
		AllTimePowerUps = PlayerPrefs.GetInt("AllTimePowerUps",0);
		otherTutorials = PlayerPrefs.GetInt("otherTutorials",0);
		IsPaidUser = PlayerPrefs.GetInt("IsPaidUser", 0) != 0;
		wasUserConnectedToFacebook = PlayerPrefs.GetInt ("wasUserConnectedToFacebook", 0) != 0;
		wasUserAuthenticatedWithSocialNetwork = PlayerPrefs.GetInt ("wasUserAuthenticatedWithSocialNetwork", 0) != 0;
		SaveMeCredit = PlayerPrefs.GetInt("SaveMeCredit",0);
	}

	/// <summary>
	/// Call this before each run. Otherwise the previous run's counters, multipliers and CoinBonus
	/// carry over into the next IngameSessionEnd and are added to the totals a second time.
	/// </summary>
	public static void IngameSessionStart ()
	{
		SessionScore = 0;
		SessionCoins = 0;
		SessionGems = 0;
		SessionBugsSaved = 0;
		SessionDistance = 0;
		SessionTime = 0;
		SessionAliensKilled = 0;
		TeleportCount = 0;
		CoinMultiplier = 1;
		ScoreMultiplier = 1;
		CoinBonus = 0;
	}

	/// <summary>
	/// Order matters here: each total is updated before it is reported or checked against its
	/// achievement threshold, and SaveStats runs only after every field has changed. userExit only
	/// decides whether the UniRate event is logged at the end.
	/// </summary>
	public static void IngameSessionEnd (bool userExit)
	{
		// Only the multiplied score is compared and stored. For example, SessionScore 1234 with
		// ScoreMultiplier 1.5 gives 1851 after the cast cuts off the fraction.
		int ScoreToCompare = (int)(SessionScore * ScoreMultiplier);
		
		// Check for new Personal Best
		if (ScoreToCompare > BestScore) {
			BestScore = ScoreToCompare;
			// The new best is stored locally either way. The report is asynchronous, and its
			// callback only logs the outcome, with no retry.
			if (Social.localUser.authenticated == true) {
				Social.ReportScore (BestScore, Leaderboards.LeaderboardID_BestScore, delegate (bool success) {
					Debug.Log (success ? "Reported score successfully" : "Failed to report score");
				});
			}
		}

		// The bonus is dropped for short runs. A run of 999.5 loses it, while a run of exactly
		// 1000 keeps it.
		if(SessionDistance < 1000) {
			CoinBonus = 0;
		}

		// Example: 75 coins with CoinMultiplier 2 and a CoinBonus of 50 on a 1200-distance run
		// gives 150 + 50 = 200. The multiplier applies before the int cast, and the bonus is added
		// without multiplying.
		int TotalSessionCoins = (int)(SessionCoins * CoinMultiplier) + CoinBonus;
		Coins += TotalSessionCoins;
		Gems += SessionGems;

		// Check for new Personal Best
		if (TotalSessionCoins > BestSessionCoins) {
			BestSessionCoins = TotalSessionCoins;
			if (Social.localUser.authenticated == true) {
				Social.ReportScore (BestSessionCoins, Leaderboards.LeaderboardID_MostCoins, delegate (bool success) {
					Debug.Log(success ? "Reported most coins successfully" : "Failed to report most coins");
				});
			}
		}

		// Achievement checks run at every session end, not only on a new best, and use a strict
		// greater-than against the threshold.
		if(BestSessionCoins > Achievements.AchievementValue_Payrise) {
			Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Payrise, 100);
		}

		// Gems are not multiplied, and this best is not reported anywhere.
		if(SessionGems > BestSessionGems) {
			// There's no preset award for this, so just make sure we record the new best amount, but don't do any reporting
			BestSessionGems = SessionGems;
		}

		if(SessionBugsSaved > BestBugsSaved) {
			BestBugsSaved = SessionBugsSaved;
			if(Social.localUser.authenticated == true)
			{
				Social.ReportScore(BestBugsSaved, Leaderboards.LeaderboardID_MostBugsSaved, delegate(bool success) {
					Debug.Log(success ? "Reported most bugs saved successfully" : "Failed to report most bugs saved");
				});
			}
		}

		if(BestBugsSaved > Achievements.AchievementValue_Benefactor) {
			Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Benefactor, 100);
		}

		if(SessionDistance > BestDistance) {
			BestDistance = SessionDistance;

			if(Social.localUser.authenticated)
			{
				// The cast to long drops the fractional part, so a best of 1523.9 is reported as
				// 1523.
				Social.ReportScore((long)BestDistance, Leaderboards.LeaderboardID_BestRunDistance, delegate(bool success) {
					Debug.Log(success ? "Reported distance successfully" : "Failed to report distance");
				});
			}
		}

		if(BestDistance > Achievements.AchievementValue_Survivor) {
			Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Survivor, 100);
		}

		TotalDistance += SessionDistance;

		// The running total is reported only when this run added distance, so empty runs send
		// nothing.
		if(Social.localUser.authenticated && TotalDistance > 0 && SessionDistance > 0) {
			Social.ReportScore((long)TotalDistance, Leaderboards.LeaderboardID_TotalRunDistance, delegate(bool success) {
				Debug.Log(success ? "Reported total run distance successfully" : "Failed to report total run distance");
			});
		}
		// Unlike the strict comparisons used for bests, reaching the threshold exactly counts
		// here, because the ratio is compared with >= 1.
		if((TotalDistance / Achievements.AchievementValue_MarathonBug) >= 1) {
			Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_MarathonBug, 100);
		}

		TotalBugsSaved += SessionBugsSaved;

		// Same pattern as distance: the new total is reported only when this run saved at least
		// one bug.
		if(Social.localUser.authenticated && TotalBugsSaved > 0 && SessionBugsSaved > 0) {
			Social.ReportScore((long)TotalBugsSaved, Leaderboards.LeaderboardID_TotalBugsSaved, delegate(bool success) {
				Debug.Log(success ? "Reported total bugs saved successfully" : "Failed to report total bugs saved");
			});
		}
		if(((float)TotalBugsSaved / (float)Achievements.AchievementValue_SuperHeroes) >= 1) {
			Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_SuperHeroes, 100);
		}

		// Report session length
		int prevMinutesPlayed = (int)TotalSessionTime / 60;
		TotalSessionTime += SessionTime;
		int totalMinutesPlayed = (int)TotalSessionTime / 60;

		// Whole minutes are taken before and after adding the run time, and a report is sent only
		// when the minute count goes up. For example, 170 s plus 20 s moves from minute 2 to
		// minute 3, so 3 is reported.
		if(Social.localUser.authenticated && totalMinutesPlayed > 0 && totalMinutesPlayed > prevMinutesPlayed) {
			Social.ReportScore(totalMinutesPlayed, Leaderboards.LeaderboardID_TotalGameplayTime, delegate(bool success) {
				Debug.Log(success ? "Reported total gameplay time successfully" : "Failed to report total gameplay time");
			});
		}

		// The lifetime coin count adds the multiplied coins plus the bonus, the same amount just
		// added to Coins, while AllTimeGems below adds the raw session gems.
		AllTimeCoins += TotalSessionCoins;

		if(Social.localUser.authenticated && AllTimeCoins > 0 && TotalSessionCoins > 0) {
			Social.ReportScore(AllTimeCoins, Leaderboards.LeaderboardID_TotalCoins, delegate(bool success) {
				Debug.Log(success ? "Reported total coins successfully" : "Failed to report total coins");
			});
		}
		if(((float)AllTimeCoins / (float)Achievements.AchievementValue_BankerBug) >= 1) {
			Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_BankerBug, 100);
		}

		AllTimeGems += SessionGems;

		// This counts runs ended by the user as well, since userExit is not checked here.
		PlayedSessions++;

		TotalAliensKilled += SessionAliensKilled;
		// Reported only when this run added kills, matching the other lifetime totals.
		if(Social.localUser.authenticated && TotalAliensKilled > 0 && SessionAliensKilled > 0)
		{
			Social.ReportScore(TotalAliensKilled, Leaderboards.LeaderboardID_TotalAliensKilled, delegate(bool success) {
				Debug.Log(success ? "Reported total aliens killed successfully" : "Failed to report total aliens killed");
			});
		}
		if(((float)TotalAliensKilled / (float)Achievements.AchievementValue_Bugdozer) >= 1) {
			Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Bugdozer, 100);
		}

		// The per-run best is updated after the lifetime total, and the threshold check below uses
		// the possibly updated best.
		if(SessionAliensKilled > BestAliensKilled)
		{
			BestAliensKilled = SessionAliensKilled;
			if(Social.localUser.authenticated)
			{
				Social.ReportScore(BestAliensKilled, Leaderboards.LeaderboardID_MostAliensKilled, delegate(bool success) {
					Debug.Log(success ? "Reported most aliens killed successfully" : "Failed to report most aliens killed");
				});
			}
		}

		if(BestAliensKilled > Achievements.AchievementValue_SpreeKiller) {
			Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_SpreeKiller, 100);
		}

		Debug.Log ("ingame session end");
		// Saving happens before any leaderboard callback is certain to have fired, and the saved
		// stats do not depend on those callbacks.
		SaveStats ();

		// Only a run that ended without userExit logs a UniRate event.
		if (userExit == false) {
			// Log a UniRate event
			UniRate.Instance.LogEvent (false);
		}
	}
	
	/// <summary>
	/// Writes the persistent fields; session counters and multipliers are left out. Code that
	/// changes persistent fields outside IngameSessionEnd has to call this itself, or the change is
	/// lost when the app closes.
	/// </summary>
	public static void SaveStats ()
	{
		PlayerPrefs.SetInt ("BestScore", BestScore);
		PlayerPrefs.SetInt ("Coins", Coins);
		PlayerPrefs.SetInt ("Gems", Gems);
		PlayerPrefs.SetInt ("BestBugsSaved", BestBugsSaved);
		PlayerPrefs.SetFloat ("BestDistance", BestDistance);
		PlayerPrefs.SetFloat ("TotalSessionTime", TotalSessionTime);
		PlayerPrefs.SetInt ("PlayedSessions", PlayedSessions);
		PlayerPrefs.SetFloat ("NextFreeGemTime", NextFreeGemTime);
		PlayerPrefs.SetInt ("TotalAliensKilled", TotalAliensKilled);
		PlayerPrefs.SetInt ("BestAliensKilled", BestAliensKilled);
		PlayerPrefs.SetInt ("BestSessionCoins", BestSessionCoins);
		PlayerPrefs.SetInt ("BestSessionGems", BestSessionGems);
		PlayerPrefs.SetInt ("TotalBugsSaved", TotalBugsSaved);
		PlayerPrefs.SetFloat ("TotalDistance", TotalDistance);
		PlayerPrefs.SetInt ("AllTimeCoins", AllTimeCoins);
		PlayerPrefs.SetInt ("AllTimeGems", AllTimeGems);
		PlayerPrefs.SetInt ("HDC", HasDoubleCoin ? 1 : 0);
		// Written with ToString so that LoadStats can read it back with long.TryParse.
		PlayerPrefs.SetString ("LastDailyVideo", lastDailyVideo.ToString());

		PlayerPrefs.SetInt ("ECIComplete", didCompleteSurvey ? 1 : 0);
		PlayerPrefs.SetInt ("ECILike", didLikeOnFacebook ? 1 : 0);
		PlayerPrefs.SetInt ("ECIFollow", didFollowOnTwitter ? 1 : 0);
		PlayerPrefs.SetInt ("ECISubscribe", didSubscribeOnYouTube ? 1 : 0);

		PlayerPrefs.SetInt ("settings_musicOn", settings_musicOn);
		PlayerPrefs.SetInt ("settings_soundOn", settings_soundOn);
		PlayerPrefs.SetInt ("settings_control", settings_control);
		PlayerPrefs.SetInt ("settings_tutorial", settings_tutorial);
		PlayerPrefs.SetInt ("settings_qualityHigh", settings_qualityHigh);
		PlayerPrefs.SetInt ("ScoreLevel", ScoreLevel);
		PlayerPrefs.SetInt ("PreviewHero", previewHero);
		PlayerPrefs.SetInt ("nextUnlockingHeroID", nextUnlockingHeroID);
		
		PlayerPrefs.SetInt("bHeadStartCount", bHeadStartCount);
		PlayerPrefs.SetInt("bGoldenAlienCount", bGoldenAlienCount);
		PlayerPrefs.SetInt("bDoubleCoinCount", bDoubleCoinCount);
		PlayerPrefs.SetInt("bScoreMultiCount", bScoreMultiCount);
		PlayerPrefs.SetInt("bPowerupBoostCount", bPowerupBoostCount);
		PlayerPrefs.SetInt("bRelayHeroCount", bRelayHeroCount);
		PlayerPrefs.SetInt("AllTimeHeadStarts", AllTimeHeadStarts);
		PlayerPrefs.SetInt("AllTimeGoldenAliens", AllTimeGoldenAliens);
		PlayerPrefs.SetInt("AllTimeRelayHeroes", AllTimeRelayHeroes);
		PlayerPrefs.SetInt("AllTimeScoreBoosters", AllTimeScoreBoosters);
		PlayerPrefs.SetInt("AllTimePowerUps", AllTimePowerUps);
		PlayerPrefs.SetInt("otherTutorials", otherTutorials);
		PlayerPrefs.SetInt("IsPaidUser", IsPaidUser ? 1 : 0);
		PlayerPrefs.SetInt("wasUserConnectedToFacebook", wasUserConnectedToFacebook ? 1 : 0);
		PlayerPrefs.SetInt ("wasUserAuthenticatedWithSocialNetwork", wasUserAuthenticatedWithSocialNetwork ? 1 : 0);
		PlayerPrefs.SetInt("SaveMeCredit", SaveMeCredit);

		// Save flushes the values set above to storage; before this point they exist only in
		// PlayerPrefs' memory.
		PlayerPrefs.Save ();
	}
}
