// Stand-in for the Unity engine's runtime services (UnityEngine): simulated Time, a fixed portrait
// Screen, Input set by the player or a test, Application, Debug, PlayerPrefs kept as one JSON file,
// Resources read from the files beside the assembly (and the prefab templates the start registers),
// an orthographic Camera, plain renderers and audio, WWW doing its HTTP request at once, and GUILayout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Time
    {
        internal static double now;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get { return Engine.frameStep; } }
        /// <summary>
        /// This stub returns the simulated clock, unlike Unity, where realtimeSinceStartup follows
        /// real elapsed time, even when the game is paused or slowed.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)now; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            now += step;
            deltaTime = step;
            frameCount++;
        }

        internal static void Reset()
        {
            now = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    public class Screen
    {
        /// <summary>
        /// Always a 1080 by 1920 portrait screen in this stub, unlike Unity, which reports the
        /// actual size of the window or display.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum KeyCode
    {
        Escape = 27,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] mTouches = new Touch[0];

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// An axis never set gives 0 in this stub, unlike Unity, which throws an ArgumentException
        /// for an axis that is not set up; values are also returned as set, without Unity's
        /// smoothing.
        /// </summary>
        public static float GetAxis(string axisName) { float value; return axes.TryGetValue(axisName, out value) ? value : 0; }
        public static int touchCount { get { return mTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])mTouches.Clone(); } }

        /// <summary>For the player and the tests: a key goes down or up from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
                held.Add(key);
            else if (held.Remove(key))
                up.Add(key);
        }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        /// <summary>Screen positions in pixels, held until set again; none releases them.</summary>
        public static void SetTouches(params Vector2[] positions) { mTouches = positions.Select(p => new Touch { position = p }).ToArray(); }

        internal static void EndFrame()
        {
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
            mTouches = new Touch[0];
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        ChineseSimplified,
        ChineseTraditional,
        Unknown,
    }

    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception,
    }

    public class Application
    {
        static string mPersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>A folder of this program's own; the tests point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(mPersistentDataPath);
                return mPersistentDataPath;
            }
            // Unity's persistentDataPath is read-only; a setter exists only in this stub.
            set { mPersistentDataPath = value; }
        }

        /// <summary>
        /// Always LinuxPlayer in this stub, whatever system the process runs on, unlike Unity,
        /// which reports the real platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>The process's UI culture (LANG), by the English name of its language.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !culture.Equals(CultureInfo.InvariantCulture))
                    culture = culture.Parent;
                SystemLanguage language;
                string name = new string(culture.EnglishName.Where(char.IsLetter).ToArray());
                return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Only logs the address in this stub, unlike Unity, which opens it in the system's
        /// browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null)
                logMessageReceived(condition, stackTrace, type);
        }
    }

    public class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Application.Log(Text(message), string.Empty, LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message, Object context) { Application.Log(Text(message), string.Empty, LogType.Warning); }
        public static void LogError(object message) { Application.Log(Text(message), string.Empty, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception); }
    }

    public sealed class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }

        /// <summary>Stable for this machine and user.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] seed = System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName);
                return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(seed)).ToLowerInvariant();
            }
        }
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
    public class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) ? Convert.ToInt32(v) : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) ? Convert.ToString(v) : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            // Only these three names are known in this stub, unlike Unity, which looks names up in
            // the project's layer settings; any other name gives -1.
            switch (layerName)
            {
                case "Default": return 0;
                case "UI": return 5;
                case "UI_Disabled": return 8;
                default: return -1;
            }
        }
    }

    public class Resources
    {
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();

        /// <summary>For the start: a prefab template, taken out of the scene; only its clones run.</summary>
        public static void Register(string path, GameObject template)
        {
            template.asset = true;
            templates[path] = template;
            RemoveFromScene(template);
        }

        static void RemoveFromScene(GameObject go)
        {
            Engine.objects.Remove(go);
            foreach (Transform child in go.transform.children)
                RemoveFromScene(child.gameObject);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (typeof(GameObject) == systemTypeInstance)
            {
                GameObject template;
                return templates.TryGetValue(path, out template) ? template : null;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (systemTypeInstance == typeof(TextAsset) && File.Exists(file + ".txt"))
                return new TextAsset(File.ReadAllText(file + ".txt")) { name = Path.GetFileName(path) };
            if (systemTypeInstance == typeof(Texture2D) && File.Exists(file + ".png"))
                return new Texture2D(File.ReadAllBytes(file + ".png")) { name = Path.GetFileName(path) };
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which unloads assets no longer referenced and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public sealed class Font : Object { }

    public sealed class AudioClip : Object { }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
    }

    /// <summary>Nothing is rendered here: a texture is blank, and PNGs are real PNG files of its size.</summary>
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        internal Texture2D(byte[] png)
        {
            width = ReadInt(png, 16);
            height = ReadInt(png, 20);
        }

        static int ReadInt(byte[] data, int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

        /// <summary>
        /// Both are empty in this stub: ReadPixels copies nothing, unlike Unity, which reads from
        /// the active render target, and Apply uploads nothing, so EncodeToPNG always writes an
        /// all-black image.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var rows = new MemoryStream();
            using (var zlib = new ZLibStream(rows, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                    zlib.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", rows.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] data, int at, int value)
        {
            for (int i = 0; i < 4; i++)
                data[at + i] = (byte)(value >> (24 - 8 * i));
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
                chunk[4 + i] = (byte)type[i];
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(chunk, chunk.Length - 4, (int)~crc);
            png.Write(chunk, 0, chunk.Length);
        }
    }

    public class Material : Object
    {
        public Material() { color = Color.white; }
        public Material(Material source) { color = source.color; }
        public Color color { get; set; }
        /// <summary>
        /// In this stub only "_Color" is reported, unlike Unity, where the answer depends on the
        /// properties of the material's shader.
        /// </summary>
        public bool HasProperty(string name) { return name == "_Color"; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool mEnabled = true;
        [SerializeField] Material mSharedMaterial = new Material();
        [NonSerialized] Material mMaterial;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get { return mMaterial ?? (mMaterial = new Material(mSharedMaterial)); }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        [field: SerializeField] public string text { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        [field: SerializeField] public bool enableEmission { get; set; } = true;
    }

    public sealed class Light : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>How many one-shots played, for the tests.</summary>
        public int playCount { get; private set; }

        /// <summary>
        /// Nothing is played in this stub and the clip and volumeScale are ignored, unlike Unity,
        /// which plays the clip scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { playCount++; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1;
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Orthographic: world to viewport and screen by the camera's position and size.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main { get { return Engine.Find(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            // The camera's rotation is ignored in this stub, unlike Unity, where the mapping
            // follows the camera's full transform.
            Vector3 local = position - transform.position;
            float height = 2 * orthographicSize;
            float width = height * Screen.width / Screen.height;
            return new Vector3(local.x / width + 0.5f, local.y / height + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }
    }

    /// <summary>The request is made at once, in the constructor; isDone is then true.</summary>
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public WWW(string url) { Send(new HttpRequestMessage(HttpMethod.Get, url)); }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData ?? new byte[0]) };
            foreach (KeyValuePair<string, string> header in headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            Send(request);
        }

        void Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = client.Send(request))
                using (var reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    text = reader.ReadToEnd();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                text = string.Empty;
            }
            isDone = true;
        }

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public void Dispose() { }
    }

    /// <summary>Immediate-mode GUI: what a pass draws is kept for the player's screen; a button is true
    /// in the pass after the player clicked its label, a text field returns what was typed into it.</summary>
    public class GUILayout
    {
        static readonly List<string> drawn = new List<string>();
        static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
        static string clicked;
        static int field;

        public static IList<string> lastPass { get; private set; } = new List<string>();

        public static void Click(string label) { clicked = label; }
        public static void Type(int fieldIndex, string text) { typed[fieldIndex] = text; }

        internal static void BeginPass()
        {
            drawn.Clear();
            field = 0;
        }

        internal static void EndPass()
        {
            lastPass = drawn.ToList();
            clicked = null;
            typed.Clear();
        }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text) { drawn.Add(text); }

        public static string TextField(string text)
        {
            string value;
            if (typed.TryGetValue(field++, out value))
                text = value;
            drawn.Add("[" + text + "]");
            return text;
        }

        public static bool Button(string text)
        {
            drawn.Add("<" + text + ">");
            return clicked == text;
        }
    }
}
