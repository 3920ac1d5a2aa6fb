/*
 * Tests the Login scene against the sample server. They cover a successful login that lands on
 * Main with the user's book and saves the credentials, a wrong password, an empty field and an
 * unreachable server, and the pulsing alpha of the login light image.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void LoginOpensMainOnTheUsersBook()
    {
        GrammarServer server = App.Login();
        Assert.Equal("Main", Engine.SceneName);
        Assert.Equal("免费语法入门", App.Text("ntBookName"));
        Assert.Equal("实验中学", App.Text("ntSchool"));
        Assert.Equal("5", App.Text("ntLogin"));
        Assert.Equal("#1 be 动词", App.Text("item0/Title"));
        // The client keeps the same password value the server stores, not necessarily the typed
        // text.
        Assert.Equal((string)server.User()["password"], Global.User.PassWord);
        Assert.True((bool)server.User()["online"]);
        // The typed password is saved in the PlayerPrefs file under persistentDataPath as
        // user_pwd.
        Assert.Contains("user_pwd=" + App.Password, File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));

        // The saved name and password fill the fields at the next start.
        Player.Open("Login");
        Assert.Equal("learner", App.Find("iUserName").GetComponent<UnityEngine.UI.InputField>().text);
    }

    [Fact]
    public void WrongPasswordEmptyFieldAndNoAnswer()
    {
        GrammarServer server = App.Login(password: "Wrong2026");
        Assert.Equal("Login", Engine.SceneName);
        Assert.Equal("用户名或密码错误", App.Text("tInfo"));

        // Disposing the server leaves the next login without an answer, which is what produces the
        // network-error message below.
        server.Dispose();
        // "set" with no value clears the password field, and the empty field is rejected before
        // any request.
        App.Run("set iPassword", "tap bLogin");
        Assert.Equal("请输入用户名和密码", App.Text("tInfo"));
        App.Run("set iPassword " + App.Password, "tap bLogin");
        Assert.Equal("网络错误，请重试", App.Text("tInfo"));
        Assert.Equal("Login", Engine.SceneName);
    }

    [Fact]
    public void LoginLightPulses()
    {
        App.Serve();
        Player.Open("Login");
        var light = App.Find("iLight").GetComponent<UnityEngine.UI.Image>();
        float highest = 0;
        // Over 60 frames the alpha must reach exactly 1. It must then fade back to exactly 0
        // within at most 60 more frames.
        for (int frame = 0; frame < 60; frame++)
        {
            Engine.Frame();
            highest = System.Math.Max(highest, light.color.a);
        }
        Assert.Equal(1f, highest);
        for (int frame = 0; frame < 60 && light.color.a > 0; frame++) Engine.Frame();
        Assert.Equal(0f, light.color.a);
    }
}
