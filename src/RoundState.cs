/// <summary>
/// The two phases of a round: before play, and play itself.
/// </summary>
public enum RoundState
{
    PreRound,
    InGame
}
