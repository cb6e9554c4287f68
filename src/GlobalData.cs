using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hall's shared state: the game's identity (signed by HttpHelper and IosPay), the login
/// user, the room, the records and the events that the message handlers raise.
/// </summary>
public class GlobalData
{
    private GlobalData()
    {
    }
    private static GlobalData self = null;
    public static GlobalData Self
    {
        get
        {
            if (self == null)
            {
                self = new GlobalData();
            }
            return self;
        }
    }

    #region 游戏标识
    public string GameID = "10";
    public int GameArea = 1;
    public string ApkID = string.Empty;
    public string GameQD = string.Empty;
    public string GameSP = string.Empty;
    public string PackName = string.Empty;
    public string VersionCode = string.Empty;
    public string UUID = string.Empty;
    public bool HaveWeixin = false;
    /// <summary>
    /// The seconds that the server's clock is ahead of this one (set at login).
    /// </summary>
    public long ServerTimeOffset = 0;

    /// <summary>
    /// The kind of machine: 1 Android, 2 iOS, 3 other.
    /// </summary>
    public int Mach
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return 1;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return 2;
            }
            return 3;
        }
    }
    /// <summary>
    /// The server's time in Unix seconds.
    /// </summary>
    public long ServerTime
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ServerTimeOffset; }
    }
    #endregion

    #region 用户 房间 战绩
    public LocalUserInfo LoginUserInfo = null;
    public int MyUID
    {
        get { return LoginUserInfo == null ? 0 : LoginUserInfo.uid; }
    }
    public BF_Room CurrBf_Room = new BF_Room();
    public int currBF_id = 0;
    public BF_RoomList CurrRoomArr = null;
    public BF_RecordList CurrRecordArr = new BF_RecordList();
    public bool IsReplay = false;
    public SettingConfig settingConfig = new SettingConfig();
    public ShareData shareData = new ShareData();
    public ShopCoinfig shopCoinfig = new ShopCoinfig();

    /// <summary>
    /// The players met in this session, by uid.
    /// </summary>
    private Dictionary<int, GameUserInfo> gameUsers = new Dictionary<int, GameUserInfo>();
    /// <summary>
    /// The player of that uid, made (with only the uid) on first ask.
    /// </summary>
    public GameUserInfo GetGameUser(int uid)
    {
        GameUserInfo user;
        if (!gameUsers.TryGetValue(uid, out user))
        {
            user = new GameUserInfo() { uid = uid };
            gameUsers.Add(uid, user);
        }
        return user;
    }

    /// <summary>
    /// A server config's int address as dotted text; the int's lowest byte is the first octet.
    /// </summary>
    public string IntToIpServerOnly(int ip)
    {
        return new System.Net.IPAddress((uint)ip).ToString();
    }
    #endregion

    #region 事件
    /// <summary>
    /// The login's answer from the server (1 logged in).
    /// </summary>
    public event Action<int> Event_Login;
    public event Action<int> Event_EnterRoom;
    public event Action<int> Event_OutRoom;
    /// <summary>
    /// The seat was refused, with the server's text.
    /// </summary>
    public event Action<string> Event_IndeskErr;
    public event Action<Msg_3_39> Event_OverRoom;
    public event Action<Msg_3_40> Event_OverRoomRequest;
    public event Action<int> Event_NextBegin;
    /// <summary>
    /// A table button was pressed: 0 next round, 1 results.
    /// </summary>
    public event Action<int> Event_MainBtnClick;

    public void SendLogin(int val)
    {
        if (Event_Login != null)
        {
            Event_Login(val);
        }
    }
    public void SendEnterRoom(int val)
    {
        if (Event_EnterRoom != null)
        {
            Event_EnterRoom(val);
        }
    }
    public void SendOutRoom(int val)
    {
        if (Event_OutRoom != null)
        {
            Event_OutRoom(val);
        }
    }
    public void SendIndeskErr(string val)
    {
        if (Event_IndeskErr != null)
        {
            Event_IndeskErr(val);
        }
    }
    public void SendOverRoom(Msg_3_39 val)
    {
        if (Event_OverRoom != null)
        {
            Event_OverRoom(val);
        }
    }
    public void SendOverRoomRequest(Msg_3_40 val)
    {
        if (Event_OverRoomRequest != null)
        {
            Event_OverRoomRequest(val);
        }
    }
    public void SendNextBegin(int val)
    {
        if (Event_NextBegin != null)
        {
            Event_NextBegin(val);
        }
    }
    public void SendMainBtnClick(int val)
    {
        if (Event_MainBtnClick != null)
        {
            Event_MainBtnClick(val);
        }
    }
    #endregion
}
