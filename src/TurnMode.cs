/// <summary>
/// Two turn sides; unlike GameTurn it has no NotSpecified value.
/// </summary>
public enum TurnMode {
    MyTurn,
    EnemyTurn
}
