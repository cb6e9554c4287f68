using System.Collections.Generic;
using UnityEngine;
using torvalia;

/// <summary>
/// The type numbers of VelnetraSDK.CallPlatform_API (1 is the package info, asked by
/// StreamHelper.GetPacketInfo).
/// </summary>
public enum NativeClassFun
{
    USER_Login = 2,
    USER_Update = 3,
    USER_Share = 4,
    USER_Pay = 5,
}

/// <summary>
/// What changed on a seat (DeskHelper.PlayerChanged).
/// </summary>
public enum Desk_Event
{
    Indesk,
    OutDesk,
    ReadyState,
    NetState,
    Score,
}

/// <summary>
/// A seated player's state: not ready, ready for the next round, playing.
/// </summary>
public enum ReadyState
{
    none,
    ready,
    begin,
}

public delegate void CommonEventsVoid();
public delegate void CommonEventsPlatData(PlatRetData data);
public delegate void onHttpDownload(WWW www, string tag);

/// <summary>
/// The table game hosted by the hall (torvalia.GameSDK).
/// </summary>
public interface IGameSDK
{
    void LoadGame();
    void ShowTingArr();
    sbyte GetLeftNumByPaiVal(sbyte paiVal);
    void ShowZhanji(bool IsSort);
    void G_SetDiJin(int zhuozidijin, int currJu, int[] currJifen);
    void G_Begin(sbyte zhuangSite, sbyte[] saizi, List<IndexPai> paiArr, sbyte lzval);
    void G_Qipai(sbyte playerSite, _PaiOper oper, sbyte pai, short paiIdx, int leftnum);
    void G_Oper(sbyte playerSite, _PaiOper oper, sbyte pai, short paiIdx, sbyte wantOper);
    void AskHuCallBack(sbyte ret, long hutype0 = 0, long hutype1 = 0, long hutype2 = 0);
    void G_SetLeft(leftPaiData data);
    void G_Piaofen(suanfenData data);
    void G_Huangzhuang(sbyte ret, sbyte ani);
    void G_Reconnect(reConnectData data);
}

/// <summary>
/// Plays one recorded round of GlobalData.CurrRecordArr (torvalia.ReplayMessge).
/// </summary>
public interface IGameReplay
{
    void Replayer(string callBfid, int callcurrju);
}

/// <summary>
/// The results screen that ShareManage shows while it shares it (torvalia.Ui_kdd_Zhanji).
/// </summary>
public interface IGameShare
{
    void ShowShare(int currBF_id);
    void HideShare(int currBF_id);
}
