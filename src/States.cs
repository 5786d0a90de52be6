/// <summary>
/// The map generator's states. StateMachine keeps them in an array indexed by value, so the seven
/// real states are 0..6; Max is the "none yet" sentinel.
/// </summary>
public enum States
{
	Start = 0,
	Easy = 1,
	Medium = 2,
	Hard = 3,
	Relax = 4,
	Win = 5,
	Tutorial = 6,
	Max = 7
}
