using System.Collections.Generic;

namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// Open-Meteo's geocoding search: the places whose name matches, best first.
    /// </summary>
    public class OMGeoCodeModel
    {
        public class Master
        {
            public List<Result> results { get; set; }
        }

        /// <summary>
        /// One place: country_code is the two-letter ISO code ("US") and admin1 the state or
        /// province.
        /// </summary>
        public class Result
        {
            public string name { get; set; }
            public double latitude { get; set; }
            public double longitude { get; set; }
            public string country { get; set; }
            public string country_code { get; set; }
            public string admin1 { get; set; }
            public string timezone { get; set; }
        }
    }
}
