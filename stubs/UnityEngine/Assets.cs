/*
 * Stand-in for the Unity engine's asset and network access: Resources (files under the Resources
 * folder beside the program, named by their path without the last extension), TextAsset, and WWW,
 * a real GET in the background for http and file URLs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            if (file == null) return null;
            Object asset = file.EndsWith(".png") ? (Object)WWW.ReadPng(File.ReadAllBytes(file)) : new TextAsset { text = File.ReadAllText(file) };
            asset.name = Path.GetFileName(path);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).ToArray();
        }
    }

    public class WWW
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> m_task;

        public WWW(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) m_task = Task.FromException<byte[]>(new ArgumentException("invalid URL " + url));
            else if (uri.IsFile) m_task = Task.Run(() => File.ReadAllBytes(uri.LocalPath));
            else m_task = Task.Run(async () =>
            {
                HttpResponseMessage r = await s_client.GetAsync(uri);
                if (!r.IsSuccessStatusCode) throw new HttpRequestException((int)r.StatusCode + " " + r.ReasonPhrase);
                return await r.Content.ReadAsByteArrayAsync();
            });
        }

        bool m_polled;

        /// <summary>The first poll waits up to 2 s for the answer, so a download from this machine is done
        /// by the next frame as on a device; later polls wait 1 ms.</summary>
        public bool isDone
        {
            get
            {
                try { m_task.Wait(m_polled ? 1 : 2000); } catch (AggregateException) { }
                m_polled = true;
                return m_task.IsCompleted;
            }
        }
        public string error
        {
            get { return m_task.IsFaulted ? m_task.Exception.GetBaseException().Message : null; }
        }
        public byte[] bytes { get { return isDone && !m_task.IsFaulted ? m_task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return ReadPng(bytes); } }

        /// <summary>A texture of the PNG's size; a body that is no PNG gives Unity's 8 by 8 error texture.</summary>
        internal static Texture2D ReadPng(byte[] b)
        {
            if (b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return new Texture2D(8, 8);
            Func<int, int> be = i => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
            return new Texture2D(be(16), be(20));
        }
    }
}
