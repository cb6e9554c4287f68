using System.Collections.Generic;
using System.Linq;
using torvalia;
using TW_Frame;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules: the winning hand and the waits (Hupai, _MJHelper), what _AiPlayer offers.
/// </summary>
public class RulesTests
{
    static sbyte[] Count(params int[] vals)
    {
        sbyte[] c = new sbyte[46];
        foreach (int v in vals)
        {
            c[v]++;
        }
        return c;
    }

    static List<sbyte> Ting(params int[] vals)
    {
        return _MJHelper.Self.GetTingList(Count(vals));
    }

    static List<sbyte> L(params int[] vals)
    {
        return vals.Select(v => (sbyte)v).ToList();
    }

    [Fact]
    public void WaitsAndWinsWithoutWilds()
    {
        DeskData.Self.Init();
        // Nine gates waits on every character.
        Assert.Equal(L(1, 2, 3, 4, 5, 6, 7, 8, 9), Ting(1, 1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, 9));
        // Two-sided wait; honours make no runs.
        Assert.Equal(L(14, 17), Ting(15, 16, 21, 22, 23, 31, 31, 31, 41, 41, 5, 5, 5));
        // Seven pairs, and four of a tile as two of its pairs.
        Assert.Equal(L(43), Ting(1, 1, 4, 4, 12, 12, 19, 19, 25, 25, 37, 37, 43));
        Assert.Equal(L(9), Ting(2, 2, 2, 2, 5, 5, 14, 14, 26, 26, 35, 35, 9));
        // Not waiting.
        Assert.Empty(Ting(1, 4, 7, 11, 14, 17, 21, 24, 27, 31, 33, 35, 37));
        // A tile all four of which are in the hand is not waited on.
        Assert.Empty(Ting(1, 1, 1, 1, 11, 12, 13, 21, 22, 23, 31, 31, 31));
        // Hands with melds: 3n+2 tiles.
        Assert.True(Hupai.IsHu(Count(7, 8, 9, 33, 33), null));
        Assert.False(Hupai.IsHu(Count(7, 8, 9, 33, 35), null));
        Assert.False(Hupai.IsHu(Count(7, 8, 9, 33), null));
    }

    [Fact]
    public void WildTilesStandForAnyTile()
    {
        DeskData.Self.Init();
        DeskData.Self.LaiziArr.Add(45);
        // A pair waiting with two wilds in hand: any tile completes it.
        Assert.Equal(34, Ting(1, 2, 3, 11, 12, 13, 21, 22, 23, 31, 31, 45, 45).Count);
        // A wild fills the gap of a run and ends the hand at 8-9.
        Assert.True(Hupai.IsHu(Count(8, 9, 45, 1, 1), DeskData.Self.LaiziArr));
        Assert.True(Hupai.IsHu(Count(8, 9, 31, 1, 1), L(31)));
        Assert.False(Hupai.IsHu(Count(8, 9, 31, 1, 1), DeskData.Self.LaiziArr));
        // Honours make no runs, even with a wild.
        Assert.False(Hupai.IsHu(Count(31, 33, 45, 1, 1), DeskData.Self.LaiziArr));
        // Seven pairs with a wild pairing the single tile.
        Assert.True(Hupai.IsHu(Count(1, 1, 4, 4, 12, 12, 19, 19, 25, 25, 37, 37, 43, 45), DeskData.Self.LaiziArr));
        // Without the wild this hand waits only on 3 and 6.
        DeskData.Self.LaiziArr.Clear();
        Assert.Equal(L(3, 6), Ting(4, 5, 11, 12, 13, 21, 22, 23, 33, 33, 33, 41, 41));
        DeskData.Self.LaiziArr.Add(41);
        Assert.Equal(34, Ting(4, 5, 11, 12, 13, 21, 22, 23, 33, 33, 33, 41, 41).Count);
    }

    static _AiPlayer Player(sbyte site, params int[] hand)
    {
        DeskData.Self.Init();
        _AiPlayer ai = new _AiPlayer(site);
        ai.ReFapai(L(hand));
        return ai;
    }

