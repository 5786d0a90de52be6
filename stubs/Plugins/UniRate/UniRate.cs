// Stand-in for the UniRate rating prompt: counts events and asks for a rating past its threshold.
using UnityEngine;

public class UniRate : MonoBehaviour
{
	private static UniRate inst;
	public int eventsUntilPrompt = 10;
	public int eventCount;

	public static UniRate Instance
	{
		get
		{
			if (inst == null)
			{
				GameObject go = new GameObject("UniRate");
				DontDestroyOnLoad(go);
				inst = go.AddComponent<UniRate>();
			}
			return inst;
		}
	}

	public bool ShouldPromptForRating()
	{
		return eventCount >= eventsUntilPrompt;
	}

	// Nobody answers the prompt here: it counts as "remind me later", so counting starts again.
	public void LogEvent(bool canPromptForRating)
	{
		eventCount++;
		if (canPromptForRating && ShouldPromptForRating())
		{
			Debug.Log("UniRate: Rate this app? (asked after " + eventCount + " events)");
			eventCount = 0;
		}
	}
}
