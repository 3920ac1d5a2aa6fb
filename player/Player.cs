// The host's part, as Unity's player on the phone would do it: starts the first scene, then feeds it
// a person's taps and keys, one command a line from standard input, and prints what the app printed.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Host for the app's scenes: Setup must run before Open, and Open before Execute, since Execute
/// works on whatever scene the engine last loaded.
/// </summary>
public static class Player
{
    /// <summary>Points the engine at the scripts and the persistent folder, and names the first scene's scripts.</summary>
    public static void Setup(string persistentDataPath)
    {
        // Scenes not registered by name are looked up among this assembly's MonoBehaviour types,
        // so "Main" builds the script class named Main.
        Engine.Scripts = typeof(Global).Assembly;
        Engine.PersistentDataPath = persistentDataPath;
        Engine.QuitRequested = false;
        Engine.RegisterScene("Login", typeof(Init), typeof(Login), typeof(LoginLightAnima));
    }

    /// <summary>Loads a scene and runs it until it has started.</summary>
    public static string Open(string scene) => Capture(() =>
    {
        // LoadScene only marks the scene as pending; the first frame of Settle builds it, and
        // later frames call Start on its scripts.
        Engine.LoadScene(scene);
        Settle();
    });

    /// <summary>Runs one command, then a frame, and more while a scene, a start or a request is pending.</summary>
    public static string Execute(string command) => Capture(() => Run(command.Trim()));

    /// <summary>
    /// Sends everything printed during the action into a buffer and returns it; an exception's
    /// message is added to that text instead of ending the host, and the finally restores the
    /// previous writer even then.
    /// </summary>
    static string Capture(Action action)
    {
        var output = new StringWriter();
        TextWriter console = Engine.Out;
        Engine.Out = output;
        try { action(); }
        catch (Exception e) { output.WriteLine(e.Message); }
        finally { Engine.Out = console; }
        return output.ToString();
    }

    static void Run(string command)
    {
        // Splits once for the verb and once more for a path and value: "set iUserName Ann Lee"
        // gives verb "set", rest "iUserName Ann Lee", path "iUserName" and value "Ann Lee".
        string[] words = command.Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        string[] pathAndValue = rest.Split(' ', 2);
        switch (words[0])
        {
            case "tap":
                if (!Engine.Tap(Find(rest))) Engine.Out.WriteLine(rest + " does not act");
                break;
            case "set":
                // "set" with no value empties the field.
                Find(pathAndValue[0]).GetComponent<InputField>().text = pathAndValue.Length > 1 ? pathAndValue[1] : "";
                break;
            case "pick":
                // Without an index pathAndValue[1] throws, and a non-number makes int.Parse throw;
                // Capture prints either message.
                Find(pathAndValue[0]).GetComponent<Dropdown>().value = int.Parse(pathAndValue[1]);
                break;
            case "type":
                foreach (char typed in rest) Engine.Frame(typed.ToString());
                break;
            case "key":
                // Backspace and Return reach the scripts as characters in inputString; any other
                // name must be a KeyCode member, or Enum.Parse throws.
                if (rest == "Backspace") Engine.Frame("\b");
                else if (rest == "Return") Engine.Frame("\r");
                else Engine.Frame("", Enum.Parse<KeyCode>(rest));
                break;
            case "wait":
                // Each frame adds 0.02 s, so "wait 1" runs about 50 frames; the invariant culture
                // makes "0.5" parse the same in any locale.
                for (float end = Time.time + float.Parse(rest, CultureInfo.InvariantCulture); Time.time < end;) Engine.Frame();
                break;
            case "show":
                break;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
        // Show runs after Settle so it prints the state the command led to, including a scene
        // loaded in those frames.
        Settle();
        if (words[0] == "show") Show(rest);
    }

    /// <summary>
    /// One frame always, then up to 1000 more while the engine is busy; the cap ends a wait that
    /// never settles after about 20 s of game time.
    /// </summary>
    static void Settle()
    {
        Engine.Frame();
        for (int i = 0; i < 1000 && Engine.Busy && !Engine.QuitRequested; i++) Engine.Frame();
    }

    static GameObject Find(string path) => Engine.Find(path) ?? throw new ArgumentException("no object " + path);

    /// <summary>
    /// Joins names up the parent chain, e.g. "Panel/bLogin" for bLogin under Panel, the same form
    /// Find accepts.
    /// </summary>
    static string PathOf(GameObject target) =>
        target.transform.parent == null ? target.name : PathOf(target.transform.parent.gameObject) + "/" + target.name;

    /// <summary>
    /// One line per object, e.g. iUserName [Ann] for an input field; only components on the object
    /// itself are read, not those of its children.
    /// </summary>
    static string State(GameObject target)
    {
        var state = new StringBuilder(PathOf(target));
        var text = target.GetComponent<Text>();
        var input = target.GetComponent<InputField>();
        var toggle = target.GetComponent<Toggle>();
        var dropdown = target.GetComponent<Dropdown>();
        var selectable = target.GetComponent<Selectable>();
        if (text != null) state.Append(" \"" + text.text + "\"");
        if (input != null) state.Append(" [" + input.text + "]");
        if (toggle != null) state.Append(toggle.isOn ? " on" : " off");
        if (dropdown != null) state.Append(" " + string.Join("|", dropdown.options.Select(o => o.text)) + " #" + dropdown.value);
        if (selectable != null && !selectable.interactable) state.Append(" not-interactable");
        if (selectable != null && !selectable.enabled) state.Append(" disabled");
        return state.ToString();
    }

    /// <summary>The active objects with their text and state; or one object in full.</summary>
    static void Show(string path)
    {
        if (path == "")
        {
            Engine.Out.WriteLine("Scene " + Engine.SceneName);
            foreach (GameObject active in Engine.Objects.Where(o => o.activeInHierarchy)) Engine.Out.WriteLine(State(active));
            return;
        }
        GameObject target = Find(path);
        var graphic = target.GetComponent<Graphic>();
        var image = target.GetComponent<Image>();
        var selectable = target.GetComponent<Selectable>();
        var toggle = target.GetComponent<Toggle>();
        Engine.Out.WriteLine(State(target));
        if (graphic != null) Engine.Out.WriteLine("  colour " + graphic.color);
        if (image != null) Engine.Out.WriteLine("  sprite " + (image.overrideSprite == null ? "none" : image.overrideSprite.name) + ", fillAmount " + image.fillAmount);
        Engine.Out.WriteLine("  active " + target.activeSelf + ", in hierarchy " + target.activeInHierarchy);
        if (selectable != null) Engine.Out.WriteLine("  interactable " + selectable.interactable + ", enabled " + selectable.enabled);
        if (toggle != null) Engine.Out.WriteLine("  isOn " + toggle.isOn);
        Engine.Out.WriteLine("  position " + ((RectTransform)target.transform).anchoredPosition);
    }

    static void Main(string[] args)
    {
        Console.InputEncoding = Encoding.UTF8;
        Console.OutputEncoding = Encoding.UTF8;
        Setup(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "persistent")));
        Console.Write(Open(args.Length > 0 ? args[0] : "Login"));
        for (string line; !Engine.QuitRequested && (line = Console.ReadLine()) != null;)
        {
            // Blank lines and lines starting with # are skipped, so command files can hold notes.
            if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
            if (line.Trim() == "quit") break;
            Console.Write(Execute(line));
        }
    }
}