    static string Offers(_AiPlayer ai)
    {
        return string.Join(" ", ai.AllCanOper.Select(o => o.PaiOper + ":" + o.PaiVal));
    }

    static void Play(_AiPlayer ai, sbyte site, _PaiOper oper, sbyte pai)
    {
        DeskData.Self.CurrPlayerSite = site;
        DeskData.Self.CurrOper = oper;
        DeskData.Self.CurrPaiVal = pai;
        ai.Oper();
    }

    [Fact]
    public void PengAndMingGangOnAnothersDiscard()
    {
        _AiPlayer ai = Player(1, 5, 5, 5, 9, 9, 11, 12, 13, 21, 22, 23, 31, 35);
        Play(ai, 0, _PaiOper.CHUPAI, 5);
        ai.CheckOperOther(5);
        Assert.Equal("MGANG:5 PENG:5", Offers(ai));
        Assert.False(ai.CanChuPai);
        ai.CheckOperOther(9);
        Assert.Equal("PENG:9", Offers(ai));
        ai.CheckOperOther(31);
        Assert.Equal("", Offers(ai));

        // A tile passed on this round is not offered again.
        DeskData.Self.CantPengArr.Add(9);
        ai.CheckOperOther(9);
        Assert.Equal("", Offers(ai));

        // Ting: no peng (a gang is still offered).
        DeskData.Self.isTingpai[1] = true;
        ai.CheckOperOther(5);
        Assert.Equal("MGANG:5", Offers(ai));

        // Taking the peng: two tiles leave my hand, three show on the table.
        DeskData.Self.isTingpai[1] = false;
        DeskData.Self.CantPengArr.Clear();
        Play(ai, 2, _PaiOper.CHUPAI, 9);
        ai.CheckOperOther(9);
        Assert.Equal("PENG:9", Offers(ai));
        Play(ai, 1, _PaiOper.PENG, 9);
        Assert.Equal(0, ai.HandsPai[9]);
        Assert.Equal(3, DeskData.Self.CurrDeskShow[9]);
        Assert.Equal("", Offers(ai));
    }

    [Fact]
    public void GangsOnMyOwnTurn()
    {
        _AiPlayer ai = Player(2, 3, 3, 3, 7, 7, 16, 16, 16, 16, 24, 25, 33, 41);
        Play(ai, 0, _PaiOper.CHUPAI, 7);
        Play(ai, 2, _PaiOper.PENG, 7);
        ai.QiPai(2, 3);
        ai.CheckOperSelf(3);
        Assert.True(ai.CanChuPai);
        Assert.Equal("AGANG:3 AGANG:16", Offers(ai));

        // The fourth of my peng: a bu gang.
        Play(ai, 2, _PaiOper.CHUPAI, 41);
        ai.QiPai(0, 0);
        Assert.False(ai.CanChuPai);
        ai.QiPai(2, 7);
        ai.CheckOperSelf(7);
        Assert.Equal("AGANG:3 AGANG:16 BGANG:7", Offers(ai));
        Play(ai, 2, _PaiOper.BGANG, 7);
        Assert.Equal(0, ai.HandsPai[7]);
        ai.CheckOperSelf(0);
        Assert.Equal("AGANG:3 AGANG:16", Offers(ai));

        // Another's bu gang tile may only be won on, never claimed.
        Play(ai, 3, _PaiOper.BGANG, 3);
        ai.CheckOperOther(3);
        Assert.Equal("", Offers(ai));
    }

    [Fact]
    public void TingIsOfferedWithItsDiscards()
    {
        _AiPlayer ai = Player(0, 1, 1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, 9, 31);
        ai.CheckOperSelf(31);
        Assert.Equal("TING:0", Offers(ai));
        Assert.Equal(new sbyte[] { 2, 5, 8, 31 }, DeskData.Self.CanDachuTingDic.Keys.OrderBy(k => k));
        Assert.Equal(L(1, 2, 3, 4, 5, 6, 7, 8, 9), DeskData.Self.CanDachuTingDic[31]);
        Assert.Equal(L(31), DeskData.Self.CanDachuTingDic[2]);

        // No discard leaves a waiting hand: no ting.
        ai = Player(0, 1, 4, 7, 11, 14, 17, 21, 24, 27, 31, 33, 35, 37, 41);
        ai.CheckOperSelf(41);
        Assert.Equal("", Offers(ai));
        Assert.Empty(DeskData.Self.CanDachuTingDic);
    }

