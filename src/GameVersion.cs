/// <summary>
/// Version of a game's state ("v" of the game state, TankPlayerGame.Version). Version 0 marks a
/// game stored before versions were written.
/// </summary>
public enum GameVersion : uint
{
	ZERO = 0,
}
