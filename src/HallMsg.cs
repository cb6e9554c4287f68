using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The hall's messages and the one TCP connection to the game server (DataHelpher.GameIp and
/// GamePort). AskLoginGame opens it; it is read each frame by a coroutine on VelnetraSDK, so the
/// handlers run on the main thread. Messages 4_x go to the current game's messages.
/// </summary>
public class HallMsg
{
    const string BugURL = "https://up2016.example/pophp/bug/bug.php";

    private HallMsg()
    {
    }
    private static HallMsg self = null;
    public static HallMsg Self
    {
        get
        {
            if (self == null)
            {
                self = new HallMsg();
            }
            return self;
        }
    }

    public GameMsg currGameMsg;

    private Socket socket = null;
    private Task connecting = null;
    private List<byte[]> waitSend = new List<byte[]>();
    private byte[] recvBuf = new byte[65536];
    private int recvLen = 0;

    #region 连接
    /// <summary>
    /// Sends a frame, or keeps it until the connection is open.
    /// </summary>
    public void Send(MessageDate msg)
    {
        byte[] data = msg.GetBytes();
        if (socket != null && connecting == null)
        {
            socket.Send(data);
        }
        else
        {
            waitSend.Add(data);
        }
    }

    private void Connect()
    {
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.NoDelay = true;
        recvLen = 0;
        connecting = socket.ConnectAsync(DataHelpher.GameIp, DataHelpher.GamePort);
        VelnetraSDK.Self.StartCoroutine(Receive(socket));
    }

    private void Close()
    {
        Debug.LogWarning("game server connection closed");
        socket.Close();
        socket = null;
        connecting = null;
    }

