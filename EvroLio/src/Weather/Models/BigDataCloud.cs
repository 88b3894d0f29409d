namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// BigDataCloud's reverse geocode: the city, the finer locality and the state-level
    /// subdivision.
    /// </summary>
    public class BigDataCloud
    {
        public class Root
        {
            public string city { get; set; }
            public string locality { get; set; }
            public string principalSubdivision { get; set; }
        }
    }
}
