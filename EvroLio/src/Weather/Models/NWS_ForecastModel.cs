using System;
using System.Collections.Generic;

namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// The National Weather Service gridpoint forecast: day and night periods in order.
    /// </summary>
    public class NWS_ForecastModel
    {
        public class Root
        {
            public Properties properties { get; set; }
        }

        public class Properties
        {
            public List<Period> periods { get; set; }
        }

        /// <summary>
        /// One period, such as "Tonight": the temperature in temperatureUnit and the wind as text
        /// ("5 to 10 mph").
        /// </summary>
        public class Period
        {
            public string name { get; set; }
            public DateTimeOffset startTime { get; set; }
            public int temperature { get; set; }
            public string temperatureUnit { get; set; }
            public string windSpeed { get; set; }
            public string windDirection { get; set; }
            public string shortForecast { get; set; }
            public string detailedForecast { get; set; }
        }
    }
}
