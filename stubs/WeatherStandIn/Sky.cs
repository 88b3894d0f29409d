// Stand-in: the weather of the made-up world behind the weather services' stand-in
// (WeatherStandInHandler). Values follow the latitude, the season, the day and the hour, in
// metric units (°C, km/h, mm); the services convert them as their requests ask.
namespace WeatherStandIn;

/// <summary>
/// The weather at a point on a local day and hour.
/// </summary>
public static class Sky
{
	/// <summary>
	/// One local day at a point: WMO weather code, temperatures in °C, precipitation in mm, wind in
	/// km/h, sunrise and sunset as local hours.
	/// </summary>
	public record Day(DateTime Date, int Code, double Max, double Min, double Precipitation, double PrecipitationHours, int PrecipitationProbability,
		double Wind, double Gusts, int WindDirection, int CloudCover, double Sunrise, double Sunset, double UvClearSky);

	private static readonly int[] Codes = { 0, 0, 0, 1, 1, 2, 2, 2, 3, 3, 45, 51, 61, 61, 63, 65, 80, 81, 95, 99 };

	/// <summary>
	/// Days since 2000-01-01, so that neighbouring days differ.
	/// </summary>
	private static int DayNumber(DateTime date) => (int)(date.Date - new DateTime(2000, 1, 1)).TotalDays;

	/// <summary>
	/// The temperature in °C at a local time: warm near the equator and in the hemisphere's
	/// summer, warmest at 15:00, and varying from day to day.
	/// </summary>
	public static double Temperature(double lat, double lon, DateTime local)
	{
		double season = Math.Cos(2 * Math.PI * (local.DayOfYear - 200) / 365.25) * Math.Sign(lat);
		double baseline = 30 - 0.45 * Math.Abs(lat) + season * (2 + 0.2 * Math.Abs(lat));
		double hourly = 5 * Math.Sin(2 * Math.PI * (local.TimeOfDay.TotalHours - 9) / 24);
		double daily = 3 * Math.Sin(DayNumber(local) * 1.7 + lon * 0.3 + lat * 0.2);
		return baseline + hourly + daily;
	}

	public static Day DayAt(double lat, double lon, DateTime date, double utcOffsetHours)
	{
		date = date.Date;
		int day = DayNumber(date);
		double max = Temperature(lat, lon, date.AddHours(15));
		double min = Temperature(lat, lon, date.AddHours(3));
		int code = Codes[World.Hash(Math.Round(lat, 1), Math.Round(lon, 1), day) % Codes.Length];
		if (max < 2)
		{
			// Too cold for rain: the same amount falls as snow.
			code = code switch { 51 or 61 => 71, 63 => 73, 65 => 75, 80 => 85, 81 => 86, _ => code };
		}
		double precipitation = code switch
		{
			51 => 0.8, 61 => 3.5, 63 => 9, 65 => 21, 71 => 2.5, 73 => 6, 75 => 14, 80 => 4.5, 81 => 11, 85 => 3, 86 => 8, 95 => 17, 99 => 32, _ => 0
		};
		double wind = 6 + 14 * Math.Abs(Math.Sin(day * 0.9 + lat * 0.1 + lon * 0.05)) + (code >= 95 ? 18 : 0);
		int direction = (((int)(day * 47 + lon * 3 + lat * 5)) % 360 + 360) % 360;
		int cloud = code switch { 0 => 4, 1 => 22, 2 => 55, _ => 96 };

		// Day length from the sun's declination; noon moves with the longitude within the zone.
		double declination = 23.44 * Math.Sin(2 * Math.PI * (284 + date.DayOfYear) / 365.0);
		double cosHour = -Math.Tan(lat * Math.PI / 180) * Math.Tan(declination * Math.PI / 180);
		double halfDay = Math.Acos(Math.Clamp(cosHour, -1, 1)) * 180 / Math.PI / 15;
		double noon = 12 + utcOffsetHours - lon / 15;
		double uv = Math.Max(0, 12 * Math.Cos((lat - declination) * Math.PI / 180));

		return new Day(date, code, max, min, precipitation, precipitation > 0 ? Math.Min(24, 2 + precipitation / 2) : 0,
			precipitation > 0 ? (int)Math.Min(100, 55 + precipitation * 2) : (int)(World.Hash(lat, lon, day) % 15),
			wind, wind * 1.6, direction, cloud, noon - halfDay, noon + halfDay, uv);
	}

	/// <summary>
	/// Relative humidity in % at a local time: higher at night and on wet days.
	/// </summary>
	public static int Humidity(Day day, DateTime local)
	{
		double humidity = 60 - 15 * Math.Sin(2 * Math.PI * (local.TimeOfDay.TotalHours - 9) / 24) + (day.Precipitation > 0 ? 25 : 0);
		return (int)Math.Clamp(humidity, 15, 100);
	}

	/// <summary>
	/// Precipitation in mm in the hour starting at the local time: the day's amount spread over its
	/// wet hours, from noon on.
	/// </summary>
	public static double HourlyPrecipitation(Day day, DateTime local)
	{
		double hour = local.TimeOfDay.TotalHours;
		double start = 12 - day.PrecipitationHours / 2;
		return hour >= start && hour < start + day.PrecipitationHours ? day.Precipitation / day.PrecipitationHours : 0;
	}

	/// <summary>
	/// How warm it feels in °C: wind cools, damp heat warms.
	/// </summary>
	public static double Apparent(double temperature, double wind, int humidity)
	{
		return temperature - 0.07 * wind + (temperature > 24 && humidity > 60 ? 0.1 * (humidity - 60) : 0);
	}

	/// <summary>
	/// Sea-level pressure in hPa: lower on wet days.
	/// </summary>
	public static double Pressure(Day day, double lon)
	{
		return 1013 + 9 * Math.Sin(DayNumber(day.Date) * 0.8 + lon * 0.01) - (day.Precipitation > 0 ? 9 : 0);
	}
}
