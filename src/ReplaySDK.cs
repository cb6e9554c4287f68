using UnityEngine;

/// <summary>
/// The scene object that runs the replay's coroutines; deactivating it stops them.
/// </summary>
public class ReplaySDK : MonoBehaviour
{
    private static ReplaySDK self = null;
    public static ReplaySDK Self
    {
        get { return self; }
    }
    void Awake()
    {
        self = this;
    }
}
