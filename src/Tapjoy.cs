using UnityEngine;

/// <summary>
/// The game's wrapper around the Tapjoy offer wall (optional in a scene).
/// </summary>
public class Tapjoy : MonoBehaviour
{
	public static Tapjoy Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Called right before the player leaves for the offer wall: the stats are saved first, since
	/// the system may end the game while another app is in front.
	/// </summary>
	public void setShouldTransition()
	{
		UserStats.SaveStats();
	}
}