    [Fact]
    public void HuOnlyAfterTingOnAWinningDraw()
    {
        _AiPlayer ai = Player(3, 2, 3, 4, 12, 13, 14, 22, 23, 24, 35, 35, 35, 43, 43);
        // Not ting: a winning hand is not offered a win.
        ai.CheckOperSelf(43);
        Assert.DoesNotContain(ai.AllCanOper, o => o.PaiOper == _PaiOper.HU);

        DeskData.Self.isTingpai[3] = true;
        DeskData.Self.CanHuArr = L(35, 43);
        ai.CheckOperSelf(43);
        Assert.Equal("HU:43", Offers(ai));
        // The ting hand is locked: no ting again.
        Assert.Empty(DeskData.Self.CanDachuTingDic);

        ai.CheckOperSelf(2);
        Assert.Equal("", Offers(ai));
    }

    // ---- Claims and ting through the frames: me in seat 2, seat 0 deals ----

    static void Deal(params int[] mine)
    {
        Scene.EnterRoom(601, 1, 0);
        for (sbyte site = 0; site < 4; site++)
        {
            Scene.Seat(site, site == 2 ? Scene.MyUid : 3000 + site, 0, 0);
        }
        GlobalData.Self.settingConfig.chupai = 0;
        MessageDate msg = HallMsg.NewMsg(4, 2);
        msg.WriteSByte(0);
        msg.WriteSByte(2);
        msg.WriteSByte(3);
        msg.WriteSByte(5);
        msg.WriteInt16(53);
        int n = 0;
        for (short i = 0; i < 53; i++)
        {
            // Blocks of four from the dealer, then one each, and the dealer's 14th last.
            sbyte site = (sbyte)(i < 48 ? (i / 4) % 4 : (i == 52 ? 0 : i - 48));
            msg.WriteSByte(site);
            msg.WriteSByte((sbyte)(site == 2 ? mine[n++] : 0));
            msg.WriteInt16(i);
        }
        msg.WriteSByte(0);
        Scene.Push(msg);
        Scene.Step(8);
        Scene.ClearSent();
    }

    static void Qipai(sbyte site, sbyte pai)
    {
        MessageDate msg = HallMsg.NewMsg(4, 4);
        msg.WriteSByte(site);
        msg.WriteByte((byte)_PaiOper.FAPAI_2);
        msg.WriteSByte(pai);
        msg.WriteInt16(60);
        msg.WriteInt32(70);
        Scene.Push(msg);
        Scene.Step(0.2f);
    }

    static void Oper(sbyte site, _PaiOper oper, sbyte pai, sbyte wantOper)
    {
        MessageDate msg = HallMsg.NewMsg(4, 5);
        msg.WriteSByte(site);
        msg.WriteByte((byte)oper);
        msg.WriteSByte(pai);
        msg.WriteInt16(0);
        msg.WriteSByte(wantOper);
        Scene.Push(msg);
        Scene.Step(0.2f);
    }

    /// <summary>
    /// The 4_21 the client sent, as oper:tile.
    /// </summary>
    static string Sent421()
    {
        MessageDate msg = Scene.Sent(4, 21);
        if (msg == null)
        {
            return "none";
        }
        msg.ReadSByte();
        return (_PaiOper)msg.ReadByte() + ":" + msg.ReadSByte();
    }

    static GameObject Panel(string path)
    {
        return Ui_kdd_uiGameOper.Self.TranSelf.FindChild(path).gameObject;
    }

