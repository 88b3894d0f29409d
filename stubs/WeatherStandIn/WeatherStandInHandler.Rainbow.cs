// Stand-in: rainbow.ai's precipitation tiles (api.rainbow.ai/tiles/v1): the latest snapshot time
// and the 256-pixel Web-Mercator PNG tiles precip/{time}/{forecast}/{z}/{x}/{y}, zoom 0-7, drawn
// from a rain field that drifts east with the time, so that frames differ and the loop moves.
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace WeatherStandIn;

public partial class WeatherStandInHandler
{
	private static HttpResponseMessage RainbowAi(HttpRequestMessage request)
	{
		if (string.IsNullOrEmpty(Query(request)["token"]))
		{
			return Json(new JsonObject { ["message"] = "Unauthorized: missing token" }, HttpStatusCode.Unauthorized);
		}
		string path = request.RequestUri.AbsolutePath;
		if (path == "/tiles/v1/snapshot")
		{
			// Snapshots come every ten minutes and are ready some minutes later.
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return Json(new JsonObject { ["snapshot"] = now - now % 600 - 600 });
		}
		Match tile = Regex.Match(path, @"^/tiles/v1/precip/(\d+)/(\d+)/(\d+)/(\d+)/(\d+)$");
		if (!tile.Success)
		{
			return Json(new JsonObject { ["message"] = "Not Found" }, HttpStatusCode.NotFound);
		}
		long time = long.Parse(tile.Groups[1].Value) + long.Parse(tile.Groups[2].Value);
		int z = int.Parse(tile.Groups[3].Value), x = int.Parse(tile.Groups[4].Value), y = int.Parse(tile.Groups[5].Value);
		if (z > 7)
		{
			return Json(new JsonObject { ["message"] = "Zoom level must be between 0 and 7" }, HttpStatusCode.BadRequest);
		}
		if (x >= 1 << z || y >= 1 << z)
		{
			return Json(new JsonObject { ["message"] = "Tile out of range" }, HttpStatusCode.NotFound);
		}
		return Png(RainTile(time, z, x, y));
	}

	/// <summary>
	/// Rain intensity at a point and time: above 0.55 it rains, above 1 heavily.
	/// </summary>
	private static double Rain(double lat, double lon, long time)
	{
		// The field drifts about 0.06° east and 0.02° north every ten minutes.
		double u = lon - time * 0.0001, v = lat - time * 0.00003;
		return Math.Sin(u * 0.35) * Math.Sin(v * 0.5) + 0.6 * Math.Sin(u * 1.7 + v * 1.1) * Math.Sin(v * 1.9 - u * 0.6) + 0.3 * Math.Sin(u * 6.1) * Math.Sin(v * 5.3);
	}

	private static byte[] RainTile(long time, int z, int x, int y)
	{
		using var image = new Image<Rgba32>(256, 256);
		double size = 256.0 * (1 << z);
		for (int py = 0; py < 256; py++)
		{
			double lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * (y * 256 + py + 0.5) / size))) * 180 / Math.PI;
			for (int px = 0; px < 256; px++)
			{
				double lon = (x * 256 + px + 0.5) / size * 360 - 180;
				double rain = Rain(lat, lon, time);
				image[px, py] = rain < 0.55 ? new Rgba32(0, 0, 0, 0)
					: rain < 0.8 ? new Rgba32(40, 200, 60, 170)
					: rain < 1.0 ? new Rgba32(250, 220, 0, 190)
					: new Rgba32(230, 20, 20, 220);
			}
		}
		using var stream = new MemoryStream();
		image.SaveAsPng(stream);
		return stream.ToArray();
	}
}
