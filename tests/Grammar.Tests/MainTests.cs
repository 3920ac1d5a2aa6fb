/*
 * Tests the Main scene and the screens opened from it after a login against the seeded
 * GrammarServer. Covered are the home panel's user and lesson texts, the bottom-tab panel slide,
 * lesson selection and detail, and the User and KnowTree scenes. The tests also check cached video
 * download, the in-app browser, the password change, quitting and the info panels. Studied seeds
 * two lesson records, so the lesson items get a wait time, a mastered state and box colours.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Xunit;

public class MainTests
{
    /// <summary>Lesson 1001 studied today into box 3 (right 2, wrong 1); lesson 1002 mastered (box 6).</summary>
    static void Studied(JsonObject data)
    {
        // The timestamp uses the same format as study_time, so lesson 1001 counts as studied just
        // now. Each question_status entry reads "id,right,wrong,overtime" and ends with a
        // semicolon.
        string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        data["users"][0]["records"] = new JsonArray(
            new JsonObject { ["book_id"] = 30001, ["lesson_id"] = 1001, ["box_id"] = 3, ["right"] = 2, ["wrong"] = 1, ["overtime"] = 0, ["study_time"] = now, ["study_loop"] = 0, ["question_status"] = "1,1,1,0;2,1,0,0;" },
            new JsonObject { ["book_id"] = 30001, ["lesson_id"] = 1002, ["box_id"] = 6, ["right"] = 2, ["wrong"] = 0, ["overtime"] = 0, ["study_time"] = "2026-01-01 08:00:00", ["study_loop"] = 0, ["question_status"] = "3,1,0,0;4,1,0,0;" });
    }

    [Fact]
    public void InitTakesTheAppsVersion()
    {
        App.Login();
        // Both the login screen's label and the About panel show the same version text.
        Assert.Equal("Version 1.0.0", App.Text("tVer"));
        Assert.Equal("Version 1.0.0", App.Text("tAboutVersion"));
    }

    [Fact]
    public void HomeShowsTheUserAndTheLessonsOfTheBook()
    {
        App.Login(Studied);
        Assert.Equal("免费语法入门", App.Text("ntBookName"));
        Assert.Equal("实验中学", App.Text("ntSchool"));
        Assert.Equal("连续签到天数", App.Text("ntLoginTitle"));
        Assert.Equal("5", App.Text("ntLogin"));
        Assert.Equal("120", App.Text("ntScore"));
        Assert.Equal("总计2课", App.Text("tHomeLessonAll"));
        // Only lesson 1002, in box 6, counts as mastered, so 1 of 2 lessons is complete.
        Assert.Equal("已掌握1课", App.Text("tHomeLessonComplete"));
        Assert.Equal("当前课本是体验课本，无期限", App.Text("tBookExpire"));
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("nLessonItem").Length);
        Assert.Equal("#1 be 动词", App.Text("item0/Title"));
        // study_loop 0 is shown as the first pass, and 2 is the lesson's question count.
        Assert.Equal("第1遍   题目  2", App.Text("item0/Info"));
        // Box 3 is drawn yellow, while the mastered box 6 is purple and labelled mastered.
        Assert.Equal(Global.YellowColor, App.Find("item0/Box").GetComponent<ProceduralImage>().color);
        Assert.Equal("已掌握", App.Text("item1/Stage"));
        Assert.Equal(Global.PurpleColor, App.Find("item1/Box").GetComponent<ProceduralImage>().color);
        // The selected lesson 1001 was studied just now in box 3, so it must wait one day and the
        // start button is hidden.
        Assert.Equal("您还有1天才可以学习", App.Text("tLessonTip"));
        Assert.False(App.Active("nbStudyStart"));

        // No school, broken sign-in, and a paid book as the current one.
        App.Login(data =>
        {
            JsonObject user = data["users"][0].AsObject();
            // A school name of only a space counts as no school. A negative day count switches the
            // title to broken sign-in and shows its absolute value, 3.
            user["school_name"] = " ";
            user["continuous_login_days"] = -3;
            user["book_id"] = 40001;
            user["books"].AsArray().Add(new JsonObject { ["book_id"] = 40001, ["expire_date"] = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd") });
        });
        Assert.Equal("您现在无归属学校", App.Text("ntSchool"));
        Assert.Equal("中断签到天数", App.Text("ntLoginTitle"));
        Assert.Equal("3", App.Text("ntLogin"));
        // The expiry line counts the days to the seeded expire date, 10, and the lesson list
        // follows the current paid book.
        Assert.Equal("当前课本还有10天过期", App.Text("tBookExpire"));
        Assert.Equal("#1 名词复数", App.Text("item0/Title"));
        Assert.True(App.Active("nbStudyStart"));
    }

    [Fact]
    public void BottomTabsSlideThePanels()
    {
        App.Login();
        // Tabs and panels are paired by index.
        string[] tabs = { "nbHome", "nbStudy", "nbTree", "nbSetting", "nbMy" };
        string[] panels = { "pHome", "pStudy", "pTree", "pSetting", "pMy" };
        int from = 0;
        // The route visits every tab and ends back on home. "wait 1" lets the slide finish before
        // positions are read.
        foreach (int to in new[] { 1, 2, 3, 4, 0 })
        {
            App.Run("tap " + tabs[to], "wait 1");
            Assert.Equal(to, Global.CurMenuId);
            for (int i = 0; i < tabs.Length; i++)
                Assert.Equal(i != to, App.Find(tabs[i]).GetComponent<Button>().interactable);
            Assert.Equal(new Vector2(0, -60), ((RectTransform)App.Find(panels[to]).transform).anchoredPosition);
            // The incoming panel sits at x 0 and the one just left is parked at x -1000, both 60
            // below the anchor.
            Assert.Equal(new Vector2(-1000, -60), ((RectTransform)App.Find(panels[from]).transform).anchoredPosition);
            from = to;
        }
    }

    [Fact]
    public void LessonPickAndDetail()
    {
        App.Login(Studied);
        // The mastered lesson 1002 has no wait, so its tip hides and start shows. Lesson 1001
        // brings the one-day wait back.
        App.Run("tap item1");
        Assert.Equal(1002, Global.User.CurrentLessonId);
        Assert.False(App.Active("tLessonTip"));
        Assert.True(App.Active("nbStudyStart"));
        App.Run("tap item0");
        Assert.Equal(1001, Global.User.CurrentLessonId);
        Assert.Equal("您还有1天才可以学习", App.Text("tLessonTip"));
        Assert.True(App.Active("tLessonTip"));
        Assert.False(App.Active("nbStudyStart"));

        App.Run("tap item0/Detail");
        Assert.True(App.Active("npLessonDetail"));
        Assert.Equal("免费语法入门 - Unit 1 be 动词", App.Text("tLessonDetailTitle"));
        Assert.Equal("题目 2", App.Text("tLessonDetailQuestion"));
        Assert.Equal("知识点 2", App.Text("tLessonDetailPoint"));
        // The rate comes from right over right plus wrong: 2 / (2 + 1) = 0.667, shown rounded as
        // 67%.
        Assert.Equal("您的本课正确率为 :67%", App.Text("tLessonDetailTip"));
        GameObject[] points = GameObject.FindGameObjectsWithTag("niLessonPoint");
        Assert.Equal(2, points.Length);
        // Each point lists its levels, and every space is replaced by the white "a" span that
        // ReplaceSpace produces.
        Assert.StartsWith("句法\n\n<color='#FFFFFF'>a</color>1<color='#FFFFFF'>a</color>句子成分", points[0].GetComponent<Text>().text);

        App.Run("tap nbDetailOk");
        Assert.False(App.Active("npLessonDetail"));
        // Closing the detail panel leaves no lesson-point objects behind.
        Assert.Empty(GameObject.FindGameObjectsWithTag("niLessonPoint"));
    }

    [Fact]
    public void UserScreenShowsTheProfile()
    {
        App.Login();
        App.Run("tap bUser");
        Assert.Equal("User", Engine.SceneName);
        // Tuples let one assert compare several profile fields at once.
        Assert.Equal(("learner", "小明", "男", "2008/05/06"), (App.Text("tUserName"), App.Text("tNickName"), App.Text("tSex"), App.Text("tBirthday")));
        Assert.Equal(("13800000000", "喜欢英语语法"), (App.Text("tPhone"), App.Text("tIntro")));
        App.Run("tap bBack");
        Assert.Equal("Main", Engine.SceneName);

        // Reopening the scene re-renders the profile, covering the other two sex values.
        Global.User.Sex = 2;
        Player.Open("User");
        Assert.Equal("女", App.Text("tSex"));
        Global.User.Sex = 0;
        Player.Open("User");
        Assert.Equal("未知", App.Text("tSex"));
    }

    [Fact]
    public void KnowTreeTabsAndIntro()
    {
        App.Login();
        App.Run("tap bTree");
        Assert.Equal("KnowTree", Engine.SceneName);
        // The word page is open on entry, so its own button starts disabled.
        Assert.False(App.Find("bWordPage").GetComponent<Button>().interactable);
        App.Run("tap bSenPage");
        Assert.True(App.Active("pSen"));
        Assert.False(App.Active("pWord"));
        Assert.False(App.Find("bSenPage").GetComponent<Button>().interactable);
        Assert.True(App.Find("bWordPage").GetComponent<Button>().interactable);
        Assert.Contains("does not act", App.Run("tap bSenPage"));
        App.Run("tap bSpellPage");
        Assert.False(App.Active("pSen"));
        Assert.True(App.Find("bSenPage").GetComponent<Button>().interactable);
        App.Run("tap bWord4");
        Assert.True(App.Active("pIntro"));
        App.Run("tap bIntroOk");
        Assert.False(App.Active("pIntro"));
        App.Run("tap bBack");
        Assert.Equal("Main", Engine.SceneName);
    }

    [Fact]
    public void VideosStreamWhileDownloadingThenPlayTheCachedFile()
    {
        App.Login();
        App.Run("tap bTreeVideo");
        Assert.True(App.Active("pTreeVideo"));
        // One video point is listed for each distinct 11-character prefix in VideoList.
        Assert.Equal(Global.VideoList.Select(v => v.Substring(0, 11)).Distinct().Count(), GameObject.FindGameObjectsWithTag("niVideoPoint").Length);
        Assert.Equal("为什么要学语法", App.Text("point0/Point"));
        Assert.Equal("系动词<color='#FFFFFF'>a</color>be", App.Text("point2/Point"));
        Assert.False(App.Active("point2/Video2"));

        string file = Path.Combine(Application.persistentDataPath, "video", "10102010000.mp4");
        // The first play streams from VoiceServer while the file is downloaded under
        // persistentDataPath/video. The second play opens that cached file instead.
        Assert.Contains("opens " + Global.VoiceServer + "10102010000.mp4", App.Run("tap point2/Video1"));
        Assert.True(App.Active("pVideo"));
        Assert.True(File.Exists(file));
        Assert.Contains("stops", App.Run("tap bVideoOk"));
        Assert.False(App.Active("pVideo"));
        Assert.Contains("opens " + Application.persistentDataPath + "/video/10102010000.mp4", App.Run("tap point2/Video1"));

        // A second video opened while the first still downloads: each download keeps its own file.
        Engine.Tap(App.Find("bVideoOk"));
        // The taps run without waits, so the later video starts while earlier downloads are still
        // in progress.
        Engine.Tap(App.Find("point0/Video1"));
        Engine.Tap(App.Find("bVideoOk"));
        Engine.Tap(App.Find("point3/Video1"));
        App.Run("wait 0.1");
        // After the short wait the first file already holds its full placeholder body, while
        // 10102020000.mp4 does not exist yet.
        Assert.Equal("placeholder video 00000000000", File.ReadAllText(Path.Combine(Application.persistentDataPath, "video", "00000000000.mp4")).Trim());
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "video", "10102020000.mp4")));
    }

    [Fact]
    public void GrammarPageOpensInTheBrowser()
    {
        App.Login();
        // Both tree buttons open the same local page in InAppBrowser under the same title.
        Assert.Contains("InAppBrowser \"记忆工场语法树\" opens StreamingAssets/grammar.html", App.Run("tap bTreeWord"));
        Assert.Contains("InAppBrowser \"记忆工场语法树\" opens StreamingAssets/grammar.html", App.Run("tap bTreeSen"));
    }

    [Fact]
    public void PasswordChange()
    {
        GrammarServer server = App.Login();
        string stored = (string)server.User()["password"];
        // "newpass" breaks the rule of at least 8 letters and digits with upper case, lower case
        // and a digit, so the server password stays as it was.
        App.Run("tap bRetPwd", "set iRetPwdOld " + App.Password, "set iRetPwdNew newpass", "tap bRetPwdOk");
        Assert.Equal("密码最小8位，需同时包含大小写字母和数字，不能包含其他字符", App.Text("tRetPwdInfo"));
        Assert.Equal(stored, (string)server.User()["password"]);

        // A wrong old password keeps the panel open for another try.
        App.Run("set iRetPwdOld Wrong2026", "set iRetPwdNew NewPass2026", "tap bRetPwdOk");
        Assert.Equal("原密码错误", App.Text("tRetPwdInfo"));
        Assert.True(App.Active("bRetPwdOk"));

        // The new-password field still holds NewPass2026. The change updates the server,
        // Global.User and the saved user_pwd, so a plain login with the saved fields succeeds.
        App.Run("set iRetPwdOld " + App.Password, "tap bRetPwdOk");
        Assert.False(App.Active("pRetPwd"));
        Assert.Equal(Global.User.PassWord, (string)server.User()["password"]);
        Assert.Equal("NewPass2026", PlayerPrefs.GetString("user_pwd"));

        Player.Open("Login");
        App.Run("tap bLogin");
        Assert.Equal("Main", Engine.SceneName);
    }

    [Fact]
    public void QuitSavesTheSettingsAndLogsOut()
    {
        GrammarServer server = App.Login();
        // Zeroing these on the server shows that quitting uploads the client's own values: sound
        // on and book 30001.
        server.User()["is_enable_sound"] = 0;
        server.User()["book_id"] = 0;
        App.Run("tap bQuit");
        Assert.True(App.Active("pQuit"));
        string printed = App.Run("tap bQuitYes");
        // Quitting shows the saving text, marks the user offline on the server and then asks the
        // engine to quit.
        Assert.Equal("正在保存数据.....", App.Text("tWatting"));
        Assert.Equal((1, 30001), ((int)server.User()["is_enable_sound"], (int)server.User()["book_id"]));
        Assert.False((bool)server.User()["online"]);
        Assert.Contains("Application.Quit", printed);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void InfoPanels()
    {
        App.Login();
        // The intro panel is open after login, so it is closed first and then reopened from its
        // button.
        App.Run("tap bIntroOk");
        Assert.False(App.Active("pIntro"));
        App.Run("tap bIntro");
        Assert.True(App.Active("pIntro"));

        App.Run("tap bAboutOk");
        Assert.False(App.Active("pAbout"));
        App.Run("tap bAbout");
        Assert.True(App.Active("pAbout"));
        Assert.Equal("关于记忆者语法版", App.Text("bAbout/Text"));
        Assert.Equal("记忆者语法版", App.Text("tAboutSoftName"));

        // FirstUse is 1 until the policy panel is confirmed, which stores first_use as 0.
        Assert.Equal(1, Global.FirstUse);
        App.Run("tap bPolicy", "tap bPolicyOk");
        Assert.False(App.Active("pPolicy"));
        Assert.Equal(0, PlayerPrefs.GetInt("first_use", 1));

        App.Run("tap bDelUserOk");
        App.Run("tap bDelUser");
        Assert.True(App.Active("pDelUser"));
        // The delete-user panel's phone button opens a tel: URL.
        Assert.Contains("Application.OpenURL tel://4000000000", App.Run("tap bPhone"));
    }
}
