using System.Collections.Generic;

/// <summary>
/// Score needed to leave each score level: a run scoring at least levels[L].scoreLimit raises
/// level L to L + 1. levels[0] is never read; level 51 is the last.
/// </summary>
public class ScoreLevels
{
	public class Level
	{
		public int scoreLimit;
	}

	static readonly int[] limits = {
		0, 1000, 2500, 4500, 7000, 10000, 13500, 17500, 22000, 27000,
		32500, 38500, 45000, 52000, 59500, 67500, 76000, 85000, 94500, 104500,
		115000, 126000, 137500, 149500, 162000, 175000, 188500, 202500, 217000, 232000,
		247500, 263500, 280000, 297000, 314500, 332500, 351000, 370000, 389500, 409500,
		430000, 451000, 472500, 494500, 517000, 540000, 563500, 587500, 612000, 637000,
		662500
	};

	static ScoreLevels instance;

	public static ScoreLevels Instance {
		get {
			if (instance == null) {
				instance = new ScoreLevels();
			}
			return instance;
		}
	}

	public List<Level> levels = new List<Level>();

	ScoreLevels()
	{
		for (int i = 0; i < limits.Length; i++) {
			Level l = new Level();
			l.scoreLimit = limits[i];
			levels.Add(l);
		}
	}
}
