namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// The town names found around a location for the radar map labels, one per compass point;
    /// each stays null until found.
    /// </summary>
    public class CityModel
    {
        public bool error { get; set; }
        public string message { get; set; }
        public string cityN { get; set; }
        public string cityS { get; set; }
        public string cityW { get; set; }
        public string cityE { get; set; }
        public string cityNW { get; set; }
        public string citySW { get; set; }
        public string cityNE { get; set; }
        public string citySE { get; set; }
    }
}
