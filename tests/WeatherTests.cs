using System.Text;
using System.Text.Json.Nodes;
using EvroLio.Weather.Helper;
using EvroLio.Weather.Models.WeatherModel;
using SixLabors.ImageSharp;
using WeatherStandIn;
using Xunit;

namespace Tests;

/// <summary>
/// The weather helpers against the weather services' stand-in.
/// </summary>
public class WeatherTests
{
	private readonly HttpClient _client = new HttpClient(new WeatherStandInHandler());

	/// <summary>
	/// Returns zero when ex.log does not exist yet, so the first failing call still counts
	/// correctly.
	/// </summary>
	private static int LogLines() => System.IO.File.Exists("ex.log") ? System.IO.File.ReadAllLines("ex.log").Length : 0;

	[Fact]
	public async Task OpenMeteoCallsFillTheirModelsAndTheUsBranchAsksForUsUnits()
	{
		var places = await ApiHelper.OMGeoCode(_client, "Springfield", 3);
		Assert.Equal(3, places.results.Count);
		Assert.Equal("Springfield", places.results[0].name);
		var place = places.results[1];
		// The concatenation is non-empty when at least one of the four fields was filled.
		Assert.False(string.IsNullOrEmpty(place.country_code + place.admin1 + place.timezone + place.country));
		string lat = "36.15", lon = "-95.99";

		var usDaily = await ApiHelper.OMDailyForecast(_client, lat, lon, "US", 5);
		Assert.Equal(5, usDaily.daily.time.Count);
		Assert.Equal("°F", usDaily.daily_units.temperature_2m_max);
		Assert.Equal("mp/h", usDaily.daily_units.wind_speed_10m_max);
		Assert.Equal("inch", usDaily.daily_units.precipitation_sum);
		// The reply's raw JSON is kept in json, so typed values can be compared against it to
		// prove deserialization.
		var raw = JsonNode.Parse(usDaily.json)["daily"];
		Assert.Equal((double)raw["temperature_2m_max"][4], usDaily.daily.temperature_2m_max[4]);
		Assert.Equal((string)raw["sunset"][0], usDaily.daily.sunset[0]);

		// Only "US" exactly gets US units.
		var current = await ApiHelper.OMCurrentWeather(_client, lat, lon, "us");
		var usCurrent = await ApiHelper.OMCurrentWeather(_client, lat, lon, "US");
		Assert.Equal("°C", current.current_units.temperature_2m);
		Assert.Equal("°F", usCurrent.current_units.temperature_2m);
		// The US reply must be the metric one converted: for example, 20 °C becomes 68 °F, and
		// km/h times 0.621371 gives mph, each within a small tolerance.
		Assert.Equal(current.current.temperature_2m * 9 / 5 + 32, usCurrent.current.temperature_2m, 0.2);
		Assert.Equal(current.current.wind_speed_10m * 0.621371, usCurrent.current.wind_speed_10m, 0.1);
		Assert.Equal(current.current.weather_code, usCurrent.current.weather_code);

		var hourly = await ApiHelper.OMHourlyForecast(_client, lat, lon, "US");
		// Seven days of 24 hours gives 168 hourly values.
		Assert.Equal(7 * 24, hourly.hourly.temperature_2m.Count);
		Assert.Equal("inch", hourly.hourly_units.precipitation);
		Assert.Contains("\"hourly\"", hourly.json);

		var combined = await ApiHelper.OMCurrentCombined(_client, lat, lon, "US");
		// The combined call's today part holds a single day, the same first day the daily forecast
		// returned.
		Assert.Single(combined.today.daily.time);
		Assert.Equal(usDaily.daily.temperature_2m_max[0], combined.today.daily.temperature_2m_max[0]);
		Assert.Equal("°F", combined.current.current_units.apparent_temperature);
	}

