using System.Collections.Generic;
using UnityEngine;
using torvalia;

/// <summary>
/// The table's messages (main 4) over HallMsg's connection; the server's go to
/// VelnetraSDK.Self.CurrGameSDK.
/// </summary>
public class GameMsg
{
    private GameMsg()
    {
    }
    private static GameMsg self = null;
    public static GameMsg Self
    {
        get
        {
            if (self == null)
            {
                self = new GameMsg();
            }
            return self;
        }
    }

    #region 发送
    /// <summary>
    /// 4_1: ready (1) for the next round, or not (0).
    /// </summary>
    public void SendMsg_4_1(bool ready)
    {
        MessageDate msg = HallMsg.NewMsg(4, 1);
        msg.WriteSByte((sbyte)(ready ? 1 : 0));
        HallMsg.Self.Send(msg);
    }

    /// <summary>
    /// 4_10: the deal is shown; no body.
    /// </summary>
    public void SendMsg_4_10()
    {
        HallMsg.Self.Send(HallMsg.NewMsg(4, 10));
    }

    /// <summary>
    /// 4_21: my operation: site, oper, tile, hold.
    /// </summary>
    public void SendMsg_4_21(_PlayerOper oper)
    {
        MessageDate msg = HallMsg.NewMsg(4, 21);
        msg.WriteSByte(oper.Psite);
        msg.WriteByte((byte)oper.PaiOper);
        msg.WriteSByte(oper.PaiVal);
        msg.WriteSByte(oper.Hold);
        HallMsg.Self.Send(msg);
    }

    /// <summary>
    /// 4_22: asks whether I may win on this tile.
    /// </summary>
    public void SendMsg_4_22(sbyte pai)
    {
        MessageDate msg = HallMsg.NewMsg(4, 22);
        msg.WriteSByte(pai);
        HallMsg.Self.Send(msg);
    }
    #endregion

    #region 接收
    public void OnMessage(MessageDate msg)
    {
        IGameSDK game = VelnetraSDK.Self.CurrGameSDK;
        switch (msg.SubID)
        {
            case 1:
                GlobalData.Self.SendNextBegin(msg.ReadInt32());
                break;
            case 2:
                Msg_4_2(msg, game);
                break;
            case 3:
                {
                    int dijin = msg.ReadInt32();
                    int currJu = msg.ReadInt32();
                    game.G_SetDiJin(dijin, currJu, ReadInt32Arr(msg));
                }
                break;
            case 4:
                game.G_Qipai(msg.ReadSByte(), (_PaiOper)msg.ReadByte(), msg.ReadSByte(), msg.ReadInt16(), msg.ReadInt32());
                break;
            case 5:
                game.G_Oper(msg.ReadSByte(), (_PaiOper)msg.ReadByte(), msg.ReadSByte(), msg.ReadInt16(), msg.ReadSByte());
                break;
            case 6:
                Msg_4_6(msg, game);
                break;
            case 7:
                {
                    suanfenData data = new suanfenData();
                    data.defen = ReadInt32Arr(msg);
                    data.change = ReadInt32Arr(msg);
                    game.G_Piaofen(data);
                }
                break;
            case 8:
                game.G_Huangzhuang(msg.ReadSByte(), msg.ReadSByte());
                break;
            case 9:
                Msg_4_9(msg, game);
                break;
            case 22:
                game.AskHuCallBack(msg.ReadSByte(), msg.ReadInt64(), msg.ReadInt64(), msg.ReadInt64());
                break;
            default:
                Debug.LogWarning("unknown msg " + msg.Name);
                break;
        }
    }

    /// <summary>
    /// A round begins: dealer, dice, the dealt tiles, the wild tile (0 none). Every seat plays.
    /// </summary>
    private void Msg_4_2(MessageDate msg, IGameSDK game)
    {
        sbyte zhuang = msg.ReadSByte();
        List<sbyte> saizi = ReadSByteList(msg);
        List<IndexPai> paiArr = ReadIndexPaiList(msg);
        sbyte lzval = msg.ReadSByte();
        DeskHelper.Self.IsGameBegin = true;
        for (sbyte i = 0; i < 4; i++)
        {
            DeskHelper.Self.SetReadyState(i, ReadyState.begin);
        }
        game.G_Begin(zhuang, saizi.ToArray(), paiArr, lzval);
    }

    /// <summary>
    /// The hand's end: each seat's hand, each seat's last drawn tile, each seat's concealed
    /// gangs, the wall's rest.
    /// </summary>
    private void Msg_4_6(MessageDate msg, IGameSDK game)
    {
        leftPaiData data = new leftPaiData();
        for (int i = 0; i < 4; i++)
        {
            data.handsPai[i] = ReadSByteList(msg);
        }
        for (int i = 0; i < 4; i++)
        {
            data.zimoPai[i] = msg.ReadSByte();
        }
        for (int i = 0; i < 4; i++)
        {
            data.anGangPai[i] = ReadSByteList(msg);
        }
        data.deskPai = ReadIndexPaiList(msg);
        game.G_SetLeft(data);
    }

    /// <summary>
    /// The table on reconnect.
    /// </summary>
    private void Msg_4_9(MessageDate msg, IGameSDK game)
    {
        reConnectData data = new reConnectData();
        data.dijin = msg.ReadInt16();
        data.currju = msg.ReadInt32();
        data.currjifen = ReadInt32Arr(msg);
        data.deskstate = msg.ReadInt32();
        data.zhuangsite = msg.ReadSByte();
        data.saizi = ReadSByteList(msg).ToArray();
        data.cantPengArr = ReadSByteList(msg);
        for (int i = 0; i < 4; i++)
        {
            data.handsArr[i] = ReadSByteList(msg);
        }
        data.leftArr = ReadIndexPaiList(msg);
        short count = msg.ReadInt16();
        for (int i = 0; i < count; i++)
        {
            data.operList.Add(new Reconnect_oper(msg.ReadSByte(), msg.ReadByte(), msg.ReadSByte(), msg.ReadSByte(), msg.ReadSByte(), msg.ReadInt16()));
        }
        data.curropt = msg.ReadInt32();
        game.G_Reconnect(data);
    }

    /// <summary>
    /// Four Int32, one a seat.
    /// </summary>
    private static int[] ReadInt32Arr(MessageDate msg)
    {
        int[] ret = new int[4];
        for (int i = 0; i < 4; i++)
        {
            ret[i] = msg.ReadInt32();
        }
        return ret;
    }

    /// <summary>
    /// An SByte count and that many SByte.
    /// </summary>
    private static List<sbyte> ReadSByteList(MessageDate msg)
    {
        List<sbyte> ret = new List<sbyte>();
        sbyte count = msg.ReadSByte();
        for (int i = 0; i < count; i++)
        {
            ret.Add(msg.ReadSByte());
        }
        return ret;
    }

    /// <summary>
    /// An Int16 count and that many tiles: site, value, Int16 place in the wall.
    /// </summary>
    private static List<IndexPai> ReadIndexPaiList(MessageDate msg)
    {
        List<IndexPai> ret = new List<IndexPai>();
        short count = msg.ReadInt16();
        for (int i = 0; i < count; i++)
        {
            ret.Add(new IndexPai(msg.ReadSByte(), msg.ReadSByte(), msg.ReadInt16()));
        }
        return ret;
    }
    #endregion
}
