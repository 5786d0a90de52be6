using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is static: one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player at the host: a fresh game on its own prefs file, optionally with stats saved beforehand.
public sealed class Play : IDisposable
{
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N") + ".prefs");
	HostSession session;

	// seed: key/value pairs already saved (int, float or string), as a returning player has them.
	public Play(params object[] seed)
	{
		EngineDriver.Reset();
		EngineDriver.PrefsPath = Prefs;
		for (int i = 0; i < seed.Length; i += 2) {
			if (seed[i + 1] is int n) PlayerPrefs.SetInt((string)seed[i], n);
			else if (seed[i + 1] is float f) PlayerPrefs.SetFloat((string)seed[i], f);
			else PlayerPrefs.SetString((string)seed[i], (string)seed[i + 1]);
		}
		PlayerPrefs.Save();
		Restart();
	}

	// A returning player's seed: Buzz (hero 1) leading, Scout (3) behind, Shell (4) the next to
	// unlock; then the given pairs.
	public static object[] Returning(params object[] seed)
	{
		object[] team = { "Bug1_STATUS", 2, "Bug3_STATUS", 3, "nextUnlockingHeroID", 4 };
		object[] all = new object[team.Length + seed.Length];
		team.CopyTo(all, 0);
		seed.CopyTo(all, team.Length);
		return all;
	}

	// Quits the program (if running) and starts it again on the same prefs file.
	public string Restart()
	{
		string output = session == null ? "" : Do("quit");
		return output + Capture(() => { session = new HostSession(Prefs); return ""; });
	}

	// Types the commands; returns all they print, engine output included.
	public string Do(params string[] commands)
	{
		return Capture(() => {
			string s = "";
			foreach (string c in commands)
				s += session.Execute(c);
			return s;
		});
	}

	// What the engine prints while a test calls the game directly.
	public string Output(Action a)
	{
		return Capture(() => { a(); return ""; });
	}

	static string Capture(Func<string> f)
	{
		TextWriter old = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		try {
			string s = f();
			return w + s;
		}
		finally {
			Console.SetOut(old);
		}
	}

	// A run's figures folded into the saved stats as the run's end folds them (userExit: quit from
	// the pause menu).
	public static void EndSession(bool userExit, int score, float scoreMulti = 1f, int coins = 0, float coinMulti = 1f,
		int bonus = 0, float distance = 0f, int aliens = 0, int saved = 0, int gems = 0)
	{
		UserStats.IngameSessionStart();
		UserStats.SessionScore = score;
		UserStats.ScoreMultiplier = scoreMulti;
		UserStats.SessionCoins = coins;
		UserStats.CoinMultiplier = coinMulti;
		UserStats.CoinBonus = bonus;
		UserStats.SessionDistance = distance;
		UserStats.SessionAliensKilled = aliens;
		UserStats.SessionBugsSaved = saved;
		UserStats.SessionGems = gems;
		UserStats.IngameSessionEnd(userExit);
	}

	// A figure as `stats` prints it.
	public string Stat(string name)
	{
		foreach (string line in Do("stats").Split('\n'))
			if (line.StartsWith(name + " "))
				return line.Substring(name.Length + 1);
		return null;
	}

	// A value as saved in the prefs file now.
	public string Saved(string key)
	{
		foreach (string line in File.ReadAllLines(Prefs)) {
			string[] p = line.Split('\t');
			if (p[1] == key)
				return p[2];
		}
		return null;
	}

	public void Dispose()
	{
		File.Delete(Prefs);
	}
}
