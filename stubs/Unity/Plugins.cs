// Stand-ins for the scripts' Unity plug-ins: AVPro Video's MediaPlayer, InAppBrowser,
// AndroidNativeAudio (these print what they would do), iTween (it really tweens) and
// ProceduralImage. Called members only.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToPersistentDataFolder }

        public MediaPlayer Control => this;

        /// <summary>
        /// Only prints the resolved path and returns true; AVPro would actually load the video.
        /// </summary>
        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            string resolved = location == FileLocation.RelativeToPersistentDataFolder ? Path.Combine(Application.persistentDataPath, path) : path;
            Engine.Out.WriteLine("MediaPlayer " + name + " opens " + resolved);
            return true;
        }

        public void Stop() => Engine.Out.WriteLine("MediaPlayer " + name + " stops");
    }
}

namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        public float BorderWidth;
    }
}

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public string pageTitle;
        public string backButtonText;
        public bool displayURLAsPageTitle;
    }

    /// <summary>Opens a file of StreamingAssets in the stand-in browser, which reads it.</summary>
    public static void OpenLocalFile(string filePath, DisplayOptions options)
    {
        string page = File.ReadAllText(Path.Combine(Engine.StreamingAssetsPath, filePath));
        Engine.Out.WriteLine("InAppBrowser \"" + options.pageTitle + "\" opens StreamingAssets/" + filePath + " (" + page.Length + " characters)");
    }
}

public static class AndroidNativeAudio
{
    static int loaded;
    public static void makePool(int maxStreams) => Engine.Out.WriteLine("AndroidNativeAudio pool of " + maxStreams);

    public static int load(string audioFile)
    {
        Engine.Out.WriteLine("AndroidNativeAudio loads " + audioFile);
        return ++loaded;
    }

    public static void play(int fileId) => Engine.Out.WriteLine("AndroidNativeAudio plays " + fileId);
}

/// <summary>Tweens a Vector2 or Color, calling "onupdate" by name on "onupdatetarget" each frame.</summary>
public class iTween
{
    readonly Hashtable args;
    readonly float start = Time.time;

    iTween(Hashtable args) { this.args = args; }

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>
    /// The target argument is ignored here, so args must name onupdatetarget; iTween itself tweens
    /// on target and sends updates there by default.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args) => Engine.Tweens.Add(new iTween(args).Step);

    /// <summary>Sends this frame's value; true once the end value has been sent.</summary>
    bool Step()
    {
        float t = Math.Min(1f, (Time.time - start) / Convert.ToSingle(args["time"]));
        // Only these two curves are eased here; any other or missing easetype is linear, while
        // iTween defaults to easeOutExpo.
        float eased = (args["easetype"] as string) switch
        {
            "easeOutQuint" => 1f + (float)Math.Pow(t - 1f, 5),
            "easeInQuad" => t * t,
            _ => t,
        };
        object value = args["from"] switch
        {
            Vector2 a when args["to"] is Vector2 b => new Vector2(a.x + (b.x - a.x) * eased, a.y + (b.y - a.y) * eased),
            Color a when args["to"] is Color b => new Color(a.r + (b.r - a.r) * eased, a.g + (b.g - a.g) * eased, a.b + (b.b - a.b) * eased, a.a + (b.a - a.a) * eased),
            _ => args["to"],
        };
        var target = (GameObject)args["onupdatetarget"];
        foreach (var script in target.components.OfType<MonoBehaviour>().ToArray())
            Engine.Call(script, (string)args["onupdate"], value);
        return t >= 1f;
    }
}
