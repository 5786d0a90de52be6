/// <summary>
/// Gift kinds valued 0 to 9; none, at 0, is an unset field's default.
/// </summary>
public enum eMysteryGift
{
	none,
	bHeadStart,
	bGoldenAlien,
	bDoubleCoin,
	bScoreMulti,
	bPowerupBoost,
	bRelayHero,
	coin,
	gem,
	diploma
}
