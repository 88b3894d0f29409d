using System.Collections.Generic;

namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// Nominatim's reverse lookup in GeoJSON: the features with their name and address.
    /// </summary>
    public class ReverseResultGeoJsonModel
    {
        public class Root
        {
            public List<Feature> features { get; set; }
        }

        public class Feature
        {
            public Properties properties { get; set; }
        }

        public class Properties
        {
            public string name { get; set; }
            public Address address { get; set; }
        }

        public class Address
        {
            public string county { get; set; }
        }
    }
}
