/// <summary>
/// A state of the map generator's StateMachine; it hands out the next track fragment.
/// </summary>
public interface IState
{
	States Type { get; }
	StateMachine Parent { get; set; }
	void OnSwitchedTo(IState from);
	void OnSwitchedFrom(IState to);
	IMapFragment GetNextFragment();
}
