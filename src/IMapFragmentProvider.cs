/// <summary>
/// Where the states get fragment prefabs and instances from (MapGenerator).
/// </summary>
public interface IMapFragmentProvider
{
	IMapFragment GetFragment(FragmentDifficulty type);
	IMapFragment GetRelaxFragment(int length);
	IMapFragment GetFragmentInstance(IMapFragment prefab);
	IMapFragment LastFragment { get; set; }
	IMapFragment LastGeneratedFragment { get; set; }
}
