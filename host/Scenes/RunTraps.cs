using System.Collections.Generic;
using UnityEngine;

// Placeholder: the traps and enemies of the run scene (R7); their own helper replaces this file.
public static class RunTraps
{
	// Adds trap and enemy fragments (made with RunScene.Fragment, content by RunScene.Place or as
	// children) to hard (used in medium and hard stretches) and tutorial tasks to tutorial; sets
	// logic.UFO_prefab. Traps sit on RunScene.TrapLayer.
	public static void Build(Gamelogic logic, List<MapFragment> hard, List<MapFragment> tutorial)
	{
	}
}
