// Stand-in for the Unity engine's runtime services: Time, Input, Application, SystemInfo, Screen,
// Debug, JsonUtility (through Newtonsoft.Json), Resources, WWW and Social. The host sets the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Fixed at 0.02 and read-only here, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position, deltaPosition;
        public float deltaTime;
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 rotationRateUnbiased { get; set; }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static Gyroscope gyro { get; set; } = new Gyroscope();
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        /// <summary>Host: the key is released in this frame.</summary>
        public static void ReleaseKey(KeyCode key) { keysUp.Add(key); }
        internal static void EndFrame() { keysUp.Clear(); }
    }

    public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English, Spanish, French, German, Italian, Portuguese, Unknown }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath { get; set; }
        public static string persistentDataPath { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string identifier { get; set; } = "com.example.pinguinos";
        /// <summary>Host: set once the game has asked to quit.</summary>
        public static bool quitRequested { get; set; }

        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
        /// <summary>
        /// Only sets quitRequested and logs, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("[Application] Quit");
        }
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope { get; set; } = true;
        public static bool supportsAccelerometer { get; set; } = true;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    // The engine's rules: public and [SerializeField] fields only, no properties, enums as numbers;
    // FromJsonOverwrite fills the given object, replaces its lists and throws on bad JSON.
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) => type
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField)))
                .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
            {
                JsonProperty p = base.CreateProperty(member, serialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Loads a text file copied from src/Resources, named without its extension.</summary>
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>
        /// Only text files are found, each as a TextAsset, unlike Unity, which loads any asset
        /// type; Load&lt;T&gt; with another T gives null.
        /// </summary>
        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }

    /// <summary>A real HTTP GET, finished before the coroutine that yields it resumes.</summary>
    public class WWW
    {
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        public string error { get; }
        public string text { get; } = string.Empty;

        public WWW(string url)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                error = "Cannot resolve destination host";
                return;
            }
            try
            {
                HttpResponseMessage response = client.GetAsync(url).Result;
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        /// <summary>
        /// With no Active platform set, this throws here, unlike Unity, where Social.Active falls
        /// back to a default platform.
        /// </summary>
        public static ILocalUser localUser => Active.localUser;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
