/// <summary>
/// A flock member's animation clips; each value is the clip's name in the member's Animation.
/// </summary>
public enum eBugAnim
{
	idle,
	fly,
	run,
	attack
}
