// Stand-in for Unity's Application, PlayerPrefs, Resources, WWW and WWWForm, SceneManager, and the
// device stand-ins AudioSource and AndroidJavaClass, which print what they would do. Called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath => Engine.PersistentDataPath;
        /// <summary>
        /// Here this is the scripts assembly's version in three parts, where Unity reports the
        /// version set in the player build settings.
        /// </summary>
        public static string version => Engine.Scripts.GetName().Version.ToString(3);
        public static bool isEditor => false;
        public static void LoadLevel(string name) => Engine.LoadScene(name);
        public static void OpenURL(string url) => Engine.Out.WriteLine("Application.OpenURL " + url);

        public static void Quit()
        {
            Engine.Out.WriteLine("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Kept as lines "key=value" in PlayerPrefs.txt in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Read() =>
            File.Exists(FilePath)
                ? File.ReadAllLines(FilePath).Where(l => l.Contains('=')).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();

        /// <summary>
        /// Each Set rewrites the file at once, so nothing waits for PlayerPrefs.Save; a key holding
        /// '=' does not read back as written.
        /// </summary>
        static void Write(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(Engine.PersistentDataPath);
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static void SetInt(string key, int value) => Write(key, value.ToString());
        public static void SetString(string key, string value) => Write(key, value);
        /// <summary>
        /// A non-numeric value stored by SetString makes int.Parse throw here; Unity keeps ints and
        /// strings apart and returns defaultValue.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out var v) ? v : defaultValue;
    }

    /// <summary>
    /// Looks under the scripts' Resources folder, ignoring case: a Sprite is path.png, a GameObject
    /// or Component the plain layout path.prefab (see Engine.BuildPrefab).
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite))
            {
                string image = Find(path + ".png");
                return image == null ? null : (T)(object)new Sprite { name = Path.GetFileNameWithoutExtension(image) };
            }
            string layout = Find(path + ".prefab");
            if (layout == null) return null;
            GameObject root = Engine.BuildPrefab(File.ReadAllLines(layout));
            return typeof(T) == typeof(GameObject) ? (T)(object)root : (T)(object)root.GetComponent(typeof(T));
        }

        static string Find(string relative)
        {
            string found = Engine.ResourcesPath;
            foreach (string part in relative.Split('/'))
            {
                if (!Directory.Exists(found)) return null;
                found = Directory.EnumerateFileSystemEntries(found)
                    .FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                if (found == null) return null;
            }
            return File.Exists(found) ? found : null;
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    /// <summary>
    /// A real HTTP GET, or a POST of the form's fields urlencoded. The frame loop waits for it (at
    /// most 10 s, then it fails with an error).
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        internal readonly Task<(byte[] bytes, string error)> request;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            request = Fetch(url, form);
            Engine.Requests.Add(this);
        }

        static async Task<(byte[], string)> Fetch(string url, WWWForm form)
        {
            try
            {
                using HttpResponseMessage response = form == null
                    ? await client.GetAsync(url).ConfigureAwait(false)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    return (new byte[0], (int)response.StatusCode + " " + response.ReasonPhrase);
                return (await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false), null);
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }

        public bool isDone => request.IsCompleted;
        public string error => isDone ? request.Result.error : null;
        public byte[] bytes => isDone ? request.Result.bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Engine.Out.WriteLine("AudioSource.Play " + name);
    }

    /// <summary>The stand-in device's Java statics.</summary>
    public class AndroidJavaClass : IDisposable
    {
        static readonly Dictionary<string, object> statics = new Dictionary<string, object>
        {
            ["android.os.Build$VERSION.SDK_INT"] = 30,
        };
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            // Only Build$VERSION.SDK_INT is known, fixed at 30; any other name throws
            // KeyNotFoundException here, where Unity reads the real Java field.
            object value = statics[className + "." + fieldName];
            Engine.Out.WriteLine("AndroidJavaClass " + className + "." + fieldName + " = " + value);
            return (T)value;
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The base of the UI components.</summary>
    public class UIBehaviour : MonoBehaviour { }
}
