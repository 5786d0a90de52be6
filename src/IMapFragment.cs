/// <summary>
/// A pooled track fragment (CachedFragment).
/// </summary>
public interface IMapFragment
{
	IState CreatedBy { get; set; }
	float LengthOfExit { get; }
	float LengthOfEntrance { get; }
	float SplineLength { get; }
	int UniqueID { get; set; }
	bool DestroyOnRecycle { get; set; }
	void OnCreated();
	void OnRecreated();
	void OnRecycled();
}
