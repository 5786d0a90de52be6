/*
 * Chooses map fragments and moves difficulty up or down as fragments are passed. Start sets the
 * Start difficulty, installs the next pregenerated fragment and counts it as the first. Each
 * BeforExitFragments call counts one more fragment and may change the difficulty.
 * ReachedEndOfSpline sets as current the exit fragment that follows the finished spline.
 */
using UnityEngine;

public class FragmentBasedAlgorithm
{
	public MapGenerator Generator {get; set; }
	public FragmentBasedAlgorithmParam Settings {get; set; }

	public FragmentBasedAlgorithm(MapGenerator generator, FragmentBasedAlgorithmParam settings)
	{
		Generator = generator;
		Settings = settings;
	}

	int FragmentCount;

	public void Start()
	{
		Generator.CurrentDifficulty = FragmentDifficulty.Start;
		Generator.SetCurrent(Generator.GetNextPregeneratedFragment());
		FragmentCount = 1;
	}

	public void BeforExitFragments()
	{
		FragmentCount++;
		CheckDifficulty();
	}

	public void ReachedEndOfSpline(Spline s)
	{
		Generator.SetCurrent(GetNextFragment(s));
	}

	DifficultyTable GetSettings()
	{
		return Settings.GetSettings(Generator.CurrentDifficulty);
	}

	void CheckDifficulty()
	{
		var setting = GetSettings();
		if (FragmentCount >= setting.FragmentCount)
		{
			// SwitchBackCount is decremented on the shared DifficultyTable object itself, so
			// switch-backs stay used up for later checks. Otherwise difficulty rises one step
			// until it reaches Hard.
			if (setting.SwitchBack && setting.SwitchBackCount > 0)
			{
				setting.SwitchBackCount--;
				Generator.CurrentDifficulty--;
			}
			else if (Generator.CurrentDifficulty != FragmentDifficulty.Hard)
			{
				Generator.CurrentDifficulty++;
			}
			// Resets to 0, while Start sets 1. With a FragmentCount of 3, Start plus two calls
			// reach the switch, but afterwards three calls are needed.
			FragmentCount = 0;
		}
	}

	
	public MapFragment GetNextFragment(Spline actSpline)
	{
		var nextSpline = actSpline.nextSpline1;
		// Linear search; returns null when no exit fragment uses the following spline.
		for (var i = 0; i < Generator.ExitFragments.Count; i++)
		{
			if (Generator.ExitFragments[i].Spline == nextSpline)
				return Generator.ExitFragments[i];	
		}
		return null;
	}

	public void SetSpeedFor(MapFragment fragment)
	{
	}
}
