/// <summary>
/// Index of a fragment list in MapGenerator.Fragments, in the same order. Start to Hard must stay
/// consecutive, because the algorithm steps the difficulty with ++ and --.
/// </summary>
public enum FragmentDifficulty : byte
{
	Start = 0,
	Easy = 1,
	Moderate = 2,
	Hard = 3,
	Relax = 4,
	Win = 5,
	Save = 6,
	Tutorial = 7
}