	[Fact]
	public async Task FailingRepliesGiveEmptyModelsAndLogTheError()
	{
		int lines = LogLines();
		// Latitude 200 lies outside ±90, so every call fails and returns an empty model rather
		// than throwing.
		var daily = await ApiHelper.OMDailyForecast(_client, "200", "0", "US");
		var current = await ApiHelper.OMCurrentWeather(_client, "200", "0", "US");
		var hourly = await ApiHelper.OMHourlyForecast(_client, "200", "0", "US");
		var combined = await ApiHelper.OMCurrentCombined(_client, "200", "0", "US");
		Assert.Null(daily.daily);
		Assert.Null(daily.json);
		Assert.Null(current.current);
		Assert.Null(hourly.hourly);
		Assert.Null(combined.today.daily);
		Assert.Null(combined.current.current);
		string log = string.Join("\n", System.IO.File.ReadAllLines("ex.log").Skip(lines));
		// Skip(lines) limits the search to lines written by these calls. Four calls give four
		// logged HttpRequestExceptions in total.
		Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(log, "HttpRequestException").Count);
	}

	[Fact]
	public async Task NwsForecastAndAlertsFillTheirModels()
	{
		var forecast = await ApiHelper.NWSPointsForecast(_client, "36.15", "-95.99", "sysop@example.org", "bbs.example.org");
		Assert.Equal(14, forecast.properties.periods.Count);
		var period = forecast.properties.periods[1];
		Assert.Equal("F", period.temperatureUnit);
		Assert.EndsWith("mph", period.windSpeed);
		Assert.Contains(period.shortForecast, period.detailedForecast);
		// Periods are in time order.
		Assert.True(period.startTime > forecast.properties.periods[0].startTime);
		// The User-Agent is only there for the call.
		Assert.Empty(_client.DefaultRequestHeaders.UserAgent);
		// Outside the US the points request fails and leaves the empty model.
		Assert.Null((await ApiHelper.NWSPointsForecast(_client, "51.5", "-0.1", "sysop@example.org", "example.org")).properties);

		// Some points in a row of US points have alerts in the next days.
		var alerts = new List<NWS_ActiveAlertsModel.Feature>();
		// Steps east from -100 by 0.5 degrees, at most 20 points, stopping at the first point that
		// has any alert.
		for (double lon = -100; lon < -90 && alerts.Count == 0; lon += 0.5)
		{
			// InvariantCulture keeps '.' as the decimal separator whatever the machine's culture
			// is.
			alerts.AddRange((await ApiHelper.NWSActiveAlerts(_client, "35", lon.ToString(System.Globalization.CultureInfo.InvariantCulture), 5, "sysop@example.org", "example.org")).features);
		}
		// If no point had alerts, alerts[0] throws and the test fails here.
		var alert = Assert.IsType<NWS_ActiveAlertsModel.Properties>(alerts[0].properties);
		Assert.False(string.IsNullOrEmpty(alert.@event + alert.severity + alert.description));
		Assert.StartsWith(alert.@event, alert.headline);
		Assert.True(alert.expires > alert.effective);
	}

	[Fact]
	public async Task ReverseGeocodingPicksTheTownAsTheServicesNameIt()
	{
		// North of 60° the stand-in names no town, only the county.
		var north = await ApiHelper.ReverseGeoCode(_client, new LatLonModel { lat = 64, lon = -100, email = "sysop@example.org" });
		Assert.False(north.Error);
		Assert.EndsWith(" County", north.Name);
		var town = await ApiHelper.ReverseGeoCode(_client, new LatLonModel { lat = 36.15, lon = -95.99, email = "sysop@example.org" });
		Assert.DoesNotContain("County", town.Name);

		var township = new LatLonModel { lat = 41.2, lon = -80.1, apikey = "key" };
		// The raw reply is fetched directly so that the helper's chosen names can be found in it.
		string raw = await _client.GetStringAsync("https://api-bdc.net/data/reverse-geocode?latitude=41.2&longitude=-80.1&localityLanguage=en&key=key");
		var city = await ApiHelper.ReverseGeoCodeBigData(_client, township);
		// With no city set, the helper gives the township name without its "Township of " prefix.
		Assert.Contains("\"Township of " + city.Name + "\"", raw);
		township.city = city.Name.ToUpperInvariant();
		// Once city equals the found name, even in upper case, the helper returns the locality
		// field instead, which is a different name.
		var locality = await ApiHelper.ReverseGeoCodeBigData(_client, township);
		Assert.Contains("\"locality\":\"" + locality.Name + "\"", raw);
		Assert.NotEqual(city.Name, locality.Name);

		// Without an API key the service answers 403. The result is an error with an empty name,
		// not an exception.
		var refused = await ApiHelper.ReverseGeoCodeBigData(_client, new LatLonModel { lat = 41.2, lon = -80.1 });
		Assert.True(refused.Error);
		Assert.Contains("403", refused.Message);
		Assert.Equal("", refused.Name);
	}

	[Fact]
	public async Task IpLookupsFillTheirModelsAndReportAddressesWithoutPlace()
	{
		var ipApi = await ApiHelper.IpToLatLon(_client, "8.8.4.4");
		Assert.Equal("success", ipApi.status);
		Assert.NotEqual(0, ipApi.lat);
		Assert.False(string.IsNullOrEmpty(ipApi.countryCode + ipApi.city + ipApi.timezone + ipApi.@as));
		Assert.Equal("8.8.4.4", ipApi.query);

		var info = await ApiHelper.IpInfoToLatLon(_client, "8.8.4.4", "token");
		Assert.False(info.error);
		Assert.Equal(ipApi.countryCode, info.country);
		Assert.Contains(",", info.loc);

		// Private and invalid addresses come back as failed models with the service's message, not
		// as exceptions.
		var local = await ApiHelper.IpInfoToLatLon(_client, "192.168.1.10", "token");
		Assert.True(local.error);
		Assert.Equal("fail", local.status);
		Assert.Equal("private range", local.message);
		Assert.Equal("192.168.1.10", local.ip);

		var invalid = await ApiHelper.IpInfoToLatLon(_client, "not-an-ip", "token");
		Assert.Equal("invalid ip", invalid.message);
	}

	[Fact]
	public void GeoCalculatorOffsetsAndRefusesUnknownDirections()
	{
		var north = GeoCalculator.CalculateNewCoordinates(0, 0, 100, "n", "Town", "a@b.c", "key");
		// At the equator, 100 km is 0.899321606 degrees, about 111.2 km per degree. The lower-case
		// "n" is accepted too.
		Assert.Equal(0.899321606, north.lat, 9);
		Assert.Equal(0, north.lon);
		// City, email and key pass through unchanged.
		Assert.Equal(("Town", "a@b.c", "key"), (north.city, north.email, north.apikey));
		var east = GeoCalculator.CalculateNewCoordinates(60, 10, 100, "E", null, null, null);
		Assert.Equal(60, east.lat);
		// At latitude 60 a degree of longitude is half as long, so the same 100 km doubles to
		// 1.798643212 degrees.
		Assert.Equal(11.798643212, east.lon, 9);
		var southWest = GeoCalculator.CalculateNewCoordinates(60, 10, 100, "SW", null, null, null);
		// A diagonal lands the same 100 km away, about 70.7 km on each axis.
		Assert.Equal(59.364083594, southWest.lat, 9);
		// 100 km divided by √2 is about 70.7 km, or 0.635916406 degrees of latitude. Longitude
		// moves twice that, 1.271832812 degrees, because the start latitude of 60 is used.
		Assert.Equal(8.728167188, southWest.lon, 9);
		Assert.Equal(-0.899321606, GeoCalculator.CalculateNewCoordinatesSimple(0, 0, 100, "S").lat, 9);
		Assert.Throws<ArgumentException>(() => GeoCalculator.CalculateNewCoordinates(0, 0, 1, "X", null, null, null));
		// The simple form refuses diagonals.
		Assert.Throws<ArgumentException>(() => GeoCalculator.CalculateNewCoordinatesSimple(0, 0, 1, "NE"));
	}

	[Fact]
	public void WeatherHelperTables()
	{
		Assert.Equal(("Clear Skies", "fa-sun", "sunny"), (WeatherHelper.GetWeatherDesc(0), WeatherHelper.getWeatherFont(0), WeatherHelper.getImage(0)));
		Assert.Equal(("Heavy Rain/Flooding", "fa-cloud-showers-water", "cloudy-rain"), (WeatherHelper.GetWeatherDesc(82), WeatherHelper.getWeatherFont(82), WeatherHelper.getImage(82)));
		Assert.Equal(("Light Freezing Rain", "fa-snowflake", "cloudy-snow"), (WeatherHelper.GetWeatherDesc(66), WeatherHelper.getWeatherFont(66), WeatherHelper.getImage(66)));
		// Code 4 has no entry of its own and falls to the unknown values.
		Assert.Equal(("Unknown Conditions", "fa-circle-question", "cloudy"), (WeatherHelper.GetWeatherDesc(4), WeatherHelper.getWeatherFont(4), WeatherHelper.getImage(4)));
		Assert.Equal(68, WeatherHelper.CtoF(20));
		// 350 degrees gives N and 200 gives SSW.
		Assert.Equal(new[] { "N", "SSW" }, new[] { 350, 200 }.Select(WeatherHelper.WindDirection));
		Assert.Equal("WED", WeatherHelper.GetDayOfWeek("2024-05-01"));
	}

	[Fact]
	public void SceneReachesTheCallerAsCp437Bytes()
	{
		string text;
		using (var session = new DoorSession())
		{
			// DrawSunny writes to the door session that is open, and ReceiveQuiet collects what
			// arrived.
			WeatherHelper.DrawSunny();
			text = session.ReceiveQuiet();
		}
		Assert.Contains("\x1b[12;1H\x1b[33;40m" + new string('\u00DF', 79) + "\x1b[", text);
		Assert.Contains("\x1b[3;1H\x1b[37;44m        \x1b[33;44m  \u00DC\u00DB\u00DB\u00DB\u00DB\u00DC  ", text);
		Assert.Contains("\x1b[11;1H\x1b[32;1;40m\u00B0\u00B0\u00B1\u00B1", text);
		// No '?' means no character was replaced on its way to the caller.
		Assert.DoesNotContain("?", text);
	}

	[Fact]
	public async Task SignInReturnsTheServicesTokenAndTheWebSocketConnects()
	{
		using var server = new CompanionServer();
		using var client = new HttpClient();
		string token = await ApiHelper.ApiSignIn(client, false, server.ServiceUrl, "Test BBS", "secret");
		// The token is 32 lowercase hex digits. The same name and secret give the same token, a
		// different secret gives another, and an empty secret gives an empty string.
		Assert.Matches("^[0-9a-f]{32}$", token);
		Assert.Equal(token, await ApiHelper.ApiSignIn(client, false, server.ServiceUrl, "Test BBS", "secret"));
		Assert.NotEqual(token, await ApiHelper.ApiSignIn(client, false, server.ServiceUrl, "Test BBS", "other"));
		Assert.Equal("", await ApiHelper.ApiSignIn(client, false, server.ServiceUrl, "Test BBS", ""));
		Assert.Equal("true", await ApiHelper.ApiSignOut(client, false, server.ServiceUrl, "Test BBS", "secret"));
		// Sign-out answers "true" the first time and "false" once the session is already gone.
		Assert.Equal("false", await ApiHelper.ApiSignOut(client, false, server.ServiceUrl, "Test BBS", "secret"));

		using var socket = new System.Net.WebSockets.ClientWebSocket();
		Assert.True(await ApiHelper.ApiWebSocketConnect(socket, false, server.ServiceUrl));
		using var refused = new System.Net.WebSockets.ClientWebSocket();
		// A path the server does not serve makes the connect return false.
		Assert.False(await ApiHelper.ApiWebSocketConnect(refused, false, server.ServiceUrl + "/none"));
	}

	[Fact]
	public async Task RainbowFramesAreFetchedAndStitchedToTheAskedSize()
	{
		var text = await ApiHelper.GetRainbowAiRadar(_client, "key", 36.15, -95.99, 6, false, true);
		Assert.Equal(8, text.tile.Count);
		// Eight frame times: the first two gaps are 1200 seconds and the rest 600, and the last
		// time falls on a 600-second boundary.
		Assert.Equal(new long[] { 1200, 1200, 600, 600, 600, 600, 600 }, text.time.Zip(text.time.Skip(1), (a, b) => b - a));
		Assert.Equal(0, text.time[7] % 600);
		var first = Image.Load(Convert.FromBase64String(text.tile[0]));
		Assert.Equal((256, 256), (first.Width, first.Height));
		// The rain moves, so frames differ.
		Assert.NotEqual(text.tile[0], text.tile[7]);

		// Past zoom 7 the zoom-7 tiles are scaled up to the sixel basemap's size.
		var sixel = await ApiHelper.GetRainbowAiRadar(_client, "key", 36.15, -95.99, 9, false, false);
		Assert.Equal(8, sixel.tile.Count);
		var frame = Image.Load(Convert.FromBase64String(sixel.tile[0]));
		// At zoom 9 the frames are 455 × 270, not the 256-pixel tiles seen at zoom 6.
		Assert.Equal((455, 270), (frame.Width, frame.Height));
	}
}
