using System;
using System.Collections.Generic;
using System.Linq;
using torvalia;
using UnityEngine;
using Xunit;

/// <summary>
/// The table through GameSDK as the message handlers call it; the tiles are read from their
/// rows under GameRunObj, the frames sent from the stand-in game server.
/// </summary>
public class TableTests
{
    /// <summary>
    /// Used by G_Begin, by the reconnect data and, as bytes 3 and 5, in the replay record; with
    /// dealer 0 the deal test expects wall slots 77 to 129 to be taken.
    /// </summary>
    static readonly sbyte[] Dice = { 3, 5 };

    /// <summary>
    /// A room with four players, me in mySite (-1: I only watch).
    /// </summary>
    static void Table(sbyte mySite)
    {
        // Logs in if needed and enters room 601; the seating below gives mySite the client's own
        // uid, and with -1 no seat matches, so all four are others with uid 3000+site and score
        // 100.
        Scene.EnterRoom(601, 1, 0);
        for (sbyte site = 0; site < 4; site++)
        {
            Scene.Seat(site, site == mySite ? GlobalData.Self.MyUID : 3000 + site, 0, 100);
        }
        GlobalData.Self.settingConfig.chupai = 0;
        // Drops the frames sent while entering and seating, so a later Scene.Sent only finds
        // frames caused by the test itself.
        Scene.ClearSent();
    }

    /// <summary>
    /// The seat of the i-th of the 53 dealt tiles: three rounds of four a seat from the dealer,
    /// then one a seat, then the dealer's 14th.
    /// </summary>
    static sbyte DealSite(sbyte zhuang, int i)
    {
        // For i below 48, i/4 runs 0..11, giving each seat three blocks of four; 48..51 give one
        // each and 52 goes back to the dealer, who ends with 14. Example with zhuang 3: i=5 gives
        // (3+1)%4=0, i=50 gives (3+2)%4=1, i=52 gives (3+4)%4=3.
        return (sbyte)((zhuang + (i < 48 ? i / 4 : i - 48)) % 4);
    }

    /// <summary>
    /// The deal, in the wall's draw order: mine in the order given, the others 1..9.
    /// </summary>
    static List<IndexPai> Deal(sbyte zhuang, sbyte mySite, params sbyte[] mine)
    {
        List<IndexPai> arr = new List<IndexPai>();
        int n = 0;
        for (int i = 0; i < 53; i++)
        {
            sbyte site = DealSite(zhuang, i);
            arr.Add(new IndexPai(site, site == mySite ? mine[n++] : (sbyte)(i % 9 + 1), (short)i));
        }
        return arr;
    }

    /// <summary>
    /// Fourteen tiles: a non-dealer takes the first 13, and only the dealer also gets 45.
    /// </summary>
    static readonly sbyte[] MyDeal = { 43, 5, 21, 11, 35, 1, 29, 19, 31, 7, 23, 13, 41, 45 };

    static void Begin(sbyte zhuang, sbyte mySite)
    {
        GameSDK.Self.G_Begin(zhuang, Dice, Deal(zhuang, mySite, MyDeal), 0);
        // Nine seconds of frames let the deal finish before the test reads the rows.
        Scene.Step(9f);
    }

