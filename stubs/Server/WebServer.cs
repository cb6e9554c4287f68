// Stand-in for the operator's web servers: the update check (update.php), the iOS pay callback,
// bug reports and avatar images. Plain HTTP on 127.0.0.1, one request a connection; the client
// reaches it through UNITY_WWW_HOSTS (host=127.0.0.1:port). It runs no shop: every pay receipt
// is answered unpaid unless a test sets another answer with SetPayAnswer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
    public class WebServer
    {
        public const string UpdatePath = "/pophp/update/update.php";
        public const string PayPath = "/ios/callback.html";
        public const string BugPath = "/pophp/bug/bug.php";

        int port;
        int upstate;
        string des;
        string avatarsDir;
        TcpListener listener;
        string payAnswer = "2";
        List<KeyValuePair<string, Dictionary<string, string>>> received = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public WebServer(int port, int upstate, string des, string avatarsDir)
        {
            this.port = port;
            this.upstate = upstate;
            this.des = des;
            this.avatarsDir = avatarsDir;
        }

        public int Port
        {
            get { return listener == null ? port : ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    // A thread of its own, not the pool's: a pool thread blocked on a read could
                    // starve the in-process client that has yet to write.
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }

        /// <summary>
        /// The ret that the pay callback gives from now on ("1" paid, "2" unpaid, "3" not yet known).
        /// </summary>
        public void SetPayAnswer(string ret)
        {
            payAnswer = ret;
        }

        /// <summary>
        /// The fields of every request answered at this path so far, oldest first.
        /// </summary>
        public List<Dictionary<string, string>> Received(string path)
        {
            List<Dictionary<string, string>> ret = new List<Dictionary<string, string>>();
            lock (received)
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> item in received)
                {
                    if (item.Key == path)
                    {
                        ret.Add(item.Value);
                    }
                }
            }
            return ret;
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                string head = ReadHead(stream);
                string[] lines = head.Split("\r\n");
                string[] first = lines[0].Split(' ');
                int length = 0;
                foreach (string line in lines)
                {
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        length = int.Parse(line.Substring(15).Trim());
                    }
                }
                byte[] body = new byte[length];
                int read = 0;
                while (read < length)
                {
                    int n = stream.Read(body, read, length - read);
                    if (n == 0)
                    {
                        break;
                    }
                    read += n;
                }
                string target = first.Length > 1 ? first[1] : "/";
                string path = target;
                string query = string.Empty;
                int q = target.IndexOf('?');
                if (q >= 0)
                {
                    path = target.Substring(0, q);
                    query = target.Substring(q + 1);
                }
                Dictionary<string, string> form = ParseForm(query);
                foreach (KeyValuePair<string, string> item in ParseForm(Encoding.UTF8.GetString(body)))
                {
                    form[item.Key] = item.Value;
                }
                Console.WriteLine("web: {0} {1}", first[0], path);
                Answer(stream, path, form);
                lock (received)
                {
                    received.Add(new KeyValuePair<string, Dictionary<string, string>>(path, form));
                }
            }
        }

        void Answer(Stream stream, string path, Dictionary<string, string> form)
        {
            if (path == UpdatePath)
            {
                Reply(stream, 200, "application/json", Encoding.UTF8.GetBytes(UpdateText(upstate, des)));
            }
            else if (path == PayPath)
            {
                Reply(stream, 200, "application/json", Encoding.UTF8.GetBytes("{\"ret\":\"" + payAnswer + "\"}"));
            }
            else if (path == BugPath)
            {
                StringBuilder sb = new StringBuilder("bug report:");
                foreach (KeyValuePair<string, string> item in form)
                {
                    sb.Append(' ').Append(item.Key).Append('=').Append(item.Value);
                }
                Console.WriteLine(sb.ToString());
                Reply(stream, 200, "text/plain", Encoding.UTF8.GetBytes("ok"));
            }
            else
            {
                string file = avatarsDir == null ? null : Path.Combine(avatarsDir, Path.GetFileName(path));
                if (file != null && File.Exists(file))
                {
                    Reply(stream, 200, "application/octet-stream", File.ReadAllBytes(file));
                }
                else
                {
                    Reply(stream, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
            }
        }

        static string UpdateText(int upstate, string des)
        {
            StringBuilder sb = new StringBuilder("{\"upstate\":" + upstate + ",\"des\":\"");
            foreach (char c in des ?? string.Empty)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append("\"}").ToString();
        }

        static string ReadHead(Stream stream)
        {
            List<byte> bytes = new List<byte>();
            while (bytes.Count < 4 || bytes[bytes.Count - 4] != '\r' || bytes[bytes.Count - 3] != '\n'
                || bytes[bytes.Count - 2] != '\r' || bytes[bytes.Count - 1] != '\n')
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    break;
                }
                bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
            return form;
        }

        static void Reply(Stream stream, int code, string type, byte[] body)
        {
            string head = "HTTP/1.1 " + code + (code == 200 ? " OK" : " Not Found") + "\r\nContent-Type: " + type
                + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] h = Encoding.ASCII.GetBytes(head);
            stream.Write(h, 0, h.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
