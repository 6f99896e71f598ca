// Stand-in for UnityEngine's (obsolete) WWW: file:// reads the file; an http(s) URL whose host the host
// program registered with RegisterServer is answered in-process; other hosts, or any network URL while
// Application.internetReachability is NotReachable, fail with `error` set. The request is done one frame later.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly ConcurrentDictionary<string, Func<string, byte[]>> servers =
            new ConcurrentDictionary<string, Func<string, byte[]>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Host API: requests to http(s)://host/... are answered by answer(url); null means 404.</summary>
        public static void RegisterServer(string host, Func<string, byte[]> answer) { servers[host] = answer; }

        readonly int madeInFrame;
        readonly byte[] data;
        readonly string err;

        public WWW(string url)
        {
            this.url = url;
            madeInFrame = EngineLoop.frameCount;
            err = Fetch(url, out data);
        }

        static string Fetch(string url, out byte[] data)
        {
            data = null;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string path = "/" + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
                if (path.Length > 2 && path[2] == ':') path = path.Substring(1);
                if (!File.Exists(path)) return "Couldn't open file " + path;
                data = File.ReadAllBytes(path);
                return null;
            }
            if (Application.internetReachability == NetworkReachability.NotReachable) return "Cannot connect to destination host";
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return "Malformed URL";
            if (!servers.TryGetValue(uri.Host, out Func<string, byte[]> answer)) return "Cannot resolve destination host";
            try
            {
                data = answer(url);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return "500 Internal Server Error";
            }
            return data == null ? "404 Not Found" : null;
        }

        public string url { get; private set; }
        public override bool keepWaiting { get { return EngineLoop.frameCount <= madeInFrame; } }
        public string error { get { return err; } }
        public byte[] bytes { get { return data ?? new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return DecodeText(bytes); } }

        /// <summary>A new texture of the downloaded image; null if there is none.</summary>
        public Texture2D texture { get { return data == null ? null : Texture2D.Decode(data, ""); } }

        public AssetBundle assetBundle { get { return null; } }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            string file = url.Split('?')[0];
            return new AudioClip { name = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(file)) };
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

        public void Dispose() { }

        internal static string DecodeText(byte[] bytes)
        {
            string s = Encoding.UTF8.GetString(bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }
}
