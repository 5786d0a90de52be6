/// <summary>
/// Stored as "MysteryBox" + (int)box, so the values must stay fixed: 0 is the common box, 1-5 the
/// score-level boxes.
/// </summary>
public enum eMysteryBox
{
	common = 0,
	scoreLevels1 = 1,
	scoreLevels2 = 2,
	scoreLevels3 = 3,
	scoreLevels4 = 4,
	scoreLevels5 = 5
}
