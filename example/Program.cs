// The host's part of the program: builds the objects that the Unity scene would hold, then runs
// the engine stand-in's frame loop.
using UnityEngine;

public static class Example
{
    /// <summary>
    /// The scene: one object with VelnetraSDK and HttpHelper, the replay object and the table.
    /// </summary>
    public static void BuildScene()
    {
        GameObject sdk = new GameObject("VelnetraSDK");
        sdk.AddComponent<VelnetraSDK>();
        sdk.AddComponent<HttpHelper>();
        new GameObject("ReplaySDK").AddComponent<ReplaySDK>();
        new GameObject("GameRunObj").AddComponent<GameRunObj>();
    }

    public static void Main()
    {
        BuildScene();
        Player.Run();
    }
}
