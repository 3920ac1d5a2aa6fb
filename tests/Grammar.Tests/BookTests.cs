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
        user["books"].AsArray().Add(new JsonObject { ["book_id"] = 40001, ["expire_date"] = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") });
    }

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

        Assert.Contains("does not act", App.Run("tap bToefl"));
        Assert.Equal("大学四级语法", App.Text("item0/Name"));
        Assert.Equal("bookcet4_select", Sprite("bCet4"));
    }
}
