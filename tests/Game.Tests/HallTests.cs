/*
 * Tests the hall-side parts of the game against a freshly built scene. Each test starts with
 * Scene.Build and then drives one of the singletons directly: StreamHelper.Self,
 * Ui_game_Replaypause.Self, Ui_game_Main.Self or DeskHelper.Self. It checks stored values, sprite
 * names, label texts and active flags. The local store is tested twice: first by saving and
 * reading back each record type, then by planting truncated JSON under the keys it reads. UI
 * widgets are found by "root/..." paths under a form's TranSelf, and each test that shows a form
 * hides it again at its end.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The hall's local store, the replay pause and the table HUD.
/// </summary>
public class HallTests
{
    /// <summary>
    /// Each record type is saved and read back through the same StreamHelper instance. Only the
    /// fields set here are compared, so a field that is not set is not proven to survive the round
    /// trip.
    /// </summary>
    [Fact]
    public void LocalStoreRoundTripsThroughPlayerPrefs()
    {
        Scene.Build();
        StreamHelper store = StreamHelper.Self;

        httpServerConfig server = new httpServerConfig();
        server.list.Add(new httpServerItem() { gip = 16777343, gport = 7001 });
        store.SaveLocalServerConfig(server);
        httpServerConfig serverBack = store.GetLocalServerConfig();
        Assert.Equal(16777343, serverBack.list[0].gip);
        Assert.Equal(7001, serverBack.list[0].gport);

        store.SaveUserInfo(new LocalUserInfo() { uid = 1234, nick = "ann", thead = "http://h/1.png", account = "dev1" });
        LocalUserInfo user = store.GetLocalUserInfo();
        Assert.Equal(1234, user.uid);
        Assert.Equal("ann", user.nick);
        Assert.Equal("http://h/1.png", user.thead);
        Assert.Equal("dev1", user.account);

        BF_RoomList rooms = new BF_RoomList();
        rooms.list.Add(new BF_Room() { bfid = 77, bfpwd = 123456, rule1 = 2 });
        store.SaveRoomList(rooms);
        BF_RoomList roomsBack = store.GetLocalRoomList();
        Assert.Equal(77, roomsBack.list[0].bfid);
        Assert.Equal(123456, roomsBack.list[0].bfpwd);

        store.SaveSettingConfig(new SettingConfig() { chupai = 1, soundBack = 30, soundEffect = 60 });
        SettingConfig setting = store.GetSettingConfig();
        Assert.Equal(1, setting.chupai);
        Assert.Equal(30, setting.soundBack);
        Assert.Equal(60, setting.soundEffect);

        dataIosPay pay = new dataIosPay();
        // The iOS pay record holds a string-keyed map, so the check reads back by the same key
        // "k1".
        pay.arr.Add("k1", new dataIosPayItem() { info = "receipt", count = 2 });
        store.SaveIosPayConfig(pay);
        dataIosPay payBack = store.GetIosPayConfig();
        Assert.Equal("receipt", payBack.arr["k1"].info);
        Assert.Equal(2, payBack.arr["k1"].count);

        // After clearing, the getter gives null rather than an empty user record.
        store.ClearUserInfo();
        Assert.Null(store.GetLocalUserInfo());
    }

    [Fact]
    public void BadStoredJsonGivesNullOrDefaults()
    {
        Scene.Build();
        // These are the keys the getters read: planting broken data under them changes every
        // result checked below.
        string[] keys = new string[] { "serverInfo", "userInfo", "roomList", "SoundConfig", "iosPay" };
        foreach (string key in keys)
        {
            // The value breaks off after "gip":, so it cannot parse as any of the five records.
            PlayerPrefs.SetString(key, "{\"list\":[{\"gip\":");
        }
        // For unparsable data the server, user and room getters give null. The settings getter
        // falls back to defaults instead (chupai 0, soundBack 100), and the iOS pay getter gives
        // an empty map.
        Assert.Null(StreamHelper.Self.GetLocalServerConfig());
        Assert.Null(StreamHelper.Self.GetLocalUserInfo());
        Assert.Null(StreamHelper.Self.GetLocalRoomList());
        SettingConfig setting = StreamHelper.Self.GetSettingConfig();
        Assert.Equal(0, setting.chupai);
        Assert.Equal(100, setting.soundBack);
        Assert.Empty(StreamHelper.Self.GetIosPayConfig().arr);
        // Deleting the keys leaves no broken value behind for other tests that read the store.
        foreach (string key in keys)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    [Fact]
    public void ReplayPauseClickFlipsAndShowResets()
    {
        Scene.Build();
        Ui_game_Replaypause.Self.Show();
        // "root/1" is the pause button, and its UISprite shows the state: icon_break1 while
        // running, icon_break0 while paused.
        GameObject pause = Ui_game_Replaypause.Self.TranSelf.FindChild("root/1").gameObject;
        UISprite icon = pause.GetComponent<UISprite>();
        Assert.False(Ui_game_Replaypause.Self.isPause);
        Assert.Equal("icon_break1", icon.spriteName);

        pause.SendMessage("OnClick");
        Assert.True(Ui_game_Replaypause.Self.isPause);
        Assert.Equal("icon_break0", icon.spriteName);
        pause.SendMessage("OnClick");
        Assert.False(Ui_game_Replaypause.Self.isPause);
        Assert.Equal("icon_break1", icon.spriteName);
        // The third click leaves the replay paused, so the Show that follows is checked to reset
        // isPause to false and the icon to icon_break1.
        pause.SendMessage("OnClick");

        Ui_game_Replaypause.Self.Show();
        Assert.False(Ui_game_Replaypause.Self.isPause);
        Assert.Equal("icon_break1", icon.spriteName);
        Ui_game_Replaypause.StaticHide();
    }

    /// <summary>
    /// Shared by the HUD tests: it looks the widget up under Ui_game_Main's TranSelf and reads its
    /// UILabel text.
    /// </summary>
    static string Text(string path)
    {
        return Ui_game_Main.Self.TranSelf.FindChild(path).GetComponent<UILabel>().text;
    }
    /// <summary>
    /// This reads activeSelf, the object's own flag, so a child counts as active even while a
    /// parent above it is hidden.
    /// </summary>
    static bool Active(string path)
    {
        return Ui_game_Main.Self.TranSelf.FindChild(path).gameObject.activeSelf;
    }

    [Fact]
    public void TableHudShowsTheRoomAndTheLeftTiles()
    {
        Scene.Build();
        // Each field has a distinct value so each label can be matched to its source. bfid 3021
        // goes to lb_bfid, bfpwd 582914 to lb_roomNum, dijin 5 to lb_difenNum, and rule1 2 gives
        // the rule text in lb_wanfa.
        GlobalData.Self.CurrBf_Room = new BF_Room() { bfid = 3021, bfpwd = 582914, dijin = 5, rule1 = 2, currju = 3, maxju = 8 };
        Ui_game_Main.Self.Show();
        Assert.Equal("3021", Text("root/TopRightAnchor/lb_bfid"));
        Assert.Equal("582914", Text("root/TopLeftAnchor/lb_roomNum"));
        Assert.Equal("5", Text("root/TopLeftAnchor/lb_difenNum"));
        Assert.Equal("听牌可不胡", Text("root/TopLeftAnchor/lb_wanfa"));
        // Show leaves the round counter hidden. Only SetJushu shows it, as currju/maxju, here
        // "3/8".
        Assert.False(Active("root/TopLeftAnchor/lb_jushuNum"));

        Ui_game_Main.Self.SetJushu();
        Assert.True(Active("root/TopLeftAnchor/lb_jushuNum"));
        Assert.Equal("3/8", Text("root/TopLeftAnchor/lb_jushuNum"));

        // A count of 0 is still shown as "0"; only a negative count such as -1 hides the label.
        Ui_game_Main.Self.ShowLeft(0);
        Assert.True(Active("root/TopRightAnchor/left"));
        Assert.Equal("0", Text("root/TopRightAnchor/left"));
        Ui_game_Main.Self.ShowLeft(-1);
        Assert.False(Active("root/TopRightAnchor/left"));
        Ui_game_Main.StaticHide();
    }

    [Fact]
    public void SeatingHidesInviteWhenFullAndSpectatorHasNoChat()
    {
        Scene.Build();
        // My uid is 9001, so MySite stays -1 until some seat is given that uid.
        GlobalData.Self.LoginUserInfo = new LocalUserInfo() { uid = 9001 };
        GlobalData.Self.CurrBf_Room = new BF_Room() { bfid = 3022, bfpwd = 111111 };
        DeskHelper.Self.Init();
        Ui_game_Main.Self.Show();
        string invite = "root/bottomRightAnchor/sp_yaoqing";
        string phrase = "root/bottomRightAnchor/sp_Phrase";
        string voice = "root/bottomRightAnchor/sp_Voice";

        DeskHelper.Self.InDesk(0, new GameUserInfo() { uid = 11, nick = "a" });
        Assert.Equal(-1, DeskHelper.Self.MySite);
        Assert.False(Active(phrase));
        Assert.False(Active(voice));
        Assert.True(Active(invite));

        DeskHelper.Self.InDesk(1, new GameUserInfo() { uid = 12, nick = "b" });
        // Seat 2 takes uid 9001, so MySite becomes 2 and the chat buttons show. Invite stays
        // because seat 3 is still empty.
        DeskHelper.Self.InDesk(2, new GameUserInfo() { uid = 9001, nick = "me" });
        Assert.Equal(2, DeskHelper.Self.MySite);
        Assert.True(Active(phrase));
        Assert.True(Active(voice));
        Assert.True(Active(invite));

        // The fourth player fills the table, so invite is hidden.
        DeskHelper.Self.InDesk(3, new GameUserInfo() { uid = 14, nick = "d" });
        Assert.False(Active(invite));
        // Init again resets the desk state DeskHelper holds for the tests that follow.
        DeskHelper.Self.Init();
        Ui_game_Main.StaticHide();
    }
}
