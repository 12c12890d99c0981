/// <summary>
/// Tank animation kinds; None is explicitly 0 and so the default, and Hit through RotateWheelRight
/// run 1 to 10.
/// </summary>
public enum TankAnimationType {
	None = 0,
    Hit,
	Idle,
	IdleAim,
	RunLeft,
	RunRight,
	ShotLeft,
	ShotRight,
    ShotUp,
	RotateWheelLeft,
    RotateWheelRight
}
