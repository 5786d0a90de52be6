using System;
using System.Collections.Generic;

/// <summary>
/// A hero's saved booster levels by type (0 when never raised). Its text form, as CharacterStats
/// saves it, is "type:level" pairs joined by ';', e.g. "respawn:2;coinBonus:1".
/// </summary>
public class CharacterBoosterLevels
{
	Dictionary<Booster.eBoosterType, int> levels = new Dictionary<Booster.eBoosterType, int>();

	public int this[Booster.eBoosterType t] {
		get {
			int l;
			levels.TryGetValue(t, out l);
			return l;
		}
		set { levels[t] = value; }
	}

	public static CharacterBoosterLevels Parse(string s)
	{
		CharacterBoosterLevels result = new CharacterBoosterLevels();
		foreach (string pair in s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
			string[] kv = pair.Split(':');
			result[(Booster.eBoosterType)Enum.Parse(typeof(Booster.eBoosterType), kv[0])] = int.Parse(kv[1]);
		}
		return result;
	}

	public static string Parse(CharacterBoosterLevels l)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<Booster.eBoosterType, int> kv in l.levels) {
			pairs.Add(kv.Key + ":" + kv.Value);
		}
		return string.Join(";", pairs.ToArray());
	}
}
