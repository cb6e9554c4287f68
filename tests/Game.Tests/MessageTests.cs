/*
 * Drives the client through whole message flows as if the game server were talking to it. Frames
 * are built with HallMsg.NewMsg(main, sub) and the MessageDate writers, then handed to Scene.Push.
 * The test then checks the forms, DeskHelper and GlobalData, and reads back frames the client sent
 * through Scene.Sent(main, sub), in the field order the client wrote them. Helpers seat a full
 * four-player table and build dissolve-vote (3_40), room-over (3_39), record (3_41) and score
 * (3_38) frames. Scene.Step advances game time so countdowns and delayed actions are checked just
 * before and after they fire.
 */
using System;
using torvalia;
using UnityEngine;
using Xunit;

/// <summary>
/// Frames from the stand-in game server in, the program's own objects and frames out.
/// </summary>
public class MessageTests
{
    /// <summary>
    /// These are the room id and index that EnterRoom uses. The sit, vote and leave frames the
    /// client sends are expected to echo them.
    /// </summary>
    const int Bfid = 501;
    const int Bfidx = 7;

    static GameObject Child(UIBase form, string path)
    {
        return form.TranSelf.FindChild(path).gameObject;
    }

    /// <summary>
    /// Sends OnClick to the widget at the path, as a UI click would.
    /// </summary>
    static void Click(UIBase form, string path)
    {
        Child(form, path).SendMessage("OnClick");
    }

