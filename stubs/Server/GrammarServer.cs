// Stand-in for the app's server (userinfo.php, userconfig.php, userstudy.php, userreg.php and the
// knowledge-point videos): an HttpListener on 127.0.0.1 that starts from a data file and keeps the
// users' settings, lesson records, passwords and error reports in memory. Routes go by the last
// path segment; every act but login and reset checks id and pwd = Md5(Md5(password) + discuz_salt).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public sealed class GrammarServer : IDisposable
{
    /// <summary>The data file's content, with what the app has stored since.</summary>
    public readonly JsonObject Data;
    readonly HttpListener listener = new HttpListener();
    readonly string videoFolder = Path.Combine(AppContext.BaseDirectory, "video");

    public GrammarServer(int port, string dataFile)
    {
        Data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public void Dispose() => listener.Close();

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            Handle(context);
        }
    }

    void Handle(HttpListenerContext context)
    {
        string route = context.Request.Url.Segments.Last();
        byte[] reply = new byte[0];
        try
        {
            if (route.EndsWith(".mp4"))
            {
                string video = Path.Combine(videoFolder, route);
                if (File.Exists(video)) reply = File.ReadAllBytes(video);
                else context.Response.StatusCode = 404;
            }
            else
            {
                NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                lock (Data) reply = Encoding.UTF8.GetBytes(Answer(route, form).ToJsonString());
                context.Response.ContentType = "application/json; charset=utf-8";
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            context.Response.StatusCode = 500;
        }
        context.Response.OutputStream.Write(reply);
        context.Response.Close();
    }

    JsonObject Answer(string route, NameValueCollection form)
    {
        string act = form["act"];
        if (route == "userinfo.php" && act == "login") return Login(form["name"], form["pwd"]);
        JsonObject user = Users().FirstOrDefault(u => u["user_id"].ToString() == form["id"]);
        if (route == "userreg.php" && act == "reset")
        {
            if (user == null || Hash(form["pwd_old"], user) != (string)user["password"]) return Failed("原密码错误");
            user["password"] = Hash(form["pwd_new"], user);
            return Done();
        }
        if (user == null || form["pwd"] != (string)user["password"]) return Failed("用户验证失败，请重新登录");
        switch (route + " " + act)
        {
            case "userinfo.php logout":
                user["online"] = false;
                return Done();
            case "userconfig.php quit":
                user["is_enable_sound"] = Number(form["is_enable_sound"]);
                goto case "userconfig.php save";
            case "userconfig.php save":
                user["book_id"] = Number(form["book_id"]);
                return Done();
            case "userconfig.php error":
                ListOf(user, "reports").Add(form["content"]);
                Console.WriteLine("Error report from " + user["user_name"] + ": " + form["content"]);
                return Done();
            case "userstudy.php save":
                return SaveRecord(user, form);
            case "userstudy.php load":
                var lessons = new JsonArray();
                foreach (JsonNode record in ListOf(user, "records").Where(r => r["book_id"].ToString() == form["book"]))
                {
                    var lesson = new JsonObject();
                    foreach (string key in new[] { "book_id", "lesson_id", "box_id", "right", "wrong", "overtime", "study_time", "study_loop", "question_status" })
                        lesson[key] = record[key].DeepClone();
                    lessons.Add(lesson);
                }
                JsonObject loaded = Done();
                loaded["lesson_list"] = lessons;
                return loaded;
        }
        return Failed("未知请求");
    }

    JsonObject Login(string name, string password)
    {
        JsonObject user = Users().FirstOrDefault(u => (string)u["user_name"] == name);
        if (user == null || Hash(password, user) != (string)user["password"]) return Failed("用户名或密码错误");
        user["online"] = true;
        DateTime today = DateTime.Today;
        var owned = ListOf(user, "books").Where(b => b["expire_date"] == null || DateTime.Parse((string)b["expire_date"]) >= today).ToList();
        var ownedLessons = Data["lessons"].AsArray().Where(l => owned.Any(b => b["book_id"].ToString() == l["book_id"].ToString())).ToList();
        var reply = (JsonObject)user.DeepClone();
        foreach (string key in new[] { "password", "books", "records", "reports", "online" }) reply.Remove(key);
        reply["book_permission"] = new JsonArray(owned.Select(b => b["book_id"].DeepClone()).ToArray());
        reply["book_per"] = new JsonArray(owned.Where(b => b["expire_date"] != null).Select(b => (JsonNode)new JsonObject
        {
            ["book_id"] = b["book_id"].DeepClone(),
            ["expire_date"] = b["expire_date"].DeepClone(),
            ["remain_day"] = (DateTime.Parse((string)b["expire_date"]) - today).Days,
        }).ToArray());
        reply["all_lesson"] = ownedLessons.Count;
        reply["all_question"] = ownedLessons.Sum(l => l["question_list"].AsArray().Count);
        AddTotals(reply, ListOf(user, "records"));
        JsonObject answer = Done();
        answer["now"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        answer["user"] = reply;
        answer["book_list"] = Data["books"].DeepClone();
        answer["lesson_list"] = Data["lessons"].DeepClone();
        answer["question_list"] = Data["questions"].DeepClone();
        answer["point_list"] = Data["points"].DeepClone();
        return answer;
    }

    /// <summary>Stores the lesson's record (study_time now) and answers the totals summed from the user's records.</summary>
    JsonObject SaveRecord(JsonObject user, NameValueCollection form)
    {
        JsonArray records = ListOf(user, "records");
        var record = new JsonObject { ["study_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["question_status"] = form["question_status"] ?? "" };
        foreach (string key in new[] { "book_id", "lesson_id", "box_id", "right", "wrong", "overtime", "study_loop" }) record[key] = Number(form[key]);
        record["valid_sec"] = Number(form["valid_sec"]);
        record["click_times"] = Number(form["click_today"]);
        record["right_click"] = Number(form["right_today"]);
        record["wrong_click"] = Number(form["wrong_today"]);
        record["outtime_times"] = Number(form["outtime_today"]);
        JsonNode old = records.FirstOrDefault(r => r["book_id"].ToString() == form["book_id"] && r["lesson_id"].ToString() == form["lesson_id"]);
        if (old != null) records.Remove(old);
        records.Add(record);
        var total = new JsonObject { ["study_sec"] = records.Sum(r => (int)r["valid_sec"]) };
        foreach (string key in new[] { "valid_sec", "click_times", "right_click", "wrong_click", "outtime_times" }) total[key] = records.Sum(r => (int)r[key]);
        AddTotals(total, records);
        JsonObject answer = Done();
        answer["save_status"] = 1;
        answer["stat_total"] = total;
        return answer;
    }

    /// <summary>A lesson counts complete when study_loop > 0 or box_id > 5, a question when right > 0.</summary>
    static void AddTotals(JsonObject totals, JsonArray records)
    {
        totals["complete_lesson"] = records.Count(r => (int)r["study_loop"] > 0 || (int)r["box_id"] > 5);
        totals["complete_question"] = records.Sum(r => ((string)r["question_status"]).Split(';', StringSplitOptions.RemoveEmptyEntries).Count(q => int.Parse(q.Split(',')[1]) > 0));
    }

    JsonObject[] Users() => Data["users"].AsArray().Select(u => u.AsObject()).ToArray();

    static JsonArray ListOf(JsonObject user, string key) => (user[key] ??= new JsonArray()).AsArray();

    static int Number(string value) => int.TryParse(value, out int number) ? number : 0;

    static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

    static string Hash(string password, JsonObject user) => Md5(Md5(password ?? "") + (string)user["discuz_salt"]);

    static JsonObject Done() => new JsonObject { ["error"] = 0 };

    static JsonObject Failed(string info) => new JsonObject { ["error"] = 1, ["info"] = info };

    /// <summary>dotnet run --project stubs/Server [-- PORT [DATA.json]]</summary>
    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json");
        using var server = new GrammarServer(port, data);
        Console.WriteLine("Grammar server stand-in on http://127.0.0.1:" + port + "/ with " + data);
        Thread.Sleep(Timeout.Infinite);
    }
}
