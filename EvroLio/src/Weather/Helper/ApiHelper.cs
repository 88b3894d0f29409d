/*
 * Wraps the outbound HTTP and WebSocket calls the weather code makes: sign-in and sign-out against
 * a configurable service host, a WebSocket connect, Open-Meteo geocoding and forecasts, radar
 * frame lists and stitched radar images, reverse geocoding, National Weather Service forecasts and
 * alerts, and IP geolocation. Each method is static and, except one alerts overload that builds
 * its own client, works on the HttpClient the caller passes in. Each builds a URL, fetches JSON,
 * deserializes it and hands back a model. Most failures are caught rather than thrown: the
 * Open-Meteo, radar list, reverse-geocode and IP methods append the exception to ex.log and return
 * a default model, while sign-in, sign-out and the WebSocket connect return an empty string or
 * false. The weather.gov calls add a User-Agent product value to the client before their requests
 * and remove it afterwards.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using EvroLio.Weather.Models;
using EvroLio.Weather.Models.WeatherModel;
using Newtonsoft.Json;

namespace EvroLio.Weather.Helper
{
    /// <summary>
    /// Holds no fields or state, so calls can be made in any order; nothing here keeps a token or a
    /// connection between calls.
    /// </summary>
    public static class ApiHelper
    {
        public static async Task<string> ApiSignIn(HttpClient httpClient, bool useSsl, string serviceURL, string bbsName, string bbsPassword)
        {
            try
            {
                string httpMethod;
                if (useSsl)
                {
                    httpMethod = "https://";
                }
                else
                {
                    httpMethod = "http://";
                }

                var response = await httpClient.PostAsJsonAsync(httpMethod + serviceURL + "/Token", new TokenRequest
                {
                    bbsname = bbsName,
                    password = bbsPassword
                });
                // A non-2xx status throws here, and the catch below turns it into an empty-string
                // return like any connection or parse error.
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                var tokenResult = JsonConvert.DeserializeObject<TokenResult>(content);
                // If the body is the JSON literal null, tokenResult is null and this line throws,
                // which also ends in the empty-string return.
                return tokenResult.result;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same request shape as ApiSignIn but posted to /DestroyToken, and it sends the name and
        /// password again rather than the token from sign-in. It returns the service's result
        /// string, or an empty string on any failure.
        /// </summary>
        public static async Task<string> ApiSignOut(HttpClient httpClient, bool useSsl, string serviceURL, string bbsName, string bbsPassword)
        {
            try
            {
                string httpMethod;
                if (useSsl)
                {
                    httpMethod = "https://";
                }
                else
                {
                    httpMethod = "http://";
                }

                var response = await httpClient.PostAsJsonAsync(httpMethod + serviceURL + "/DestroyToken", new TokenRequest
                {
                    bbsname = bbsName,
                    password = bbsPassword
                });
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                var tokenResult = JsonConvert.DeserializeObject<TokenResult>(content);
                return tokenResult.result;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        public static async Task<bool> ApiWebSocketConnect(ClientWebSocket ws, bool useSsl, string serviceURL)
        {
            try
            {
                string wsMethod;
                if (useSsl)
                {
                    wsMethod = "wss://";
                }
                else
                {
                    wsMethod = "ws://";
                }
                await ws.ConnectAsync(new Uri(wsMethod + serviceURL + "/websockets"), CancellationToken.None);
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }


        /// <summary>
        /// Looks up places by name on the Open-Meteo geocoding endpoint, asking for at most cnt
        /// results in the given language. On an error or a JSON null reply the empty Master created
        /// first is returned, so callers get a non-null object either way and must check its
        /// contents for an empty result.
        /// </summary>
        public static async Task<OMGeoCodeModel.Master> OMGeoCode(HttpClient client, string name, int cnt, string language = "en")
        {
            var res = new OMGeoCodeModel.Master();

            try
            {
                var url = $"https://geocoding-api.open-meteo.com/v1/search?name={name}&count={cnt}&language={language}&format=json";
                // GetFromJsonAsync throws on a non-success status, so HTTP errors reach the catch
                // the same way network and parse errors do.
                var json = await client.GetFromJsonAsync<OMGeoCodeModel.Master>(url);

                if (json != null)
                {
                    res = json;
                }
            }
            catch (Exception ex)
            {
                // ex.log is a relative path, so it resolves against the process's current working
                // directory. Each failure appends the full exception text and a newline, and the
                // same pattern repeats in the methods below.
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
            }

            return res;
        }

        /// <summary>
        /// Fetches a daily forecast of days days for the coordinate. lat and lng are strings
        /// inserted into the URL as given, so their decimal format is whatever the caller produced.
        /// timezone=auto asks the service to report times in the location's own zone.
        /// </summary>
        public static async Task<OMDailyForecastModel.Master> OMDailyForecast(HttpClient client, string lat, string lng, string countryCode, int days = 7)
        {
            OMDailyForecastModel.Master res = new OMDailyForecastModel.Master();
            try
            {
                var url = "";

                // Only the exact, case-sensitive string "US" selects Fahrenheit, mph and inches.
                // Any other code, including "us" or null, omits the unit parameters, so the
                // service's default units apply.
                if (countryCode == "US")
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&daily=weather_code,temperature_2m_max,temperature_2m_min,apparent_temperature_max,apparent_temperature_min,sunrise,sunset,daylight_duration,sunshine_duration,uv_index_max,uv_index_clear_sky_max,precipitation_sum,precipitation_hours,precipitation_probability_max,wind_speed_10m_max,wind_gusts_10m_max,wind_direction_10m_dominant&temperature_unit=fahrenheit&wind_speed_unit=mph&precipitation_unit=inch&timezone=auto&forecast_days={days}";
                }
                else
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&daily=weather_code,temperature_2m_max,temperature_2m_min,apparent_temperature_max,apparent_temperature_min,sunrise,sunset,daylight_duration,sunshine_duration,uv_index_max,uv_index_clear_sky_max,precipitation_sum,precipitation_hours,precipitation_probability_max,wind_speed_10m_max,wind_gusts_10m_max,wind_direction_10m_dominant&timezone=auto&forecast_days={days}";
                }

                var response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                var json = JsonConvert.DeserializeObject<OMDailyForecastModel.Master>(content);

                if (json != null)
                {
                    res = json;
                    // The raw response text is kept on the model next to the parsed fields;
                    // OMCurrentWeather below does not keep it.
                    res.json = content;
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
            }

            return res;
        }

        /// <summary>
        /// Same flow as OMDailyForecast, but it requests the current-conditions block (temperature,
        /// humidity, precipitation types, cloud cover, pressure and wind) instead of daily series,
        /// and it has no day count.
        /// </summary>
        public static async Task<OMCurrentWeatherModel.Master> OMCurrentWeather(HttpClient client, string lat, string lng, string countryCode)
        {
            OMCurrentWeatherModel.Master res = new OMCurrentWeatherModel.Master();
            try
            {
                var url = "";

                if (countryCode == "US")
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&current=temperature_2m,relative_humidity_2m,apparent_temperature,is_day,precipitation,rain,showers,snowfall,weather_code,cloud_cover,pressure_msl,surface_pressure,wind_speed_10m,wind_direction_10m,wind_gusts_10m&temperature_unit=fahrenheit&wind_speed_unit=mph&precipitation_unit=inch&timezone=auto";
                }
                else
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&current=temperature_2m,relative_humidity_2m,apparent_temperature,is_day,precipitation,rain,showers,snowfall,weather_code,cloud_cover,pressure_msl,surface_pressure,wind_speed_10m,wind_direction_10m,wind_gusts_10m&timezone=auto";
                }

                var response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                var json = JsonConvert.DeserializeObject<OMCurrentWeatherModel.Master>(content);

                if (json != null)
                {
                    res = json;
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
            }

            return res;
        }

        /// <summary>
        /// Same flow and unit rule as OMDailyForecast, but it requests hourly temperature,
        /// humidity, precipitation probability and precipitation series, and it also stores the raw
        /// JSON on the result.
        /// </summary>
        public static async Task<OMHourlyForecastModel.Master> OMHourlyForecast(HttpClient client, string lat, string lng, string countryCode)
        {
            OMHourlyForecastModel.Master res = new OMHourlyForecastModel.Master();
            try
            {
                var url = "";

                if (countryCode == "US")
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&hourly=temperature_2m,relative_humidity_2m,precipitation_probability,precipitation&temperature_unit=fahrenheit&wind_speed_unit=mph&precipitation_unit=inch&timezone=auto";
                }
                else
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&hourly=temperature_2m,relative_humidity_2m,precipitation_probability,precipitation&timezone=auto";
                }

                var response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                var json = JsonConvert.DeserializeObject<OMHourlyForecastModel.Master>(content);

                if (json != null)
                {
                    res = json;
                    res.json = content;
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
            }

            return res;
        }

        /// <summary>
        /// Runs the daily request (one day by default) and then the current-conditions request in
        /// sequence, with the same URLs as OMDailyForecast and OMCurrentWeather, and puts the
        /// results in today and current. Both requests share one try: if the daily call fails, the
        /// current call is never made and both parts stay at their defaults. If only the current
        /// call fails, today is already set and is returned. Unlike the single-purpose methods, no
        /// raw JSON is kept.
        /// </summary>
        public static async Task<CurrentCombined> OMCurrentCombined(HttpClient client, string lat, string lng, string countryCode, int days = 1)
        {
            var combined = new CurrentCombined();
            try
            {
                string url;

                if (countryCode == "US")
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&daily=weather_code,temperature_2m_max,temperature_2m_min,apparent_temperature_max,apparent_temperature_min,sunrise,sunset,daylight_duration,sunshine_duration,uv_index_max,uv_index_clear_sky_max,precipitation_sum,precipitation_hours,precipitation_probability_max,wind_speed_10m_max,wind_gusts_10m_max,wind_direction_10m_dominant&temperature_unit=fahrenheit&wind_speed_unit=mph&precipitation_unit=inch&timezone=auto&forecast_days={days}";
                }
                else
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&daily=weather_code,temperature_2m_max,temperature_2m_min,apparent_temperature_max,apparent_temperature_min,sunrise,sunset,daylight_duration,sunshine_duration,uv_index_max,uv_index_clear_sky_max,precipitation_sum,precipitation_hours,precipitation_probability_max,wind_speed_10m_max,wind_gusts_10m_max,wind_direction_10m_dominant&timezone=auto&forecast_days={days}";
                }

                var daily_response = await client.GetAsync(url);
                daily_response.EnsureSuccessStatusCode();
                var daily_content = await daily_response.Content.ReadAsStringAsync();
                var daily = JsonConvert.DeserializeObject<OMDailyForecastModel.Master>(daily_content);

                if (daily != null)
                {
                    combined.today = daily;
                }

                // url is reused for the second request and rebuilt from the same country rule, so
                // both halves always use the same units.
                if (countryCode == "US")
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&current=temperature_2m,relative_humidity_2m,apparent_temperature,is_day,precipitation,rain,showers,snowfall,weather_code,cloud_cover,pressure_msl,surface_pressure,wind_speed_10m,wind_direction_10m,wind_gusts_10m&temperature_unit=fahrenheit&wind_speed_unit=mph&precipitation_unit=inch&timezone=auto";
                }
                else
                {
                    url = $"https://api.open-meteo.com/v1/forecast?latitude={lat}&longitude={lng}&current=temperature_2m,relative_humidity_2m,apparent_temperature,is_day,precipitation,rain,showers,snowfall,weather_code,cloud_cover,pressure_msl,surface_pressure,wind_speed_10m,wind_direction_10m,wind_gusts_10m&timezone=auto";
                }

                var current_response = await client.GetAsync(url);
                current_response.EnsureSuccessStatusCode();
                var current_content = await current_response.Content.ReadAsStringAsync();
                var current = JsonConvert.DeserializeObject<OMCurrentWeatherModel.Master>(current_content);

                if (current != null)
                {
                    combined.current = current;
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
            }

            return combined;
        }

        /// <summary>
        /// Fetches the RainViewer weather-maps index, which needs no key or location. The parsed Wx
        /// is returned, or an empty Wx if the request or parse fails.
        /// </summary>
        public static async Task<Wx> GetRadarJson(HttpClient client)
        {
            var res = new Wx();

            try
            {
                var url = $"https://api.rainviewer.com/public/weather-maps.json";
                var response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                var json = JsonConvert.DeserializeObject<Wx>(content);

                if (json != null)
                {
                    res = json;
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
            }

            return res;
        }

        /// <summary>
        /// Builds up to eight radar frames around a point. It first asks the snapshot endpoint for
        /// the latest snapshot time, then asks RainbowTileStitcher for one stitched image per time
        /// step. Each image is stored as base64 in res.tile with its Unix timestamp at the same
        /// index in res.time. Frames that come back null or empty, or that throw, are skipped, so
        /// the two lists always stay the same length but may hold fewer than eight entries.
        /// </summary>
        public static async Task<RainbowAiModel> GetRainbowAiRadar(HttpClient client, string apiKey, double latitude, double longitude, int zoom, bool debugMode, bool ansi)
        {
            var res = new RainbowAiModel();
            SnapShotModel snapShot = new SnapShotModel();

            // simulatedZoomLevel keeps the requested zoom and is passed to the stitcher along with
            // the fetch zoom. For example, zoom 9 fetches tiles at 7 and passes 9 as
            // simulatedZoomLevel, while zoom 5 passes 5 for both.
            var simulatedZoomLevel = zoom;

            if (zoom > 7)
            {
                // to get the tiles, we must get it at zoom 7
                simulatedZoomLevel = zoom;
                zoom = 7;
            }

            try
            {
                var snapUrl = "https://api.rainbow.ai/tiles/v1/snapshot?token=" + apiKey;
                // The API key goes in the query as the token parameter. A non-success status
                // throws here and lands in the catch below.
                snapShot = await client.GetFromJsonAsync<SnapShotModel>(snapUrl);
            }
            catch (Exception ex)
            {
                // A snapshot failure is reported on the door screen, not in ex.log, and the empty
                // model is returned before any frame is requested.
                Door.GotoXY(1, 2);
                Door.TextColor(Door.LightRed);
                Door.WriteLn("Failed to calculate tile X/Y.");
                Door.WriteLn(ex.Message ?? "");
                Door.TextColor(Door.White);
                Door.WriteLn("Check to make sure your rainbow.ai API Key is correct in lwsdoor.ini.");
                return res;
            }

            var returnedTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(snapShot.snapshot);
            // snapshot is in Unix seconds, as the epoch conversion above shows. Starting 5400 s
            // (90 minutes) earlier and stepping +1200 twice and then +600, the eight frames fall
            // at snapshot −5400, −4200, −3000, −2400, −1800, −1200, −600 and 0, so the last frame
            // is the snapshot itself.
            var timeStamp = snapShot.snapshot - 5400;

            for (int i = 0; i < 8; i++)
            {
                try
                {
                    var checkTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timeStamp);
                    var imageData = await RainbowTileStitcher.GetStitchedImageAsync(client, zoom, latitude, longitude, apiKey, timeStamp, 0, i, simulatedZoomLevel, debugMode, ansi);

                    if (imageData != null && imageData.Length > 0)
                    {
                        // The tile and its time are added together, and only for a non-empty
                        // image, which keeps index k of both lists pointing at the same frame.
                        res.tile.Add(Convert.ToBase64String(imageData));
                        res.time.Add(timeStamp);
                    }
                }
                catch (Exception ex)
                {
                    // A per-frame error is written to the door screen and the loop goes on with
                    // the next time step instead of ending the whole request.
                    Door.TextColor(Door.LightRed);
                    Door.GotoXY(1, 8);
                    Door.Write($"Failed for image: {i}, time: {timeStamp}: {ex.Message}");
                }

                // The timestamp moves forward after a failed frame too, so later frames keep
                // their own times.
                if (i < 2)
                {
                    timeStamp = timeStamp + 1200;
                }
                else
                {
                    timeStamp = timeStamp + 600;
                }
            }

            return res;
        }

        /// <summary>
        /// Turns a coordinate into a town name through Nominatim's reverse endpoint, asking for
        /// GeoJSON at zoom 11. The first feature's name wins. If that name is null, the county from
        /// its address is used, and otherwise Name stays empty. On an exception, Error and Message
        /// are set, and Name is still assigned (empty).
        /// </summary>
        public static async Task<ReverseGeocodeReturnModel> ReverseGeoCode(HttpClient client, LatLonModel model)
        {
            var returnModel = new ReverseGeocodeReturnModel();
            var town = String.Empty;

            try
            {
                // FormattableString.Invariant formats the double lat and lon with a dot decimal
                // separator whatever the current culture, so 36.5 is never sent as 36,5. The
                // caller's email goes along as a query parameter.
                var url = FormattableString.Invariant($"https://nominatim.openstreetmap.org/reverse?format=geojson&email={model.email}&layer=address&zoom=11&lat={model.lat}&lon={model.lon}");
                var response = await client.GetFromJsonAsync<ReverseResultGeoJsonModel.Root>(url);

                if (response != null && response.features != null && response.features.Count > 0)
                {
                    if (response.features[0].properties.name != null)
                    {
                        town = response.features[0].properties.name;
                    }
                    else
                    {
                        // If properties.address is null, this throws and the catch sets Error, so
                        // a feature with neither a name nor an address counts as a failure.
                        if (response.features[0].properties.address.county != null)
                        {
                            town = response.features[0].properties.address.county;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
                returnModel.Error = true;
                returnModel.Message = ex.Message;
            }

            returnModel.Name = town;
            return returnModel;
        }

        /// <summary>
        /// Reverse geocodes through the BigDataCloud endpoint with the caller's key and English
        /// names, then adjusts the city name before returning it. On an exception, Error and
        /// Message are set and Name is empty.
        /// </summary>
        public static async Task<ReverseGeocodeReturnModel> ReverseGeoCodeBigData(HttpClient client, LatLonModel model)
        {
            var returnModel = new ReverseGeocodeReturnModel();
            var town = String.Empty;

            try
            {
                var url = FormattableString.Invariant($"https://api-bdc.net/data/reverse-geocode?latitude={model.lat}&longitude={model.lon}&localityLanguage=en&key={model.apikey}");
                var response = await client.GetFromJsonAsync<BigDataCloud.Root>(url);

                if (response != null)
                {
                    if (response.city != null)
                    {
                        town = response.city;
                        // The city is passed through RemoveSubstring with "Township of" before the
                        // comparisons below, so those comparisons see its output rather than the
                        // raw city.
                        town = town.RemoveSubstring("Township of");

                        // This hard-coded rename runs before the model.city check. For example,
                        // city "Jay" in "Oklahoma" becomes "Grove", and it is "Grove" that is then
                        // compared with model.city.
                        if (town.Equals("Jay", StringComparison.InvariantCultureIgnoreCase) && response.principalSubdivision != null && response.principalSubdivision.Equals("Oklahoma", StringComparison.InvariantCultureIgnoreCase))
                        {
                            town = "Grove";
                        }

                        // When the city matches the one the caller already has in model.city
                        // (ignoring case), the finer locality is used if present. For example,
                        // city "A" with model.city "a" and locality "B" yields "B", which keeps a
                        // moved point from reporting the same city again.
                        if (town.Equals(model.city, StringComparison.InvariantCultureIgnoreCase) && response.locality != null)
                        {
                            town = response.locality;
                        }
                    }
                    else
                    {
                        // With no city, the result falls back to principalSubdivision. If that is
                        // also null, Name is empty with no error flagged.
                        if (response.principalSubdivision != null)
                        {
                            town = response.principalSubdivision;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
                returnModel.Error = true;
                returnModel.Message = ex.Message;
            }

            returnModel.Name = town;
            return returnModel;
        }

        /// <summary>
        /// Does a two-step weather.gov lookup: the points endpoint for "lat,lng" returns a forecast
        /// URL in properties.forecast, and that URL is then fetched and parsed into the result.
        /// Every exception is swallowed with nothing logged, so a failure before the final parse
        /// leaves the empty Root created first.
        /// </summary>
        public static async Task<NWS_ForecastModel.Root> NWSPointsForecast(HttpClient client, string lat, string lng, string email, string domainName)
        {
            var res = new NWS_ForecastModel.Root();

            System.Net.Http.Headers.ProductInfoHeaderValue? headerValue = null;

            try
            {
                var baseUri = "";

                // Only the last two labels of domainName are used; for example, "x.y.z" becomes
                // "y.z".
                var dom = GetDomainName(domainName);
                // The single-string ProductInfoHeaderValue constructor builds a comment value,
                // which must be wrapped in parentheses, as it is here. Adding it to the client's
                // default headers makes both requests below carry it.
                headerValue = new System.Net.Http.Headers.ProductInfoHeaderValue($"({dom}, {email})");
                client.DefaultRequestHeaders.UserAgent.Add(headerValue);

                baseUri = $"https://api.weather.gov/points/" + lat + "," + lng;
                var response = await client.GetAsync(baseUri);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                var json = JsonConvert.DeserializeObject<NWS_PointsModel.Root>(content);

                if (json != null)
                {
                    baseUri = json.properties.forecast;
                    var forecast = await client.GetAsync(baseUri);
                    forecast.EnsureSuccessStatusCode();
                    string forecastString = await forecast.Content.ReadAsStringAsync();
                    res = JsonConvert.DeserializeObject<NWS_ForecastModel.Root>(forecastString);
                }
            }
            catch (Exception ex)
            {
            }

            // The header is removed outside the try, so the caller's client loses it after both
            // success and failure. The same instance that was added is the one removed, and the
            // check skips removal when the failure happened before it was created.
            if (headerValue != null)
            {
                client.DefaultRequestHeaders.UserAgent.Remove(headerValue);
            }

            return res;
        }

        /// <summary>
        /// This overload creates and disposes its own HttpClient with a 10-second timeout instead
        /// of using the caller's. It fetches alerts with status=actual for the point and returns
        /// the parsed Root, or the empty Root when the request fails.
        /// </summary>
        public static async Task<NWS_ActiveAlertsModel.Root> NWSActiveAlerts(string lat, string lng, int limit, string email, string domainName)
        {
            var res = new NWS_ActiveAlertsModel.Root();

            using var client = new HttpClient();
            // A request that runs longer than 10 seconds is cancelled, and like any other error
            // here it is swallowed and the empty Root is returned.
            client.Timeout = TimeSpan.FromSeconds(10);

            System.Net.Http.Headers.ProductInfoHeaderValue? headerValue = null;

            try
            {
                var baseUri = "";

                var dom = GetDomainName(domainName);
                headerValue = new System.Net.Http.Headers.ProductInfoHeaderValue($"({dom}, {email})");
                client.DefaultRequestHeaders.UserAgent.Add(headerValue);

                baseUri = $"https://api.weather.gov/alerts/active?status=actual&point=" + lat + "," + lng;
                var response = await client.GetAsync(baseUri);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<NWS_ActiveAlertsModel.Root>(content);
            }
            catch (Exception ex)
            {
            }

            if (headerValue != null)
            {
                client.DefaultRequestHeaders.UserAgent.Remove(headerValue);
            }

            return res;
        }

        /// <summary>
        /// Sends the same request as the overload above, but on the caller's client. The caller's
        /// timeout therefore applies, and the User-Agent value is added to and then removed from
        /// that shared client.
        /// </summary>
        public static async Task<NWS_ActiveAlertsModel.Root> NWSActiveAlerts(HttpClient client, string lat, string lng, int limit, string email, string domainName)
        {
            var res = new NWS_ActiveAlertsModel.Root();

            System.Net.Http.Headers.ProductInfoHeaderValue? headerValue = null;

            try
            {
                var baseUri = "";

                var dom = GetDomainName(domainName);
                headerValue = new System.Net.Http.Headers.ProductInfoHeaderValue($"({dom}, {email})");
                client.DefaultRequestHeaders.UserAgent.Add(headerValue);

                baseUri = $"https://api.weather.gov/alerts/active?status=actual&point=" + lat + "," + lng;
                var response = await client.GetAsync(baseUri);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<NWS_ActiveAlertsModel.Root>(content);
            }
            catch (Exception ex)
            {
            }

            if (headerValue != null)
            {
                client.DefaultRequestHeaders.UserAgent.Remove(headerValue);
            }

            return res;
        }

        /// <summary>
        /// Looks up an IP through ip-api.com over plain http, asking for a fixed field list that
        /// includes lat and lon. The service's own status and message fields arrive inside the
        /// model, so a lookup the service rejects still returns normally. Only transport or parse
        /// failures set error and message here.
        /// </summary>
        public static async Task<IpModel> IpToLatLon(HttpClient client, string ip)
        {
            var returnModel = new IpModel();

            try
            {
                var url = $"http://ip-api.com/json/" + ip + "?fields=status,message,country,countryCode,region,regionName,city,zip,lat,lon,timezone,isp,org,as,reverse,query";
                var response = await client.GetFromJsonAsync<IpModel>(url);

                if (response != null)
                {
                    returnModel = response;
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
                returnModel.error = true;
                returnModel.message = ex.Message;
            }

            return returnModel;
        }

        /// <summary>
        /// Looks up an IP on ipinfo.io with an access token. A reply without loc is replaced by the
        /// fresh model, with error true, status "fail", message "private range" and only ip copied.
        /// Otherwise the service's reply is returned as is. Any exception gives status "fail" and
        /// message "invalid ip", whatever the actual cause was.
        /// </summary>
        public static async Task<IpInfoModel> IpInfoToLatLon(HttpClient client, string ip, string token)
        {
            var returnModel = new IpInfoModel();

            try
            {
                var url = $"https://ipinfo.io/" + ip + "?token=" + token;
                var response = await client.GetFromJsonAsync<IpInfoModel>(url);

                if (response != null)
                {
                    if (String.IsNullOrEmpty(response.loc))
                    {
                        returnModel.error = true;
                        returnModel.status = "fail";
                        returnModel.message = "private range";
                        returnModel.ip = response.ip;
                    }
                    else
                    {
                        returnModel.error = false;
                        returnModel = response;
                    }
                }
            }
            catch (Exception ex)
            {
                var logFile = "ex.log";
                var exception = ex.ToString() + Environment.NewLine;
                File.AppendAllText(logFile, exception);
                returnModel.error = true;
                returnModel.status = "fail";
                returnModel.message = "invalid ip";
            }

            return returnModel;
        }

        /// <summary>
        /// Returns the last two dot-separated labels of host. For example, "x.y.z" gives "y.z",
        /// "y.z" stays "y.z", a name with no dot comes back unchanged, and "y.z." gives "z."
        /// because the trailing dot adds an empty last part.
        /// </summary>
        public static string GetDomainName(string host)
        {
            string[] parts = host.Split('.');

            if (parts.Length >= 2)
            {
                return parts[parts.Length - 2] + "." + parts[parts.Length - 1];
            }
            else
            {
                return host;
            }
        }

        /// <summary>
        /// JSON body for /Token and /DestroyToken. The lower-case property names are serialized as
        /// written and are the field names the service receives.
        /// </summary>
        public class TokenRequest
        { 
            public string bbsname { get; set; }
            public string password { get; set; }
        }

        /// <summary>
        /// Reply shape read with Newtonsoft in both token methods; only result is mapped, and
        /// property matching there ignores case.
        /// </summary>
        public class TokenResult
        {
            public string result { get; set; }
        }
    }
}
