// Stand-in: the geography behind the weather services' stand-in (WeatherStandInHandler). It makes
// up, from coordinates alone, the country, region, town, county and locality of a point and its
// weather on a day, so that every stand-in service tells the same story about the same place.
using System.Text;

namespace WeatherStandIn;

/// <summary>
/// A made-up but consistent world: names and weather follow from the coordinates and the date.
/// </summary>
public static class World
{
	/// <summary>
	/// A country's bounding box, its regions, and its IANA zone names from west to east.
	/// </summary>
	public record Country(string Code, string Name, double South, double North, double West, double East, string[] Regions, string[] Zones);

	public static readonly Country[] Countries =
	{
		new("US", "United States", 25, 49, -124.5, -67, new[] { "Texas", "Oklahoma", "Ohio", "Pennsylvania", "Michigan", "Kansas", "Oregon", "Georgia" },
			new[] { "America/Los_Angeles", "America/Denver", "America/Chicago", "America/New_York" }),
		new("CA", "Canada", 49, 70, -140, -53, new[] { "Ontario", "Quebec", "Alberta", "Manitoba" }, new[] { "America/Vancouver", "America/Edmonton", "America/Winnipeg", "America/Toronto", "America/Halifax" }),
		new("GB", "United Kingdom", 50, 58.6, -8, 1.7, new[] { "England", "Scotland", "Wales" }, new[] { "Europe/London" }),
		new("FR", "France", 42.5, 51, -4.5, 8, new[] { "Bretagne", "Occitanie", "Normandie" }, new[] { "Europe/Paris" }),
		new("DE", "Germany", 47.3, 55, 8, 15, new[] { "Bayern", "Hessen", "Sachsen" }, new[] { "Europe/Berlin" }),
		new("AU", "Australia", -39, -11, 113, 153.6, new[] { "Queensland", "Victoria", "New South Wales" }, new[] { "Australia/Perth", "Australia/Darwin", "Australia/Sydney" }),
		new("BR", "Brazil", -33, 5, -73, -35, new[] { "Bahia", "Minas Gerais", "Parana" }, new[] { "America/Manaus", "America/Sao_Paulo" }),
		new("JP", "Japan", 31, 45.5, 129.5, 145.8, new[] { "Hokkaido", "Kanto", "Kyushu" }, new[] { "Asia/Tokyo" }),
	};

	private static readonly string[] Starts = { "Ash", "Bel", "Bur", "Cal", "Dor", "El", "Fair", "Glen", "Har", "Kin", "Lan", "Mar", "Nor", "Oak", "Pen", "Ro", "Sal", "Wil", "Brook", "Stan" };
	private static readonly string[] Middles = { "", "", "ming", "ber", "wick", "en", "ley", "ow" };
	private static readonly string[] Ends = { "ton", "ville", "field", "ford", "wood", "dale", "burg", "port", "ham", "ridge", "by", "mouth" };

	/// <summary>
	/// A stable number from the values, the same for the same values in every run.
	/// </summary>
	public static uint Hash(params double[] values)
	{
		uint hash = 2166136261;
		foreach (double value in values)
		{
			foreach (byte b in BitConverter.GetBytes(Math.Round(value, 6)))
			{
				hash = (hash ^ b) * 16777619;
			}
		}
		return hash;
	}

	/// <summary>
	/// The country whose box holds the point, or null at sea.
	/// </summary>
	public static Country CountryAt(double lat, double lon)
	{
		return Countries.FirstOrDefault(c => lat >= c.South && lat <= c.North && lon >= c.West && lon <= c.East);
	}

	/// <summary>
	/// A place name made from a seed.
	/// </summary>
	public static string MakeName(uint seed)
	{
		var name = new StringBuilder(Starts[seed % Starts.Length]);
		name.Append(Middles[(seed / 20) % Middles.Length]);
		name.Append(Ends[(seed / 160) % Ends.Length]);
		return name.ToString();
	}

	/// <summary>
	/// The town whose area, a cell of the given size in degrees, holds the point.
	/// </summary>
	public static string TownAt(double lat, double lon, double cell)
	{
		return MakeName(Hash(Math.Floor(lat / cell), Math.Floor(lon / cell), cell));
	}

	public static string CountyAt(double lat, double lon)
	{
		return MakeName(Hash(Math.Floor(lat), Math.Floor(lon), 7)) + " County";
	}

	public static string RegionAt(Country country, double lat, double lon)
	{
		return country.Regions[Hash(Math.Floor(lat / 4), Math.Floor(lon / 4)) % country.Regions.Length];
	}

	/// <summary>
	/// The point's IANA zone: the country's zones spread west to east, or an hour per 15° at sea.
	/// </summary>
	public static string ZoneAt(double lat, double lon)
	{
		Country country = CountryAt(lat, lon);
		if (country == null)
		{
			int hours = (int)Math.Round(lon / 15);
			return hours == 0 ? "GMT" : $"Etc/GMT{(hours > 0 ? "-" : "+")}{Math.Abs(hours)}";
		}
		int index = (int)((lon - country.West) / (country.East - country.West) * country.Zones.Length);
		return country.Zones[Math.Clamp(index, 0, country.Zones.Length - 1)];
	}

	/// <summary>
	/// The point's offset from UTC at the time, from its zone.
	/// </summary>
	public static TimeSpan OffsetAt(double lat, double lon, DateTime utc)
	{
		try
		{
			return TimeZoneInfo.FindSystemTimeZoneById(ZoneAt(lat, lon)).GetUtcOffset(utc);
		}
		catch (TimeZoneNotFoundException)
		{
			return TimeSpan.FromHours(Math.Round(lon / 15));
		}
	}
}
