namespace Assets.MeshExt
{
	/// <summary>
	/// The type of MapFragment's Walls pool, which nothing fills or reads.
	/// </summary>
	public class PoolingSystem<T>
	{
	}
}
