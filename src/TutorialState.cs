/// <summary>
/// Values follow declaration order, BEGIN being 0 and FINAL_SCREEN 26, so inserting a step
/// renumbers later ones.
/// </summary>
public enum TutorialState {
    BEGIN,
    TM,
    TG,
    BFIT,
    SCALE,
    MOVE_RIGHT,
    MOVE_RIGHT_END,
    SHOP_START,
    SHOP_IN,
    SHOP_STOP,
    BUY_REFUEL,
    MOVE_LEFT,
    MOVE_LEFT_END,
    ARM_BASE,
    SHOT_BASE_1,
    WAIT_FOR_CHARGE,
    SHOT_BASE_2,
    CHOOSE_DISINTEGRATOR,
    ARM_DISINTEGRATOR,
    SHOT_DISINTEGRATOR,
    CHOOSE_SEED,
    INFO_SEED,
    ARM_SEED,
    SHOT_SEED,
    OPTIONS,
    OPTIONS_IN,
    FINAL_SCREEN,
    // Named by Joystick, ShopMenu and SniperShotBullet from another tutorial script; no step
    // here reaches them, so every state above is below them.
    GET_STAR_LASER_UPGRADE_1,
    GET_STAR_LASER_1_FREE_PAUSE,
    GREY_GOOLIATOR_AVALIABLE,
    RENEGADE_APPEAR
}
