/// <summary>
/// Identifies the side to move, adding NotSpecified as a third value beyond TurnMode's two.
/// </summary>
public enum GameTurn
{
    MyTurn,
    EnemyTurn,
    NotSpecified
}
