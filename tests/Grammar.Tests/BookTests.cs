/*
 * Tests of the Book scene, driven through App commands against a GrammarServer seeded with sample
 * data. OwnsCet4 is passed to App.Login as a seeding callback, giving the first user the CET-4
 * lexicon and book 40001. The tests then tap, pick and read texts, checking the listed books, the
 * lexicon buttons' sprites, and that a confirmed choice reaches both the server record and the
 * Main scene.
 */
using System;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BookTests
{
    /// <summary>The sample user, owning CET-4 and its book 40001 until 30 days from now.</summary>
    static void OwnsCet4(JsonObject data)
    {
        JsonObject user = data["users"][0].AsObject();
        user["enable_cet4"] = 1;
        // The expiry is written as yyyy-MM-dd, 30 days ahead, so the book's Expire text must read
        // that date followed by a 30-day countdown.
        user["books"].AsArray().Add(new JsonObject { ["book_id"] = 40001, ["expire_date"] = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") });
    }

    /// <summary>
    /// Reads the name of the button image's override sprite; the null-conditional yields null when
    /// no override sprite is set.
    /// </summary>
    static string Sprite(string path) => App.Find(path).GetComponent<Button>().image.overrideSprite?.name;

    [Fact]
    public void LexiconButtonsListTheirBooksAndUnownedOnesStayDisabled()
    {
        App.Login(OwnsCet4);
        App.Run("tap nbChangeBook", "tap bCet4");
        Assert.Equal("大学四级语法", App.Text("item0/Name"));
        Assert.Equal(DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") + "到期   还有30天", App.Text("item0/Expire"));
        Assert.Equal("bookcet4_select", Sprite("bCet4"));
        Assert.Equal("bookdisable", Sprite("bToefl"));

        // Tapping the disabled TOEFL button prints "does not act", and the asserts after it prove
        // the list and the CET-4 selection are unchanged.
        Assert.Contains("does not act", App.Run("tap bToefl"));
        Assert.Equal("大学四级语法", App.Text("item0/Name"));
        Assert.Equal("bookcet4_select", Sprite("bCet4"));
    }

    [Fact]
    public void ChangeBookListsOutlinesAndSavesTheChoice()
    {
        GrammarServer server = App.Login(OwnsCet4);
        App.Run("tap nbChangeBook");
        Assert.Equal("Book", Engine.SceneName);
        // Only the free lexicon and the lexicon the seed grants appear in the dropdown, in that
        // order.
        Assert.Equal(new[] { "免费", "大学四级" }, App.Find("dLexicon").GetComponent<Dropdown>().options.ConvertAll(o => o.text));
        Assert.Equal("免费语法入门", App.Text("item0/Name"));
        Assert.Equal("总计2课", App.Text("item0/Lessons"));
        Assert.Equal("体验课本", App.Text("item0/Expire"));
        Assert.Equal("免费语法进阶", App.Text("item1/Name"));

        App.Run("tap item0/Detail");
        Assert.True(App.Active("pInfo"));
        Assert.Equal("本册书知识点提纲", App.Text("tInfoTitle"));
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("niLessonPoint").Length);
        App.Run("tap bInfoOk", "tap item1/Detail");
        Assert.Equal(new[] { "句子的成分", "动词的时态" }, Array.ConvertAll(GameObject.FindGameObjectsWithTag("niLessonPoint"), p => p.GetComponent<Text>().text));

        App.Run("pick dLexicon 1");
        Assert.Equal("大学四级语法", App.Text("item0/Name"));
        // Only the last five characters are compared, because the date in front changes with the
        // day the test runs.
        Assert.Equal("还有30天", App.Text("item0/Expire").Substring(App.Text("item0/Expire").Length - 5));
        // Going back to the free lexicon, picking its second book and confirming must store book
        // 30002 on the server and show it on Main.
        App.Run("pick dLexicon 0", "tap item1", "tap nbOk");
        Assert.Equal("Main", Engine.SceneName);
        Assert.Equal("免费语法进阶", App.Text("ntBookName"));
        Assert.Equal(30002, (int)server.User()["book_id"]);
        Assert.Equal("#1 一般现在时", App.Text("item0/Title"));

        // Cancel returns to Main without saving, so the earlier choice stays shown.
        App.Run("tap nbChangeBook", "tap item1", "tap nbCancel");
        Assert.Equal("Main", Engine.SceneName);
        Assert.Equal("免费语法进阶", App.Text("ntBookName"));
    }
}
