/// <summary>
/// Move kinds numbered in order except Wait, pinned to 10; TutorialScale is 8, so no member has 9,
/// and BuyFuel through NukeShot run 11 to 22.
/// </summary>
public enum MoveType
{
    Drive,
    BaseShot,
    SniperShot,
    SplashShot,
    GrenadeShot,
    SeedShot,
    ChangePlayer,
    TutorialBegin,
    TutorialScale,
    Wait = 10,
    BuyFuel,
    TutorialMove,
    TutorialShop,
    TutorialShot,
    TutorialSpecialWeapons,
    SuperShot,
    MegaShot,
    DisintegratorShot,
    GrenadeRegularShot,
    ShotgunShot,
    MineShot,
    NukeShot
}
