using System;
using UnityEngine;

/// <summary>
/// The four seats of the current table. Every change of a seat raises PlayerChanged.
/// </summary>
public class DeskHelper
{
    private DeskHelper()
    {
    }
    private static DeskHelper self = null;
    public static DeskHelper Self
    {
        get
        {
            if (self == null)
            {
                self = new DeskHelper();
            }
            return self;
        }
    }
    public static DeskHelper LoadGame()
    {
        Self.Init();
        return self;
    }

    public event Action<sbyte, Desk_Event> PlayerChanged;
    public GameUserInfo[] PlayerArr = new GameUserInfo[4];
    /// <summary>
    /// My seat, or -1 while only watching.
    /// </summary>
    public sbyte MySite = -1;
    /// <summary>
    /// The seat a spectator watches from.
    /// </summary>
    public sbyte CurrViewSite = 0;
    public bool IsGameBegin = false;

    public bool IsAllHere
    {
        get
        {
            foreach (GameUserInfo item in PlayerArr)
            {
                if (item == null)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Empties the table.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < PlayerArr.Length; i++)
        {
            PlayerArr[i] = null;
        }
        MySite = -1;
        CurrViewSite = 0;
        IsGameBegin = false;
    }

    /// <summary>
    /// Seats a player; the login user's seat becomes MySite.
    /// </summary>
    public void InDesk(sbyte site, GameUserInfo user)
    {
        user.site = site;
        PlayerArr[site] = user;
        if (user.uid == GlobalData.Self.MyUID)
        {
            MySite = site;
            CurrViewSite = site;
        }
        SendPlayerChanged(site, Desk_Event.Indesk);
    }

    /// <summary>
    /// Empties a seat; leaving my own seat makes me a spectator of it.
    /// </summary>
    public void OutDesk(sbyte site)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site].site = -1;
        }
        PlayerArr[site] = null;
        if (site == MySite)
        {
            MySite = -1;
        }
        SendPlayerChanged(site, Desk_Event.OutDesk);
    }

    public void SetReadyState(sbyte site, ReadyState state)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site].readyState = state;
            SendPlayerChanged(site, Desk_Event.ReadyState);
        }
    }

    public void SetNetState(sbyte site, bool online)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site].online = online;
            SendPlayerChanged(site, Desk_Event.NetState);
        }
    }

    public void SetJifen(sbyte site, int jifen)
    {
        if (PlayerArr[site] != null)
        {
            PlayerArr[site].jifen = jifen;
            SendPlayerChanged(site, Desk_Event.Score);
        }
    }

    private void SendPlayerChanged(sbyte site, Desk_Event type)
    {
        if (PlayerChanged != null)
        {
            PlayerChanged(site, type);
        }
    }
}
