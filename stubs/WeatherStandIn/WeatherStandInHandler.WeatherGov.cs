// Stand-in: the US National Weather Service API (api.weather.gov): /points/{lat},{lon}, the
// gridpoint forecast it points to, and /alerts/active?point=…, computed from the point over the
// made-up World and Sky. Like the real service it refuses a request without a User-Agent.
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace WeatherStandIn;

public partial class WeatherStandInHandler
{
	private static readonly string[] Compass = { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };

	private static HttpResponseMessage WeatherGov(HttpRequestMessage request)
	{
		if (request.Headers.UserAgent.Count == 0)
		{
			return Problem(HttpStatusCode.Forbidden, "Forbidden", "A User-Agent header is required.");
		}
		string path = request.RequestUri.AbsolutePath;
		Match points = Regex.Match(path, @"^/points/(-?[\d.]+),(-?[\d.]+)$");
		Match grid = Regex.Match(path, @"^/gridpoints/([A-Z]{3})/(\d+),(\d+)/forecast$");
		if (points.Success && TryNumber(points.Groups[1].Value, out double lat) && TryNumber(points.Groups[2].Value, out double lon))
		{
			if (World.CountryAt(lat, lon)?.Code != "US")
			{
				return Problem(HttpStatusCode.NotFound, "Data Unavailable For Requested Point", $"Unable to provide data for requested point {lat},{lon}");
			}
			// The grid has 2.5 km cells; the office is named after its 2° square.
			int x = (int)((lon + 125) * 40), y = (int)((lat - 24) * 40);
			// The office is three letters cut from a name hashed from the point's 2° square,
			// unlike the real service's fixed forecast office identifiers.
			string office = World.MakeName(World.Hash(Math.Floor(lat / 2), Math.Floor(lon / 2))).Substring(0, 3).ToUpperInvariant();
			return Json(new JsonObject
			{
				["properties"] = new JsonObject
				{
					["gridId"] = office,
					["gridX"] = x,
					["gridY"] = y,
					["forecast"] = $"https://api.weather.gov/gridpoints/{office}/{x},{y}/forecast",
					["timeZone"] = World.ZoneAt(lat, lon),
				}
			});
		}
		if (grid.Success)
		{
			// The office in the path is not read; x and y alone give back the point by inverting
			// the /points arithmetic. The real service resolves grid coordinates within each
			// office's own grid.
			double gridLon = int.Parse(grid.Groups[2].Value) / 40.0 - 125, gridLat = int.Parse(grid.Groups[3].Value) / 40.0 + 24;
			// Only units and periods are returned; the real forecast response carries more, such
			// as its generation and update times.
			return Json(new JsonObject { ["properties"] = new JsonObject { ["units"] = "us", ["periods"] = Periods(gridLat, gridLon) } });
		}
		if (path == "/alerts/active")
		{
			string[] point = (Query(request)["point"] ?? "").Split(',');
			if (point.Length != 2 || !TryNumber(point[0], out double alertLat) || !TryNumber(point[1], out double alertLon))
			{
				return Problem(HttpStatusCode.BadRequest, "Bad Request", "Parameter \"point\" is invalid");
			}
			// Alerts are made up from the Sky forecast for the point, not taken from any issued
			// warnings.
			return Json(new JsonObject { ["type"] = "FeatureCollection", ["features"] = Alerts(alertLat, alertLon) });
		}
		return Problem(HttpStatusCode.NotFound, "Not Found", "The requested resource was not found");
	}

	private static HttpResponseMessage Problem(HttpStatusCode status, string title, string detail)
	{
		return Json(new JsonObject { ["title"] = title, ["status"] = (int)status, ["detail"] = detail }, status);
	}

	private static string ShortForecast(int code, bool night) => code switch
	{
		0 => night ? "Clear" : "Sunny",
		1 => night ? "Mostly Clear" : "Mostly Sunny",
		2 => "Partly Cloudy",
		3 => "Cloudy",
		45 or 48 => "Patchy Fog",
		51 or 53 or 55 => "Drizzle",
		61 or 63 => "Rain",
		65 => "Heavy Rain",
		>= 71 and <= 77 => "Snow",
		80 or 81 or 82 => "Rain Showers",
		85 or 86 => "Snow Showers",
		_ => "Thunderstorms",
	};

