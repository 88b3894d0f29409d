// Stand-in: the radar and map images. RainViewer's weather-maps.json (api.rainviewer.com: the
// radar past and nowcast frames and the satellite infrared frames, ten minutes apart around now)
// and its frame images (tilecache.rainviewer.com {path}/{size}/{z}/{lat}/{lon}/{color}/{options}.png:
// transparent PNGs with rain or cloud cells that circle about fixed places, so that the loop moves
// and places far from them stay blank); Geoapify's static map (maps.geoapify.com/v1/staticmap: a
// basemap PNG of the asked size, land, sea and a graticule); and the static weather maps that
// RadarHelper.ConvertSixelMap shows (GIF, PNG or JPEG as the file name says).
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace WeatherStandIn;

public partial class WeatherStandInHandler
{
	private const string RainViewerHost = "https://tilecache.rainviewer.com";

	/// <summary>
	/// The storms and cloud banks sit on a grid of this many degrees; each lives in its own cell.
	/// </summary>
	private const double StormCell = 4;


	private static HttpResponseMessage RainViewer(HttpRequestMessage request)
	{
		string path = request.RequestUri.AbsolutePath;
		if (request.RequestUri.Host == "api.rainviewer.com" && path == "/public/weather-maps.json")
		{
			return Json(WeatherMaps(DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
		}
		Match frame = Regex.Match(path, @"^/v2/(radar|satellite)/(nowcast_)?(\d+)/(256|512)/(\d+)/(-?[\d.]+)/(-?[\d.]+)/(\d+)/(\d)_(\d)\.png$");
		if (request.RequestUri.Host != "tilecache.rainviewer.com" || !frame.Success
			|| !TryNumber(frame.Groups[6].Value, out double lat) || !TryNumber(frame.Groups[7].Value, out double lon) || Math.Abs(lat) > 85)
		{
			return Error(HttpStatusCode.NotFound, "Not Found");
		}
		return Png(RainViewerFrame(frame.Groups[1].Value == "satellite", long.Parse(frame.Groups[3].Value), int.Parse(frame.Groups[4].Value),
			Math.Min(int.Parse(frame.Groups[5].Value), 20), lat, lon));
	}

	/// <summary>
	/// The frame list: 13 past radar frames ending at the last full ten minutes, 3 nowcast frames
	/// after it, and 13 infrared frames ending ten minutes earlier.
	/// </summary>
	private static JsonObject WeatherMaps(long now)
	{
		long latest = now - now % 600;
		JsonArray Frames(long first, int count, string prefix)
		{
			var frames = new JsonArray();
			for (int i = 0; i < count; i++)
			{
				long time = first + i * 600;
				frames.Add(new JsonObject { ["time"] = time, ["path"] = prefix + time });
			}
			return frames;
		}
		return new JsonObject
		{
			["version"] = "2.0",
			["generated"] = now,
			["host"] = RainViewerHost,
			["radar"] = new JsonObject
			{
				["past"] = Frames(latest - 12 * 600, 13, "/v2/radar/"),
				["nowcast"] = Frames(latest + 600, 3, "/v2/radar/nowcast_")
			},
			["satellite"] = new JsonObject { ["infrared"] = Frames(latest - 13 * 600, 13, "/v2/satellite/") }
		};
	}

	/// <summary>
	/// A storm (or cloud bank) at a time: its centre, size, strength and the turn of its edges.
	/// </summary>
	private readonly record struct Cell(bool Active, double Lat, double Lon, double Size, double Strength, double Turn);

	/// <summary>
	/// The grid cells rows r0.. and columns c0.. at the time. A cell holds a storm in two cases of
	/// five (a cloud bank in three), which circles the cell's centre once in six hours.
	/// </summary>
	private static Cell[,] Cells(bool cloud, long time, int r0, int rows, int c0, int columns)
	{
		var cells = new Cell[rows, columns];
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < columns; j++)
			{
				uint seed = World.Hash(r0 + i, c0 + j, cloud ? 2 : 1);
				double angle = 2 * Math.PI * (time / 21600.0 + seed % 360 / 360.0);
				cells[i, j] = new Cell(seed % 5 < (cloud ? 3u : 2u), (r0 + i + 0.5) * StormCell + 0.7 * Math.Sin(angle), (c0 + j + 0.5) * StormCell + 0.7 * Math.Cos(angle),
					(cloud ? 1.6 : 1.1) + seed % 7 * 0.05, 0.6 + seed % 5 * 0.1, seed % 11 + 2 * angle);
			}
		}
		return cells;
	}

