/// <summary>
/// Tank parts Barrel through Wheel3, numbered 0 to 7 in declaration order.
/// </summary>
public enum TankPart
{
    Barrel,
    Body2,
    Body3,
    Head,
    Tracks,
    Wheel1,
    Wheel2,
    Wheel3
}