	/// <summary>
	/// Fourteen day and night periods from now: highs by day, lows by night, in °F and mph.
	/// </summary>
	private static JsonArray Periods(double lat, double lon)
	{
		DateTime utc = DateTime.UtcNow;
		TimeSpan offset = World.OffsetAt(lat, lon, utc);
		DateTime local = DateTime.SpecifyKind(utc + offset, DateTimeKind.Unspecified);
		bool night = local.Hour < 6 || local.Hour >= 18;
		DateTime start = local.Hour < 6 ? local.Date.AddHours(-6) : local.Date.AddHours(night ? 18 : 6);
		var periods = new JsonArray();
		for (int i = 0; i < 14; i++, night = !night)
		{
			DateTime from = i == 0 ? local : start.AddHours(12 * i);
			var day = Sky.DayAt(lat, lon, start.AddHours(12 * i), offset.TotalHours);
			int temperature = (int)Math.Round((night ? day.Min : day.Max) * 9 / 5 + 32);
			int wind = (int)Math.Round(day.Wind * 0.621371);
			string speed = wind > 4 ? $"{wind - 3} to {wind + 2} mph" : $"{wind} mph";
			string direction = Compass[(int)Math.Round(day.WindDirection / 22.5) % 16];
			string name = i == 0 ? (night ? "Tonight" : "Today") : from.DayOfWeek + (night ? " Night" : "");
			string text = ShortForecast(day.Code, night);
			periods.Add(new JsonObject
			{
				["number"] = i + 1,
				["name"] = name,
				["startTime"] = new DateTimeOffset(from, offset).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture),
				["endTime"] = new DateTimeOffset(start.AddHours(12 * (i + 1)), offset).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture),
				["isDaytime"] = !night,
				["temperature"] = temperature,
				["temperatureUnit"] = "F",
				["windSpeed"] = speed,
				["windDirection"] = direction,
				["shortForecast"] = text,
				["detailedForecast"] = $"{text}, with a {(night ? "low around" : "high near")} {temperature}. {direction} wind {speed}.",
			});
		}
		return periods;
	}

	/// <summary>
	/// The alerts in force at a US point for the weather of its next three days: thunderstorms,
	/// heavy rain or snow, heat, cold and wind each raise their own.
	/// </summary>
	private static JsonArray Alerts(double lat, double lon)
	{
		var features = new JsonArray();
		if (World.CountryAt(lat, lon)?.Code != "US")
		{
			return features;
		}
		DateTime utc = DateTime.UtcNow;
		TimeSpan offset = World.OffsetAt(lat, lon, utc);
		DateTime issued = new DateTime((utc + offset).Ticks - (utc + offset).Ticks % TimeSpan.FromHours(1).Ticks);
		for (int d = 0; d < 3; d++)
		{
			var day = Sky.DayAt(lat, lon, issued.Date.AddDays(d), offset.TotalHours);
			double maxF = day.Max * 9 / 5 + 32, minF = day.Min * 9 / 5 + 32, gustMph = day.Gusts * 0.621371;
			var alert = day.Code >= 95 ? ("Severe Thunderstorm Watch", "Severe", "Thunderstorms with damaging wind gusts and large hail are possible.")
				: day.Code is 65 or 82 ? ("Flood Watch", "Moderate", "Heavy rain may cause flooding of low-lying areas.")
				: day.Code is 75 or 86 ? ("Winter Storm Warning", "Moderate", "Heavy snow is expected. Travel could be very difficult.")
				: maxF >= 100 ? ("Excessive Heat Warning", "Severe", $"Dangerously hot conditions with highs near {maxF:0}.")
				: minF <= 10 ? ("Wind Chill Advisory", "Moderate", $"Very cold conditions with lows near {minF:0}.")
				: gustMph >= 25 ? ("Wind Advisory", "Minor", $"Gusts up to {gustMph:0} mph are expected.")
				: default;
			if (alert.Item1 == null)
			{
				continue;
			}
			DateTime effective = d == 0 ? issued : issued.Date.AddDays(d).AddHours(6);
			features.Add(new JsonObject
			{
				["type"] = "Feature",
				["properties"] = new JsonObject
				{
					["event"] = alert.Item1,
					["headline"] = $"{alert.Item1} issued {issued:MMMM d 'at' h:mmtt} until {effective.AddHours(18):MMMM d 'at' h:mmtt}",
					["severity"] = alert.Item2,
					["description"] = alert.Item3,
					["effective"] = new DateTimeOffset(effective, offset).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture),
					["expires"] = new DateTimeOffset(effective.AddHours(18), offset).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture),
				}
			});
		}
		return features;
	}
}
