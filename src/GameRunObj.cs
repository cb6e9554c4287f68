using UnityEngine;

/// <summary>
/// The scene object that holds the 3D table; root is what turns to the viewer's seat.
/// </summary>
public class GameRunObj : MonoBehaviour
{
    private static GameRunObj self = null;
    public static GameRunObj Self
    {
        get { return self; }
    }
    public Transform TranSelf;
    public Transform root;
    void Awake()
    {
        self = this;
        TranSelf = transform;
        root = TranSelf.FindChild("root");
    }
}
