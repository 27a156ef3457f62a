/*
 * Checks Utils channel packing and solid colors, the window height kept in the shared static
 * Program.Config and its file, and MainForm.Save writing packed textures and a glTF file. Map
 * makes one-row bitmaps so each pixel is easy to trace.
 */
using System;
using System.Drawing;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PBR_Material_Maker;
using Xunit;

public class Tests
{
    static Bitmap Map(params Color[] pixels)
    {
        var map = new Bitmap(pixels.Length, 1);
        for (int x = 0; x < pixels.Length; x++)
            map.SetPixel(x, 0, pixels[x]);
        return map;
    }

    [Fact]
    public void CombineChannelsTilesSmallerMapsAndReadsEachChannelFromItsOwnMap()
    {
        // Red comes from a two-pixel map, and green and blue from one-pixel maps, drawn to 4x1.
        // Red must run 10, 20, 10, 20, so smaller maps are tiled and each map's other channels are
        // ignored.
        var combined = Utils.CombineChannels(Map(Color.FromArgb(10, 1, 2), Color.FromArgb(20, 3, 4)),
            Map(Color.FromArgb(5, 60, 7)), Map(Color.FromArgb(8, 9, 70)), 4, 1);

        for (int x = 0; x < 4; x++)
            Assert.Equal(Color.FromArgb(x % 2 == 0 ? 10 : 20, 60, 70), combined.GetPixel(x, 0));
    }

    [Fact]
    public void FourMapCombineFollowsRedSizeAndTakesAlphaFromRedOfAlphaMap()
    {
        var rgb = Color.FromArgb(1, 2, 3);
        var alpha = Color.FromArgb(99, 5, 6);
        // No size is passed, so the output follows the red map's 2x1 even though the alpha map is
        // wider; alpha 99 is that map's red.
        var combined = Utils.CombineChannels(Map(rgb, rgb), Map(rgb), Map(rgb), Map(alpha, alpha, alpha));

        Assert.Equal(new Size(2, 1), combined.Size);
        Assert.Equal(Color.FromArgb(99, 1, 2, 3), combined.GetPixel(1, 0));
    }

    [Fact]
    public void SolidColorRejectsComponentOver255()
    {
        Assert.Throws<ArgumentException>(() => Utils.GenerateSolidColor(256, 0, 0));
    }

    [Fact]
    public void WindowOpensAtConfiguredHeightAndSavesItOnClose()
    {
        Program.Config.WindowHeight = 300;
        var form = new MainForm();
        form.Show();
        Assert.Equal(300, form.Height);

        form.Height = 350;
        // Deleting the file first makes the read below see only what closing the form wrote.
        File.Delete(Program.ConfigPath);
        form.Close();
        Assert.Equal(350, JsonConvert.DeserializeObject<ProgramConfig>(File.ReadAllText(Program.ConfigPath)).WindowHeight);
    }

    [Fact]
    public void SaveWritesPackedImagesAndMaterialPointingAtThem()
    {
        var dir = Directory.CreateDirectory(Path.GetTempPath() + Path.GetRandomFileName()).FullName + "/";
        var form = new MainForm();
        var baseColor = new Bitmap(2, 2);
        baseColor.SetPixel(1, 1, Color.FromArgb(40, 50, 60));
        baseColor.Save(form.Fields[0].Text = dir + "base.png");
        Map(Color.FromArgb(7, 80, 9)).Save(form.Fields[3].Text = dir + "rough.png");
        form.Fields[5].Text = dir + "m.gltf";

        form.Save();

        Assert.Equal(Color.FromArgb(255, 40, 50, 60), new Bitmap(dir + "m_col.png").GetPixel(1, 1));
        // Only Fields 0, 3 and 5 are set. Red is 255, green 80 comes from the 1x1 map in Fields[3]
        // tiled to 2x2, and blue is 0.
        Assert.Equal(Color.FromArgb(255, 80, 0), new Bitmap(dir + "m_orm.png").GetPixel(1, 1));
        var gltf = JObject.Parse(File.ReadAllText(dir + "m.gltf"));
        Assert.Equal("./m_col.png ./m_orm.png", gltf["images"][0]["uri"] + " " + gltf["images"][1]["uri"]);
        Assert.Equal("[{\"source\":0},{\"source\":1}]", gltf["textures"].ToString(Formatting.None));
        Assert.Equal("{\"name\":\"m\",\"pbrMetallicRoughness\":{\"baseColorTexture\":{\"index\":0},\"metallicRoughnessTexture\":{\"index\":1}},\"occlusionTexture\":{\"index\":1}}",
            gltf["materials"][0].ToString(Formatting.None));
    }
}