	/// <summary>
	/// How strong the rain (or the cloud) is at a point, 0 to 1: the strongest of the storms in
	/// its cell and the cells around it, each fading from its centre to its ragged edge.
	/// </summary>
	private static double Storm(Cell[,] cells, int r0, int c0, double lat, double lon)
	{
		double strongest = 0, shrink = Math.Cos(lat * Math.PI / 180);
		int row = (int)Math.Floor(lat / StormCell) - r0, column = (int)Math.Floor(lon / StormCell) - c0;
		for (int i = Math.Max(0, row - 1); i <= Math.Min(cells.GetLength(0) - 1, row + 1); i++)
		{
			for (int j = Math.Max(0, column - 1); j <= Math.Min(cells.GetLength(1) - 1, column + 1); j++)
			{
				Cell cell = cells[i, j];
				double dLat = lat - cell.Lat, dLon = (lon - cell.Lon) * shrink;
				if (!cell.Active || Math.Abs(dLat) > 1.2 * cell.Size || Math.Abs(dLon) > 1.2 * cell.Size)
				{
					continue;
				}
				double radius = cell.Size * (1 + 0.2 * Math.Sin(3 * Math.Atan2(dLat, dLon) + cell.Turn));
				strongest = Math.Max(strongest, cell.Strength * (1 - Math.Sqrt(dLat * dLat + dLon * dLon) / radius));
			}
		}
		return strongest;
	}

	/// <summary>
	/// A frame of size pixels around the point at Web-Mercator zoom z: rain from light (light
	/// green) to severe (red), or cloud from light (grey) to dense (white), elsewhere transparent.
	/// </summary>
	private static byte[] RainViewerFrame(bool satellite, long time, int size, int z, double lat, double lon)
	{
		using var image = new Image<Rgba32>(size, size);
		double world = 256.0 * Math.Pow(2, z);
		(double cx, double cy) = MercatorPixel(lat, lon, world);
		double[] lats = Enumerable.Range(0, size).Select(py => MercatorPoint(0, cy + py - size / 2, world).Lat).ToArray();
		double[] lons = Enumerable.Range(0, size).Select(px => MercatorPoint(cx + px - size / 2, 0, world).Lon).ToArray();
		int r0 = (int)Math.Floor(lats[^1] / StormCell) - 1, c0 = (int)Math.Floor(lons[0] / StormCell) - 1;
		Cell[,] cells = Cells(satellite, time, r0, (int)Math.Floor(lats[0] / StormCell) - r0 + 2, c0, (int)Math.Floor(lons[^1] / StormCell) - c0 + 2);
		image.ProcessPixelRows(rows =>
		{
			for (int py = 0; py < size; py++)
			{
				Span<Rgba32> row = rows.GetRowSpan(py);
				for (int px = 0; px < size; px++)
				{
					double s = Storm(cells, r0, c0, lats[py], lons[px]);
					row[px] = s <= 0 ? new Rgba32(0, 0, 0, 0)
						: satellite ? (s < 0.3 ? new Rgba32(85, 85, 85) : s < 0.6 ? new Rgba32(170, 170, 170) : new Rgba32(255, 255, 255))
						: s < 0.25 ? new Rgba32(85, 255, 85) : s < 0.5 ? new Rgba32(0, 170, 0) : s < 0.75 ? new Rgba32(255, 255, 85) : new Rgba32(170, 0, 0);
				}
			}
		});
		using var stream = new MemoryStream();
		image.SaveAsPng(stream);
		return stream.ToArray();
	}

