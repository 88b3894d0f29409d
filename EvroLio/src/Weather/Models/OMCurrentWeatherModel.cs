/*
 * Holds Open-Meteo's current conditions reply in nested classes whose property names follow its
 * JSON keys. Master pairs current, the values, with current_units, their unit strings. A value and
 * its unit share one property name across the two classes, so temperature_2m is shown with
 * current_units.temperature_2m.
 */
namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// Open-Meteo's current conditions: the values its address asks for, in the units named in
    /// current_units.
    /// </summary>
    public class OMCurrentWeatherModel
    {
        public class Master
        {
            public Current current { get; set; }
            public CurrentUnits current_units { get; set; }
        }

        /// <summary>
        /// is_day is 1 by day and 0 by night; weather_code is a WMO code.
        /// </summary>
        public class Current
        {
            /// <summary>
            /// The _2m and _10m suffixes are the heights above ground, in metres, at which each
            /// value is given.
            /// </summary>
            public double temperature_2m { get; set; }
            public int relative_humidity_2m { get; set; }
            public double apparent_temperature { get; set; }
            public int is_day { get; set; }
            public double precipitation { get; set; }
            public double rain { get; set; }
            public double showers { get; set; }
            public double snowfall { get; set; }
            public int weather_code { get; set; }
            public int cloud_cover { get; set; }
            /// <summary>
            /// pressure_msl is reduced to mean sea level, while surface_pressure is the pressure at
            /// the ground itself, so the two differ with the place's height.
            /// </summary>
            public double pressure_msl { get; set; }
            public double surface_pressure { get; set; }
            public double wind_speed_10m { get; set; }
            public int wind_direction_10m { get; set; }
            public double wind_gusts_10m { get; set; }
        }

        public class CurrentUnits
        {
            /// <summary>
            /// Every unit is a string, even those for is_day and weather_code, which have no
            /// physical unit.
            /// </summary>
            public string temperature_2m { get; set; }
            public string relative_humidity_2m { get; set; }
            public string apparent_temperature { get; set; }
            public string is_day { get; set; }
            public string precipitation { get; set; }
            public string rain { get; set; }
            public string showers { get; set; }
            public string snowfall { get; set; }
            public string weather_code { get; set; }
            public string cloud_cover { get; set; }
            public string pressure_msl { get; set; }
            public string surface_pressure { get; set; }
            public string wind_speed_10m { get; set; }
            public string wind_direction_10m { get; set; }
            public string wind_gusts_10m { get; set; }
        }
    }
}
