// Stand-in: the public web services that ApiHelper and RadarHelper call at fixed https addresses
// (Open-Meteo forecast and geocoding, ip-api, ipinfo, Nominatim, BigDataCloud, api.weather.gov,
// rainbow.ai), which cannot be reached from here. An HttpMessageHandler that answers each address
// with JSON or PNG computed from the request; hand it in as new HttpClient(handler).
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace WeatherStandIn;

/// <summary>
/// Answers the weather services' addresses by host; one partial piece a service family.
/// </summary>
public partial class WeatherStandInHandler : HttpMessageHandler
{
	protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
	{
		HttpResponseMessage response = request.RequestUri.Host switch
		{
			"api.open-meteo.com" => OpenMeteoForecast(request),
			"geocoding-api.open-meteo.com" => OpenMeteoGeocoding(request),
			"ip-api.com" => IpApi(request),
			"ipinfo.io" => IpInfo(request),
			"nominatim.openstreetmap.org" => Nominatim(request),
			"api-bdc.net" => BigDataCloud(request),
			"api.weather.gov" => WeatherGov(request),
			"api.rainbow.ai" => RainbowAi(request),
			_ => Error(HttpStatusCode.NotFound, "No such host: " + request.RequestUri.Host)
		};
		response.RequestMessage = request;
		return Task.FromResult(response);
	}

	private static NameValueCollection Query(HttpRequestMessage request) => HttpUtility.ParseQueryString(request.RequestUri.Query);

	private static HttpResponseMessage Json(JsonNode body, HttpStatusCode status = HttpStatusCode.OK)
	{
		return new HttpResponseMessage(status) { Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json") };
	}

	private static HttpResponseMessage Error(HttpStatusCode status, string reason)
	{
		return Json(new JsonObject { ["error"] = true, ["reason"] = reason }, status);
	}

	private static HttpResponseMessage Png(byte[] png)
	{
		var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(png) };
		response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/png");
		return response;
	}

	/// <summary>
	/// A number from the query, read as the services read it (a dot for decimals).
	/// </summary>
	private static bool TryNumber(string text, out double value)
	{
		return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}
}