    /// <summary>
    /// The shown tiles of a row under root/keyPoint (e.g. "tHands0"), left to right.
    /// </summary>
    static List<Majiang> Row(string name)
    {
        Transform t = GameRunObj.Self.TranSelf.Find("root/keyPoint/" + name);
        List<Majiang> list = new List<Majiang>();
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                list.Add(t.GetChild(i).gameObject.GetComponent<Majiang>());
            }
        }
        // Only active children count, and sorting by local x gives the order in which the row
        // shows its tiles.
        return list.OrderBy(m => m.transform.localPosition.x).ToList();
    }

    static List<int> Vals(List<Majiang> row)
    {
        // Sorted ascending, so a comparison ignores where each tile sits in the row.
        return row.Select(m => (int)m.PaiVal).OrderBy(v => v).ToList();
    }

    static bool Until(Func<bool> done, float seconds)
    {
        // Runs at most seconds/Dt frames, e.g. 12f gives 240 frames, and stops as soon as done
        // holds; the final check makes a timeout return false.
        for (float t = 0; t < seconds && !done(); t += Scene.Dt)
        {
            Scene.Step(Scene.Dt);
        }
        return done();
    }

    static bool Active(string path)
    {
        return GameRunObj.Self.TranSelf.Find(path).gameObject.activeSelf;
    }

    [Fact]
    public void DealTakesTheWallInOrderSortsMyHandAndSays4_10()
    {
        Table(0);
        GameSDK.Self.G_Begin(0, Dice, Deal(0, 0, MyDeal), 0);
        // The sum reaches 53 once every dealt tile is shown in some hand row.
        Assert.True(Until(() => Enumerable.Range(0, 4).Sum(s => Row("tHands" + s).Count) == 53, 9f));

        // dealer 0, dice 3 and 5: the wall is drawn from tile 129 down
        List<int> taken = new List<int>();
        // The 136 wall slots are four sides of 34: k/34 picks tDesk0..3 and k%34 the child under
        // its kp; a hidden child counts as taken.
        for (int k = 0; k < 136; k++)
        {
            Transform kp = GameRunObj.Self.TranSelf.Find("root/desk/ani1/tDesk" + k / 34 + "/kp");
            if (!kp.GetChild(k % 34).gameObject.activeSelf)
            {
                taken.Add(k);
            }
        }
        Assert.Equal(Enumerable.Range(77, 53), taken);
        // each side's wall is centred on its key point
        Transform side1 = GameRunObj.Self.TranSelf.Find("root/desk/ani1/tDesk1/kp");
        // The first and last slots' x summing to zero, to three places, means the side is
        // symmetric about kp.
        Assert.Equal(0f, side1.GetChild(0).localPosition.x + side1.GetChild(33).localPosition.x, 3);
        // The 4_10 frame is not sent yet; it only appears after the further 1.5 seconds below.
        Assert.Null(Scene.Sent(4, 10, 0.1));

        Scene.Step(1.5f);
        // Seat 0 is the dealer here and so holds the 14th tile.
        Assert.Equal(new int[] { 14, 13, 13, 13 }, Enumerable.Range(0, 4).Select(s => Row("tHands" + s).Count));
        // characters, bamboo, dots, winds, dragons from left to right
        Assert.Equal(MyDeal.Select(v => (int)v).OrderBy(v => v), Row("tHands0").Select(m => (int)m.PaiVal));
        Assert.NotNull(Scene.Sent(4, 10));
    }

    [Fact]
    public void SpectatorsDealSendsNothing()
    {
        Table(-1);
        Begin(1, -1);
        // Seat 1 deals, so it holds 14, and no 4_10 follows because the client has no seat.
        Assert.Equal(new int[] { 13, 14, 13, 13 }, Enumerable.Range(0, 4).Select(s => Row("tHands" + s).Count));
        Assert.Null(Scene.Sent(4, 10, 0.2));
    }

    [Fact]
    public void MyDrawIsSelectedThenDiscardedOnlyOnMyTurn()
    {
        Table(0);
        Begin(3, 0);
        Scene.ClearSent();
        // Before my turn two taps neither discard nor send: the tile stays visible and no 4_21
        // arrives.
        Majiang early = Row("tHands0")[0];
        early.gameObject.SendMessage("OnMouseUpAsButton");
        early.gameObject.SendMessage("OnMouseUpAsButton");
        Assert.True(early.Visible);
        Assert.Null(Scene.Sent(4, 21, 0.2));

        // Seat 3 deals, so its discard of 9 takes its hand from 14 to 13 and puts the tile in
        // tDachu3.
        GameSDK.Self.G_Oper(3, _PaiOper.CHUPAI, 9, 0, 15);
        Assert.Equal(new List<int> { 9 }, Vals(Row("tDachu3")));
        Assert.Equal(13, Row("tHands3").Count);

        GameSDK.Self.G_Qipai(0, _PaiOper.FAPAI_2, 25, 53, 82);
        Scene.Step(0.2f);
        Assert.Equal(25, _HandsPai.Self.MyLastPaiVal);
        // The drawn tile is the rightmost in the row, since Row orders by x.
        Majiang drawn = Row("tHands0").Last();
        Assert.Equal(25, drawn.PaiVal);

        // The first tap only selects; the second sends 4_21 as seat, oper byte and tile, and moves
        // the tile into tDachu0.
        drawn.gameObject.SendMessage("OnMouseUpAsButton");
        Assert.True(drawn.IsSelected);
        Assert.Null(Scene.Sent(4, 21, 0.2));
        drawn.gameObject.SendMessage("OnMouseUpAsButton");
        MessageDate msg = Scene.Sent(4, 21);
        Assert.NotNull(msg);
        msg.ReadSByte();
        Assert.Equal((byte)_PaiOper.CHUPAI, msg.ReadByte());
        Assert.Equal(25, msg.ReadSByte());
        Assert.False(drawn.Visible);
        Assert.Equal(new List<int> { 25 }, Vals(Row("tDachu0")));
        // Back to 13 after drawing to 14 and discarding.
        Assert.Equal(13, Row("tHands0").Count);
    }

    [Fact]
    public void OthersDiscardAfterPengLeavesFromATileItHeld()
    {
        Table(0);
        Begin(0, 0);
        // Seat 1 starts with 13; the peng moves two of its tiles into tCpg1 with the claimed one,
        // leaving 11.
        GameSDK.Self.G_Oper(1, _PaiOper.PENG, 9, 0, 15);
        Scene.Step(0.5f);
        Assert.Equal(new List<int> { 9, 9, 9 }, Vals(Row("tCpg1")));
        List<Majiang> before = Row("tHands1");
        Assert.Equal(11, before.Count);

        GameSDK.Self.G_Oper(1, _PaiOper.CHUPAI, 7, 0, 15);
        // Exactly one of the earlier hand tiles is hidden, and the discard's flight starts 0.5
        // above that tile.
        Majiang gone = Assert.Single(before, m => !m.Visible);
        Assert.Equal(gone.transform.position + new Vector3(0, 0.5f, 0), _PaiArr.PosDachuFrom);
    }

    [Fact]
    public void EndOfHandShowsHandsWallScoresNoWinnerAndNextRoundSends4_1()
    {
        Table(0);
        Begin(0, 0);
        leftPaiData left = new leftPaiData();
        for (int s = 1; s < 4; s++)
        {
            // Seat s gets s*10 + (i%9+1): for seat 2 that is 21..29 and then 21..24.
            left.handsPai[s] = Enumerable.Range(0, 13).Select(i => (sbyte)(s * 10 + i % 9 + 1)).ToList();
        }
        List<int> rest = new List<int> { 2, 12, 22, 31, 41, 45 };
        for (int i = 0; i < rest.Count; i++)
        {
            // Site -1 marks these as wall tiles, given indices from 60 up.
            left.deskPai.Add(new IndexPai(-1, (sbyte)rest[i], (short)(60 + i)));
        }
        List<int> hand2 = left.handsPai[2].Select(v => (int)v).OrderBy(v => v).ToList();
        GameSDK.Self.G_SetLeft(left);
        GlobalData.Self.SendNextBegin(0);
        Scene.Step(3f);
        Assert.Equal(hand2, Vals(Row("tHands2")));
        // The wall's leftover tiles turn up spread over the four discard rows, so they are
        // gathered and sorted before the comparison.
        Assert.Equal(rest, Enumerable.Range(0, 4).SelectMany(s => Row("tDachu" + s)).Select(m => (int)m.PaiVal).OrderBy(v => v));

        suanfenData fen = new suanfenData() { defen = new int[] { 108, 96, 100, 96 }, change = new int[] { 8, -4, 0, -4 } };
        UILabel score1 = Ui_kdd_user.Self.TranSelf.FindChild("root/user1/score").GetComponent<UILabel>();
        GameSDK.Self.G_Piaofen(fen);
        Scene.Step(1f);
        // One second in, seat 1 still shows its seated score of 100; after 2.2 seconds it shows
        // defen 96, and seat 0's piaofen label shows its change as +8.
        Assert.Equal("100", score1.text);
        Scene.Step(1.2f);
        Assert.Equal("96", score1.text);
        Assert.Equal("+8", Ui_kdd_user.Self.TranSelf.FindChild("root/user0/piaofen").GetComponent<UILabel>().text);

        GameSDK.Self.G_Huangzhuang(2, 0);
        Assert.True(Active("root/keyPoint/tEffect0/Huang"));

        // Cleared just before the click, so the 4_1 found can only come from the next-round
        // button.
        Scene.ClearSent();
        GameObject next = Ui_game_Main.Self.TranSelf.FindChild("root/bottomRightAnchor/sp_next").gameObject;
        Assert.True(next.activeSelf);
        next.SendMessage("OnClick");
        Assert.NotNull(Scene.Sent(4, 1));
    }

    static Reconnect_oper Op(int site, _PaiOper oper, int val, int index = -1)
    {
        // Draw entries pass the wall index of the tile taken; other entries keep the default -1.
        return new Reconnect_oper((sbyte)site, (byte)oper, (sbyte)val, 0, 0, (short)index);
    }

    [Fact]
    public void ReconnectRestoresTableAndOffersMyWin()
    {
        Table(0);
        reConnectData data = new reConnectData() { dijin = 2, currju = 3, deskstate = 20, zhuangsite = 0, curropt = 1 };
        data.currjifen = new int[] { 110, 90, 100, 100 };
        data.saizi = Dice;
        // After the ting this draw of 29 makes a winning hand: runs 1-2-3, 4-5-6, 11-13 and 21-23
        // plus a pair of 29s, so the hu button (3) must show.
        sbyte[] mine = { 1, 2, 3, 4, 5, 6, 11, 12, 13, 21, 22, 23, 29, 29 };
        data.handsArr[0] = mine.ToList();
        // Seat 1 begins with 13. The peng leaves 11 and discarding 33 leaves 10. Drawing 41 and
        // discarding it brings it back to 10.
        data.handsArr[1] = Enumerable.Repeat((sbyte)1, 10).ToList();
        data.handsArr[2] = Enumerable.Repeat((sbyte)1, 13).ToList();
        data.handsArr[3] = Enumerable.Repeat((sbyte)1, 13).ToList();
        // Seventy tiles still in the wall, with indices from 58.
        for (int i = 0; i < 70; i++)
        {
            data.leftArr.Add(new IndexPai(-1, 1, (short)(58 + i)));
        }
        data.operList.AddRange(new Reconnect_oper[] {
            Op(0, _PaiOper.CHUPAI, 35), Op(1, _PaiOper.PENG, 35), Op(1, _PaiOper.CHUPAI, 33),
            Op(2, _PaiOper.FAPAI_2, 7, 53), Op(2, _PaiOper.CHUPAI, 7), Op(3, _PaiOper.FAPAI_2, 5, 54),
            Op(3, _PaiOper.CHUPAI, 5), Op(0, _PaiOper.FAPAI_2, 31, 55), Op(0, _PaiOper.TING, 31),
            Op(1, _PaiOper.FAPAI_2, 41, 56), Op(1, _PaiOper.CHUPAI, 41), Op(0, _PaiOper.FAPAI_2, 29, 57) });
        GameSDK.Self.G_Reconnect(data);

        Assert.Equal("90", Ui_kdd_user.Self.TranSelf.FindChild("root/user1/score").GetComponent<UILabel>().text);
        Assert.Equal(mine.Select(v => (int)v).OrderBy(v => v), Vals(Row("tHands0")));
        Assert.Equal(29, _HandsPai.Self.MyLastPaiVal);
        Assert.Equal(new int[] { 10, 13, 13 }, Enumerable.Range(1, 3).Select(s => Row("tHands" + s).Count));
        // Seat 0's 35 went to seat 1's peng, so its discard row keeps a single tile, the one
        // discarded with TING, and that tile is shown turned.
        Assert.True(Assert.Single(Row("tDachu0")).TurnRound);
        Assert.Equal(new List<int> { 33, 41 }, Vals(Row("tDachu1")));
        Assert.Equal(new List<int> { 5 }, Vals(Row("tDachu3")));
        Assert.Equal(new List<int> { 35, 35, 35 }, Vals(Row("tCpg1")));
        Assert.True(DeskData.Self.isTingpai[0]);
        Assert.True(Ui_game_Main.Self.TranSelf.FindChild("root/bottomRightAnchor/sp_Ting").gameObject.activeSelf);
        Assert.True(Ui_kdd_uiGameOper.Self.Visible);
        Assert.True(Ui_kdd_uiGameOper.Self.TranSelf.FindChild("left/btns/Grid/3").gameObject.activeSelf);

        // between hands, before any operation: my hand shows and the next-round button waits
        data = new reConnectData() { dijin = 2, currju = 4, deskstate = 10, zhuangsite = 0, curropt = 60 };
        data.currjifen = new int[] { 110, 90, 100, 100 };
        data.saizi = Dice;
        for (int s = 0; s < 4; s++)
        {
            data.handsArr[s] = mine.Take(13).ToList();
        }
        GameSDK.Self.G_Reconnect(data);
        Scene.Step(0.5f);
        Assert.Equal(mine.Take(13).Select(v => (int)v), Vals(Row("tHands0")));
        Assert.True(Ui_game_Main.Self.TranSelf.FindChild("root/bottomRightAnchor/sp_next").gameObject.activeSelf);
    }

    [Fact]
    public void WaitingListOfTwelveShowsNineInHintPanel()
    {
        Table(0);
        Ui_game_Main.Self.ShowSp_Ting();
        // Twelve waits are set, but the hint panel enables only nine of its tile slots.
        DeskData.Self.CanHuArr = new List<sbyte> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 11, 12, 13 };
        Ui_game_Main.Self.TranSelf.FindChild("root/bottomRightAnchor/sp_Ting").gameObject.SendMessage("OnPress", true);
        Assert.True(Ui_game_Main.Self.ObjHallTingFrm.objSelf.activeSelf);
        Assert.Equal(9, Ui_game_Main.Self.ObjHallTingFrm.paiArr.Count(s => s.enabled));
    }

    /// <summary>
    /// A recorded round: dealer 0, dice 3 and 5, the deal, then the given entries (site, oper,
    /// tile, hold), the wall's rest and the end type.
    /// </summary>
    static byte[] Record(sbyte endType, sbyte[][] opers, sbyte[] rest)
    {
        MessageDate msg = new MessageDate();
        // A full frame is built and its head is cut off on return, so the record holds only the
        // body.
        msg.InitMessageHead(0, 0, 1024, 0, 0);
        msg.WriteDate(new byte[] { (byte)endType, 8, 3, 5, 0, 0, 0, 0 });
        for (int i = 0; i < 8; i++)
        {
            msg.WriteInt32(100);
        }
        msg.WriteInt16((short)(53 + opers.Length));
        List<IndexPai> deal = Deal(0, 0, MyDeal);
        foreach (IndexPai p in deal)
        {
            // Each entry is five bytes: site, oper, tile, hold and a zero. Deal entries use
            // FAPAI_2 and follow the same wall order as Deal.
            msg.WriteDate(new byte[] { (byte)p.playerSite, (byte)_PaiOper.FAPAI_2, (byte)p.paiVal, 0, 0 });
        }
        foreach (sbyte[] op in opers)
        {
            msg.WriteDate(new byte[] { (byte)op[0], (byte)op[1], (byte)op[2], (byte)op[3], 0 });
        }
        // The rest of the wall follows as tile and index pairs with indices from 60, and a final
        // zero byte closes the record.
        msg.WriteInt16((short)rest.Length);
        for (int i = 0; i < rest.Length; i++)
        {
            msg.WriteSByte(rest[i]);
            msg.WriteInt16((short)(60 + i));
        }
        msg.WriteByte(0);
        return msg.GetBytes()[MessageDate.HeadSize..];
    }

    [Fact]
    public void ReplayDealsPlaysPastZhahuAndUnknownEntriesPausesAndEnds()
    {
        Table(0);
        // Seat 0 discards 43 and seat 1 draws 27. ZHAHU and GUO entries come next, and only then
        // does seat 1 discard 27.
        sbyte[][] opers = {
            new sbyte[] { 0, (sbyte)_PaiOper.CHUPAI, 43, 0 },
            new sbyte[] { 1, (sbyte)_PaiOper.FAPAI_2, 27, (sbyte)_PaiOper.FAPAI_2 },
            new sbyte[] { 1, (sbyte)_PaiOper.ZHAHU, 0, 0 },
            new sbyte[] { 1, (sbyte)_PaiOper.GUO, 0, 0 },
            new sbyte[] { 1, (sbyte)_PaiOper.CHUPAI, 27, 0 } };
        BF_Record rec = new BF_Record() { bfid = 77, bfpwd = 123456, dijin = 2, currju = 1 };
        for (int s = 0; s < 4; s++)
        {
            int uid = s == 0 ? GlobalData.Self.MyUID : 3000 + s;
            rec.uarr[uid.ToString()] = new user_Record() { uid = uid, site = (sbyte)s, nick = "p" + s, thead = string.Empty };
        }
        rec.replayData[1] = Record(2, opers, new sbyte[] { 2, 12, 22 });
        rec.replayData[2] = Record(2, new sbyte[][] { new sbyte[] { 0, (sbyte)_PaiOper.CHUPAI, 41, 0 } }, new sbyte[] { 3 });
        GlobalData.Self.CurrRecordArr.arr["77"] = rec;

        // The no-winner effect's placeholder exists before a replay's start hides it.
        Active("root/keyPoint/tEffect0/Huang");
        // Round 2 left by the menu during its deal: none of it comes back in round 1's table.
        new ReplayMessge().Replayer("77", 2);
        Scene.Step(2f);
        Ui_game_Main.Self.TranSelf.FindChild("root/TopRightAnchor/sp_menu").gameObject.SendMessage("OnClick");
        Ui_game_menu.Self.TranSelf.FindChild("root/btn_leave").gameObject.SendMessage("OnClick");
        new ReplayMessge().Replayer("77", 1);
        Assert.True(Until(() => Row("tDachu0").Count == 1, 12f));
        Assert.Equal(43, Row("tDachu0")[0].PaiVal);
        // Each seat has 13: the dealer's 14 less its discard of 43.
        Assert.Equal(new int[] { 13, 13, 13, 13 }, Enumerable.Range(0, 4).Select(s => Row("tHands" + s).Count));

        GameObject pause = Ui_game_Replaypause.Self.TranSelf.FindChild("root/1").gameObject;
        pause.SendMessage("OnClick");
        Scene.Step(5f);
        // While paused for five seconds, seat 1 still shows 13, so its draw of 27 has not been
        // played; the second click resumes.
        Assert.Equal(13, Row("tHands1").Count);
        pause.SendMessage("OnClick");

        Assert.True(Until(() => Active("root/keyPoint/tEffect0/Huang"), 12f));
        Assert.Contains(27, Vals(Row("tDachu1")));
        // The two discards, 43 and 27, plus the wall's rest 2, 12 and 22 make five tiles over all
        // discard rows.
        Assert.Equal(new List<int> { 2, 12, 22, 27, 43 }, Vals(Enumerable.Range(0, 4).SelectMany(s => Row("tDachu" + s)).ToList()));
        // 53 dealt plus one drawn minus two discarded gives 52 across hands and melds.
        Assert.Equal(52, Enumerable.Range(0, 4).Sum(s => Row("tHands" + s).Count + Row("tCpg" + s).Count));

        Ui_game_Main.Self.TranSelf.FindChild("root/TopRightAnchor/sp_menu").gameObject.SendMessage("OnClick");
        Ui_game_menu.Self.TranSelf.FindChild("root/btn_leave").gameObject.SendMessage("OnClick");
        // Leaving through the menu ends the replay and clears IsReplay.
        Assert.False(GlobalData.Self.IsReplay);
    }
}
