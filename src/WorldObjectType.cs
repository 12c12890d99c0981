/// <summary>
/// World object kinds numbered 0 to 9, Tree through Mine, with Tree as the default.
/// </summary>
public enum WorldObjectType
{
    Tree,
    Tower,
    Stone,
    Wall,
    Tank,
    Bridge,
    Fire,
    IndependentLife,
    IndependentMoney,
    Mine
}
