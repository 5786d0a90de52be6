/*
 * Inspector-edited tuning rows, one per difficulty, looked up by the enum's integer value. Array
 * order must therefore match FragmentDifficulty, and an index past the end throws.
 */
using UnityEngine;

[System.Serializable]
public class DifficultyTable
{
	[HideInInspector]
	public string Name;
	public float StartSpeedDiff;
	public int FragmentCount;
	[HideInInspector]
	public bool SwitchBack;
	[HideInInspector]
	public int SwitchBackCount;
}

[ExecuteInEditMode]
public sealed class FragmentBasedAlgorithmParam : MonoBehaviour 
{
	public DifficultyTable[] DifficultySettings;

	public DifficultyTable GetSettings(FragmentDifficulty dif)
	{
		return DifficultySettings[(int)dif];
	}
}
