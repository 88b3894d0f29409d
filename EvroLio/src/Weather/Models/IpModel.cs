namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// ip-api's location of an address: status is "success" or "fail" (with message), and error
    /// is set when the request itself failed.
    /// </summary>
    public class IpModel
    {
        public string status { get; set; }
        public string message { get; set; }
        public string country { get; set; }
        public string countryCode { get; set; }
        public string region { get; set; }
        public string regionName { get; set; }
        public string city { get; set; }
        public string zip { get; set; }
        public double lat { get; set; }
        public double lon { get; set; }
        public string timezone { get; set; }
        public string isp { get; set; }
        public string org { get; set; }
        public string @as { get; set; }
        public string reverse { get; set; }
        public string query { get; set; }
        public bool error { get; set; }
    }
}
