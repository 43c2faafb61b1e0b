// Stand-in for Unity's assets and platform services: Texture2D (real pixels), Sprite, TextAsset,
// Resources, AudioSource/AudioClip (silent), PlayerPrefs (a JSON file), JsonUtility (Newtonsoft),
// Application, AndroidJavaClass (routed to the host stand-in) and CanvasGroup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Holds its pixels, rows bottom-up as Unity's.</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>The blank stand-in for missing art.</summary>
        internal static Texture2D Placeholder(string name)
        {
            var t = new Texture2D(8, 8) { name = name };
            Array.Fill(t.pixels, new Color32(255, 255, 255, 255));
            return t;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            colors.CopyTo(pixels, 0);
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color a = GetPixel(x0, y0), b = GetPixel(x0 + 1, y0), c = GetPixel(x0, y0 + 1), d = GetPixel(x0 + 1, y0 + 1);
            float L(float p, float q, float r, float s) => (p * (1 - fx) + q * fx) * (1 - fy) + (r * (1 - fx) + s * fx) * fy;
            return new Color(L(a.r, b.r, c.r, d.r), L(a.g, b.g, c.g, d.g), L(a.b, b.b, c.b, d.b), L(a.a, b.a, c.a, d.a));
        }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture.name };

        internal static Sprite Placeholder(string name)
        {
            var t = Texture2D.Placeholder(name);
            return new Sprite { texture = t, name = name };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class Resources
    {
        /// <summary>A TextAsset from Resources/&lt;path&gt;.txt beside the binary; a Sprite or Texture is a blank placeholder.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite)) return (T)(Object)Sprite.Placeholder(path);
            if (typeof(Texture).IsAssignableFrom(typeof(T))) return (T)(Object)Texture2D.Placeholder(path);
            var file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (typeof(T) != typeof(TextAsset) || !File.Exists(file)) return null;
            return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = System.IO.Path.GetFileName(path) };
        }
    }

    public class AudioClip : Object { }

    /// <summary>Silent.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    /// <summary>Kept in memory and saved to PlayerPrefs.json in the working folder on each change.</summary>
    public static class PlayerPrefs
    {
        const string File = "PlayerPrefs.json";
        static readonly Dictionary<string, object> prefs = Read();

        static Dictionary<string, object> Read()
        {
            var d = new Dictionary<string, object>();
            if (!System.IO.File.Exists(File)) return d;
            foreach (var p in JObject.Parse(System.IO.File.ReadAllText(File)).Properties())
                d[p.Name] = p.Value.Type == JTokenType.Integer ? p.Value.ToObject<int>()
                    : p.Value.Type == JTokenType.Float ? p.Value.ToObject<float>() : (object)p.Value.ToString();
            return d;
        }

        static void Set(string key, object value)
        {
            prefs[key ?? ""] = value;
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(prefs));
        }

        static T Get<T>(string key, T defaultValue) => prefs.TryGetValue(key ?? "", out var v) && v is T t ? t : defaultValue;

        public static bool HasKey(string key) => prefs.ContainsKey(key ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value);

        /// <summary>Forgets every key and removes the file (a fresh install).</summary>
        internal static void Reset()
        {
            prefs.Clear();
            System.IO.File.Delete(File);
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public enum RuntimePlatform { Android = 11 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
    }

    /// <summary>Calls the host stand-in whose full class name is given: its static Call(method, returnType, args).</summary>
    public class AndroidJavaClass
    {
        readonly MethodInfo call;

        public AndroidJavaClass(string className)
        {
            call = typeof(AndroidJavaClass).Assembly.GetType(className)?.GetMethod("Call", BindingFlags.Static | BindingFlags.Public)
                ?? throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, typeof(void), args);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) =>
            (ReturnType)Invoke(methodName, typeof(ReturnType), args);

        object Invoke(string methodName, Type returnType, object[] args)
        {
            return call.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { methodName, returnType, args }, null);
        }
    }
}
