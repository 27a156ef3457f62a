using System;
using System.Drawing;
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
        var combined = Utils.CombineChannels(Map(rgb, rgb), Map(rgb), Map(rgb), Map(alpha, alpha, alpha));

        Assert.Equal(new Size(2, 1), combined.Size);
        Assert.Equal(Color.FromArgb(99, 1, 2, 3), combined.GetPixel(1, 0));
    }

    [Fact]
    public void SolidColorRejectsComponentOver255()
    {
        Assert.Throws<ArgumentException>(() => Utils.GenerateSolidColor(256, 0, 0));
    }
}
