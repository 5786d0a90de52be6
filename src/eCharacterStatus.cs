/// <summary>
/// A character's status, saved as its int value ("Bug{ID}_STATUS"), so the values must not change.
/// locked is 0, the value of a never saved character.
/// </summary>
public enum eCharacterStatus
{
	locked = 0,
	owned = 1,
	leader = 2,
	teamMember1 = 3,
	teamMember2 = 4,
	inShop = 5
}
