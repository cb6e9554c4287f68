using System.Collections.Generic;

// Data classes of the hall. Public fields, as LitJson maps them.

/// <summary>
/// The stored game server list; the first entry is used. gip is the address as an int whose
/// lowest byte is the first octet (GlobalData.IntToIpServerOnly).
/// </summary>
public class httpServerConfig
{
    public List<httpServerItem> list = new List<httpServerItem>();
}

public class httpServerItem
{
    public int gip;
    public int gport;
}

public class UserBase
{
    public int uid;
    /// <summary>
    /// Avatar url; five characters or fewer means none.
    /// </summary>
    public string thead = string.Empty;
    /// <summary>
    /// Sex, which picks the voice of the player's calls at the table.
    /// </summary>
    public int tsex;
}

/// <summary>
/// The logged-in user, stored by StreamHelper. account is the guest's device id or the WeChat
/// account, token what the platform login gave.
/// </summary>
public class LocalUserInfo : UserBase
{
    public string nick = string.Empty;
    public string account = string.Empty;
    public string token = string.Empty;
}

/// <summary>
/// A player known to the table (GlobalData.GetGameUser, DeskHelper.PlayerArr).
/// </summary>
public class GameUserInfo : UserBase
{
    public string nick = string.Empty;
    public int ip;
    public sbyte site = -1;
    public int jifen;
    public ReadyState readyState = ReadyState.none;
    public bool online = true;
}

/// <summary>
/// The room the player is in (GlobalData.CurrBf_Room).
/// </summary>
public class BF_Room
{
    public int bfid;
    public int bfidx;
    public int bfpwd;
    public int dijin;
    public int currju;
    public int maxju;
    public int rule1;
    /// <summary>
    /// 1: players of the same IP may not sit at this table.
    /// </summary>
    public int fangzb;
}

/// <summary>
/// The rooms stored on this device (GlobalData.CurrRoomArr).
/// </summary>
public class BF_RoomList
{
    public List<BF_Room> list = new List<BF_Room>();
}

/// <summary>
/// GlobalData.CurrRecordArr: the records of rooms, keyed by room id as text.
/// </summary>
public class BF_RecordList
{
    public Dictionary<string, BF_Record> arr = new Dictionary<string, BF_Record>();
}

public class BF_Record
{
    public int bfid;
    public int bfpwd;
    public short dijin;
    public int rule1;
    public int currju;
    public string hostnick = string.Empty;
    public int paytype;
    /// <summary>
    /// The players, keyed by uid as text.
    /// </summary>
    public Dictionary<string, user_Record> uarr = new Dictionary<string, user_Record>();
    /// <summary>
    /// Each round's replay bytes, keyed by round number.
    /// </summary>
    public Dictionary<int, byte[]> replayData = new Dictionary<int, byte[]>();
}

/// <summary>
/// A player of a room record.
/// </summary>
public class user_Record : UserBase
{
    public string nick = string.Empty;
    public sbyte site;
    public int jifen;
    /// <summary>
    /// 0 plain, 2 top winner, 3 biggest loser (set by the results screen).
    /// </summary>
    public int uiflg;
    /// <summary>
    /// The player's last hand as the server sends it: a count byte and that many hand tiles, then
    /// a count byte and that many claimed (chi/peng/gang) tiles. A tile byte is its value; the
    /// high bit 0x80 marks it.
    /// </summary>
    public byte[] paiData;
    public byte[] tcp_handsPai;
    public byte[] tcp_cpgPai;

    /// <summary>
    /// Splits paiData into tcp_handsPai (14 slots) and tcp_cpgPai (16 slots); empty slots are 0.
    /// </summary>
    public void GetTcpPaiArr()
    {
        tcp_handsPai = new byte[14];
        tcp_cpgPai = new byte[16];
        if (paiData == null)
        {
            return;
        }
        int pos = copyPart(0, tcp_handsPai);
        copyPart(pos, tcp_cpgPai);
    }
    private int copyPart(int pos, byte[] to)
    {
        if (pos >= paiData.Length)
        {
            return pos;
        }
        int count = paiData[pos];
        pos++;
        for (int i = 0; i < count && pos < paiData.Length; i++, pos++)
        {
            if (i < to.Length)
            {
                to[i] = paiData[pos];
            }
        }
        return pos;
    }
}

public class PacketInfo
{
    public string packageid;
    public string packagesp;
    public string qdid;
    public string packageName;
    public string versionCode;
    public string versionName;
    public string haveWeixin;
    public string paytype;
    public string android_ClassName;
    public string timei;
    public string uuid;
}

/// <summary>
/// The player's settings: chupai 0 discards on a second click of the selected tile, else on the
/// first; the volumes are percents.
/// </summary>
public class SettingConfig
{
    public int chupai = 0;
    public int soundBack = 100;
    public int soundEffect = 100;
}

public class BugData
{
    public int id;
    public string des = string.Empty;
    public string url = string.Empty;
    public string ret = string.Empty;
}

/// <summary>
/// The update check's answer: upstate 0 none, 1 must upgrade, else may upgrade.
/// </summary>
public class HttpUpdateRet
{
    public int upstate;
    public string des = string.Empty;
}

/// <summary>
/// A message from the native side (VelnetraSDK.PlatCallUnity3d_API).
/// </summary>
public class PlatRetData
{
    public string type = string.Empty;
    public string jsonstr = string.Empty;
}

/// <summary>
/// The shop's goods (Resources/shopConfig).
/// </summary>
public class ShopCoinfig
{
    public List<ShopCoinfigItem> list = new List<ShopCoinfigItem>();
}

public class ShopCoinfigItem
{
    public string id = string.Empty;
    public string name = string.Empty;
    public int price;
}

/// <summary>
/// The share texts (Resources/shareConfig); desc's {0} is the room number.
/// </summary>
public class ShareData
{
    public string title = string.Empty;
    public string desc = string.Empty;
    public string url = string.Empty;
}

/// <summary>
/// Room over: flag 0 the room's rounds are done; 1 and 3 the room was closed; 2 and 4 dissolved
/// by vote.
/// </summary>
public class Msg_3_39
{
    public int flag;
    public string desc = string.Empty;
}

/// <summary>
/// Dissolve vote: opt 0 asked by resite, 1 agreed, 2 refused by optSite; stateArr each seat's
/// answer (0 waiting, 1 agreed, 2 refused); time the seconds left.
/// </summary>
public class Msg_3_40
{
    public sbyte opt;
    public sbyte optSite;
    public sbyte resite;
    public sbyte[] stateArr = new sbyte[4];
    public int time;
}