    static string Text(UIBase form, string path)
    {
        return Child(form, path).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// Four players, me in seat 2.
    /// </summary>
    static void FullTable()
    {
        // The other players take uids 2000, 2001 and 2003 with IPs 10, 11 and 13. Only my seat
        // uses MyIp, so no two players share an IP.
        Scene.EnterRoom(Bfid, Bfidx, 0);
        Scene.Seat(0, 2000, 10, 0);
        Scene.Seat(1, 2001, 11, 0);
        Scene.Seat(2, Scene.MyUid, Scene.MyIp, 0);
        Scene.Seat(3, 2003, 13, 0);
        // The sent log is emptied so later Sent checks see only frames sent after the table
        // filled.
        Scene.ClearSent();
    }

    /// <summary>
    /// Field order is opt, a constant 1, the acting seat, the countdown in seconds, then one state
    /// byte per seat. The assertions below read state 0 as waiting (lb_wait), 1 as agreed (lb_ok)
    /// and 2 as refused (lb_no).
    /// </summary>
    static void PushVote(sbyte opt, sbyte optSite, int time, params sbyte[] states)
    {
        MessageDate msg = HallMsg.NewMsg(3, 40);
        msg.WriteSByte(opt);
        msg.WriteSByte(1);
        msg.WriteSByte(optSite);
        msg.WriteInt32(time);
        foreach (sbyte state in states)
        {
            msg.WriteSByte(state);
        }
        Scene.Push(msg);
    }

    static void PushOver(int flag, string desc)
    {
        MessageDate msg = HallMsg.NewMsg(3, 39);
        msg.WriteSByte((sbyte)flag);
        msg.WriteString(desc);
        Scene.Push(msg);
    }

    /// <summary>
    /// A room's record (3_41): each player as uid, site, score, hand bytes; the rounds' replays.
    /// </summary>
    static void PushRecord(int bfid, int[] uids, int[] jifen, byte[] myPai, params byte[][] rounds)
    {
        // After the room id come fixed room fields. The first of them, the password 123456, is
        // what the record list later shows in lb_pwd.
        MessageDate msg = HallMsg.NewMsg(3, 41);
        msg.WriteInt32(bfid);
        msg.WriteInt32(123456);
        msg.WriteInt16(2);
        msg.WriteInt32(1);
        msg.WriteInt32(8);
        msg.WriteString("host");
        msg.WriteSByte(1);
        msg.WriteSByte(4);
        for (int i = 0; i < 4; i++)
        {
            // Each player is uid, nick ("me" for Scene.MyUid, otherwise "p" and the seat), an
            // empty string, 0, the seat (the loop index), the score, and then the hand bytes. Only
            // my entry carries hand bytes.
            msg.WriteInt32(uids[i]);
            msg.WriteString(uids[i] == Scene.MyUid ? "me" : "p" + i);
            msg.WriteString(string.Empty);
            msg.WriteSByte(0);
            msg.WriteSByte((sbyte)i);
            msg.WriteInt32(jifen[i]);
            msg.WriteBytes(uids[i] == Scene.MyUid ? myPai : new byte[0]);
        }
        // A round count, then for each round its number counting from 1 and its replay bytes. Two
        // rounds therefore appear as grid/1 and grid/2 on the details screen.
        msg.WriteSByte((sbyte)rounds.Length);
        for (int i = 0; i < rounds.Length; i++)
        {
            msg.WriteInt32(i + 1);
            msg.WriteBytes(rounds[i]);
        }
        Scene.Push(msg);
    }

    [Fact]
    public void EnteringRoomShowsTableAndSeatClickSendsSit()
    {
        Scene.EnterRoom(Bfid, Bfidx, 0);
        Assert.True(Ui_game_Main.Self.Visible);
        Assert.True(Ui_kdd_user.Self.Visible);
        Assert.True(Ui_kdd_Indesk.Self.Visible);
        Assert.False(Ui_hall_main.Self.Visible);
        // EnterRoom also records the room id as the current room, and leaving sets it back to 0.
        Assert.Equal(Bfid, GlobalData.Self.currBF_id);

        Scene.Seat(1, 2001, 11, 0);
        // Seating another player is expected to make the client send a 2_11 frame whose first byte
        // is that seat, 1.
        Assert.Equal(1, Scene.Sent(2, 11).ReadSByte());
        Assert.Equal("p1", DeskHelper.Self.PlayerArr[1].nick);
        // A taken seat's picker is hidden and free seats keep theirs.
        Assert.False(Child(Ui_kdd_Indesk.Self, "root/sp_site1").activeSelf);
        Assert.True(Child(Ui_kdd_Indesk.Self, "root/sp_site0").activeSelf);

        // Clicking a free seat sends 3_34 with the room id, the index and the chosen seat 2.
        Click(Ui_kdd_Indesk.Self, "root/sp_site2");
        MessageDate sit = Scene.Sent(3, 34);
        Assert.Equal(Bfid, sit.ReadInt32());
        Assert.Equal(Bfidx, sit.ReadInt32());
        Assert.Equal(2, sit.ReadSByte());

        // The seat picker closes only once the server seats my uid, not on the click itself.
        Scene.Seat(2, Scene.MyUid, Scene.MyIp, 0);
        Assert.Equal(2, DeskHelper.Self.MySite);
        Assert.False(Ui_kdd_Indesk.Self.Visible);
    }

    [Fact]
    public void SameIpRefusesSeatWithTipAndServerRefusalShowsItsText()
    {
        // EnterRoom's last argument is 1 here, against 0 elsewhere, and seat 0 is taken by a
        // player sharing MyIp. The seat click is then expected to be refused locally.
        Scene.EnterRoom(Bfid, Bfidx, 1);
        Scene.Seat(0, 2000, Scene.MyIp, 0);
        Scene.ClearSent();
        // The tip is hidden first so the Visible check below reflects this click alone.
        Ui_hall_Tip.StaticHide();

        Click(Ui_kdd_Indesk.Self, "root/sp_site1");
        Assert.True(Ui_hall_Tip.Self.Visible);
        Assert.Equal("IP相似或地理位置太近的玩家无法进入同一个牌桌。", Text(Ui_hall_Tip.Self, "root/lb_content"));
        // No 3_34 sit request may follow the refused click, and the seat picker stays open.
        Assert.Null(Scene.Sent(3, 34, 0.3));
        Assert.True(Ui_kdd_Indesk.Self.Visible);

        // A server reply to 3_34 carrying my uid and a text is expected to show that text in the
        // tip and leave me unseated.
        MessageDate msg = HallMsg.NewMsg(3, 34);
        msg.WriteSByte(1);
        msg.WriteSByte(1);
        msg.WriteInt32(Scene.MyUid);
        msg.WriteString("seat taken");
        Scene.Push(msg);
        Assert.Equal("seat taken", Text(Ui_hall_Tip.Self, "root/lb_content"));
        Assert.True(Ui_kdd_Indesk.Self.Visible);
        Assert.Equal(-1, DeskHelper.Self.MySite);
    }

    [Fact]
    public void DissolveVoteShowsAgreesRefusesAndCountsDown()
    {
        FullTable();
        // Seat 1 opens a 30-second vote, and seat 3 still waits. Seat 2 is me with state 0, so my
        // agree button shows.
        PushVote(0, 1, 30, 0, 1, 0, 0);
        Assert.True(Ui_kdd_jiesan.Self.Visible);
        Assert.Equal("30s", Text(Ui_kdd_jiesan.Self, "root/lb_time"));
        Assert.True(Child(Ui_kdd_jiesan.Self, "root/btn_ok").activeSelf);
        Assert.True(Child(Ui_kdd_jiesan.Self, "root/player/playe1/lb_ok").activeSelf);
        Assert.True(Child(Ui_kdd_jiesan.Self, "root/player/playe3/lb_wait").activeSelf);

        // Agreeing sends 3_40 with a leading 1, the room id, the index and my seat 2.
        Click(Ui_kdd_jiesan.Self, "root/btn_ok");
        MessageDate vote = Scene.Sent(3, 40);
        Assert.Equal(1, vote.ReadSByte());
        Assert.Equal(Bfid, vote.ReadInt32());
        Assert.Equal(Bfidx, vote.ReadInt32());
        Assert.Equal(2, vote.ReadSByte());

        Ui_hall_Tip.StaticHide();
        // Seat 3 refuses (state 2). The form stays open at 2.8 seconds and is gone by 3.1, and the
        // tip then names p3.
        PushVote(2, 3, 28, 0, 1, 1, 2);
        Assert.True(Child(Ui_kdd_jiesan.Self, "root/player/playe3/lb_no").activeSelf);
        Scene.Step(2.8f);
        Assert.True(Ui_kdd_jiesan.Self.Visible);
        Scene.Step(0.3f);
        Assert.False(Ui_kdd_jiesan.Self.Visible);
        Assert.Contains("p3", Text(Ui_hall_Tip.Self, "root/lb_content"));

        // A fresh vote with a 2-second countdown closes on its own once 3 seconds have passed.
        PushVote(0, 1, 2, 0, 1, 0, 0);
        Assert.True(Ui_kdd_jiesan.Self.Visible);
        Scene.Step(3f);
        Assert.False(Ui_kdd_jiesan.Self.Visible);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void RoomOverFlagsDoWhatEachAsks(int flag)
    {
        // A vote is opened first so each flag shows whether it closes the vote form.
        FullTable();
        PushVote(0, 1, 30, 0, 1, 0, 0);
        Ui_hall_Tip.StaticHide();
        PushOver(flag, "over " + flag);
        GameObject zhanji = Child(Ui_game_Main.Self, "root/bottomRightAnchor/sp_zhanji");
        switch (flag)
        {
            // Flag 0 shows no tip. The results button appears between 1.8 and 2.2 seconds later.
            case 0:
                Assert.False(Ui_hall_Tip.Self.Visible);
                Scene.Step(1.8f);
                Assert.False(zhanji.activeSelf);
                Scene.Step(0.4f);
                Assert.True(zhanji.activeSelf);
                break;
            // Flags 1 and 3 keep the vote form open and show the description in the tip.
            // Confirming it sends 3_33 with the room id and 1.
            case 1:
            case 3:
                Assert.True(Ui_kdd_jiesan.Self.Visible);
                Assert.Equal("over " + flag, Text(Ui_hall_Tip.Self, "root/lb_content"));
                Click(Ui_hall_Tip.Self, "root/btn_ok");
                Assert.False(Ui_hall_Tip.Self.Visible);
                MessageDate leave = Scene.Sent(3, 33);
                Assert.Equal(Bfid, leave.ReadInt32());
                Assert.Equal(1, leave.ReadSByte());
                break;
            // Flags 2 and 4 close the vote form and show the tip. The results button is up by 2.2
            // seconds.
            default:
                Assert.False(Ui_kdd_jiesan.Self.Visible);
                Assert.True(Ui_hall_Tip.Self.Visible);
                Assert.Equal("over " + flag, Text(Ui_hall_Tip.Self, "root/lb_content"));
                Scene.Step(2.2f);
                Assert.True(zhanji.activeSelf);
                break;
        }
    }

    [Fact]
    public void ResultsScreenShowsRecordMarksAndMyHand()
    {
        FullTable();
        // my hand: two tiles (5 marked, 7), then one claimed tile (17)
        PushRecord(Bfid, new int[] { 2000, 2001, Scene.MyUid, 2003 }, new int[] { 5, -20, 30, -15 },
            new byte[] { 2, 0x85, 0x07, 1, 0x11 });
        // Flag 0 with a 2.2-second step brings up the results button, as the flag test shows.
        PushOver(0, string.Empty);
        Scene.Step(2.2f);
        Click(Ui_game_Main.Self, "root/bottomRightAnchor/sp_zhanji");
        Ui_kdd_Zhanji form = Ui_kdd_Zhanji.Self;
        Assert.True(form.Visible);

        // the results button shows the seats from mine on: me, 3, 0, 1
        string[] nicks = new string[] { "me", "p3", "p0", "p1" };
        // Seats are listed from mine: seat 2, then 3, 0 and 1.
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(nicks[i], Text(form, "root/info/uarr/user" + i + "/nick"));
        }
        UISprite top = Child(form, "root/info/uarr/user0/flg").GetComponent<UISprite>();
        Assert.True(top.enabled);
        Assert.Equal("dyj", top.spriteName);
        UISprite loser = Child(form, "root/info/uarr/user3/flg").GetComponent<UISprite>();
        Assert.True(loser.enabled);
        Assert.Equal("18", loser.spriteName);
        Assert.False(Child(form, "root/info/uarr/user1/flg").GetComponent<UISprite>().enabled);

        // The hand bytes are read as count 2, tiles 0x85 and 0x07, then count 1 and claimed tile
        // 0x11. 0x85 is 128 + 5, so the sprite is "5" with its mark shown, 0x07 gives "7"
        // unmarked, and 0x11 gives "17".
        Assert.Equal("5", Child(form, "root/max/hands/0").GetComponent<UISprite>().spriteName);
        Assert.True(Child(form, "root/max/hands/0/flg").GetComponent<UISprite>().enabled);
        Assert.Equal("7", Child(form, "root/max/hands/1").GetComponent<UISprite>().spriteName);
        Assert.False(Child(form, "root/max/hands/1/flg").GetComponent<UISprite>().enabled);
        // Only two hand tiles came, so the third slot is hidden.
        Assert.False(Child(form, "root/max/hands/2").activeSelf);
        Assert.Equal("17", Child(form, "root/max/cpg/0").GetComponent<UISprite>().spriteName);

        Click(form, "root/btn_back");
        Assert.Equal(Bfid, Scene.Sent(3, 33).ReadInt32());
    }

    [Fact]
    public void LeavingShowsHallAndLoginDuringGameLeavesRoom()
    {
        FullTable();
        // A server 3_33 for the current room returns to the hall and clears the current room id.
        MessageDate msg = HallMsg.NewMsg(3, 33);
        msg.WriteInt32(Bfid);
        Scene.Push(msg);
        Assert.False(Ui_game_Main.Self.Visible);
        Assert.False(Ui_kdd_user.Self.Visible);
        Assert.False(Ui_kdd_Indesk.Self.Visible);
        Assert.True(Ui_hall_main.Self.Visible);
        Assert.Equal(0, GlobalData.Self.currBF_id);

        FullTable();
        // A login arriving while a game runs is expected to end the game and leave the room.
        DeskHelper.Self.IsGameBegin = true;
        Scene.PushLogin();
        Assert.False(DeskHelper.Self.IsGameBegin);
        Assert.False(Ui_game_Main.Self.Visible);
        Assert.False(Ui_kdd_user.Self.Visible);
        Assert.True(Ui_hall_main.Self.Visible);
    }

    [Fact]
    public void RefusedLoginThenGuestClickOnlyAsksLoginAgain()
    {
        Scene.Login();
        // A 2_1 reply with zero and empty fields counts as refused and keeps the login form up.
        // The PushLogin that follows is accepted.
        MessageDate refused = HallMsg.NewMsg(2, 1);
        refused.WriteInt32(0);
        refused.WriteInt32(0);
        refused.WriteString(string.Empty);
        refused.WriteString(string.Empty);
        refused.WriteInt32(0);
        refused.WriteInt64(0);
        Scene.Push(refused);
        Assert.True(Ui_hall_Login.Self.Visible);
        Scene.PushLogin();
        Assert.False(Ui_hall_Login.Self.Visible);
        Assert.True(Ui_hall_main.Self.Visible);

        Scene.Push(refused);
        Scene.ClearSent();
        // After another refusal, the guest click plus one frame step is expected to send a single
        // 2_1 login and no 1_1 frame.
        Click(Ui_hall_Login.Self, "root/btn_guest");
        Scene.Step(Scene.Dt);
        Assert.NotNull(Scene.Sent(2, 1));
        Assert.Null(Scene.Sent(2, 1, 0.2));
        Assert.Null(Scene.Sent(1, 1, 0));
        // After the repeated login, seating another player still gives a single 2_11.
        Scene.EnterRoom(Bfid, Bfidx, 0);
        Scene.Seat(1, 2001, 11, 0);
        Assert.NotNull(Scene.Sent(2, 11));
        Assert.Null(Scene.Sent(2, 11, 0.2));
    }

    [Fact]
    public void RecordScreensStartReplayAndMenuEndsIt()
    {
        Scene.Login();
        MessageDate round = new MessageDate();
        // This hand-built round replay is a head with size 512, eight bytes, eight zero Int32s, a
        // count of 53 deal entries of five bytes each, and a three-byte end.
        round.InitMessageHead(0, 0, 512, 0, 0);
        round.WriteDate(new byte[] { 0, 8, 1, 2, 0, 0, 0, 0 });
        for (int i = 0; i < 8; i++)
        {
            round.WriteInt32(0);
        }
        round.WriteInt16(53);
        // Seats run i / 4 % 4 for i up to 47, so i = 0..3 go to seat 0 and i = 4..7 to seat 1.
        // Entries 48..52 give seats 0, 1, 2, 3, 0, so seat 0 gets 14 tiles. Tile values cycle 1 to
        // 9 as i % 9 + 1.
        for (int i = 0; i < 53; i++)
        {
            // the deal: three rounds of four tiles a seat, then one a seat and the dealer's 14th
            round.WriteDate(new byte[] { (byte)(i < 48 ? i / 4 % 4 : (i - 48) % 4), 19, (byte)(i % 9 + 1), 0, 0 });
        }
        round.WriteDate(new byte[] { 0, 0, 0 });
        // Only the body after MessageDate.HeadSize is the replay, so the head is sliced off.
        byte[] body = round.GetBytes()[MessageDate.HeadSize..];
        // The same body is passed twice, giving rounds 1 and 2 of room 900.
        PushRecord(900, new int[] { 2000, 2001, Scene.MyUid, 2003 }, new int[] { 0, 0, 0, 0 }, new byte[0], body, body);
        MessageDate leave = HallMsg.NewMsg(3, 33);
        leave.WriteInt32(0);
        Scene.Push(leave);

        Click(Ui_hall_main.Self, "root/btn_record");
        Assert.True(Ui_hall_Record.Self.Visible);
        Assert.Equal("123456", Text(Ui_hall_Record.Self, "root/grid/900/lb_pwd"));
        Click(Ui_hall_Record.Self, "root/grid/900");
        Assert.True(Ui_hall_RecordDetails.Self.Visible);
        Assert.Equal("第2局", Text(Ui_hall_RecordDetails.Self, "root/grid/2/lb_ju"));
        // Opening round 2 starts the replay, so the details screen closes and the pause control
        // shows.
        Click(Ui_hall_RecordDetails.Self, "root/grid/2");
        Assert.True(GlobalData.Self.IsReplay);
        Assert.False(Ui_hall_RecordDetails.Self.Visible);
        Assert.True(Ui_game_Replaypause.Self.Visible);
        Scene.Step(1f);

        // Leaving through the table menu ends replay mode and returns to the hall.
        Click(Ui_game_Main.Self, "root/TopRightAnchor/sp_menu");
        Click(Ui_game_menu.Self, "root/btn_leave");
        Assert.False(GlobalData.Self.IsReplay);
        Assert.True(Ui_hall_main.Self.Visible);
    }

    [Fact]
    public void FrameReadsBackEachWidthAndSplitFrameIsHandledWhole()
    {
        MessageDate msg = HallMsg.NewMsg(3, 38);
        msg.WriteSByte(-5);
        msg.WriteByte(250);
        msg.WriteInt16(-30000);
        msg.WriteInt32(-2000000000);
        msg.WriteInt64(-9000000000L);
        msg.WriteString("东南西北");
        msg.WriteBytes(new byte[] { 1, 2, 3 });
        // Building from the bytes restores the frame name "3_38" and every written width in order.
        MessageDate back = new MessageDate(msg.GetBytes());
        Assert.Equal("3_38", back.Name);
        Assert.Equal(-5, back.ReadSByte());
        Assert.Equal(250, back.ReadByte());
        Assert.Equal(-30000, back.ReadInt16());
        Assert.Equal(-2000000000, back.ReadInt32());
        Assert.Equal(-9000000000L, back.ReadInt64());
        Assert.Equal("东南西北", back.ReadString());
        Assert.Equal(new byte[] { 1, 2, 3 }, back.ReadBytes());
        // Reading past the last field throws rather than giving a default.
        Assert.Throws<IndexOutOfRangeException>(() => back.ReadSByte());

        FullTable();
        byte[] first = Score(0, 40);
        byte[] second = Score(1, 50);
        byte[] both = new byte[first.Length + second.Length];
        first.CopyTo(both, 0);
        second.CopyTo(both, first.Length);
        // The cut falls two bytes into the second frame's body: its site byte and one byte of its
        // Int32 score. The first push therefore holds one whole frame plus a partial one.
        int cut = first.Length + MessageDate.HeadSize + 2;
        Scene.Push(both[..cut]);
        // Only the complete first frame is applied; seat 1 keeps 0 until the rest arrives.
        Assert.Equal(40, DeskHelper.Self.PlayerArr[0].jifen);
        Assert.Equal(0, DeskHelper.Self.PlayerArr[1].jifen);
        Scene.Push(both[cut..]);
        Assert.Equal(50, DeskHelper.Self.PlayerArr[1].jifen);
    }

    /// <summary>
    /// A 3_38 score frame is a seat byte followed by an Int32 score.
    /// </summary>
    static byte[] Score(sbyte site, int jifen)
    {
        MessageDate msg = HallMsg.NewMsg(3, 38);
        msg.WriteSByte(site);
        msg.WriteInt32(jifen);
        return msg.GetBytes();
    }
}
