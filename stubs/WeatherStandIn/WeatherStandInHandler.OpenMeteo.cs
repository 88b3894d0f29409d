// Stand-in: Open-Meteo's forecast (api.open-meteo.com/v1/forecast: current, hourly and daily
// variables, units, forecast_days) and geocoding search (geocoding-api.open-meteo.com/v1/search),
// computed from the request over the made-up World and Sky.
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace WeatherStandIn;

public partial class WeatherStandInHandler
{
	/// <summary>
	/// The values of one hour at a point, in the request's units.
	/// </summary>
	private sealed record Hour(DateTime Local, Sky.Day Day, double Temperature, int Humidity, double Precipitation, bool IsDay, Units Units);

	private sealed record Units(bool Fahrenheit, bool Mph, bool Inch)
	{
		public double T(double c) => Math.Round(Fahrenheit ? c * 9 / 5 + 32 : c, 1);
		public double W(double kmh) => Math.Round(Mph ? kmh * 0.621371 : kmh, 1);
		public double P(double mm) => Math.Round(Inch ? mm / 25.4 : mm, Inch ? 3 : 1);
		public double Snow(double cm) => Math.Round(Inch ? cm / 2.54 : cm, 2);
		public string TUnit => Fahrenheit ? "°F" : "°C";
		public string WUnit => Mph ? "mp/h" : "km/h";
		public string PUnit => Inch ? "inch" : "mm";
	}

	/// <summary>
	/// Only these hourly and current variables are known here; any other name, such as
	/// dew_point_2m, which the real forecast API serves, gets a 400 from this stub.
	/// </summary>
	private static readonly Dictionary<string, (Func<Hour, JsonNode> Value, Func<Units, string> Unit)> HourVariables = new()
	{
		["temperature_2m"] = (h => h.Units.T(h.Temperature), u => u.TUnit),
		["relative_humidity_2m"] = (h => h.Humidity, u => "%"),
		["apparent_temperature"] = (h => h.Units.T(Sky.Apparent(h.Temperature, h.Day.Wind, h.Humidity)), u => u.TUnit),
		["is_day"] = (h => h.IsDay ? 1 : 0, u => ""),
		["precipitation"] = (h => h.Units.P(h.Precipitation), u => u.PUnit),
		["rain"] = (h => h.Units.P(IsSnow(h.Day.Code) || IsShower(h.Day.Code) ? 0 : h.Precipitation), u => u.PUnit),
		["showers"] = (h => h.Units.P(IsShower(h.Day.Code) ? h.Precipitation : 0), u => u.PUnit),
		["snowfall"] = (h => h.Units.Snow(IsSnow(h.Day.Code) ? h.Precipitation * 0.7 : 0), u => u.Inch ? "inch" : "cm"),
		["weather_code"] = (h => h.Day.Code, u => "wmo code"),
		["cloud_cover"] = (h => h.Day.CloudCover, u => "%"),
		["pressure_msl"] = (h => Math.Round(Sky.Pressure(h.Day, 0), 1), u => "hPa"),
		["surface_pressure"] = (h => Math.Round(Sky.Pressure(h.Day, 0) - 4, 1), u => "hPa"),
		["wind_speed_10m"] = (h => h.Units.W(h.Day.Wind), u => u.WUnit),
		["wind_direction_10m"] = (h => h.Day.WindDirection, u => "°"),
		["wind_gusts_10m"] = (h => h.Units.W(h.Day.Gusts), u => u.WUnit),
		["precipitation_probability"] = (h => h.Day.PrecipitationProbability, u => "%"),
	};

