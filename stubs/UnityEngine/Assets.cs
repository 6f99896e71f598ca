// Stand-in for UnityEngine's assets and asset-like components: Resources (files under
// <bin>/Resources plus prefabs the host registers as builders), Texture2D (StbImageSharp decodes,
// StbImageWriteSharp encodes PNG), Sprite, Material, Shader, AudioClip, TextAsset, Font, AssetBundle, and the
// renderer/particle/light/collider/audio components, which only hold their state (nothing is drawn or heard).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExt = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] audioExt = { ".mp3", ".wav", ".ogg" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>Host API: Load(path) returns one prefab built once by `build` (kept out of the scene,
        /// inactive); Instantiate of it calls `build` again and activates the copy.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            builders[path] = build;
            cache.Remove(path);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (type == null) type = typeof(Object);
            if (builders.TryGetValue(path, out Func<GameObject> build))
            {
                if (!cache.TryGetValue(path, out Object cached) || !cached)
                {
                    GameObject go = build();
                    go.prefabBuilder = build;
                    go.name = path.Substring(path.LastIndexOf('/') + 1);
                    EngineLoop.SetInScene(go, false);
                    cache[path] = cached = go;
                }
                var prefab = (GameObject)cached;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
                if (type.IsInstanceOfType(prefab)) return prefab;
            }
            Object asset = LoadFile(path, type);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object LoadFile(string path, Type type)
        {
            IEnumerable<string> exts = new string[0];
            if (type.IsAssignableFrom(typeof(TextAsset))) exts = exts.Concat(textExt);
            if (type.IsAssignableFrom(typeof(Texture2D))) exts = exts.Concat(imageExt);
            if (type.IsAssignableFrom(typeof(AudioClip))) exts = exts.Concat(audioExt);
            foreach (string ext in exts)
            {
                string file = Path.Combine(Root, path + ext);
                if (cache.TryGetValue(file, out Object hit) && hit != null) return hit;
                if (!File.Exists(file)) continue;
                byte[] bytes = File.ReadAllBytes(file);
                string n = Path.GetFileNameWithoutExtension(file);
                Object asset;
                if (textExt.Contains(ext)) asset = new TextAsset(bytes) { name = n };
                else if (imageExt.Contains(ext)) asset = Texture2D.Decode(bytes, n);
                else asset = new AudioClip { name = n };
                if (asset != null) cache[file] = asset;
                return asset;
            }
            return null;
        }

        /// <summary>Every registered prefab and file under the folder (subfolders too) of that type.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/') + "/";
            var names = new List<string>(builders.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal));
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    names.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                }
            }
            return names.Distinct().Select(n => Load(n, typeof(T)) as T).Where(o => o != null).ToArray();
        }

        /// <summary>
        /// An empty body in this stub, so the asset stays in its cache; Unity unloads the asset
        /// from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Nothing is unloaded in this stub; Unity frees the assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    /// <summary>Pixels are kept as Colors, row 0 at the bottom as in Unity.</summary>
    public class Texture2D : Texture
    {
        int w, h;
        Color[] pixels;

        /// <summary>
        /// The format and mipChain arguments are ignored in this stub, and every pixel starts as a
        /// zeroed Color.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            pixels = new Color[w * h];
        }

        public override int width { get { return w; } }
        public override int height { get { return h; } }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(pixels, (y + j) * w + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
        }

        void CheckBlock(int x, int y, int bw, int bh)
        {
            if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > w || y + bh > h)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + bw + " > " + w + " or " + y + " + " + bh + " > " + h + ")");
        }

        /// <summary>
        /// An empty body in this stub, which reads its pixels straight from the array; Unity
        /// uploads the changed pixels to the GPU here.
        /// </summary>
        public void Apply() { }

        /// <summary>Replaces size and pixels with the decoded image; false (texture unchanged) if it can't be read.</summary>
        public bool LoadImage(byte[] data)
        {
            Texture2D t = Decode(data, name);
            if (t == null) return false;
            w = t.w;
            h = t.h;
            pixels = t.pixels;
            return true;
        }

        internal static Texture2D Decode(byte[] data, string name)
        {
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return null;
            }
            var t = new Texture2D(img.Width, img.Height, TextureFormat.ARGB32, false) { name = name ?? "" };
            for (int row = 0; row < img.Height; row++)
                for (int x = 0; x < img.Width; x++)
                {
                    int i = (row * img.Width + x) * 4;
                    t.pixels[(img.Height - 1 - row) * img.Width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
                }
            return t;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[w * h * 4];
            for (int row = 0; row < h; row++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[(h - 1 - row) * w + x];
                    int i = (row * w + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// This stub keeps only rect and ignores the texture and pivot, unlike Unity's Sprite,
        /// which keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { rect = rect }; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name gives a shader in this stub (one per name, made on first use), unlike
            // Unity, which returns null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>
        /// The shader argument is ignored in this stub, unlike Unity, whose material keeps it.
        /// </summary>
        public Material(Shader shader) { }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { textures["_MainTex"] = value; }
        }

        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
    }

    public enum AudioDataLoadState { Loaded, Failed }

    public class AudioClip : Object
    {
        internal AudioClip() { }

        /// <summary>
        /// Always Loaded in this stub, whatever the file held; Unity reports the clip's real load
        /// state.
        /// </summary>
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text { get { return WWW.DecodeText(data); } }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    /// <summary>No bundle format exists here: nothing is ever loaded from one.</summary>
    public class AssetBundle : Object
    {
        internal AssetBundle() { }
        public Object LoadAsset(string name, Type type) { return null; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class Renderer : Component
    {
        Material m_material;
        public Material material { get { return m_material ?? (m_material = new Material(Shader.Find("Default"))); } set { m_material = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public enum ParticleSystemRenderMode { Mesh = 4 }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
    }

    /// <summary>Holds its settings; no particle is simulated.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
        public Color startColor { get; set; } = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider { }

    /// <summary>No sound: Play and PlayOneShot log "[audio] play NAME" and add the name to playedClips.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>Host API: the names of the clips played, in order (cleared by EngineLoop.Reset).</summary>
        public static readonly List<string> playedClips = new List<string>();

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>
        /// In this stub Play sets it and only Stop clears it; in Unity it also turns false when a
        /// clip that does not loop ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            Record(clip);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) Record(clip);
        }

        static void Record(AudioClip c)
        {
            playedClips.Add(c.name);
            Debug.Log("[audio] play " + c.name);
        }
    }

    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing in this stub; Unity draws the cube in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
