/// <summary>
/// Leaderboard IDs passed to Social.ReportScore.
/// </summary>
public static class Leaderboards
{
	/// <summary>
	/// These are static fields, not const, so any code may reassign them before a score is
	/// reported.
	/// </summary>
	public static string LeaderboardID_BestScore = "LEADERBOARD_ID_BEST_SCORE";
	public static string LeaderboardID_MostCoins = "LEADERBOARD_ID_MOST_COINS";
	public static string LeaderboardID_MostBugsSaved = "LEADERBOARD_ID_MOST_BUGS_SAVED";
	/// <summary>
	/// Best or most scores and total scores use separate IDs; each score goes to whichever ID the
	/// caller passes.
	/// </summary>
	public static string LeaderboardID_BestRunDistance = "LEADERBOARD_ID_BEST_RUN_DISTANCE";
	public static string LeaderboardID_TotalRunDistance = "LEADERBOARD_ID_TOTAL_RUN_DISTANCE";
	public static string LeaderboardID_TotalBugsSaved = "LEADERBOARD_ID_TOTAL_BUGS_SAVED";
	public static string LeaderboardID_TotalGameplayTime = "LEADERBOARD_ID_TOTAL_GAMEPLAY_TIME";
	public static string LeaderboardID_TotalCoins = "LEADERBOARD_ID_TOTAL_COINS";
	public static string LeaderboardID_TotalAliensKilled = "LEADERBOARD_ID_TOTAL_ALIENS_KILLED";
	public static string LeaderboardID_MostAliensKilled = "LEADERBOARD_ID_MOST_ALIENS_KILLED";
}
