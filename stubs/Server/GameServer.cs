// Stand-in for the game server (TCP). It runs no game: it accepts the client, prints each frame
// it receives and sends the frames of a script. Script lines: the message that triggers the frame
// (`connect`, or a received message as main_sub, e.g. `2_1`) and the frame in hex; `#` starts a
// comment. Frames: Int32 length of the whole frame, Int16 main, Int16 sub, Int16 x, Int16 y, body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
    public class GameServer
    {
        public int Port;
        private TcpListener listener;
        private NetworkStream client;
        private readonly List<KeyValuePair<string, byte[]>> script = new List<KeyValuePair<string, byte[]>>();
        private readonly List<byte[]> received = new List<byte[]>();

        public GameServer(int port, string scriptPath)
        {
            Port = port;
            if (scriptPath == null)
            {
                return;
            }
            foreach (string raw in File.ReadAllLines(scriptPath))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                string[] parts = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                script.Add(new KeyValuePair<string, byte[]>(parts[0], Convert.FromHexString(parts[1].Replace(" ", string.Empty))));
            }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends a frame, or any part of one, to the client connected last.
        /// </summary>
        public void Send(byte[] frame)
        {
            Console.WriteLine("game send {0}: {1}", Name(frame), Convert.ToHexString(frame));
            lock (received)
            {
                client.Write(frame, 0, frame.Length);
            }
        }

        /// <summary>
        /// The frames received since the last call, oldest first.
        /// </summary>
        public List<byte[]> TakeReceived()
        {
            lock (received)
            {
                List<byte[]> ret = new List<byte[]>(received);
                received.Clear();
                return ret;
            }
        }

        private static string Name(byte[] frame)
        {
            if (frame.Length < 8 || BitConverter.ToInt32(frame, 0) != frame.Length)
            {
                return "part of a frame";
            }
            return BitConverter.ToInt16(frame, 4) + "_" + BitConverter.ToInt16(frame, 6);
        }

        private void SendScript(string trigger)
        {
            foreach (KeyValuePair<string, byte[]> item in script)
            {
                if (item.Key == trigger)
                {
                    Send(item.Value);
                }
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                tcp.NoDelay = true;
                Console.WriteLine("game client connected from {0}", tcp.Client.RemoteEndPoint);
                client = tcp.GetStream();
                new Thread(() => ReadLoop(tcp)) { IsBackground = true }.Start();
                SendScript("connect");
            }
        }

        private void ReadLoop(TcpClient tcp)
        {
            NetworkStream stream = tcp.GetStream();
            byte[] head = new byte[12];
            try
            {
                while (ReadAll(stream, head, 0, head.Length))
                {
                    byte[] frame = new byte[BitConverter.ToInt32(head, 0)];
                    Array.Copy(head, frame, head.Length);
                    if (!ReadAll(stream, frame, head.Length, frame.Length - head.Length))
                    {
                        break;
                    }
                    Console.WriteLine("game recv {0}: {1}", Name(frame), Convert.ToHexString(frame));
                    lock (received)
                    {
                        received.Add(frame);
                    }
                    SendScript(Name(frame));
                }
            }
            catch (IOException)
            {
            }
            Console.WriteLine("game client closed");
            tcp.Close();
        }

        private static bool ReadAll(NetworkStream stream, byte[] buf, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buf, offset, count);
                if (n == 0)
                {
                    return false;
                }
                offset += n;
                count -= n;
            }
            return true;
        }
    }
}
