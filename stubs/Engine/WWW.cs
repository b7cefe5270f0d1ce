// Stand-in for the engine's WWW download: reads an http(s) URL, a file:// URL or a local path on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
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

        public override bool keepWaiting { get { return !task.IsCompleted; } }

        public string error { get { return task.IsCompleted ? failure : null; } }

        public Texture2D texture
        {
            get
            {
                if (tex == null && task.IsCompleted && data != null) tex = Decode(data);
                return tex;
            }
        }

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
