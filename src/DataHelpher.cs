/// <summary>
/// The game server's address, the native class of the package and the names of the play styles.
/// </summary>
public class DataHelpher
{
    /// <summary>
    /// The game server; a stored server config replaces it at start (VelnetraSDK).
    /// </summary>
    public static string GameIp = "game.example";
    public static int GamePort = 9000;
    /// <summary>
    /// The Java class that VelnetraSDK.CallPlatform_API calls, from the package info.
    /// </summary>
    public static string Android_ClassName = string.Empty;

    /// <summary>
    /// The name of a room's play style (rule1): with 2 a player who is ting need not take the win
    /// (GameSDK plays no automatic win then); otherwise the win is taken.
    /// </summary>
    public static string GameWanfaTxt(int rule1)
    {
        switch (rule1)
        {
            case 2:
                return "听牌可不胡";
            default:
                return "听牌必胡";
        }
    }
}
