/// <summary>
/// Tank models whose values follow declaration order, not the digits in their names: Tank15 is 2,
/// Tank14 is 9.
/// </summary>
public enum TankType
{
	Tank1,
	Tank3,
	Tank15,
	Tank5,
    Tank8,
    Tank2,
    Tank7,
    Tank13,
    Tank11,
	Tank14
}
