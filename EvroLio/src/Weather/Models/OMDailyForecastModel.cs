/*
 * Holds Open-Meteo's daily forecast reply in nested classes whose property names follow its JSON
 * keys. Master carries daily, with one list per variable, and daily_units, with one unit string
 * per variable under the same name, along with json. The lists run in step: index i of each list
 * belongs to the date at time[i], so index 0 is today and index 1 is tomorrow.
 */
using System.Collections.Generic;

namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// Open-Meteo's daily forecast: one list per variable, index 0 being today, and json, the raw
    /// reply.
    /// </summary>
    public class OMDailyForecastModel
    {
        public class Master
        {
            public Daily daily { get; set; }
            public DailyUnits daily_units { get; set; }
            public string json { get; set; }
        }

        /// <summary>
        /// time holds dates ("2024-05-01"), sunrise and sunset local ISO times, the durations
        /// seconds.
        /// </summary>
        public class Daily
        {
            /// <summary>
            /// Read any other list at the same index as the date here, so temperature_2m_max[2] is
            /// the high two days after today.
            /// </summary>
            public List<string> time { get; set; }
            public List<int> weather_code { get; set; }
            public List<double> temperature_2m_max { get; set; }
            public List<double> temperature_2m_min { get; set; }
            public List<double> apparent_temperature_max { get; set; }
            public List<double> apparent_temperature_min { get; set; }
            public List<string> sunrise { get; set; }
            public List<string> sunset { get; set; }
            /// <summary>
            /// In seconds, so a daylight_duration of 43200 is 12 hours.
            /// </summary>
            public List<double> daylight_duration { get; set; }
            public List<double> sunshine_duration { get; set; }
            public List<double> uv_index_max { get; set; }
            /// <summary>
            /// The highest UV index the day would reach under a clear sky, beside uv_index_max for
            /// the forecast clouds.
            /// </summary>
            public List<double> uv_index_clear_sky_max { get; set; }
            public List<double> precipitation_sum { get; set; }
            public List<double> precipitation_hours { get; set; }
            /// <summary>
            /// A whole-number probability, whose unit string is in daily_units.
            /// </summary>
            public List<int> precipitation_probability_max { get; set; }
            public List<double> wind_speed_10m_max { get; set; }
            public List<double> wind_gusts_10m_max { get; set; }
            public List<int> wind_direction_10m_dominant { get; set; }
        }

        public class DailyUnits
        {
            /// <summary>
            /// Each field names the unit of the Daily list with the same name, as a string.
            /// </summary>
            public string time { get; set; }
            public string weather_code { get; set; }
            public string temperature_2m_max { get; set; }
            public string temperature_2m_min { get; set; }
            public string apparent_temperature_max { get; set; }
            public string apparent_temperature_min { get; set; }
            public string sunrise { get; set; }
            public string sunset { get; set; }
            public string daylight_duration { get; set; }
            public string sunshine_duration { get; set; }
            public string uv_index_max { get; set; }
            public string uv_index_clear_sky_max { get; set; }
            public string precipitation_sum { get; set; }
            public string precipitation_hours { get; set; }
            public string precipitation_probability_max { get; set; }
            public string wind_speed_10m_max { get; set; }
            public string wind_gusts_10m_max { get; set; }
            public string wind_direction_10m_dominant { get; set; }
        }
    }
}
