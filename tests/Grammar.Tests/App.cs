/*
 * Drives the app end to end against a local GrammarServer. Serve copies the sample data.json, lets
 * the test edit it, starts the server on a free loopback port, and writes a config.txt in a fresh
 * persistent folder that points every server entry at that server. Login does the same, then opens
 * the Login scene and signs in as learner. The other helpers read users, records and lessons from
 * the served data, or pass commands to Player.Execute and join what each returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Runs the app as the player does, against the server replacement on a loopback port.</summary>
public static class App
{
    public const string Password = "Learn2026";
    static GrammarServer server;

    /// <summary>Serves the sample data (changed as the test needs) and points a new persistent folder at it.</summary>
    public static GrammarServer Serve(Action<JsonObject> change = null)
    {
        server?.Dispose();
        JsonObject data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
        change?.Invoke(data);
        string folder = Directory.CreateTempSubdirectory("grammar").FullName;
        string dataFile = Path.Combine(folder, "data.json");
        File.WriteAllText(dataFile, data.ToJsonString());
        // Port 0 makes the OS choose a free port; the listener stops at once so that GrammarServer
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = new GrammarServer(port, dataFile);
        string persistent = Path.Combine(folder, "persistent");
        Directory.CreateDirectory(persistent);
        string url = "http://127.0.0.1:" + port + "/";
        File.WriteAllText(Path.Combine(persistent, "config.txt"),
            "WebServer=" + url + "api/\nServer=" + url + "grammar/\nDataServer=" + url + "api/grammar/\nVoiceServer=" + url + "video/\n");
        Player.Setup(persistent);
        // CurMenuId is static, so it would carry over from an earlier test; each Serve resets it
        // to 0.
        Global.CurMenuId = 0;
        return server;
    }

    /// <summary>Serves the data, opens the first scene and logs the sample user in.</summary>
    public static GrammarServer Login(Action<JsonObject> change = null, string password = Password)
    {
        GrammarServer served = Serve(change);
        Player.Open("Login");
        Run("set iUserName learner", "set iPassword " + password, "tap bLogin");
        return served;
    }

    public static JsonObject User(this GrammarServer served) => served.Data["users"][0].AsObject();

    /// <summary>
    /// Single throws unless exactly one record has that lesson_id.
    /// </summary>
    public static JsonNode Record(this GrammarServer served, int lessonId) =>
        served.User()["records"].AsArray().Single(r => (int)r["lesson_id"] == lessonId);

    public static JsonObject Lesson(this JsonObject data, int lessonId) =>
        data["lessons"].AsArray().Single(l => (int)l["lesson_id"] == lessonId).AsObject();

    public static string Run(params string[] commands) => string.Concat(commands.Select(Player.Execute));

    public static GameObject Find(string path) => Engine.Find(path);

    public static string Text(string path) => Engine.Find(path).GetComponent<Text>().text;

    public static bool Active(string path) => Engine.Find(path).activeInHierarchy;
}
