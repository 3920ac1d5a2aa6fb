/*
 * Tests the Study scene on a single-question lesson. StudyLessonOf seeds lesson 1001 with one
 * question, logs in, starts study and confirms the prompt. The tests then answer through taps,
 * typed keys and waits, and check the answer texts, the error report, and the record the server
 * receives at the end. A final test checks that a point without a video file leaves nothing cached
 * and that a save to a stopped server still finishes the lesson.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class StudyTests
{
    /// <summary>Logs in with lesson 1001 holding just the given question, and opens Study on it.</summary>
    static GrammarServer StudyLessonOf(int questionId, Action<JsonObject> change = null)
    {
        GrammarServer server = App.Login(data =>
        {
            // Replacing the question list makes the start prompt report a total of 1. The optional
            // change runs afterwards so it can edit the same seed.
            data.Lesson(1001)["question_list"] = new JsonArray(questionId);
            change?.Invoke(data);
        });
        App.Run("tap nbStudyStart");
        Assert.Equal("当前课本题目总数为1\n是否开始学习?", App.Text("tInfo"));
        App.Run("tap bTipOk");
        return server;
    }

    /// <summary>
    /// Waits a second, then taps Next to move to the next queued try of the question.
    /// </summary>
    static void Next() => App.Run("wait 1", "tap bNext");

    [Fact]
    public void SpellingQuestionTriesReportAndSave()
    {
        GrammarServer server = StudyLessonOf(1);
        Assert.Equal("be 动词：am / is / are", App.Text("tBlankTip"));
        // Unfilled letters are drawn as a white underscore.
        const string blank = "<color='#FFFFFF'>_</color>";
        App.Run("tap bI");
        Assert.Contains("i" + blank, App.Text("tContent"));
        App.Run("key Backspace");
        Assert.Contains(blank + blank, App.Text("tContent"));
        App.Run("type xx");
        Assert.Equal("错误，还有两次机会", App.Text("tAnswer"));
        // Two more wrong words make three, which ends the try with the spelling-error message.
        App.Run("type xx", "type xx");
        Assert.Equal("三次拼写错误", App.Text("tAnswer"));
        Next();
        App.Run("tap bCant");
        Assert.Equal("不会拼", App.Text("tAnswer"));
        Next();
        // Waiting 31 seconds lets the answer timer run out.
        App.Run("wait 31");
        Assert.Equal("时间到，您没能正确填写", App.Text("tAnswer"));
        Next();
        App.Run("tap bI", "type S");
        Assert.Equal("正确", App.Text("tAnswer"));
        Assert.Equal("总进度  1/1", App.Text("tProgress"));

        // The info panel lists one video point for the question, opened from the local video
        // cache.
        App.Run("wait 1", "tap bInfo");
        Assert.True(App.Active("pInfo"));
        Assert.Single(GameObject.FindGameObjectsWithTag("niVideoPoint"));
        Assert.Contains("/video/10102010000.mp4", App.Run("tap point0/Video1"));
        App.Run("tap bError", "tap bErrorOk");
        // An empty description is refused with a prompt and the panel stays open.
        Assert.Equal("请输入问题描述", App.Text("tErrorPost"));
        App.Run("set iErrorInfo 答案有误", "tap bErrorOk");
        Assert.False(App.Active("pError"));
        // The report reaches the server URL-encoded, so it is decoded before the question id and
        // text are checked.
        string report = WebUtility.UrlDecode((string)server.User()["reports"][0]);
        Assert.Contains("QuestionId 1 +++答案有误", report);

        App.Run("tap bNext");
        Assert.True(App.Active("bResult"));
        JsonNode record = server.Record(1001);
        Assert.Equal(3, (int)record["box_id"]);
        Assert.Equal((1, 2, 1), ((int)record["right"], (int)record["wrong"], (int)record["overtime"]));
        // The status is question 1 with right 1, wrong 2 and overtime 1: the three-typo try and
        // "can't spell" count as wrongs, and the timer counts as overtime.
        Assert.Equal("1,1,2,1;", (string)record["question_status"]);
        Assert.Equal(3, Global.LessonList.Single(l => l.LessonId == 1001).BoxId);

        App.Run("tap bResult");
        Assert.Equal("Main", Engine.SceneName);
        Assert.Equal("您还有1天才可以学习", App.Text("tLessonTip"));
    }

    [Fact]
    public void ChoiceQuestionWrongThenRight()
    {
        GrammarServer server = StudyLessonOf(2);
        Assert.Equal("There are two ___ on the desk.", App.Text("tContent"));
        Assert.Equal("books", App.Text("tChoiceB"));
        App.Run("tap bChoiceA");
        Assert.Equal("错误，答案为：\nbooks", App.Text("tAnswer"));
        // Once an answer is shown, the other choices do not respond until Next.
        Assert.Contains("does not act", App.Run("tap bChoiceB"));
        Next();
        App.Run("tap bChoiceB");
        Assert.Equal("正确，答案为：\nbooks", App.Text("tAnswer"));
        Next();
        Assert.True(App.Active("bResult"));
        // Question 2 ends with one right and one wrong answer.
        Assert.Equal("2,1,1,0;", (string)server.Record(1001)["question_status"]);
    }

    [Fact]
    public void MissingVideoIsNotCachedAndAFailedSaveStillEndsTheLesson()
    {
        // The seed points question 2 at knowledge 10000/0, and no video file for it is cached.
        GrammarServer server = StudyLessonOf(2, data => data["questions"][1]["point_list"] = new JsonArray(new JsonObject { ["sub_id"] = 10000, ["class_id"] = 0 }));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "video", "10000000000.mp4")));

        App.Run("tap bChoiceB");
        // The server is stopped before Next triggers the save. The failed save prints no exception
        // and the result button still appears.
        server.Dispose();
        string printed = App.Run("wait 1", "tap bNext");
        Assert.DoesNotContain("Exception", printed);
        Assert.True(App.Active("bResult"));
    }
}