	private static readonly Dictionary<string, (Func<Sky.Day, Units, JsonNode> Value, Func<Units, string> Unit)> DayVariables = new()
	{
		["weather_code"] = ((d, u) => d.Code, u => "wmo code"),
		["temperature_2m_max"] = ((d, u) => u.T(d.Max), u => u.TUnit),
		["temperature_2m_min"] = ((d, u) => u.T(d.Min), u => u.TUnit),
		["apparent_temperature_max"] = ((d, u) => u.T(Sky.Apparent(d.Max, d.Wind, 55)), u => u.TUnit),
		["apparent_temperature_min"] = ((d, u) => u.T(Sky.Apparent(d.Min, d.Wind, 75)), u => u.TUnit),
		["sunrise"] = ((d, u) => LocalTime(d.Date.AddHours(d.Sunrise)), u => "iso8601"),
		["sunset"] = ((d, u) => LocalTime(d.Date.AddHours(d.Sunset)), u => "iso8601"),
		["daylight_duration"] = ((d, u) => Math.Round((d.Sunset - d.Sunrise) * 3600, 2), u => "s"),
		["sunshine_duration"] = ((d, u) => Math.Round((d.Sunset - d.Sunrise) * 3600 * (1 - d.CloudCover / 100.0), 2), u => "s"),
		["uv_index_max"] = ((d, u) => Math.Round(d.UvClearSky * (1 - 0.7 * d.CloudCover / 100.0), 2), u => ""),
		["uv_index_clear_sky_max"] = ((d, u) => Math.Round(d.UvClearSky, 2), u => ""),
		["precipitation_sum"] = ((d, u) => u.P(d.Precipitation), u => u.PUnit),
		["precipitation_hours"] = ((d, u) => d.PrecipitationHours, u => "h"),
		["precipitation_probability_max"] = ((d, u) => d.PrecipitationProbability, u => "%"),
		["wind_speed_10m_max"] = ((d, u) => u.W(d.Wind), u => u.WUnit),
		["wind_gusts_10m_max"] = ((d, u) => u.W(d.Gusts), u => u.WUnit),
		["wind_direction_10m_dominant"] = ((d, u) => d.WindDirection, u => "°"),
	};

	private static bool IsSnow(int code) => code is >= 71 and <= 77 or 85 or 86;

	private static bool IsShower(int code) => code is >= 80 and <= 82;

	private static string LocalTime(DateTime local) => local.ToString("yyyy-MM-dd'T'HH:mm", CultureInfo.InvariantCulture);

	/// <summary>
	/// /v1/forecast: the asked variables of the point, from local midnight today for forecast_days
	/// days; an unknown variable or a bad coordinate is a 400 with the reason.
	/// </summary>
	private static HttpResponseMessage OpenMeteoForecast(HttpRequestMessage request)
	{
		var query = Query(request);
		if (request.RequestUri.AbsolutePath != "/v1/forecast")
		{
			return Error(HttpStatusCode.NotFound, "Not Found");
		}
		if (!TryNumber(query["latitude"], out double lat) || lat < -90 || lat > 90)
		{
			return Error(HttpStatusCode.BadRequest, $"Latitude must be in range of -90 to 90°. Given: {query["latitude"]}.");
		}
		if (!TryNumber(query["longitude"], out double lon) || lon < -180 || lon > 180)
		{
			return Error(HttpStatusCode.BadRequest, $"Longitude must be in range of -180 to 180°. Given: {query["longitude"]}.");
		}
		// Only forecast_days sets the span; past_days, start_date and end_date, which the real API
		// honours, are not read, so every answer starts at midnight today in the chosen time zone.
		int days = 7;
		if (query["forecast_days"] != null && (!int.TryParse(query["forecast_days"], out days) || days < 0 || days > 16))
		{
			return Error(HttpStatusCode.BadRequest, "Forecast days is invalid. Allowed range 0 to 16.");
		}
		var units = new Units(query["temperature_unit"] == "fahrenheit", query["wind_speed_unit"] == "mph", query["precipitation_unit"] == "inch");

		DateTime utc = DateTime.UtcNow;
		// Any timezone other than auto, including an IANA name such as Europe/Berlin that the real
		// API accepts, falls back to UTC and is reported as GMT.
		TimeSpan offset = query["timezone"] == "auto" ? World.OffsetAt(lat, lon, utc) : TimeSpan.Zero;
		DateTime now = utc + offset;
		// generationtime_ms is a fixed 0.1 here, unlike the real service, which reports its own
		// computing time; elevation is hashed from the point rather than taken from terrain data.
		var body = new JsonObject
		{
			["latitude"] = lat,
			["longitude"] = lon,
			["generationtime_ms"] = 0.1,
			["utc_offset_seconds"] = (int)offset.TotalSeconds,
			["timezone"] = query["timezone"] == "auto" ? World.ZoneAt(lat, lon) : "GMT",
			["elevation"] = (double)(World.Hash(Math.Round(lat, 2), Math.Round(lon, 2)) % 400),
		};
		Hour HourAt(DateTime local)
		{
			var day = Sky.DayAt(lat, lon, local, offset.TotalHours);
			double hour = local.TimeOfDay.TotalHours;
			return new Hour(local, day, Sky.Temperature(lat, lon, local), Sky.Humidity(day, local), Sky.HourlyPrecipitation(day, local), hour >= day.Sunrise && hour < day.Sunset, units);
		}

		if (query["current"] != null)
		{
			var time = new DateTime(now.Ticks - now.Ticks % TimeSpan.FromMinutes(15).Ticks);
			var hour = HourAt(time);
			var current = new JsonObject { ["time"] = LocalTime(time), ["interval"] = 900 };
			var currentUnits = new JsonObject { ["time"] = "iso8601", ["interval"] = "seconds" };
			foreach (string name in query["current"].Split(','))
			{
				if (!HourVariables.TryGetValue(name, out var variable))
				{
					return Error(HttpStatusCode.BadRequest, $"Data corrupted at path ''. Cannot initialize ForecastVariable from invalid String value {name}.");
				}
				current[name] = variable.Value(hour);
				currentUnits[name] = variable.Unit(units);
			}
			body["current_units"] = currentUnits;
			body["current"] = current;
		}
		if (query["hourly"] != null)
		{
			var hours = Enumerable.Range(0, days * 24).Select(h => HourAt(now.Date.AddHours(h))).ToList();
			var hourly = new JsonObject { ["time"] = new JsonArray(hours.Select(h => (JsonNode)LocalTime(h.Local)).ToArray()) };
			var hourlyUnits = new JsonObject { ["time"] = "iso8601" };
			foreach (string name in query["hourly"].Split(','))
			{
				if (!HourVariables.TryGetValue(name, out var variable))
				{
					return Error(HttpStatusCode.BadRequest, $"Data corrupted at path ''. Cannot initialize ForecastVariable from invalid String value {name}.");
				}
				hourly[name] = new JsonArray(hours.Select(variable.Value).ToArray());
				hourlyUnits[name] = variable.Unit(units);
			}
			body["hourly_units"] = hourlyUnits;
			body["hourly"] = hourly;
		}
		if (query["daily"] != null)
		{
			var dailyDays = Enumerable.Range(0, days).Select(d => Sky.DayAt(lat, lon, now.Date.AddDays(d), offset.TotalHours)).ToList();
			var daily = new JsonObject { ["time"] = new JsonArray(dailyDays.Select(d => (JsonNode)d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).ToArray()) };
			var dailyUnits = new JsonObject { ["time"] = "iso8601" };
			foreach (string name in query["daily"].Split(','))
			{
				if (!DayVariables.TryGetValue(name, out var variable))
				{
					return Error(HttpStatusCode.BadRequest, $"Data corrupted at path ''. Cannot initialize DailyWeatherVariable from invalid String value {name}.");
				}
				daily[name] = new JsonArray(dailyDays.Select(d => variable.Value(d, units)).ToArray());
				dailyUnits[name] = variable.Unit(units);
			}
			body["daily_units"] = dailyUnits;
			body["daily"] = daily;
		}
		return Json(body);
	}

