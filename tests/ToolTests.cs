/*
 * Tests the tracing tool. A generated three-area picture is saved as a PNG, and the tool scene is
 * built on it with the data directory as the working directory. Taps on the image add and delete
 * triangles. Each triangle gets a numbered label and list item and takes the colour under it. The
 * tool rewrites Assets/OutputFile/PIC.json with two-decimal values, and the working directory is
 * put back in finally because later tests share the process.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolTests : World
{
    [Fact]
    public void TracingAddsNumberedTrianglesColouredFromThePictureAndRewritesTheFile()
    {
        // A decimal-comma device reads the start set and writes the file with dots all the same.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // A picture of three areas: red top left, blue top right, green below (rows run bottom up).
        var picture = new Texture2D(100, 100);
        // Index i runs row by row from the bottom: the first 50 rows are green, and above them the
        // first 50 columns are red and the rest blue.
        picture.SetPixels(0, 0, 100, 100, Enumerable.Range(0, 10000).Select(i =>
            i / 100 < 50 ? new Color(0, 1, 0) : i % 100 < 50 ? new Color(1, 0, 0) : new Color(0, 0, 1)).ToArray());
        Directory.CreateDirectory(Path.Combine(dataDir, "Assets", "OutputFile"));
        string pic = Path.Combine(dataDir, "PIC.png");
        File.WriteAllBytes(pic, picture.EncodeToPNG());
        string cwd = Directory.GetCurrentDirectory();
        // The tool writes to a relative Assets path, so the data directory is made current.
        Directory.SetCurrentDirectory(dataDir);
        try
        {
            ToolScene.Build(pic);
            Engine.Frames(60);
            Assert.Equal(4, Host.Find("Root3D").transform.childCount);
            Assert.Equal(new Color(0.99f, 0.67f, 0.45f), Host.Find("Root3D").transform.GetChild(0).GetComponent<MeshRenderer>().material.color);
            // Three taps give one triangle's corners; its colour is taken from the red area under
            // them.
            Run("tap Image 340 1200", "tap Image 440 1200", "tap Image 340 1100");
            Assert.Equal("0", Get<Text>("Label").text);
            Assert.Equal("id:0", Host.Find("Item(Clone)").GetComponent<GameObjContainer>().GetGameObj(0).GetComponent<Text>().text);
            Assert.Equal(new Color(1, 0, 0), Get<Image>("Color").color);
            string output = Path.Combine(dataDir, "Assets", "OutputFile", "PIC.json");
            JsonData saved = JsonMapper.ToObject(File.ReadAllText(output));
            Assert.Equal(1, saved.Count);
            // Dots and two decimals are written even under the de-DE culture.
            Assert.Equal("-200.00,240.00", saved["0"]["a"].ToString());
            Assert.Equal("1.00,0.00,0.00,1.00", saved["0"]["color"].ToString());
            Run("tap Image 740 1200", "tap Image 700 1100", "tap Image 740 700");
            Assert.Equal("1", Get<Text>("Label#2").text);
            // Deleting triangle 0 leaves only id:1, and the file keeps key 1, so the ids are not
            // renumbered.
            Run("tap Delete#1");
            Assert.Equal(new[] { "id:1" }, Host.Active(Engine.Roots).Where(o => o.name == "Label" && o.transform.parent.name == "Item(Clone)").Select(o => o.GetComponent<Text>().text));
            saved = JsonMapper.ToObject(File.ReadAllText(output));
            Assert.Equal(new[] { "1" }, saved.Keys);
            Assert.Equal("0.00,1.00,0.00,1.00", saved["1"]["color"].ToString());
            NoException();
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
        }
    }
}
