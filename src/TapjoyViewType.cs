/// <summary>
/// Tapjoy view kinds numbered 0 to 3: offer wall, full-screen, daily reward and video ad.
/// </summary>
public enum TapjoyViewType
{
	OFFERWALL,
	FULL_SCREEN_AD,
	DAILY_REWARD_AD,
	VIDEO_AD
}