	private static (double X, double Y) MercatorPixel(double lat, double lon, double world)
	{
		double sin = Math.Sin(lat * Math.PI / 180);
		return ((lon + 180) / 360 * world, (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * world);
	}

	private static (double Lat, double Lon) MercatorPoint(double x, double y, double world)
	{
		return (Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / world))) * 180 / Math.PI, x / world * 360 - 180);
	}

	/// <summary>
	/// Geoapify's static map: a width x height PNG centred on lonlat:LON,LAT at the zoom, for an
	/// apiKey of 32 hex digits as Geoapify gives them.
	/// </summary>
	private static HttpResponseMessage Geoapify(HttpRequestMessage request)
	{
		var query = Query(request);
		if (!Regex.IsMatch(query["apiKey"] ?? "", "^[0-9a-f]{32}$"))
		{
			return Json(new JsonObject { ["statusCode"] = 401, ["error"] = "Unauthorized", ["message"] = "Invalid apiKey" }, HttpStatusCode.Unauthorized);
		}
		string[] centre = (query["center"] ?? "").Replace("lonlat:", "").Split(',');
		if (request.RequestUri.AbsolutePath != "/v1/staticmap" || centre.Length != 2 || !TryNumber(centre[0], out double lon) || !TryNumber(centre[1], out double lat)
			|| !int.TryParse(query["width"], out int width) || !int.TryParse(query["height"], out int height) || !TryNumber(query["zoom"] ?? "", out double zoom)
			|| width < 1 || height < 1 || width > 4096 || height > 4096 || Math.Abs(lat) > 85)
		{
			return Json(new JsonObject { ["statusCode"] = 400, ["error"] = "Bad Request", ["message"] = "Invalid parameters" }, HttpStatusCode.BadRequest);
		}

		using var image = new Image<Rgba32>(width, height);
		double world = 256.0 * Math.Pow(2, Math.Clamp(zoom, 0, 20));
		(double cx, double cy) = MercatorPixel(lat, lon, world);
		// Graticule lines a power of two degrees apart, at least 40 pixels.
		double step = 1.0 / 64;
		while (step * world / 360 < 40)
		{
			step *= 2;
		}
		for (int py = 0; py < height; py++)
		{
			for (int px = 0; px < width; px++)
			{
				(double pLat, double pLon) = MercatorPoint(cx + px - width / 2.0, cy + py - height / 2.0, world);
				(double nLat, double nLon) = MercatorPoint(cx + px + 1 - width / 2.0, cy + py + 1 - height / 2.0, world);
				bool line = Math.Floor(pLon / step) != Math.Floor(nLon / step) || Math.Floor(pLat / step) != Math.Floor(nLat / step);
				bool land = World.CountryAt(pLat, pLon) != null;
				image[px, py] = line ? new Rgba32(160, 160, 160) : land ? new Rgba32(242, 239, 233) : new Rgba32(170, 211, 223);
			}
		}
		using var stream = new MemoryStream();
		image.SaveAsPng(stream);
		return Png(stream.ToArray());
	}

	/// <summary>
	/// A static weather map (NOAA, SSEC, weather.com): an image in the format its file name says,
	/// of the size its name says (…_1280x720…, else 640x480) scaled to the width asked for, and
	/// showing a field that its name and the hour pick.
	/// </summary>
	private static HttpResponseMessage StaticMap(HttpRequestMessage request)
	{
		string file = request.RequestUri.AbsolutePath.Split('/').Last();
		string extension = Path.GetExtension(file).ToLowerInvariant();
		if (extension != ".gif" && extension != ".png" && extension != ".jpg")
		{
			return Error(HttpStatusCode.NotFound, "Not Found");
		}
		Match named = Regex.Match(file, @"_(\d+)x(\d+)");
		int width = named.Success ? int.Parse(named.Groups[1].Value) : 640;
		int height = named.Success ? int.Parse(named.Groups[2].Value) : 480;
		if (int.TryParse(Query(request)["width"], out int asked) && asked > 0 && asked <= 4096)
		{
			height = height * asked / width;
			width = asked;
		}

		using var image = new Image<Rgba32>(width, height);
		uint seed = World.Hash(file.Length, World.Hash(file.Select(c => (double)c).ToArray()), DateTime.UtcNow.Hour);
		double a = seed % 7 + 2, b = seed / 7 % 5 + 1, phase = seed % 360 * Math.PI / 180;
		for (int py = 0; py < height; py++)
		{
			for (int px = 0; px < width; px++)
			{
				double u = (double)px / width, v = (double)py / height;
				double value = 0.5 + 0.25 * Math.Sin(a * u * Math.PI + phase) + 0.25 * Math.Cos(b * v * Math.PI - phase);
				image[px, py] = new Rgba32((byte)(255 * value), (byte)(255 * (1 - Math.Abs(2 * value - 1))), (byte)(255 * (1 - value)));
			}
		}
		using var stream = new MemoryStream();
		string type = extension == ".gif" ? "image/gif" : extension == ".png" ? "image/png" : "image/jpeg";
		if (extension == ".gif")
		{
			image.SaveAsGif(stream);
		}
		else if (extension == ".png")
		{
			image.SaveAsPng(stream);
		}
		else
		{
			image.SaveAsJpeg(stream);
		}
		var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(stream.ToArray()) };
		response.Content.Headers.ContentType = new MediaTypeHeaderValue(type);
		return response;
	}
}
