using UnityEngine;

/// <summary>
/// A character's boosters: the Booster components on this object.
/// </summary>
public class CharacterBoosters : MonoBehaviour
{
	/// <summary>
	/// The booster of type t, or null when the character has none.
	/// </summary>
	public Booster GetBooster(Booster.eBoosterType t)
	{
		foreach (Booster b in GetComponents<Booster>()) {
			if (b.type == t) return b;
		}
		return null;
	}

	public void SetLevels(CharacterBoosterLevels levels)
	{
		foreach (Booster b in GetComponents<Booster>()) {
			b.SetLevel(levels[b.type]);
		}
	}
}
