/*
 * Tests drive the program's start through VelnetraSDK, running frames with Scene.Step and polling
 * with Until while web servers on loopback answer in wall time. Restart adds a new VelnetraSDK
 * object and records it in sdks, and Receipt later sends native pay messages to each recorded
 * object. WithHosts points UNITY_WWW_HOSTS at another server and always restores the scene's hosts
 * afterwards. RawWeb is a bare HttpListener for answers the WebServer does not give: unreadable
 * text, or requests held unanswered. The tests share static state and the scene, so each must be
 * able to run after the others, and every helper calls Scene.Build first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using LitJson;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The start (VelnetraSDK.Start), the update check, HttpHelper's queue, avatars and the iOS pay
/// receipts, against the stand-in web server.
/// </summary>
public class StartTests
{
    /// <summary>
    /// Every VelnetraSDK made so far: the scene's and those of later starts.
    /// </summary>
    static List<VelnetraSDK> sdks = new List<VelnetraSDK>();

    /// <summary>
    /// Another start, as a scene reload makes: a new VelnetraSDK object whose Start runs next
    /// frame (the scene's own start has finished first).
    /// </summary>
    static VelnetraSDK Restart()
    {
        // Build runs once a process; it must come before VelnetraSDK.Self is read, since the scene
        // creates that object.
        Scene.Build();
        VelnetraSDK last = VelnetraSDK.Self;
        // The first call waits for the scene's own object to load its game and records it, so
        // Receipt can reach it later.
        if (sdks.Count == 0)
        {
            Until(() => last.CurrGameSDK != null);
            sdks.Add(last);
        }
        VelnetraSDK sdk = new GameObject("VelnetraSDK").AddComponent<VelnetraSDK>();
        // The tests log in once a process (Scene.Login); a start without a stored user keeps the
        // replay player of that login for the tests that follow.
        sdk.CurrGameReplay = last.CurrGameReplay;
        // sdks keeps the scene's object first, then every later one, in the order made.
        sdks.Add(sdk);
        return sdk;
    }

    /// <summary>
    /// Steps frames until done, slowly enough for the network to answer in wall time.
    /// </summary>
    static void Until(Func<bool> done)
    {
        // done is checked before any frame, so a condition already true steps nothing; otherwise
        // up to 400 rounds of one 0.05 s frame and a 20 ms sleep, i.e. 20 s of game time and at
        // least 8 s of wall time, before the assertion fails.
        bool ok = done();
        for (int i = 0; i < 400 && !ok; i++)
        {
            Scene.Step(Scene.Dt);
            Thread.Sleep(20);
            ok = done();
        }
        Assert.True(ok);
    }

    static GameObject Child(UIBase form, string path)
    {
        return form.TranSelf.FindChild(path).gameObject;
    }

    /// <summary>
    /// Runs the action with this UNITY_WWW_HOSTS, then sends the operator's hosts to the scene's
    /// web server again.
    /// </summary>
    static void WithHosts(string hosts, Action action)
    {
        // The finally restores the hosts even when the action's assertion throws, so later tests
        // still reach Scene.Web.
        try
        {
            Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", hosts);
            action();
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", Scene.WebHosts(Scene.Web.Port));
        }
    }

    /// <summary>
    /// A web server of the test's own: answers every request with this text, or holds it
    /// unanswered while the text is null; keeps each request's path and form.
    /// </summary>
    class RawWeb
    {
        public int Port;
        public string Answer;
        public List<KeyValuePair<string, string>> Got = new List<KeyValuePair<string, string>>();
        List<HttpListenerContext> held = new List<HttpListenerContext>();

        public RawWeb(string answer)
        {
            Answer = answer;
            // A free port is found by binding a TcpListener to port 0 and releasing it; the
            // HttpListener then takes that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            // A background thread, so it never keeps the test process alive; it handles one
            // request at a time.
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    // The form is URL-decoded, so tests can search plain text such as
                    // "ret=<html>busy</html>".
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    // Checking Answer and adding to held under the same lock Release takes means
                    // each request is either held and later released, or answered, with none lost
                    // between.
                    lock (Got)
                    {
                        Got.Add(new KeyValuePair<string, string>(ctx.Request.Url.AbsolutePath, WebUtility.UrlDecode(body)));
                        if (Answer == null)
                        {
                            held.Add(ctx);
                            continue;
                        }
                    }
                    Reply(ctx);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Writes Answer as UTF-8 and closes the response, which sends it.
        /// </summary>
        void Reply(HttpListenerContext ctx)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(Answer);
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        public int Count
        {
            // Locked because the listener thread adds to Got concurrently.
            get { lock (Got) { return Got.Count; } }
        }

        /// <summary>
        /// Answers the held requests and all later ones with this text.
        /// </summary>
        public void Release(string answer)
        {
            lock (Got)
            {
                Answer = answer;
                foreach (HttpListenerContext ctx in held)
                {
                    Reply(ctx);
                }
                held.Clear();
            }
        }
    }

    [Fact]
    public void StartWithoutUserChecksForUpdateAndShowsGuestLogin()
    {
        Scene.Build();
        StreamHelper.Self.ClearUserInfo();
        // Counts the update checks already received, so the index below picks the form of this
        // start.
        int checks = Scene.Web.Received(WebServer.UpdatePath).Count;
        VelnetraSDK sdk = Restart();
        Scene.Step(Scene.Dt);
        // The login screen shows at once with the guest button hidden; it appears only once the
        // update check's answer is handled.
        Assert.True(Ui_hall_Login.Self.Visible);
        Assert.False(Child(Ui_hall_Login.Self, "root/btn_guest").activeSelf);
        Until(() => Child(Ui_hall_Login.Self, "root/btn_guest").activeSelf);
        Dictionary<string, string> form = Scene.Web.Received(WebServer.UpdatePath)[checks];
        Assert.Equal("10000", form["vercode"]);
        Assert.Equal("com.galsania.shanxkdd.xxbf", form["pname"]);
        Assert.False(Child(Ui_hall_Login.Self, "root/btn_weixin").activeSelf);
        Assert.False(Ui_hall_Wait.Self.Visible);
        // The new object's game SDK is the same singleton the scene's start picked.
        Assert.Same(torvalia.GameSDK.Self, sdk.CurrGameSDK);
    }

    /// <summary>
    /// The example as a user runs it, in a process of its own, with a stored user, server config
    /// and unconfirmed pay receipt in its data folder; the stand-in servers run in this process.
    /// </summary>
    [Fact]
    public void StartWithStoredUserLogsInAtStoredServer()
    {
        Scene.Build();
        // A game server and web server of this test's own, on free ports, for the child process.
        GameServer game = new GameServer(0, null);
        game.Start();
        WebServer web = new WebServer(0, 0, string.Empty, null);
        web.Start();
        string data = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        // prefs.json in the child's data folder holds a server list pointing at that game server
        // with ip MyIp, the stored user, and one unconfirmed receipt.
        httpServerConfig config = new httpServerConfig();
        config.list.Add(new httpServerItem() { gip = Scene.MyIp, gport = game.Port });
        dataIosPay pay = new dataIosPay();
        pay.arr["k"] = new dataIosPayItem() { info = "receipt-stored" };
        Dictionary<string, string> prefs = new Dictionary<string, string>();
        prefs["serverInfo"] = JsonMapper.ToJson(config);
        prefs["userInfo"] = JsonMapper.ToJson(new LocalUserInfo() { uid = Scene.MyUid, account = "test" });
        prefs["iosPay"] = JsonMapper.ToJson(pay);
        File.WriteAllText(Path.Combine(data, "prefs.json"), JsonSerializer.Serialize(prefs));

        // ProcessPath is the test host; when that is not dotnet itself, dotnet from the PATH runs
        // Example.dll.
        string dotnet = Environment.ProcessPath;
        if (Path.GetFileNameWithoutExtension(dotnet) != "dotnet")
        {
            dotnet = "dotnet";
        }
        ProcessStartInfo info = new ProcessStartInfo(dotnet, "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"");
        info.Environment["UNITY_DATA_PATH"] = data;
        info.Environment["UNITY_WWW_HOSTS"] = Scene.WebHosts(web.Port);
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        StringBuilder output = new StringBuilder();
        List<MessageDate> frames = new List<MessageDate>();
        using (Process run = new Process() { StartInfo = info })
        {
            // Output events arrive on other threads, hence the lock on the builder.
            run.OutputDataReceived += (o, e) => { lock (output) { output.AppendLine(e.Data); } };
            run.ErrorDataReceived += (o, e) => { lock (output) { output.AppendLine(e.Data); } };
            run.Start();
            run.BeginOutputReadLine();
            run.BeginErrorReadLine();
            Stopwatch clock = Stopwatch.StartNew();
            // Collects client frames until there are two and at least one receipt post, or 30 s
            // pass.
            while (clock.Elapsed.TotalSeconds < 30 && (frames.Count < 2 || web.Received(WebServer.PayPath).Count == 0))
            {
                foreach (byte[] frame in game.TakeReceived())
                {
                    frames.Add(new MessageDate(frame));
                }
                Thread.Sleep(50);
            }
            // The child does not exit by itself, so it is killed and waited for before its folder
            // is deleted.
            run.Kill();
            run.WaitForExit();
        }
        Directory.Delete(data, true);
        // One update check, then 1_1 and 2_1 in that order; 2_1 starts with MyUid, and the stored
        // receipt is posted as payinfo.
        Assert.Single(web.Received(WebServer.UpdatePath));
        Assert.Equal(new string[] { "1_1", "2_1" }, frames.ConvertAll(m => m.Name).ToArray());
        Assert.Equal(Scene.MyUid, frames[1].ReadInt32());
        Assert.Equal("receipt-stored", web.Received(WebServer.PayPath)[0]["payinfo"]);
        // The shop and share config load without error (GetShopConfig, GetShareDataConfig).
        Assert.DoesNotContain("err  Get", output.ToString());
    }

    /// <summary>
    /// A start whose update check the given server answers, with no stored user.
    /// </summary>
    static void StartAgainst(int port, Func<bool> answered)
    {
        Scene.Build();
        // Clears the stored user and hides screens an earlier test left open, so answered reflects
        // this start alone.
        StreamHelper.Self.ClearUserInfo();
        Ui_hall_Tip.Self.Hide();
        Ui_hall_Update.StaticHide();
        // Restart runs inside WithHosts so the new start's update check reaches this port; the
        // hosts are restored only after Until returns.
        WithHosts(Scene.WebHosts(port), () =>
        {
            Restart();
            Until(answered);
        });
    }

    [Fact]
    public void UpgradeTipOpensUpdateScreen()
    {
        // Version 1 gives a tip with no cancel button (checked below), and its '|' shows as a line
        // break.
        WebServer web = new WebServer(0, 1, "1.1|修复", null);
        web.Start();
        StartAgainst(web.Port, () => Ui_hall_Tip.Self.Visible);
        Assert.Equal("1.1\n修复", Child(Ui_hall_Tip.Self, "root/lb_content").GetComponent<UILabel>().text);
        Assert.False(Child(Ui_hall_Tip.Self, "root/btn_cancel").activeSelf);
        // SendMessage calls the button's OnClick handler directly, without a frame.
        Child(Ui_hall_Tip.Self, "root/btn_ok").SendMessage("OnClick");
        Assert.True(Ui_hall_Update.Self.Visible);
        Assert.False(Ui_hall_Tip.Self.Visible);
        Assert.False(Child(Ui_hall_Login.Self, "root/btn_guest").activeSelf);
        // A start that has loaded the game again, for the tests that follow.
        Ui_hall_Update.StaticHide();
        // Leaves a start whose game has loaded, which later tests rely on.
        Restart();
        Until(() => VelnetraSDK.Self.CurrGameSDK != null);
    }

    [Fact]
    public void OptionalUpdateCanBeSkippedAndLoadsGame()
    {
        WebServer web = new WebServer(0, 2, "1.1", null);
        web.Start();
        StartAgainst(web.Port, () => Ui_hall_Tip.Self.Visible);
        Assert.False(Child(Ui_hall_Login.Self, "root/btn_guest").activeSelf);
        Child(Ui_hall_Tip.Self, "root/btn_cancel").SendMessage("OnClick");
        Assert.False(Ui_hall_Tip.Self.Visible);
        Assert.False(Ui_hall_Update.Self.Visible);
        Assert.True(Child(Ui_hall_Login.Self, "root/btn_guest").activeSelf);
    }

    [Fact]
    public void UnreadableUpdateAnswerReportsBugAndLoadsGame()
    {
        // Answers every request, the update check and the bug report alike, with text that is not
        // the expected reply.
        RawWeb web = new RawWeb("<html>busy</html>");
        // The bug report goes to the same host; it leaves the frame after the answer.
        StartAgainst(web.Port, () => Child(Ui_hall_Login.Self, "root/btn_guest").activeSelf && web.Count == 2);
        // The report carries id 20 and the raw answer text.
        string bug = web.Got.Find(r => r.Key == "/pophp/bug/bug.php").Value;
        Assert.Contains("id=20&", bug);
        Assert.Contains("ret=<html>busy</html>", bug);
        Assert.False(Ui_hall_Tip.Self.Visible);
    }

    [Fact]
    public void HttpQueueRunsFiveAtOnceAndReportsEachTimeoutOnce()
    {
        Scene.Build();
        // Answer null: every request is held, so none completes until Release.
        RawWeb slow = new RawWeb(null);
        List<string> tags = new List<string>();
        WithHosts("slow.example=127.0.0.1:" + slow.Port + "," + Scene.WebHosts(Scene.Web.Port), () =>
        {
            for (int i = 0; i < 7; i++)
            {
                HttpHelper.Self.GetHttpRes("http://slow.example/r" + i, "t" + i, (WWW www, string tag) => tags.Add(tag));
            }
            // Only five of the seven reach the server, and 20 more frames do not send a sixth; the
            // other two stay queued.
            Until(() => slow.Count == 5);
            for (int i = 0; i < 20; i++)
            {
                Scene.Step(Scene.Dt);
                Thread.Sleep(5);
            }
            Assert.Equal(5, slow.Count);
            int bugs = Scene.Web.Received(WebServer.BugPath).Count;
            // 12 s of game time, over two 5 s periods, with no callback called for a held request.
            Scene.Step(12);
            Assert.Empty(tags);
            // Releasing the five lets the queue send the last two, which are answered at once, so
            // all seven callbacks run.
            slow.Release(string.Empty);
            Until(() => tags.Count == 7);
            Until(() => Scene.Web.Received(WebServer.BugPath).Count >= bugs + 5);
            Scene.Step(1);
            // Exactly five reports, one per held request, despite 12 s passing; the two answered
            // at once report nothing.
            List<Dictionary<string, string>> reports = Scene.Web.Received(WebServer.BugPath).GetRange(bugs, 5);
            Assert.Equal(bugs + 5, Scene.Web.Received(WebServer.BugPath).Count);
            Assert.All(reports, f => Assert.Equal("http cmd out time 5s no return", f["des"]));
            Dictionary<string, string> form = reports[0];
            // chk is the JalrevexPwdMd5 of nine form fields joined in this order.
            Assert.Equal(MessageDate.JalrevexPwdMd5(form["com"] + form["task"] + form["mach"] + form["area"] + form["gid"] + form["sp"]
                + form["qd"] + form["apkid"] + form["tnow"]), form["chk"]);
        });
        // Sorted, as completion order is not fixed.
        tags.Sort();
        Assert.Equal(new string[] { "t0", "t1", "t2", "t3", "t4", "t5", "t6" }, tags.ToArray());
    }

    [Fact]
    public void AvatarDownloadsOnceAndLateOneIsNotShown()
    {
        Scene.Build();
        byte[] png = new byte[] { 0x89, 0x50, 0x4e, 0x47, 7 };
        // The avatar server's folder serves these files under the uid's name.
        File.WriteAllBytes(Path.Combine(Scene.Avatars, "90017.png"), png);
        File.WriteAllBytes(Path.Combine(Scene.Avatars, "90018.png"), new byte[] { 0x89, 8 });
        UserBase user = new UserBase() { uid = 90017, thead = "http://head.example/90017.png" };
        UITexture first = new GameObject("head1").AddComponent<UITexture>();
        StreamHelper.Self.SetHeadImg(first, user);
        // Until the download is in, the texture is the one LoadUrlImg gives for an empty url.
        Assert.Same(ResHelper.Self.LoadUrlImg(string.Empty), first.mainTexture);
        // Waits until the texture encodes back to exactly the bytes served.
        Until(() => first.mainTexture is Texture2D && ((Texture2D)first.mainTexture).EncodeToPNG().AsSpan().SequenceEqual(png));
        UITexture second = new GameObject("head2").AddComponent<UITexture>();
        StreamHelper.Self.SetHeadImg(second, user);
        // A second set for the same user gets the texture at once, and the file is fetched only
        // once.
        Assert.Equal(png, ((Texture2D)second.mainTexture).EncodeToPNG());
        Scene.Step(1);
        Assert.Single(Scene.Web.Received("/90017.png"));

        // The texture goes to another player (no avatar) before the first one's download is in.
        UITexture seat = new GameObject("head3").AddComponent<UITexture>();
        // The second call replaces the first before its download is in; once 90018's download is
        // stored, the texture still keeps the empty-url default.
        StreamHelper.Self.SetHeadImg(seat, new UserBase() { uid = 90018, thead = "http://head.example/90018.png" });
        StreamHelper.Self.SetHeadImg(seat, new UserBase() { uid = 90019, thead = string.Empty });
        Until(() => PlayerPrefs.HasKey("90018"));
        Scene.Step(Scene.Dt);
        Assert.Same(ResHelper.Self.LoadUrlImg(string.Empty), seat.mainTexture);
    }

    static int Posts(string receipt)
    {
        // Counts the pay posts whose payinfo is this receipt.
        return Scene.Web.Received(WebServer.PayPath).FindAll(f => f["payinfo"] == receipt).Count;
    }

    static bool Stored(string receipt)
    {
        // Reads prefs.json directly; stored means the iosPay entry contains the receipt text.
        string file = Path.Combine(Application.persistentDataPath, "prefs.json");
        Dictionary<string, string> prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
        return prefs.ContainsKey("iosPay") && prefs["iosPay"].Contains(receipt);
    }

    /// <summary>
    /// The native side's 1002 message (a pay receipt) to the scene's VelnetraSDK object; after
    /// several starts here there are several such objects, and IosPay listens to the one of the
    /// first login.
    /// </summary>
    static void Receipt(string receipt)
    {
        string json = JsonMapper.ToJson(new PlatRetData() { type = "1002", jsonstr = receipt });
        // With no restart yet, only the scene's object gets the message.
        foreach (VelnetraSDK sdk in sdks.Count == 0 ? new List<VelnetraSDK>() { VelnetraSDK.Self } : sdks)
        {
            sdk.gameObject.SendMessage("PlatCallUnity3d_API", json);
        }
    }

    [Fact]
    public void PayReceiptIsPostedEveryFiveSecondsUntilAnswered()
    {
        Scene.Login();
        string unpaid = "receipt-" + Guid.NewGuid().ToString("N");
        // The receipt is stored at once, posted within Until, and not again for 4.5 s; each
        // further 5 s adds one post while it stays stored.
        Receipt(unpaid);
        Assert.True(Stored(unpaid));
        Until(() => Posts(unpaid) == 1);
        Scene.Step(4.5f);
        Assert.Equal(1, Posts(unpaid));
        for (int i = 2; i <= 6; i++)
        {
            Scene.Step(0.5f);
            Until(() => Posts(unpaid) == i);
            Assert.True(Stored(unpaid));
            Scene.Step(4.5f);
        }
        // After the sixth post the receipt leaves prefs.json, and 6 more seconds bring no seventh.
        Until(() => !Stored(unpaid));
        Scene.Step(6);
        Assert.Equal(6, Posts(unpaid));

        string pending = "receipt-" + Guid.NewGuid().ToString("N");
        try
        {
            // Answer "3" keeps the receipt posted every 5 s; after switching to "1" the third post
            // removes it.
            Scene.Web.SetPayAnswer("3");
            Receipt(pending);
            Until(() => Posts(pending) == 1);
            Scene.Step(5);
            Until(() => Posts(pending) == 2);
            Scene.Web.SetPayAnswer("1");
            Scene.Step(5);
            Until(() => Posts(pending) == 3);
            Until(() => !Stored(pending));
            Scene.Step(6);
            Assert.Equal(3, Posts(pending));
        }
        finally
        {
            // The finally restores answer "2" even when an assertion fails, for the tests that
            // follow.
            Scene.Web.SetPayAnswer("2");
        }
    }
}
