/// <summary>
/// Planet variants, Planet1 as 0 and Planet2 as 1.
/// </summary>
public enum PlanetType
{
	Planet1,
	Planet2
}
