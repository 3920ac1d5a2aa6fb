// Stand-in for the Unity player loop and scene loader, with the few hooks by which a host (the
// player in player/, the tests) starts scenes, runs frames and taps. Scenes are not written: a
// scene is one GameObject per script, and each public GameObject or Component field of a script
// gets a new GameObject named after the field, as a scene file would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The assembly holding the scripts: its MonoBehaviours make the scenes, its version is Application.version.</summary>
        public static Assembly Scripts;
        public static string PersistentDataPath = "";
        public static readonly string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static readonly string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>Unity's console: what the scripts and the stand-ins print.</summary>
        public static TextWriter Out = Console.Out;
        public static bool QuitRequested;
        public static string SceneName { get; private set; } = "";

        static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal static readonly List<WWW> Requests = new List<WWW>();
        internal static readonly List<Func<bool>> Tweens = new List<Func<bool>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static string pendingScene;
        static bool buildingPrefab;

        public static IReadOnlyList<GameObject> Objects => Scene;

        /// <summary>Names the scripts of a scene; by default a scene holds the script of its name.</summary>
        public static void RegisterScene(string name, params Type[] scripts) => scenes[name] = scripts;

        /// <summary>The scene loads at the end of the frame.</summary>
        public static void LoadScene(string name) => pendingScene = name;

        /// <summary>True while a scene is to load, a script has not started or a request is in flight.</summary>
        public static bool Busy =>
            pendingScene != null || Requests.Count > 0 || coroutines.Any(c => !c.done && c.waitingFor is WWW) || ActiveScripts().Any(s => !s.started);

        public static void Frame(string typed = "", KeyCode key = KeyCode.None)
        {
            Time.time += 0.02f;
            Input.inputString = typed;
            Input.keyDown = key;
            foreach (WWW request in Requests.ToArray()) request.request.Wait();
            Requests.Clear();
            foreach (MonoBehaviour script in ActiveScripts().Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            foreach (MonoBehaviour script in ActiveScripts()) Call(script, "FixedUpdate");
            foreach (MonoBehaviour script in ActiveScripts()) Call(script, "Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (Ready(coroutine)) Step(coroutine);
            coroutines.RemoveAll(c => c.done);
            foreach (Func<bool> tween in Tweens.ToArray())
                if (tween()) Tweens.Remove(tween);
            Input.inputString = "";
            Input.keyDown = KeyCode.None;
            foreach (GameObject gone in doomed)
            {
                gone.transform.SetParent(null, false);
                foreach (GameObject o in Subtree(gone)) Scene.Remove(o);
            }
            doomed.Clear();
            if (pendingScene != null) Load();
        }

        /// <summary>The scene object at a path: a name, or names joined by '/'; active objects first.</summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            return Scene.Where(o => o.name == names[0]).OrderBy(o => !o.activeInHierarchy)
                .Select(o => names.Skip(1).Aggregate(o, (at, n) => at?.transform.children.Select(c => c.gameObject).FirstOrDefault(c => c.name == n)))
                .FirstOrDefault(o => o != null);
        }

        /// <summary>Taps the Button or Toggle on the object: it acts only when active in the hierarchy, interactable and enabled.</summary>
        public static bool Tap(GameObject target)
        {
            var selectable = target.GetComponent<Selectable>();
            if (selectable == null || !target.activeInHierarchy || !selectable.interactable || !selectable.enabled) return false;
            try { selectable.Press(); }
            catch (Exception e) { Report(e); }
            return true;
        }

        static MonoBehaviour[] ActiveScripts() =>
            Scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(s => s.enabled && s.gameObject.activeInHierarchy).ToArray();

        static IEnumerable<GameObject> Subtree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.SelectMany(c => Subtree(c.gameObject)));

        static void Load()
        {
            string name = pendingScene;
            pendingScene = null;
            Scene.Clear();
            coroutines.Clear();
            Tweens.Clear();
            if (!scenes.TryGetValue(name, out Type[] types))
                types = Scripts.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)).ToArray();
            SceneName = scenes.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) ?? types.FirstOrDefault()?.Name ?? name;
            if (types.Length == 0) Out.WriteLine("Scene " + name + " has no script: it is empty");
            foreach (MonoBehaviour script in types.Select(Build).ToArray()) Call(script, "Awake");
        }

        static MonoBehaviour Build(Type type)
        {
            var script = (MonoBehaviour)new GameObject(type.Name).AddComponent(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType == typeof(GameObject)) field.SetValue(script, new GameObject(field.Name));
                else if (typeof(Component).IsAssignableFrom(field.FieldType)) field.SetValue(script, NewObject(field.Name, field.FieldType));
            }
            return script;
        }

        /// <summary>A Button gets an Image beside it and two children, "Text" and "Image".</summary>
        static Component NewObject(string name, Type type)
        {
            var target = new GameObject(name);
            Component component = target.AddComponent(type);
            if (component is Button)
            {
                target.AddComponent<Image>();
                NewObject("Text", typeof(Text)).transform.SetParent(target.transform, false);
                NewObject("Image", typeof(Image)).transform.SetParent(target.transform, false);
            }
            return component;
        }

        internal static void Created(GameObject created)
        {
            if (!buildingPrefab) Scene.Add(created);
        }

        /// <summary>
        /// A prefab from its layout: one line per GameObject, two spaces of indent per depth,
        /// "Name Component... [tag=Tag]". It stays out of the scene until instantiated.
        /// </summary>
        internal static GameObject BuildPrefab(string[] lines)
        {
            buildingPrefab = true;
            try
            {
                var path = new List<GameObject>();
                foreach (string line in lines.Where(l => l.Trim() != ""))
                {
                    int depth = (line.Length - line.TrimStart().Length) / 2;
                    string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var created = new GameObject(words[0]);
                    foreach (string word in words.Skip(1))
                    {
                        if (word.StartsWith("tag=")) created.tag = word.Substring(4);
                        else created.AddComponent(typeof(Engine).Assembly.GetTypes().First(t => t.Name == word && typeof(Component).IsAssignableFrom(t)));
                    }
                    if (depth > 0) created.transform.SetParent(path[depth - 1].transform, false);
                    path.RemoveRange(depth, path.Count - depth);
                    path.Add(created);
                }
                return path[0];
            }
            finally
            {
                buildingPrefab = false;
            }
        }

        internal static GameObject Copy(GameObject original)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            foreach (Component component in original.components.Where(c => !(c is Transform)))
                copy.Attach(component.CopyFor(copy));
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal static void Destroy(Object obj) => doomed.Add((GameObject)obj);

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && (methodName == null || c.methodName == methodName)))
                c.done = true;
        }

        static bool Ready(Coroutine c) =>
            !c.done && Scene.Contains(c.owner.gameObject) && c.waitingFor switch
            {
                WaitForSeconds _ => Time.time >= c.resumeAt,
                WWW www => www.isDone,
                _ => true,
            };

        /// <summary>Runs the coroutine to its next yield; an exception ends it and is printed.</summary>
        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
                c.waitingFor = c.routine.Current;
                if (c.waitingFor is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
            }
            catch (Exception e)
            {
                c.done = true;
                Report(e);
            }
        }

        /// <summary>Calls a method by name, as Unity's messages do; an exception is printed and the loop goes on.</summary>
        internal static object Call(object target, string method, params object[] args)
        {
            var key = (target.GetType(), method, args.Length == 0 ? null : args[0].GetType());
            if (!methods.TryGetValue(key, out MethodInfo info))
                methods[key] = info = target.GetType().GetMethod(method, Members, null, args.Select(a => a.GetType()).ToArray(), null);
            try { return info?.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        static void Report(Exception e) => Out.WriteLine(e);
    }
}
