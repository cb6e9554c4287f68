// Stand-in for Unity's WWW and WWWForm: real HTTP (GET, or a urlencoded POST of the form) on a
// background task. UNITY_WWW_HOSTS ("host=127.0.0.1:port,...") sends requests for a listed host
// to that address over plain http, keeping path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW : IDisposable
    {
        static HttpClient client = new HttpClient();
        CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data;
        string err;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            string target = Redirect(url);
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage resp = form == null
                        ? await client.GetAsync(target, cancel.Token)
                        : await client.PostAsync(target, new FormUrlEncodedContent(form.fields), cancel.Token);
                    byte[] body = await resp.Content.ReadAsByteArrayAsync();
                    if (resp.IsSuccessStatusCode)
                    {
                        data = body;
                    }
                    else
                    {
                        err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception ex)
                {
                    err = ex.Message;
                }
                done = true;
            });
        }

        static string Redirect(string url)
        {
            string hosts = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS");
            Uri uri;
            if (string.IsNullOrEmpty(hosts) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return url;
            }
            // Unity's WWW has no such redirect. Pairs are tried in order, the first host match
            // (case ignored) wins, and a pair without exactly one '=' is skipped.
            foreach (string pair in hosts.Split(','))
            {
                string[] kv = pair.Split('=');
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    return "http://" + kv[1].Trim() + uri.PathAndQuery;
                }
            }
            return url;
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return done ? err : null; }
        }

        public byte[] bytes
        {
            get { return done && data != null ? data : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
