/// <summary>
/// The rest of BaseState (see FragmentLogic.cs): what every state defines, and the short forms of
/// Instantiate. Both set the fragment as LastFragment; the one-argument form also counts its length.
/// </summary>
public abstract partial class BaseState
{
	public abstract States Type { get; }

	public abstract IMapFragment GetNextFragment();

	public IMapFragment Instantiate(IMapFragment prefab)
	{
		return Instantiate(prefab, true, true);
	}

	public IMapFragment Instantiate(IMapFragment prefab, bool setAsLastFragment)
	{
		return Instantiate(prefab, setAsLastFragment, true);
	}
}
