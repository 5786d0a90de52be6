/*
 * Writes one fixed text per eHint category into hintLbl.
 */
using UnityEngine;

/// <summary>
/// Hint line of the booster menu, one text per category.
/// </summary>
public class HintView : MonoBehaviour
{
	public SpriteText hintLbl;

	static string[] hints = {
		"Boosters bought here are used one of each per run.",
		"Head Start: the run begins further down the track.",
		"Golden Alien: golden aliens appear and give coins.",
		"Triple Coin: coins collected in the run count more.",
		"Score Booster: the run's score is multiplied.",
		"Power-Up Boost: power-ups last longer.",
		"Relay Hero: a lost hero comes back once by itself."
	};

	public void SetCategory(eHint category)
	{
		// The enum's int value indexes hints directly, so eHint must list its categories in this
		// order, and a value outside 0 to 6 throws IndexOutOfRangeException.
		hintLbl.Text = hints[(int)category];
	}
}
