/// <summary>
/// Phases of a match in order: not started, pre-round, in round, post-round.
/// </summary>
public enum GameState
{
    NotStarted,
    PreRound,
    InRound,
    PostRound
}
