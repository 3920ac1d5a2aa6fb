/*
 * Checks two helpers and one scene: Zip compression round trips, the Example scene that displays
 * plain, compressed and decompressed text, and JSONStr's JSON and URL-parameter output. The
 * assembly attribute turns off xUnit parallelism for all tests, because they share static objects
 * such as Engine, Global and PlayerPrefs.
 */
using System.IO;
using Assets.SimpleZip;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BuildTests
{
    [Fact]
    public void ZipRoundTripAndTheExampleScene()
    {
        // The 200 repeated letters make the text compressible, and the accented letters exercise
        // non-ASCII round tripping.
        string text = "Ramón Rodríguez " + new string('a', 200);
        string compressed = Zip.CompressToString(text);
        Assert.True(compressed.Length < text.Length);
        Assert.Equal(text, Zip.Decompress(compressed));
        // Input that is not valid Base64 raises FormatException instead of returning text.
        Assert.Throws<System.FormatException>(() => Zip.Decompress("not base64!"));

        Player.Setup(Path.GetTempPath());
        Player.Open("Example");
        string shown = Engine.Find("Text").GetComponent<Text>().text;
        Assert.StartsWith("Plain text: El perro de San Roque", shown);
        // The scene text holds three blocks separated by blank lines: the plain text, its
        // compressed form and the decompressed result.
        string[] parts = shown.Split("\n\n");
        Assert.Equal(parts[0].Substring("Plain text: ".Length), Zip.Decompress(parts[1].Substring("Compressed: ".Length)));
        Assert.Equal(parts[0].Substring("Plain text: ".Length), parts[2].Substring("Decompressed: ".Length));
    }

    [Fact]
    public void JsonStrForms()
    {
        var json = new JSONStr();
        Assert.Equal("{}", json.ToString());
        Assert.Equal("", json.ToUrlPar());
        json.Add("act", "login");
        json.Add("name", "a");
        Assert.Equal("{\"act\":\"login\",\"name\":\"a\"}", json.ToString());
        // Adding an existing key replaces its value and does not add an entry, so Count stays 2.
        json.Add("name", "b");
        Assert.Equal("act=login&name=b", json.ToUrlPar());
        Assert.Equal("b", JSON.Parse(json.ToString())["name"].Value);
        Assert.Equal(2, json.Count);
    }
}
