// Stand-in for the engine's WWW download: reads an http(s) URL, a file:// URL or a local path on a background task.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        readonly double started = Time.now;
        readonly Stopwatch clock = Stopwatch.StartNew();
        byte[] data;
        string failure;
        Texture2D tex;

        public WWW(string url)
        {
            task = Task.Run(() => Fetch(url));
        }

        async Task Fetch(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (HttpResponseMessage res = await client.GetAsync(url))
                    {
                        if (res.IsSuccessStatusCode) data = await res.Content.ReadAsByteArrayAsync();
                        else failure = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
                else data = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        // the host steps game time faster than real time: the download is given, in real time, the game time that has passed
        bool done
        {
            get
            {
                double behind = Time.now - started - clock.Elapsed.TotalSeconds;
                return task.IsCompleted || behind > 0 && task.Wait(TimeSpan.FromSeconds(behind));
            }
        }

        public override bool keepWaiting { get { return !done; } }

        public string error { get { return done ? failure : null; } }

        public Texture2D texture
        {
            get
            {
                if (tex == null && done && data != null) tex = Decode(data);
                return tex;
            }
        }

        public void Dispose() { data = null; }

        static Texture2D Decode(byte[] b)
        {
            bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            // the engine gives an 8x8 placeholder for data it cannot read as an image
            return png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
        }

        static int BigEndian(byte[] b, int i)
        {
            return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        }
    }
}
