using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Shares through the native side (VelnetraSDK.CallPlatform_API, NativeClassFun.USER_Share).
/// </summary>
public class ShareManage
{
    private ShareManage()
    {
    }
    private static ShareManage self = null;
    public static ShareManage Self
    {
        get
        {
            if (self == null)
            {
                self = new ShareManage();
            }
            return self;
        }
    }
    /// <summary>
    /// The game's results screen, shown while it is shared as a picture.
    /// </summary>
    public IGameShare CurrGameShare;

    /// <summary>
    /// Shares GlobalData.shareData's texts (desc with the current room's number): type 2 invites
    /// to the room; type 3 shares the results screen of bfid (0: the one showing) as a picture.
    /// </summary>
    public static void OnClickShare(int type, int bfid)
    {
        ShareData data = GlobalData.Self.shareData;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("type", type.ToString());
        dic.Add("title", data.title);
        dic.Add("desc", string.Format(data.desc, GlobalData.Self.CurrBf_Room.bfpwd));
        dic.Add("url", data.url);
        string json = JsonMapper.ToJson(dic);
        if (type == 3)
        {
            VelnetraSDK.Self.StartCoroutine(shareScreen(bfid, json));
        }
        else
        {
            VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName, (int)NativeClassFun.USER_Share, json);
        }
    }
    /// <summary>
    /// Shows the screen, lets a frame draw it, shares it and hides it again.
    /// </summary>
    private static IEnumerator shareScreen(int bfid, string json)
    {
        Self.CurrGameShare.ShowShare(bfid);
        yield return null;
        VelnetraSDK.CallPlatform_API(DataHelpher.Android_ClassName, (int)NativeClassFun.USER_Share, json);
        Self.CurrGameShare.HideShare(bfid);
    }
}
