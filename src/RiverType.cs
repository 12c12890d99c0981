/// <summary>
/// A single river variant, River1, which is 0 and so also the default value.
/// </summary>
public enum RiverType
{
	River1
}