	/// <summary>
	/// /v1/search: up to count places named after the asked name (the name itself first, then
	/// places whose names begin with it), each somewhere in a country chosen by the name.
	/// </summary>
	private static HttpResponseMessage OpenMeteoGeocoding(HttpRequestMessage request)
	{
		var query = Query(request);
		// The real search's language parameter is not read; every result is built from the
		// title-cased query, whatever language is asked.
		string name = (query["name"] ?? "").Trim();
		int count = int.TryParse(query["count"], out int asked) ? Math.Clamp(asked, 1, 100) : 10;
		var body = new JsonObject { ["generationtime_ms"] = 0.1 };
		// Like the real search, fewer than two letters find nothing.
		if (name.Length < 2)
		{
			return Json(body);
		}
		string cased = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(name.ToLowerInvariant());
		var results = new JsonArray();
		for (int i = 0; i < count; i++)
		{
			uint seed = World.Hash(StableHash(cased), i);
			var country = World.Countries[seed % World.Countries.Length];
			double lat = Math.Round(country.South + (seed / 7 % 1000) / 1000.0 * (country.North - country.South), 5);
			double lon = Math.Round(country.West + (seed / 7000 % 1000) / 1000.0 * (country.East - country.West), 5);
			results.Add(new JsonObject
			{
				["id"] = seed % 10000000,
				["name"] = i == 0 ? cased : cased + World.MakeName(seed).ToLowerInvariant(),
				["latitude"] = lat,
				["longitude"] = lon,
				["feature_code"] = "PPL",
				["country_code"] = country.Code,
				["admin1"] = World.RegionAt(country, lat, lon),
				["timezone"] = World.ZoneAt(lat, lon),
				["population"] = seed % 200000,
				["country"] = country.Name,
			});
		}
		body["results"] = results;
		return Json(body);
	}

	/// <summary>
	/// A hash of the text that is the same in every run (string.GetHashCode is not).
	/// </summary>
	private static uint StableHash(string text)
	{
		uint hash = 2166136261;
		foreach (char c in text)
		{
			hash = (hash ^ c) * 16777619;
		}
		return hash;
	}
}