    /// <summary>
    /// Each frame: finishes the connect, then handles every whole frame that has arrived.
    /// </summary>
    private IEnumerator Receive(Socket sock)
    {
        while (sock == socket)
        {
            if (connecting != null)
            {
                if (connecting.IsCompleted)
                {
                    if (connecting.IsFaulted)
                    {
                        Debug.LogError("connect game server err " + connecting.Exception.InnerException.Message);
                        Close();
                        yield break;
                    }
                    connecting = null;
                    foreach (byte[] item in waitSend)
                    {
                        socket.Send(item);
                    }
                    waitSend.Clear();
                }
            }
            else
            {
                while (socket != null && socket.Available > 0)
                {
                    if (recvLen == recvBuf.Length)
                    {
                        Array.Resize(ref recvBuf, recvBuf.Length * 2);
                    }
                    recvLen += socket.Receive(recvBuf, recvLen, recvBuf.Length - recvLen, SocketFlags.None);
                    ReadFrames();
                }
                if (socket != null && socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
                {
                    Close();
                    yield break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Handles each whole frame in the buffer and keeps a part frame for the next read.
    /// </summary>
    private void ReadFrames()
    {
        int pos = 0;
        while (recvLen - pos >= MessageDate.HeadSize && recvLen - pos >= MessageDate.FrameLength(recvBuf, pos))
        {
            int len = MessageDate.FrameLength(recvBuf, pos);
            byte[] frame = new byte[len];
            Array.Copy(recvBuf, pos, frame, 0, len);
            pos += len;
            MessageDate msg = new MessageDate(frame);
            try
            {
                OnMessage(msg);
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("deal msg {0} err {1}", msg.Name, ex));
            }
        }
        Array.Copy(recvBuf, pos, recvBuf, 0, recvLen - pos);
        recvLen -= pos;
    }
    #endregion

    #region 发送
    /// <summary>
    /// 1_1: the phone and package: uuid, mach, version code, package name, apk id, sp, qd.
    /// </summary>
    public void SendPhoneInit()
    {
        MessageDate msg = NewMsg(1, 1);
        msg.WriteString(GlobalData.Self.UUID);
        msg.WriteInt32(GlobalData.Self.Mach);
        msg.WriteString(GlobalData.Self.VersionCode);
        msg.WriteString(GlobalData.Self.PackName);
        msg.WriteString(GlobalData.Self.ApkID);
        msg.WriteString(GlobalData.Self.GameSP);
        msg.WriteString(GlobalData.Self.GameQD);
        Send(msg);
    }

    /// <summary>
    /// 2_1: logs the user in to the game (uid, account, token), opening the connection first.
    /// </summary>
    public void AskLoginGame(GameMsg gameMsg)
    {
        currGameMsg = gameMsg;
        if (socket == null)
        {
            Connect();
        }
        MessageDate msg = NewMsg(2, 1);
        msg.WriteInt32(GlobalData.Self.LoginUserInfo.uid);
        msg.WriteString(GlobalData.Self.LoginUserInfo.account);
        msg.WriteString(GlobalData.Self.LoginUserInfo.token);
        Send(msg);
    }

    /// <summary>
    /// 2_11: asks the details of the player in a seat.
    /// </summary>
    public void send_2_11(sbyte site)
    {
        MessageDate msg = NewMsg(2, 11);
        msg.WriteSByte(site);
        Send(msg);
    }

    /// <summary>
    /// 3_33: leaves the room.
    /// </summary>
    public void send_3_33(int bfid, int type)
    {
        MessageDate msg = NewMsg(3, 33);
        msg.WriteInt32(bfid);
        msg.WriteSByte((sbyte)type);
        Send(msg);
    }

    /// <summary>
    /// 3_34: sits down in a seat of the room.
    /// </summary>
    public void send_3_34(int bfid, int bfidx, int site)
    {
        MessageDate msg = NewMsg(3, 34);
        msg.WriteInt32(bfid);
        msg.WriteInt32(bfidx);
        msg.WriteSByte((sbyte)site);
        Send(msg);
    }

    /// <summary>
    /// 3_40: the dissolve vote: opt 0 asks, 1 agrees, 2 refuses.
    /// </summary>
    public void send_3_40(int opt, int bfid, int bfidx, sbyte site)
    {
        MessageDate msg = NewMsg(3, 40);
        msg.WriteSByte((sbyte)opt);
        msg.WriteInt32(bfid);
        msg.WriteInt32(bfidx);
        msg.WriteSByte(site);
        Send(msg);
    }

    /// <summary>
    /// Posts a bug report to the operator with the common form's fields.
    /// </summary>
    public void httpSendBug(BugData bug)
    {
        Dictionary<string, string> form = HttpHelper.Self.GetCommonForm(9, bug.id);
        form.Add("id", bug.id.ToString());
        form.Add("des", bug.des);
        form.Add("url", bug.url);
        form.Add("ret", bug.ret);
        HttpHelper.Self.GetHttpCmd(BugURL, "bug", form, null, true);
    }

    public static MessageDate NewMsg(int main, int sub)
    {
        MessageDate msg = new MessageDate();
        msg.InitMessageHead(main, sub, 256, 0, 0);
        return msg;
    }
    #endregion

    #region 接收
    private void OnMessage(MessageDate msg)
    {
        switch (msg.Name)
        {
            case "1_2":
                Ui_game_Main.ShowNotice(msg.ReadString());
                break;
            case "2_1":
                Msg_2_1(msg);
                break;
            case "2_11":
                Msg_2_11(msg);
                break;
            case "3_31":
                Msg_3_31(msg);
                break;
            case "3_33":
                GlobalData.Self.currBF_id = 0;
                DeskHelper.Self.Init();
                GlobalData.Self.SendOutRoom(msg.ReadInt32());
                break;
            case "3_34":
                Msg_3_34(msg);
                break;
            case "3_35":
                DeskHelper.Self.OutDesk(msg.ReadSByte());
                break;
            case "3_36":
                DeskHelper.Self.SetReadyState(msg.ReadSByte(), (ReadyState)msg.ReadSByte());
                break;
            case "3_37":
                DeskHelper.Self.SetNetState(msg.ReadSByte(), msg.ReadSByte() == 1);
                break;
            case "3_38":
                DeskHelper.Self.SetJifen(msg.ReadSByte(), msg.ReadInt32());
                break;
            case "3_39":
                GlobalData.Self.SendOverRoom(new Msg_3_39() { flag = msg.ReadSByte(), desc = msg.ReadString() });
                break;
            case "3_40":
                Msg_3_40(msg);
                break;
            case "3_41":
                Msg_3_41(msg);
                break;
            default:
                if (msg.MainID == 4 && currGameMsg != null)
                {
                    currGameMsg.OnMessage(msg);
                }
                else
                {
                    Debug.LogWarning("unknown msg " + msg.Name);
                }
                break;
        }
    }

    /// <summary>
    /// The login's answer: val (1 logged in), my uid (a guest gets one here), nick, avatar, ip
    /// and the server's time. Logged in, the user is stored and the hall shown in place of the
    /// login screen; else the login screen comes back.
    /// </summary>
    private void Msg_2_1(MessageDate msg)
    {
        int val = msg.ReadInt32();
        LocalUserInfo login = GlobalData.Self.LoginUserInfo;
        login.uid = msg.ReadInt32();
        login.nick = msg.ReadString();
        login.thead = msg.ReadString();
        GameUserInfo user = GlobalData.Self.GetGameUser(login.uid);
        user.nick = login.nick;
        user.thead = login.thead;
        user.ip = msg.ReadInt32();
        GlobalData.Self.ServerTimeOffset = msg.ReadInt64() - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        GlobalData.Self.SendLogin(val);
        if (val == 1)
        {
            StreamHelper.Self.SaveUserInfo(login);
            Ui_hall_Login.StaticHide();
            Ui_hall_main.Self.Show();
        }
        else
        {
            Ui_hall_Login.Self.Show(GlobalData.Self.HaveWeixin ? 1 : 2);
        }
    }

    /// <summary>
    /// A seated player's details: site, uid, nick, avatar, sex (1 man), ip, score, ready state,
    /// online.
    /// </summary>
    private void Msg_2_11(MessageDate msg)
    {
        sbyte site = msg.ReadSByte();
        GameUserInfo user = GlobalData.Self.GetGameUser(msg.ReadInt32());
        user.nick = msg.ReadString();
        user.thead = msg.ReadString();
        user.tsex = msg.ReadSByte();
        user.ip = msg.ReadInt32();
        int jifen = msg.ReadInt32();
        user.readyState = (ReadyState)msg.ReadSByte();
        user.online = msg.ReadSByte() == 1;
        user.site = site;
        DeskHelper.Self.PlayerArr[site] = user;
        DeskHelper.Self.SetJifen(site, jifen);
    }

    /// <summary>
    /// Entering a room: the room (bfid, bfidx, bfpwd, dijin, currju, maxju, rule1, fangzb) and
    /// the seat to watch from; the hall's forms make way for the table. Its players follow as
    /// 3_34.
    /// </summary>
    private void Msg_3_31(MessageDate msg)
    {
        BF_Room room = new BF_Room();
        room.bfid = msg.ReadInt32();
        room.bfidx = msg.ReadInt32();
        room.bfpwd = msg.ReadInt32();
        room.dijin = msg.ReadInt32();
        room.currju = msg.ReadInt32();
        room.maxju = msg.ReadInt32();
        room.rule1 = msg.ReadInt32();
        room.fangzb = msg.ReadInt32();
        DeskHelper.Self.Init();
        DeskHelper.Self.CurrViewSite = msg.ReadSByte();
        GlobalData.Self.CurrBf_Room = room;
        GlobalData.Self.currBF_id = room.bfid;
        Ui_hall_JoinRoom.StaticHide();
        Ui_hall_main.StaticHide();
        Ui_hall_Record.StaticHide();
        Ui_hall_RecordDetails.StaticHide();
        GlobalData.Self.SendEnterRoom(room.bfid);
    }

    /// <summary>
    /// A seat: ret 0 the player uid sat down in site; else the seat was refused with text.
    /// </summary>
    private void Msg_3_34(MessageDate msg)
    {
        sbyte ret = msg.ReadSByte();
        sbyte site = msg.ReadSByte();
        int uid = msg.ReadInt32();
        string text = msg.ReadString();
        if (ret == 0)
        {
            DeskHelper.Self.InDesk(site, GlobalData.Self.GetGameUser(uid));
        }
        else
        {
            GlobalData.Self.SendIndeskErr(text);
        }
    }

    /// <summary>
    /// The dissolve vote: opt, resite, optSite, time, each seat's state.
    /// </summary>
    private void Msg_3_40(MessageDate msg)
    {
        Msg_3_40 data = new Msg_3_40();
        data.opt = msg.ReadSByte();
        data.resite = msg.ReadSByte();
        data.optSite = msg.ReadSByte();
        data.time = msg.ReadInt32();
        for (int i = 0; i < 4; i++)
        {
            data.stateArr[i] = msg.ReadSByte();
        }
        GlobalData.Self.SendOverRoomRequest(data);
    }

    /// <summary>
    /// A room's record: bfid, bfpwd, dijin (Int16), rule1, currju, host's nick, paytype; a count
    /// of players, each uid, nick, avatar, sex, site, score and hand bytes (user_Record.paiData);
    /// a count of rounds, each its number and replay bytes. It replaces that room's record.
    /// </summary>
    private void Msg_3_41(MessageDate msg)
    {
        BF_Record rec = new BF_Record();
        rec.bfid = msg.ReadInt32();
        rec.bfpwd = msg.ReadInt32();
        rec.dijin = msg.ReadInt16();
        rec.rule1 = msg.ReadInt32();
        rec.currju = msg.ReadInt32();
        rec.hostnick = msg.ReadString();
        rec.paytype = msg.ReadSByte();
        sbyte count = msg.ReadSByte();
        for (int i = 0; i < count; i++)
        {
            user_Record user = new user_Record();
            user.uid = msg.ReadInt32();
            user.nick = msg.ReadString();
            user.thead = msg.ReadString();
            user.tsex = msg.ReadSByte();
            user.site = msg.ReadSByte();
            user.jifen = msg.ReadInt32();
            user.paiData = msg.ReadBytes();
            rec.uarr[user.uid.ToString()] = user;
        }
        count = msg.ReadSByte();
        for (int i = 0; i < count; i++)
        {
            int ju = msg.ReadInt32();
            rec.replayData[ju] = msg.ReadBytes();
        }
        GlobalData.Self.CurrRecordArr.arr[rec.bfid.ToString()] = rec;
    }
    #endregion
}
