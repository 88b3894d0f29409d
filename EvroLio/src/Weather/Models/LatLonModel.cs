namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// A point to look up, with the caller's own city and the e-mail address and API key the
    /// reverse geocoders ask for.
    /// </summary>
    public class LatLonModel
    {
        public double lat { get; set; }
        public double lon { get; set; }
        public string city { get; set; }
        public string email { get; set; }
        public string apikey { get; set; }
    }
}