    /// <summary>
    /// The panel's buttons shown: 1 peng, 2 gang, 3 hu, 4 ting, 5 pass.
    /// </summary>
    static string Buttons()
    {
        string ret = string.Empty;
        for (int i = 1; i < 6; i++)
        {
            if (Panel("left/btns/Grid/" + i).activeSelf)
            {
                ret += i;
            }
        }
        return ret;
    }

    static void Click(string path)
    {
        Panel(path).SendMessage("OnClick");
        Scene.Step(0.1f);
    }

    [Fact]
    public void ClaimsOnTheOthersDiscards()
    {
        Deal(3, 3, 3, 16, 16, 16, 16, 5, 5, 22, 27, 35, 41);

        // Two of it in hand: peng and pass; the pass records the tile.
        Oper(0, _PaiOper.CHUPAI, 5, 0);
        Assert.Equal("15", Buttons());
        Click("left/btns/Grid/5");
        Assert.Equal("GUO:0", Sent421());
        Assert.Contains((sbyte)5, DeskData.Self.CantPengArr);

        // Passed on this round: nothing offered, and the pass goes by itself.
        Oper(1, _PaiOper.CHUPAI, 5, 0);
        Assert.Equal("", Buttons());
        Assert.Equal("GUO:0", Sent421());

        // Three of it: gang, peng and pass; peng is sent.
        Oper(3, _PaiOper.CHUPAI, 3, 0);
        Assert.Equal("125", Buttons());
        Click("left/btns/Grid/1");
        Assert.Equal("PENG:3", Sent421());

        // My draw, two an gangs: the pick panel, and the one picked is sent.
        Qipai(2, 3);
        Assert.Empty(DeskData.Self.CantPengArr);
        Assert.Equal("25", Buttons());
        Click("left/btns/Grid/2");
        Assert.True(Panel("bottom/operpais").activeSelf);
        Assert.Equal("5", Buttons());
        Assert.Equal("none", Sent421());
        Click("bottom/operpais/anchor/root/4");
        Assert.Equal("AGANG:16", Sent421());
    }

    [Fact]
    public void TingThenAutoDiscardAndAutoWin()
    {
        Deal(2, 3, 4, 12, 13, 14, 22, 23, 24, 35, 35, 41, 43);

        // A discard (41) leaves a waiting hand: ting and pass.
        Qipai(2, 43);
        Assert.Equal("45", Buttons());
        Click("left/btns/Grid/4");
        GlobalData.Self.settingConfig.chupai = 1;
        _HandsPai.Self.FindPai(41, 2).gameObject.SendMessage("OnMouseUpAsButton");
        Assert.Equal("TING:41", Sent421());
        Oper(2, _PaiOper.TING, 41, 15);
        Assert.True(DeskData.Self.isTingpai[2]);
        Assert.Equal(L(35, 43), DeskData.Self.CanHuArr);

        // A win on another's tile asks the server (4_22); refused, it is withdrawn and a pass sent.
        Oper(1, _PaiOper.CHUPAI, 35, 0);
        MessageDate ask = Scene.Sent(4, 22);
        Assert.Equal(35, ask.ReadSByte());
        Scene.Step(0.3f);
        Assert.Equal("", Buttons());
        Assert.Equal("none", Sent421());
        MessageDate msg = HallMsg.NewMsg(4, 22);
        msg.WriteSByte(0);
        msg.WriteInt64(0);
        msg.WriteInt64(0);
        msg.WriteInt64(0);
        Scene.Push(msg);
        Scene.Step(0.2f);
        Assert.False(DeskData.Self.IsAskingServerHu);
        Assert.Equal("", Buttons());
        Assert.Equal("GUO:0", Sent421());

        // Once ting, my draw is discarded by itself on the next tick...
        Qipai(2, 7);
        Assert.Equal("", Buttons());
        Scene.Step(1.2f);
        Assert.Equal("CHUPAI:7", Sent421());
        Oper(2, _PaiOper.CHUPAI, 7, 15);

        // ...and a winning draw is won by itself.
        Qipai(2, 43);
        Scene.Step(1.2f);
        Assert.Equal("HU:43", Sent421());
    }
}
