using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Server;
using UnityEngine;
using Xunit;

// The singletons of the program are static, as in Unity: one scene a process, one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program once, as the example does, and steps the engine's frames.
/// </summary>
public static class Scene
{
    public const float Dt = 0.05f;
    static bool built = false;

    /// <summary>
    /// The stand-in web server of the operator that the start's requests reach (upstate 0), and
    /// the folder of the avatar images it serves (http://head.example/file).
    /// </summary>
    public static WebServer Web = null;
    public static string Avatars = null;

    /// <summary>
    /// UNITY_WWW_HOSTS sending the operator's hosts to a web server on this port.
    /// </summary>
    public static string WebHosts(int port)
    {
        string to = "=127.0.0.1:" + port;
        return "up2016.example" + to + ",iospay.example" + to + ",head.example" + to;
    }

    public static void Build()
    {
        if (built)
        {
            return;
        }
        built = true;
        string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
        Avatars = Path.Combine(data, "avatars");
        Directory.CreateDirectory(Avatars);
        Web = new WebServer(0, 0, string.Empty, Avatars);
        Web.Start();
        Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", WebHosts(Web.Port));
        Example.BuildScene();
        Step(Dt);
    }

    /// <summary>
    /// Runs the frames of this many seconds of game time.
    /// </summary>
    public static void Step(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / Dt));
        for (int i = 0; i < frames; i++)
        {
            Player.Frame(Dt);
        }
    }

    public const int MyUid = 1001;
    public const int MyIp = 0x0100007f;
    /// <summary>
    /// The stand-in game server the client is logged in to (Login).
    /// </summary>
    public static GameServer Game = null;
    static List<MessageDate> sent = new List<MessageDate>();

    /// <summary>
    /// The first time: waits for the start to pick the table game, starts the stand-in game
    /// server on a free port and logs in user MyUid through VelnetraSDK.CallLogin. Each time: the
    /// server answers the login (MyUid, ip MyIp), so the hall shows, out of any room.
    /// </summary>
    public static void Login()
    {
        Build();
        if (Game != null)
        {
            if (GlobalData.Self.LoginUserInfo == null)
            {
                GlobalData.Self.LoginUserInfo = new LocalUserInfo() { uid = MyUid, account = "test" };
            }
            PushLogin();
            return;
        }
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (VelnetraSDK.Self.CurrGameSDK == null && clock.Elapsed.TotalSeconds < 30)
        {
            Step(Dt);
            Thread.Sleep(5);
        }
        Game = new GameServer(0, null);
        Game.Start();
        DataHelpher.GameIp = "127.0.0.1";
        DataHelpher.GamePort = Game.Port;
        GlobalData.Self.LoginUserInfo = new LocalUserInfo() { uid = MyUid, account = "test" };
        VelnetraSDK.Self.CallLogin();
        clock.Restart();
        do
        {
            Step(Dt);
        }
        while (Sent(2, 1, 0.01) == null && clock.Elapsed.TotalSeconds < 30);
        PushLogin();
    }

    /// <summary>
    /// The server's login answer: logged in as MyUid, nick "me", ip MyIp.
    /// </summary>
    public static void PushLogin()
    {
        MessageDate msg = HallMsg.NewMsg(2, 1);
        msg.WriteInt32(1);
        msg.WriteInt32(MyUid);
        msg.WriteString("me");
        msg.WriteString(string.Empty);
        msg.WriteInt32(MyIp);
        msg.WriteInt64(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        Push(msg);
    }

    /// <summary>
    /// The server sends these bytes (a frame, or part of one); the client reads them next frame.
    /// </summary>
    public static void Push(byte[] data)
    {
        Game.Send(data);
        Thread.Sleep(20);
        Step(Dt);
    }

    public static void Push(MessageDate msg)
    {
        Push(msg.GetBytes());
    }

    /// <summary>
    /// The first frame main_sub that the client sent since the last ClearSent, waiting up to
    /// 'wait' seconds of wall time for it; null if none came. It is taken off the list.
    /// </summary>
    public static MessageDate Sent(int main, int sub, double wait = 1)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (true)
        {
            foreach (byte[] frame in Game.TakeReceived())
            {
                sent.Add(new MessageDate(frame));
            }
            MessageDate found = sent.Find(m => m.MainID == main && m.SubID == sub);
            if (found != null || clock.Elapsed.TotalSeconds > wait)
            {
                sent.Remove(found);
                return found;
            }
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// Forgets the frames the client sent so far.
    /// </summary>
    public static void ClearSent()
    {
        Thread.Sleep(20);
        Game.TakeReceived();
        sent.Clear();
    }

    /// <summary>
    /// Logged in, the server puts me in room bfid (base 2, round 1 of 8, rule1 1, the IP check
    /// fangzb), watching seat 0.
    /// </summary>
    public static void EnterRoom(int bfid, int bfidx, int fangzb)
    {
        Login();
        MessageDate msg = HallMsg.NewMsg(3, 31);
        foreach (int val in new int[] { bfid, bfidx, 123456, 2, 1, 8, 1, fangzb })
        {
            msg.WriteInt32(val);
        }
        msg.WriteSByte(0);
        Push(msg);
        ClearSent();
    }

    /// <summary>
    /// The server seats a player (3_34) and gives the details (2_11): nick "me" for me, else
    /// "p" and the seat; ready and on line.
    /// </summary>
    public static void Seat(sbyte site, int uid, int ip, int score)
    {
        MessageDate msg = HallMsg.NewMsg(3, 34);
        msg.WriteSByte(0);
        msg.WriteSByte(site);
        msg.WriteInt32(uid);
        msg.WriteString(string.Empty);
        Push(msg);
        msg = HallMsg.NewMsg(2, 11);
        msg.WriteSByte(site);
        msg.WriteInt32(uid);
        msg.WriteString(uid == MyUid ? "me" : "p" + site);
        msg.WriteString(string.Empty);
        msg.WriteSByte(1);
        msg.WriteInt32(ip);
        msg.WriteInt32(score);
        msg.WriteSByte(0);
        msg.WriteSByte(1);
        Push(msg);
    }
}
