/// <summary>
/// Round timing values; preRoundTime and postRoundTime are waited on as seconds.
/// </summary>
public class CONSTANTS
{
    public const float preRoundTime = 20f;
    public const float prePlantTime = 120f;
    public const float defuseTime = 40f;
    public const float postRoundTime = 5f;
}
