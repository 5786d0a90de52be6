/// <summary>
/// Hint categories of the booster menu's HintView: the default one and one per pre-run booster.
/// </summary>
public enum eHint
{
	boosterDefault,
	boosterHeadStart,
	boosterGoldenAlien,
	boosterTripleCoin,
	boosterScoreMulti,
	boosterPowerupBoost,
	boosterRelayHero
}
