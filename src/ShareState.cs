/// <summary>
/// Share states with NONE last at 4, so a zeroed ShareState reads as HIT.
/// </summary>
public enum ShareState {
    HIT,
    RANK,
    KILL,
    SPECIAL,
    NONE
}
