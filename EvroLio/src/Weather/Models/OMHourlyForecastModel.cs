using System.Collections.Generic;

namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// Open-Meteo's hourly forecast: one list per variable, one entry an hour from local
    /// midnight today, and json, the raw reply.
    /// </summary>
    public class OMHourlyForecastModel
    {
        public class Master
        {
            public Hourly hourly { get; set; }
            public HourlyUnits hourly_units { get; set; }
            public string json { get; set; }
        }

        public class Hourly
        {
            public List<string> time { get; set; }
            public List<double> temperature_2m { get; set; }
            public List<int> relative_humidity_2m { get; set; }
            public List<int> precipitation_probability { get; set; }
            public List<double> precipitation { get; set; }
        }

        public class HourlyUnits
        {
            public string time { get; set; }
            public string temperature_2m { get; set; }
            public string relative_humidity_2m { get; set; }
            public string precipitation_probability { get; set; }
            public string precipitation { get; set; }
        }
    }
}
