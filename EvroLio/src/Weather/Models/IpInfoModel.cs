namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// ipinfo's location of an address: loc is "lat,lon". error, status and message are set by
    /// IpInfoToLatLon when there is no location.
    /// </summary>
    public class IpInfoModel
    {
        public string ip { get; set; }
        public string city { get; set; }
        public string region { get; set; }
        public string country { get; set; }
        public string loc { get; set; }
        public string org { get; set; }
        public string postal { get; set; }
        public string timezone { get; set; }
        public bool error { get; set; }
        public string status { get; set; }
        public string message { get; set; }
    }
}
