/// <summary>
/// Text ids (lines of the strings file) of the tutorial's help texts.
/// </summary>
public static class TutorialText
{
	/// <summary>
	/// The ids run without gaps from 432 to 451, directly after UITexts.CANT_PLANT_A_MINE at 431,
	/// so each constant here names a distinct line of the same strings file.
	/// </summary>
	public const int HELP_SCALE = 432;
	public const int HELP_DRIVE_RIGHT = 433;
	public const int HELP_DRIVE_LEFT = 434;
	public const int HELP_SHOP = 435;
	public const int HELP_CLAIM = 436;
	public const int HELP_CLAIM_ARMOR = 437;
	public const int HELP_AFTER_REFUEL = 438;
	public const int HELP_WEAPONS = 439;
	public const int HELP_TREE_MISSED = 440;
	/// <summary>
	/// The two firing texts are separate lines (441 and 442) rather than one id with a suffix.
	/// </summary>
	public const int HELP_FIRE_1 = 441;
	public const int HELP_FIRE_2 = 442;
	public const int HELP_WAIT_FOR_CHARGE = 443;
	public const int HELP_SPECIAL_INFO = 444;
	public const int HELP_SPECIAL_INFO_CLOSE = 445;
	public const int HELP_SPECIAL_INFO_SEED = 446;
	public const int HELP_FIRE_DISINTEGRATOR = 447;
	public const int HELP_AFTER_WEAPON_INFO = 448;
	public const int HELP_ARM_SEED = 449;
	public const int HELP_FIRE_SEED = 450;
	public const int HELP_TUTORIAL_EXPLAIN = 451;
}
