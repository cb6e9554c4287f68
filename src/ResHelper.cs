using UnityEngine;
using torvalia;

/// <summary>
/// Makes the table's tiles and gives the avatars.
/// </summary>
public class ResHelper
{
    private ResHelper()
    {
    }
    private static ResHelper self = null;
    public static ResHelper Self
    {
        get
        {
            if (self == null)
            {
                self = new ResHelper();
            }
            return self;
        }
    }
    private GameObject majiangPrefab = null;
    private Texture2D defaultHead = null;

    /// <summary>
    /// A new tile object made from the prefab "Game/majiang", with its Majiang component.
    /// </summary>
    public Majiang GetMajiang()
    {
        if (majiangPrefab == null)
        {
            majiangPrefab = Resources.Load<GameObject>("Game/majiang");
        }
        return Object.Instantiate<GameObject>(majiangPrefab).GetComponent<Majiang>();
    }

    /// <summary>
    /// The avatar kept under key (a uid as text) through StreamHelper, null if none is kept; an
    /// empty key gives the default head.
    /// </summary>
    public Texture2D LoadUrlImg(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            if (defaultHead == null)
            {
                defaultHead = Resources.Load<Texture2D>("Texture/defaultHead");
            }
            return defaultHead;
        }
        return StreamHelper.Self.ReadPicStr(key);
    }
}
