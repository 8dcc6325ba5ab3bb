// Stand-in for the game engine's services (UnityEngine): time, screen, input set by the host, the
// application, player prefs kept in a file, resources loaded from the output's Resources/ folder,
// the log, and the graphics and sound components, which hold state only (no renderer, no audio
// device). Textures hold real pixels and encode real PNGs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using BigGustave;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at one sixtieth of a second however much time passes, where Unity
        /// reports how long the last frame took.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static double time;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1080 by 1920, where Unity reports the actual screen or
        /// window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>The pointer, set by the host; the button's press is seen on the frame after it changes.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        /// <summary>Whether the host holds the button down.</summary>
        public static bool pressed;
        static bool held, down;

        internal static void NextFrame()
        {
            down = pressed && !held;
            held = pressed;
        }

        internal static void Reset() { mousePosition = Vector3.zero; pressed = held = down = false; }
        /// <summary>
        /// Only button 0 is ever reported, fed by the host through pressed, where Unity reads the
        /// device's buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static string dataPath => "./Assets";
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string dir && dir != ""
                ? dir : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".polygame");
        /// <summary>
        /// OpenURL only logs the address and opens nothing, where Unity hands it to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string line = message?.ToString();
            Engine.Log.Add(line);
            Engine.Output?.Invoke(line);
        }

        /// <summary>
        /// LogError writes an ordinary log line with an "Error: " prefix, not an entry at error
        /// severity as Unity does.
        /// </summary>
        public static void LogError(object message) => Log("Error: " + message);
    }

    /// <summary>Kept in a file in persistentDataPath, read on first use and written by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Prefs => prefs ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
            : new Dictionary<string, JsonElement>();

        internal static void Reset() { prefs = null; }

        public static void SetInt(string key, int value) => Prefs[key] = JsonSerializer.SerializeToElement(value);
        public static void SetString(string key, string value) => Prefs[key] = JsonSerializer.SerializeToElement(value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Loads Resources/PATH.json as a TextAsset and Resources/PATH.png as a Sprite.</summary>
    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out Object found)) return found;
            Object asset = null;
            if (type == typeof(TextAsset) && File.Exists(file + ".json"))
                asset = new TextAsset(File.ReadAllText(file + ".json"));
            else if (type == typeof(Sprite) && File.Exists(file + ".png"))
            {
                Texture2D texture = Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
                texture.name = Path.GetFileName(path);
                asset = new Sprite(texture);
            }
            if (asset != null) cache[key] = asset;
            return asset;
        }

        /// <summary>
        /// UnloadUnusedAssets does nothing and returns nothing, where Unity's unloads unreferenced
        /// assets and returns an AsyncOperation; loaded assets stay in the cache above.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; }
        public Sprite(Texture2D texture) { this.texture = texture; name = texture.name; }
    }

    public enum TextureFormat { RGBA32 }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Rows run bottom up, as the engine's do.</summary>
        public static Texture2D FromPng(byte[] bytes)
        {
            Png png = Png.Open(bytes);
            var t = new Texture2D(png.Width, png.Height);
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    t.pixels[y * t.width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            return t;
        }

        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        /// <summary>
        /// Apply does nothing, since GetPixel and EncodeToPNG read the pixel array directly; in
        /// Unity it uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            static byte B(float f) => (byte)Math.Round(Math.Clamp(f, 0, 1) * 255);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    builder.SetPixel(new Pixel(B(c.r), B(c.g), B(c.b), B(c.a), false), x, height - 1 - y);
                }
            using var stream = new MemoryStream();
            builder.Save(stream);
            return stream.ToArray();
        }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        /// <summary>
        /// Neither method plays any sound, where Unity's start the clip, the second one after the
        /// given delay.
        /// </summary>
        public void Play() { }
        public void PlayDelayed(float delay) { }
    }

    /// <summary>Remembers the state played.</summary>
    public class Animator : Behaviour
    {
        public string state;
        public void Play(string stateName) { state = stateName; }
        public void Rebind() { state = null; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying turns true here and never turns false again, where Unity's turns false once a
        /// non-looping system has finished.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        [NonSerialized] Material own;
        public Material material => own ??= new Material();
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) => positions[index];
    }
}
