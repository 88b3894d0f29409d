/*
 * Holds the active alerts reply as nested classes that mirror its JSON: Root lists the features,
 * and each Feature wraps one alert's Properties, so an alert's headline is read as
 * features[i].properties.headline.
 */
using System;
using System.Collections.Generic;

namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// The National Weather Service active alerts for a point.
    /// </summary>
    public class NWS_ActiveAlertsModel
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
            /// <summary>
            /// The @ lets the C# keyword event serve as the property name.
            /// </summary>
            public string @event { get; set; }
            public string headline { get; set; }
            public string severity { get; set; }
            public string description { get; set; }
            public DateTimeOffset effective { get; set; }
            public DateTimeOffset expires { get; set; }
        }
    }
}
