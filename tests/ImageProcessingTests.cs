using System.Text.RegularExpressions;
using EvroLio;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace Tests;

/// <summary>
/// The conversions of ImageProcessing that the radar viewers rest on.
/// </summary>
public class ImageProcessingTests
{
	[Fact]
	public void LoadImageGivesBlankCellsForTransparencyAndRowsOf80()
	{
		using Image<Rgba32> image = new Image<Rgba32>(10, 4);
		image[5, 2] = new Rgba32(255, 85, 85);
		using MemoryStream png = new MemoryStream();
		image.SaveAsPng(png);

		string[] cells = ImageProcessing.LoadImage(png.ToArray(), 1f).Select(c => c.ToString()).ToArray();

		Assert.Equal(0, cells.Length % 80);
		Assert.True(cells.Length >= 21 * 80);
		Assert.Single(cells, c => c != "\u001b[0;30m ");
		// The image's centre pixel sits on the location's marker: row 10, cell 41.
		Assert.Equal("\u001b[1;31m\u00DB", cells[9 * 80 + 40]);
	}

	[Fact]
	public void ConvertToSixelNewerWritesHeaderRegistersAndBands()
	{
		using Image<Rgba32> image = new Image<Rgba32>(8, 13, new Rgba32(0, 0, 255));
		for (int x = 0; x < 8; x++)
		{
			image[x, 0] = new Rgba32(255, 255, 255);
		}

		string sixel = ImageProcessing.ConvertToSixelNewer(image, 1);

		Assert.StartsWith("\u001bPq\"1;1;8;13#", sixel);
		Assert.EndsWith("\u001b\\", sixel);
		Assert.Equal(2, Regex.Matches(sixel, @"#\d+;2;").Count);
		Assert.Contains(";2;100;100;100", sixel);
		Assert.Contains(";2;0;0;100", sixel);
		// 13 rows are three bands: white on the top row, blue under it, and one row of blue.
		string[] bands = sixel.Split('-');
		Assert.Equal(3, bands.Length);
		Assert.Contains("!8@", bands[0]);
		Assert.Contains("!8}", bands[0]);
		Assert.Contains("!8~", bands[1]);
		Assert.Matches(@"#\d+!8@\u001b\\$", bands[2]);
	}
}
