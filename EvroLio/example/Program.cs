// EvroLio's example: a weather door. It asks the caller for a place, finds it (Open-Meteo
// geocoding), and shows its current conditions under the matching scene, today's forecast, and
// then the text radar loop around it.
// Run it locally with -L or from a BBS with -D<DOOR32.SYS>; --stand-in answers the weather
// services with the stand-in in stubs/WeatherStandIn instead of the internet.
using System.Globalization;
using EvroLio;
using EvroLio.Weather.Helper;
using EvroLio.Weather.Models.WeatherModel;
using WeatherStandIn;

using HttpClient client = args.Contains("--stand-in") ? new HttpClient(new WeatherStandInHandler()) : new HttpClient();
Door.Startup();
Door.ConsoleEncoding("IBM");
try
{
	await ShowWeather(client);
}
finally
{
	Door.Shutdown();
}

static async Task ShowWeather(HttpClient client)
{
	Door.ClrScr();
	Door.TextColor(Door.Yellow);
	Door.WriteLn("EvroLio weather");
	Door.TextColor(7);
	Door.Write("Place: ");
	string name = Door.TextBox("", "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 -.,'", '\0', 30, 30, 0x1F);
	Door.TextBackground(Door.Black);
	Door.WriteLn("");
	if (string.IsNullOrWhiteSpace(name))
	{
		return;
	}

	var places = await ApiHelper.OMGeoCode(client, Uri.EscapeDataString(name.Trim()), 1);
	if (places.results == null || places.results.Count == 0)
	{
		Door.WriteLn("No place of that name was found.");
		Door.More();
		return;
	}
	var place = places.results[0];
	string lat = place.latitude.ToString(CultureInfo.InvariantCulture);
	string lon = place.longitude.ToString(CultureInfo.InvariantCulture);
	CurrentCombined weather = await ApiHelper.OMCurrentCombined(client, lat, lon, place.country_code);
	var now = weather.current.current;
	var today = weather.today.daily;
	if (now == null || today == null)
	{
		Door.WriteLn("The weather for " + place.name + " is not available now.");
		Door.More();
		return;
	}

	Door.ClrScr();
	Door.TextColor(Door.White);
	Door.Write(Cp437Converter.ConvertToCP437($"{place.name}, {place.admin1}, {place.country}"));
	switch (WeatherHelper.getImage(now.weather_code))
	{
		case "sunny":
			WeatherHelper.DrawSunny();
			break;
		case "partly-cloudy":
			WeatherHelper.DrawPartlyCloudy();
			break;
		case "cloudy-rain":
			WeatherHelper.DrawCloudyRain();
			break;
		case "cloudy-snow":
			WeatherHelper.DrawCloudySnow();
			break;
		case "cloudy-bolt":
			WeatherHelper.DrawCloudyBolt();
			break;
		default:
			WeatherHelper.DrawCloudy();
			break;
	}

	var units = weather.current.current_units;
	var dailyUnits = weather.today.daily_units;
	string Time(string iso) => iso.Length > 11 ? iso.Substring(11) : iso;
	Line(14, Door.Yellow, $"Now       {WeatherHelper.GetWeatherDesc(now.weather_code)}, {now.temperature_2m}{units.temperature_2m}, feels like {now.apparent_temperature}{units.apparent_temperature}");
	Line(15, 7, $"Wind      {WeatherHelper.WindDirection(now.wind_direction_10m)} {now.wind_speed_10m} {units.wind_speed_10m}, gusts {now.wind_gusts_10m} {units.wind_gusts_10m}");
	Line(16, 7, $"Humidity  {now.relative_humidity_2m}%, clouds {now.cloud_cover}%, pressure {now.pressure_msl} {units.pressure_msl}");
	Line(18, Door.Yellow, $"Today     {WeatherHelper.GetDayOfWeek(today.time[0])}: {WeatherHelper.GetWeatherDesc(today.weather_code[0])}, high {today.temperature_2m_max[0]}{dailyUnits.temperature_2m_max}, low {today.temperature_2m_min[0]}{dailyUnits.temperature_2m_min}");
	Line(19, 7, $"Rain      {today.precipitation_sum[0]} {dailyUnits.precipitation_sum}, {today.precipitation_probability_max[0]}% chance");
	Line(20, 7, $"Sun       {Time(today.sunrise[0])} to {Time(today.sunset[0])}, UV index {today.uv_index_max[0]}");
	Door.GotoXY(1, 22);
	Door.More();

	// Then the text radar loop around the place, unregistered as every try is: P pauses, E ends.
	Wx radar = await ApiHelper.GetRadarJson(client);
	if (radar.radar.past.Count > 0)
	{
		Door.ClrScr();
		await RadarHelper.ConvertRadar(client, radar, 6, place.latitude, place.longitude, place.name, 4, "Radar", true, true, "", false, "", "O", "", false, false, 0);
	}
}

static void Line(int row, int colour, string text)
{
	Door.GotoXY(1, row);
	Door.TextColor(colour);
	Door.Write(Cp437Converter.ConvertToCP437(text));
	Door.ClrEol();
}
