/*
 * Mirrors the player's achievement progress from the active social platform and reports new
 * progress to it. When ManageAchievementReporting sees a local user other than the cached userID,
 * it loads that user's achievements asynchronously, and fetchAchievements rebuilds the local cache
 * and re-reports each achievement whose goal the saved UserStats and character statuses already
 * meet. Progress for ids already in the cache is sent only when it rises above the cached
 * percentage. Ids not yet cached go through Manage1stProgressReport, which creates the achievement
 * object and adds the id to the cache once the report succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;


public class Achievements : MonoBehaviour
{

	/// <summary>
	/// Indexed by character ID, so position i must hold the id for the character whose ID is i.
	/// </summary>
	public static List<string> MaxUpgradeAchievementIDsByCharacterID = new List<string>() { "ACHIEVEMENT_ID_WARRIOR_BEETLE",
																							"ACHIEVEMENT_ID_ATTRACTOR",
																							"ACHIEVEMENT_ID_THE_MARSHAL",
																							"ACHIEVEMENT_ID_AGILE_CADET",
																							"ACHIEVEMENT_ID_MARKSBUG"};

	/// <summary>
	/// Also indexed by character ID. The empty entry at position 3 is passed through as is, and
	/// ManageAchievementReporting returns early on an empty id, so that character reports nothing
	/// on unlock.
	/// </summary>
	public static List<string> UnlockAchievementIDsByCharacterID = new List<string>() { "ACHIEVEMENT_ID_THE_GUARDIAN",
																						"ACHIEVEMENT_ID_MAGNETIZER",
																						"ACHIEVEMENT_ID_SCUD",
																						"",
																						"ACHIEVEMENT_ID_HOT_SHOT" };

	public static string AchievementID_Magnetizer = "ACHIEVEMENT_ID_MAGNETIZER";
	public static string AchievementID_HotShot = "ACHIEVEMENT_ID_HOT_SHOT";
	public static string AchievementID_TheGuardian = "ACHIEVEMENT_ID_THE_GUARDIAN";
	public static string AchievementID_Scud = "ACHIEVEMENT_ID_SCUD";
	public static string AchievementID_AgileCadet = "ACHIEVEMENT_ID_AGILE_CADET";
	public static string AchievementID_Attractor = "ACHIEVEMENT_ID_ATTRACTOR";
	public static string AchievementID_Marksbug = "ACHIEVEMENT_ID_MARKSBUG";
	public static string AchievementID_WarriorBeetle = "ACHIEVEMENT_ID_WARRIOR_BEETLE";
	public static string AchievementID_TheMarshal = "ACHIEVEMENT_ID_THE_MARSHAL";

	public static string AchievementID_Area6 = "ACHIEVEMENT_ID_AREA6";
	public static string AchievementID_Area15 = "ACHIEVEMENT_ID_AREA15";
	public static string AchievementID_Area24 = "ACHIEVEMENT_ID_AREA24";
	public static string AchievementID_Area33 = "ACHIEVEMENT_ID_AREA33";
	public static string AchievementID_Area42 = "ACHIEVEMENT_ID_AREA42";
	public static string AchievementID_Area51 = "ACHIEVEMENT_ID_AREA51";

	public static string AchievementID_Payrise = "ACHIEVEMENT_ID_PAYRISE";
	public static string AchievementID_BankerBug = "ACHIEVEMENT_ID_BANKER_BUG";
	public static string AchievementID_Survivor = "ACHIEVEMENT_ID_SURVIVOR";
	public static string AchievementID_MarathonBug = "ACHIEVEMENT_ID_MARATHON_BUG";
	public static string AchievementID_SpreeKiller = "ACHIEVEMENT_ID_SPREE_KILLER";
	public static string AchievementID_Bugdozer = "ACHIEVEMENT_ID_BUGDOZER";
	public static string AchievementID_Benefactor = "ACHIEVEMENT_ID_BENEFACTOR";
	public static string AchievementID_SuperHeroes = "ACHIEVEMENT_ID_SUPER_HEROES";
	public static string AchievementID_FullyLoaded = "ACHIEVEMENT_ID_FULLY_LOADED";
	public static string AchievementID_Fortune = "ACHIEVEMENT_ID_FORTUNE";
	public static string AchievementID_BugLauncher = "ACHIEVEMENT_ID_BUG_LAUNCHER";
	public static string AchievementID_Chaser = "ACHIEVEMENT_ID_CHASER";
	public static string AchievementID_Reincarnation = "ACHIEVEMENT_ID_REINCARNATION";
	public static string AchievementID_Overdose = "ACHIEVEMENT_ID_OVERDOSE";

	/// <summary>
	/// Thresholds paired with the ids above. fetchAchievements divides cumulative counters by some
	/// of them and compares best-run records against others.
	/// </summary>
	public static int AchievementValue_Payrise = 1500;
	public static int AchievementValue_BankerBug = 100000;
	public static int AchievementValue_Survivor = 5000;
	public static int AchievementValue_MarathonBug = 500000;
	public static int AchievementValue_SpreeKiller = 100;
	public static int AchievementValue_Bugdozer = 5000;
	public static int AchievementValue_Benefactor = 50;
	public static int AchievementValue_SuperHeroes = 10000;
	public static int AchievementValue_Fortune = 100;
	public static int AchievementValue_BugLauncher = 50;
	public static int AchievementValue_Chaser = 30;
	public static int AchievementValue_Reincarnation = 20;
	public static int AchievementValue_Overdose = 300;

	public static Achievements Instance { get; private set; }

	/// <summary>
	/// Maps each achievement id to its last known percentCompleted (0 to 100), so reports that
	/// would not raise progress can be skipped.
	/// </summary>
	private Dictionary<string, double> achievementDict;

	/// <summary>
	/// Id of the user the cache was loaded for. It is empty until the first fetch, so the first
	/// report triggers a load.
	/// </summary>
	private string userID;

	/// <summary>
	/// Sets the static Instance so other classes can reach this object, and keeps the object alive
	/// across scene loads.
	/// </summary>
	void Awake() {
		Instance = this;
		DontDestroyOnLoad(this);
	}

	void Start() {
		achievementDict = new Dictionary<string, double> ();
		userID = string.Empty;
	}

	/// <summary>
	/// Replaces the cache with the platform's list, then walks the unlock, area, cumulative and
	/// best-run goals, reporting 100 for each one already met.
	/// </summary>
	public void fetchAchievements(IAchievement[] achievements) {
		// Set before the reports below, so their ManageAchievementReporting calls see a matching
		// user and do not start another load.
		userID = Social.localUser.id;

		if (achievementDict.Count > 0) {
			achievementDict.Clear();
		}

		if (achievements.Length > 0) {
			for(int i = 0; i < achievements.Length; i++) {
				achievementDict.Add (achievements[i].id, achievements[i].percentCompleted);
			}
		}



		// Each hero in unlock order whose status is anything but locked gets its unlock
		// achievement.
		for (int i=0; i<CharacterSelector.heroIDsUnlockOrder.Length; i++) {
			CharacterStats cs = CharacterStats.GetStats(CharacterSelector.heroIDsUnlockOrder[i]);	
			if (cs.status != eCharacterStatus.locked) {
				ManageAchievementReporting(UnlockAchievementIDsByCharacterID[CharacterSelector.heroIDsUnlockOrder[i]], 100);
			}
		}

		if (UserStats.ScoreLevel >= 6) {
			ManageAchievementReporting (AchievementID_Area6, 100);
		}

		if (UserStats.ScoreLevel >= 15) {
			ManageAchievementReporting (AchievementID_Area15, 100);
		}

		if (UserStats.ScoreLevel >= 24) {
			ManageAchievementReporting (AchievementID_Area24, 100);
		}

		if (UserStats.ScoreLevel >= 33) {
			ManageAchievementReporting (AchievementID_Area33, 100);
		}

		if (UserStats.ScoreLevel >= 42) {
			ManageAchievementReporting (AchievementID_Area42, 100);
		}

		if (UserStats.ScoreLevel == 51) {
			ManageAchievementReporting (AchievementID_Area51, 100);
		}

		// A ratio of at least 1 means the counter has reached the goal. For example, 60 head
		// starts over 50 gives 1.2 and reports 100.
		double progress = (double)UserStats.AllTimeHeadStarts / AchievementValue_BugLauncher; 
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_BugLauncher, 100);
		}

		progress = (double)UserStats.AllTimeGoldenAliens / AchievementValue_Fortune;
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_Fortune, 100);
		}

		progress = (double)UserStats.AllTimeRelayHeroes / AchievementValue_Reincarnation;
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_Reincarnation, 100);
		}

		progress = (double)UserStats.AllTimeScoreBoosters / AchievementValue_Chaser;
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_Chaser, 100);
		}

		progress = (double)UserStats.AllTimePowerUps / AchievementValue_Overdose;
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_Overdose, 100);
		}
		
		// Best-run records must strictly exceed their value: 1500 best coins does not earn this,
		// but 1501 does.
		if (UserStats.BestSessionCoins > AchievementValue_Payrise) {
			ManageAchievementReporting(AchievementID_Payrise, 100);
		}

		if (UserStats.BestBugsSaved > AchievementValue_Benefactor) {
			ManageAchievementReporting(AchievementID_Benefactor, 100);
		}

		if (UserStats.BestDistance > AchievementValue_Survivor) {
			ManageAchievementReporting(AchievementID_Survivor, 100);
		}

		if (UserStats.BestAliensKilled > AchievementValue_SpreeKiller) {
			ManageAchievementReporting(AchievementID_SpreeKiller, 100);
		}

		progress = UserStats.TotalDistance / AchievementValue_MarathonBug;
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_MarathonBug, 100);
		}

		progress = (double)UserStats.TotalBugsSaved / AchievementValue_SuperHeroes;
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_SuperHeroes, 100);			
		}
			
		progress = (double)UserStats.AllTimeCoins / AchievementValue_BankerBug;
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_BankerBug, 100);
		}

		progress = (double)UserStats.TotalAliensKilled / AchievementValue_Bugdozer;
		if (progress >= 1) {
			ManageAchievementReporting(AchievementID_Bugdozer, 100);
		}
	}

	/// <summary>
	/// The cache is rebuilt only when the callback returns at least one achievement. An empty
	/// result leaves the old cache and userID in place, so the next report starts another load.
	/// </summary>
	private void handleNewLocalUser() {		
		Social.LoadAchievements((IAchievement[] achievements) => {
			if (achievements.Length > 0) {
				fetchAchievements(achievements);
			}
			else {
				Debug.Log("No achievements returned");
			}
		});
	}
	
	/// <summary>
	/// Reports progress in percent for one achievement id, after checking that the cache belongs to
	/// the signed-in user.
	/// </summary>
	public void ManageAchievementReporting(string id, double progress) {
		// The load started here finishes later, so this call still compares against the cache as
		// it is now.
		if (Social.localUser.id != userID) {
			handleNewLocalUser();
		}

		Debug.Log("achievement id = " + id + ", progress = " + progress);
		// Nothing is sent when the user is not signed in, the id is null or empty, or progress is
		// zero.
		if (!Social.localUser.authenticated || id == null || id.Equals(string.Empty) || progress == 0) {
			return ;
		}

		// Caps progress at 100, so 150 is sent as 100.
		if (progress > 100) {
			progress = 100;
		}

		// Known ids report only when progress rises above the cached value, so repeated calls with
		// 100 send nothing after the first success.
		if (achievementDict.ContainsKey (id)) {
			if (progress > achievementDict[id]) {
				// The cache is updated only after the platform confirms the report. A failure
				// keeps the old value, so a later call sends it again.
				Social.ReportProgress(id, progress, (bool result) => {
					if (result) {
						achievementDict[id] = progress;
						Debug.Log ("Successfully updated achievement progress (" + id + ")");
					} else {
						Debug.Log("Failed to update achievement progress (" + id + ")");
					}
				});
			}
		} else {
			Manage1stProgressReport(id, progress);
		}
	}

	/// <summary>
	/// Creates a platform achievement object for an id not in the cache and reports the given
	/// progress through it.
	/// </summary>
	public void Manage1stProgressReport(string id, double progress) {
		IAchievement achievement = Social.CreateAchievement ();
		achievement.id = id;
		achievement.percentCompleted = progress;

		achievement.ReportProgress((bool result) => {
						if (result) {
							// Another report may have added this id while this one was pending, so
							// the value is overwritten instead of being added a second time.
							if (!achievementDict.ContainsKey(id)) {
								achievementDict.Add(id, progress);
							}
							else {
								achievementDict[id] = progress;
							}
							Debug.Log ("Successfully reported achievement progress (" + achievement.id + ")");
						}
						else{
							Debug.Log("Failed to report achievement progress (" + achievement.id + ")");
						}
		});
	}
}
