/// <summary>
/// Sun states numbered 0 to 9; None is last, so a default SunState is FollowTank.
/// </summary>
public enum SunState {
	FollowTank,
    FollowBullet,
	Sleep,
	HitObstacle,
	HitEnemy,
	GetHit,
	Miss,
    NoFuel,
    HitItself,
    None
}
