// Stand-in for the Everyplay recording SDK: recording is not supported on this machine.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	/// <summary>
	/// Always false here, unlike the SDK, which reports whether the device supports recording.
	/// </summary>
	public static bool IsSupported() { return false; }
	public static bool IsRecording() { return false; }

	public static void StartRecording() { NotSupported("StartRecording"); }
	public static void StopRecording() { NotSupported("StopRecording"); }
	public static void PauseRecording() { NotSupported("PauseRecording"); }
	public static void ResumeRecording() { NotSupported("ResumeRecording"); }
	public static void SetMetadata(Dictionary<string, object> metadata) { NotSupported("SetMetadata"); }
	public static void ShowSharingModal() { NotSupported("ShowSharingModal"); }
	public static void Show() { NotSupported("Show"); }

	private static void NotSupported(string call)
	{
		Debug.Log("Everyplay: " + call + " ignored, recording not supported");
	}
}
