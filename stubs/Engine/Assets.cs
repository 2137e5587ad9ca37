// Stands in for Unity's asset types and loading: Resources.Load, TextAsset, Sprite, Texture2D, AudioClip,
// AssetBundle. Nothing is drawn or played; images are kept only as their size.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
        public string text => data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF
            ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }

        /// <summary>Pixel size from a PNG header or a JPEG frame marker; null when neither.</summary>
        internal static (int w, int h)? ImageSize(byte[] b)
        {
            if (b == null) return null;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    byte m = b[i + 1];
                    if (m == 0xFF || m == 0x01 || (m >= 0xD0 && m <= 0xD9)) { i += (m == 0xFF ? 1 : 2); continue; }
                    int len = (b[i + 2] << 8) | b[i + 3];
                    bool sof = m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC;
                    if (sof) return ((b[i + 7] << 8) | b[i + 8], (b[i + 5] << 8) | b[i + 6]);
                    i += 2 + len;
                }
            }
            return null;
        }

        internal static Texture2D FromBytes(byte[] b)
        {
            var s = ImageSize(b) ?? (1, 1);
            return new Texture2D(s.w, s.h);
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>
        /// The texture and pivot are ignored and only rect is kept, unlike Unity's Sprite, which
        /// keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect };
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
        /// <summary>Length in seconds.</summary>
        public float length { get; set; }
    }

    public class AssetBundle : Object { }

    public static class Resources
    {
        static readonly string[] exts = { ".txt", ".json", ".bytes", ".png", ".jpg", "" };

        /// <summary>Reads AppContext.BaseDirectory/Resources/path(+extension); null when no such file.</summary>
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var ext in exts)
            {
                string f = baseName + ext;
                if (!File.Exists(f)) continue;
                byte[] bytes = File.ReadAllBytes(f);
                Object o = null;
                // Only text assets, sprites and textures are built. Loading an AudioClip or
                // AssetBundle gives null even when the file exists, unlike Unity, which loads
                // audio from Resources.
                if (type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(bytes);
                else if (type == typeof(Sprite)) { var t = Texture2D.FromBytes(bytes); o = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f)); }
                else if (type == typeof(Texture2D)) o = Texture2D.FromBytes(bytes);
                if (o != null) { o.name = Path.GetFileName(path); return o; }
            }
            return null;
        }
    }
}
