/// <summary>
/// Input layers with Menu set to 1 and Game following as 2, so no member has the default value 0.
/// </summary>
public enum InputLayer {
	Menu = 1,
	Game
}
