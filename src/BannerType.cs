/// <summary>
/// Banner kinds numbered 0 through 11 in declaration order, so inserting a member renumbers every
/// later one.
/// </summary>
public enum BannerType
{
    NoEmail,
	Tapjoy,
    BFaS,
    IsFree,
    Facebook,
    DefaultNickname,
    NoRate,
    FKD,
    MoreGames,
    Gold,
    NoAllTanks,
    Twitter
}
