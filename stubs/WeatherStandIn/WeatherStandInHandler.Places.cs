// Stand-in: the location services: ip-api (ip-api.com/json/{ip}?fields=…), ipinfo
// (ipinfo.io/{ip}?token=…), Nominatim's reverse lookup (nominatim.openstreetmap.org/reverse, GeoJSON)
// and BigDataCloud's reverse geocode (api-bdc.net/data/reverse-geocode), computed from the address
// or the coordinates over the made-up World.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;

namespace WeatherStandIn;

public partial class WeatherStandInHandler
{
	/// <summary>
	/// Where a public IPv4 address is: its first byte picks the country, the next two the place in
	/// it. Null for an address that is not a public IPv4 one, with the reason.
	/// </summary>
	private static (World.Country Country, double Lat, double Lon, uint Seed) Locate(string ip, out string failure)
	{
		failure = null;
		if (!IPAddress.TryParse(ip, out IPAddress address) || address.AddressFamily != AddressFamily.InterNetwork || ip.Count(c => c == '.') != 3)
		{
			failure = "invalid query";
			return default;
		}
		byte[] b = address.GetAddressBytes();
		if (b[0] == 10 || b[0] == 127 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254))
		{
			failure = "private range";
			return default;
		}
		if (b[0] == 0 || b[0] >= 224)
		{
			failure = "reserved range";
			return default;
		}
		var country = World.Countries[b[0] % World.Countries.Length];
		double lat = Math.Round(country.South + b[1] / 256.0 * (country.North - country.South), 4);
		double lon = Math.Round(country.West + b[2] / 256.0 * (country.East - country.West), 4);
		return (country, lat, lon, World.Hash(b[0], b[1], b[2], b[3]));
	}

	/// <summary>
	/// ip-api: the fields the request lists (all when it lists none), or status "fail" with the
	/// reason.
	/// </summary>
	private static HttpResponseMessage IpApi(HttpRequestMessage request)
	{
		string ip = Uri.UnescapeDataString(request.RequestUri.AbsolutePath.Substring("/json/".Length));
		var place = Locate(ip, out string failure);
		var all = new JsonObject { ["query"] = ip };
		if (failure != null)
		{
			all["status"] = "fail";
			all["message"] = failure;
		}
		else
		{
			string region = World.RegionAt(place.Country, place.Lat, place.Lon);
			string isp = World.MakeName(place.Seed) + " Networks";
			all["status"] = "success";
			all["country"] = place.Country.Name;
			all["countryCode"] = place.Country.Code;
			all["region"] = region.Substring(0, 2).ToUpperInvariant();
			all["regionName"] = region;
			all["city"] = World.TownAt(place.Lat, place.Lon, 0.25);
			all["zip"] = (10000 + place.Seed % 90000).ToString(CultureInfo.InvariantCulture);
			all["lat"] = place.Lat;
			all["lon"] = place.Lon;
			all["timezone"] = World.ZoneAt(place.Lat, place.Lon);
			all["isp"] = isp;
			all["org"] = isp;
			all["as"] = $"AS{place.Seed % 60000} {isp}";
			all["reverse"] = ip.Replace('.', '-') + "." + isp.Split(' ')[0].ToLowerInvariant() + ".net";
		}
		string fields = Query(request)["fields"];
		if (string.IsNullOrEmpty(fields))
		{
			return Json(all);
		}
		var body = new JsonObject();
		foreach (string field in fields.Split(','))
		{
			if (all[field] != null)
			{
				body[field] = all[field].DeepClone();
			}
		}
		return Json(body);
	}

	/// <summary>
	/// ipinfo: a public address's place with loc "lat,lon"; a private one is a bogon with no loc;
	/// text that is no address is a 404.
	/// </summary>
	private static HttpResponseMessage IpInfo(HttpRequestMessage request)
	{
		string ip = Uri.UnescapeDataString(request.RequestUri.AbsolutePath.TrimStart('/'));
		var place = Locate(ip, out string failure);
		if (failure == "invalid query")
		{
			return Json(new JsonObject { ["status"] = 404, ["error"] = new JsonObject { ["title"] = "Wrong ip", ["message"] = "Please provide a valid IP address" } }, HttpStatusCode.NotFound);
		}
		if (failure != null)
		{
			return Json(new JsonObject { ["ip"] = ip, ["bogon"] = true });
		}
		return Json(new JsonObject
		{
			["ip"] = ip,
			["city"] = World.TownAt(place.Lat, place.Lon, 0.25),
			["region"] = World.RegionAt(place.Country, place.Lat, place.Lon),
			["country"] = place.Country.Code,
			["loc"] = string.Create(CultureInfo.InvariantCulture, $"{place.Lat:0.0000},{place.Lon:0.0000}"),
			["org"] = $"AS{place.Seed % 60000} {World.MakeName(place.Seed)} Networks",
			["postal"] = (10000 + place.Seed % 90000).ToString(CultureInfo.InvariantCulture),
			["timezone"] = World.ZoneAt(place.Lat, place.Lon),
		});
	}

	/// <summary>
	/// Nominatim reverse, GeoJSON: the town around the point (a smaller area at a higher zoom) with
	/// its county. North of 60° the land is too thinly settled for a town, so only the county is
	/// named; at sea nothing is found.
	/// </summary>
	private static HttpResponseMessage Nominatim(HttpRequestMessage request)
	{
		var query = Query(request);
		if (!TryNumber(query["lat"], out double lat) || !TryNumber(query["lon"], out double lon))
		{
			return Json(new JsonObject { ["error"] = new JsonObject { ["code"] = 400, ["message"] = "Parameter 'lat' or 'lon' missing." } }, HttpStatusCode.BadRequest);
		}
		var country = World.CountryAt(lat, lon);
		if (country == null)
		{
			return Json(new JsonObject { ["error"] = "Unable to geocode" });
		}
		double cell = int.TryParse(query["zoom"], out int zoom) ? 20.0 / (1 << Math.Clamp(zoom, 3, 18)) : 0.01;
		string town = Math.Abs(lat) >= 60 ? null : World.TownAt(lat, lon, cell);
		string county = World.CountyAt(lat, lon);
		string state = World.RegionAt(country, lat, lon);
		var address = new JsonObject { ["county"] = county, ["state"] = state, ["country"] = country.Name, ["country_code"] = country.Code.ToLowerInvariant() };
		var properties = new JsonObject
		{
			["place_id"] = World.Hash(lat, lon) % 100000000,
			["category"] = "boundary",
			["type"] = "administrative",
			["addresstype"] = town == null ? "county" : "town",
			["display_name"] = string.Join(", ", new[] { town, county, state, country.Name }.Where(s => s != null)),
			["address"] = address,
		};
		if (town != null)
		{
			properties["name"] = town;
			address["town"] = town;
		}
		var feature = new JsonObject
		{
			["type"] = "Feature",
			["properties"] = properties,
			["geometry"] = new JsonObject { ["type"] = "Point", ["coordinates"] = new JsonArray(lon, lat) },
		};
		return Json(new JsonObject { ["type"] = "FeatureCollection", ["licence"] = "Data © OpenStreetMap contributors, ODbL 1.0.", ["features"] = new JsonArray(feature) });
	}

	/// <summary>
	/// BigDataCloud reverse geocode: the city (in the township states, north of 39° and east of 90°
	/// W in the US, named "Township of …"), the smaller locality inside it and the state; empty
	/// names at sea. A request without a key is refused.
	/// </summary>
	private static HttpResponseMessage BigDataCloud(HttpRequestMessage request)
	{
		var query = Query(request);
		if (string.IsNullOrEmpty(query["key"]))
		{
			return Json(new JsonObject { ["status"] = 403, ["description"] = "Missing or invalid API key" }, HttpStatusCode.Forbidden);
		}
		if (!TryNumber(query["latitude"], out double lat) || !TryNumber(query["longitude"], out double lon))
		{
			return Json(new JsonObject { ["status"] = 400, ["description"] = "Invalid coordinates" }, HttpStatusCode.BadRequest);
		}
		var country = World.CountryAt(lat, lon);
		string city = "", locality = "", state = "";
		if (country != null)
		{
			city = World.TownAt(lat, lon, 0.25);
			if (country.Code == "US" && lat > 39 && lon > -90)
			{
				city = "Township of " + city;
			}
			locality = World.TownAt(lat, lon, 0.05);
			state = World.RegionAt(country, lat, lon);
		}
		return Json(new JsonObject
		{
			["latitude"] = lat,
			["longitude"] = lon,
			["countryName"] = country?.Name ?? "",
			["countryCode"] = country?.Code ?? "",
			["principalSubdivision"] = state,
			["city"] = city,
			["locality"] = locality,
		});
	}
}
