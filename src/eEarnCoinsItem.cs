/// <summary>
/// Seven earn-coins item kinds, implicitly valued 0 to 6 in declaration order.
/// </summary>
public enum eEarnCoinsItem
{
	dailyVideo,
	sponsoredVideo,
	gameOffers,
	completeSurvey,
	likeOnFB,
	followOnTwitter,
	subscribeOnYouTube
}
