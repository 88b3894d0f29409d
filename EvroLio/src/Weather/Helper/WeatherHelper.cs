/*
 * Turns numeric weather codes and raw readings into display values: a text description, an icon
 * class name, an image name, a Fahrenheit temperature, a 16-point compass label and a three-letter
 * weekday. Every method is static, reads only its argument and keeps no shared state, so the
 * methods can be called in any order. The three code mappers accept the same 28 codes, and each
 * falls back to its own value for any other number.
 */
using System;
using System.Text.Json;

namespace EvroLio.Weather.Helper
{
    public static partial class WeatherHelper
    {
        /// <summary>
        /// Returns a human-readable description of weather.  Make sure to reference the correct codes from the API, for various weather providers.
        /// These will work with Open-Meteo's weather codes.
        /// </summary>
        public static string GetWeatherDesc(int code)
        {
            string ret = "";
            // Codes come in families where a higher number within a family means stronger
            // conditions, e.g. 61, 63, 65 give light, moderate and heavy rain. Codes 80 and 81
            // reuse the wording of 61 and 63, so showers and steady rain read the same; only 82
            // differs. Every branch assigns ret, so the initial empty string is never returned,
            // and an unlisted code yields "Unknown Conditions" rather than an exception.
            switch (code)
            {
                case 0:
                    ret = "Clear Skies"; break;
                case 1:
                    ret = "Mainly Clear"; break;
                case 2:
                    ret = "Partly Cloudy"; break;
                case 3:
                    ret = "Overcast"; break;
                case 45:
                    ret = "Foggy"; break;
                case 48:
                    ret = "Heavy Fog"; break;
                case 51:
                    ret = "Light Drizzle"; break;
                case 53:
                    ret = "Moderate Drizzle"; break;
                case 55:
                    ret = "Heavy Drizzle"; break;
                case 56:
                    ret = "Light Freezing Drizzle"; break;
                case 57:
                    ret = "Heavy Freezing Drizzle"; break;
                case 61:
                    ret = "Light Rain"; break;
                case 63:
                    ret = "Moderate Rain"; break;
                case 65:
                    ret = "Heavy Rain"; break;
                case 66:
                    ret = "Light Freezing Rain"; break;
                case 67:
                    ret = "Heavy Freezing Rain"; break;
                case 71:
                    ret = "Light Snow Fall"; break;
                case 73:
                    ret = "Moderate Snow Fall"; break;
                case 75:
                    ret = "Heavy Snow Fall"; break;
                case 77:
                    ret = "Snow Grains"; break;
                case 80:
                    ret = "Light Rain"; break;
                case 81:
                    ret = "Moderate Rain"; break;
                case 82:
                    ret = "Heavy Rain/Flooding"; break;
                case 85:
                    ret = "Light Snow Showers"; break;
                case 86:
                    ret = "Heavy Snow Showers"; break;
                case 95:
                    ret = "Thunderstorms"; break;
                case 96:
                    ret = "Thunderstorms/Hail"; break;
                case 99:
                    ret = "Heavy T-Storms/Hail"; break;
                default:
                    ret = "Unknown Conditions"; break;

            }
            return ret;
        }

        public static string getWeatherFont(int code)
        {
            string ret = "";
            // This mapping is coarser than the description: several codes share one icon name,
            // e.g. 0 and 1 both give the sun icon. The freezing drizzle and freezing rain codes
            // (56, 57, 66, 67) map to the snowflake rather than the rain icon. Code 82 is the only
            // rain code with its own icon, and unknown codes get a question-mark icon.
            switch (code)
            {
                case 0:
                    ret = "fa-sun"; break;
                case 1:
                    ret = "fa-sun"; break;
                case 2:
                    ret = "fa-cloud-sun"; break;
                case 3:
                    ret = "fa-cloud"; break;
                case 45:
                    ret = "fa-smog"; break;
                case 48:
                    ret = "fa-smog"; break;
                case 51:
                    ret = "fa-cloud-rain"; break;
                case 53:
                    ret = "fa-cloud-rain"; break;
                case 55:
                    ret = "fa-cloud-rain"; break;
                case 56:
                    ret = "fa-snowflake"; break;
                case 57:
                    ret = "fa-snowflake"; break;
                case 61:
                    ret = "fa-cloud-rain"; break;
                case 63:
                    ret = "fa-cloud-rain"; break;
                case 65:
                    ret = "fa-cloud-rain"; break;
                case 66:
                    ret = "fa-snowflake"; break;
                case 67:
                    ret = "fa-snowflake"; break;
                case 71:
                    ret = "fa-snowflake"; break;
                case 73:
                    ret = "fa-snowflake"; break;
                case 75:
                    ret = "fa-snowflake"; break;
                case 77:
                    ret = "fa-snowflake"; break;
                case 80:
                    ret = "fa-cloud-rain"; break;
                case 81:
                    ret = "fa-cloud-rain"; break;
                case 82:
                    ret = "fa-cloud-showers-water"; break;
                case 85:
                    ret = "fa-snowflake"; break;
                case 86:
                    ret = "fa-snowflake"; break;
                case 95:
                    ret = "fa-cloud-bolt"; break;
                case 96:
                    ret = "fa-cloud-bolt"; break;
                case 99:
                    ret = "fa-cloud-bolt"; break;
                default:
                    ret = "fa-circle-question"; break;
            }
            return ret;
        }


        public static string getImage(int code)
        {
            string ret = "";
            // Returns a bare image name with no folder or extension. The grouping is coarser
            // still: fog (45, 48) shares "cloudy" with overcast, and 82 shares "cloudy-rain" with
            // every other rain code. Unlike the other two mappers, the default is "cloudy", so an
            // unknown code cannot be told apart from overcast here.
            switch (code)
            {
                case 0:
                    ret = "sunny"; break;
                case 1:
                    ret = "sunny"; break;
                case 2:
                    ret = "partly-cloudy"; break;
                case 3:
                    ret = "cloudy"; break;
                case 45:
                    ret = "cloudy"; break;
                case 48:
                    ret = "cloudy"; break;
                case 51:
                    ret = "cloudy-rain"; break;
                case 53:
                    ret = "cloudy-rain"; break;
                case 55:
                    ret = "cloudy-rain"; break;
                case 56:
                    ret = "cloudy-snow"; break;
                case 57:
                    ret = "cloudy-snow"; break;
                case 61:
                    ret = "cloudy-rain"; break;
                case 63:
                    ret = "cloudy-rain"; break;
                case 65:
                    ret = "cloudy-rain"; break;
                case 66:
                    ret = "cloudy-snow"; break;
                case 67:
                    ret = "cloudy-snow"; break;
                case 71:
                    ret = "cloudy-snow"; break;
                case 73:
                    ret = "cloudy-snow"; break;
                case 75:
                    ret = "cloudy-snow"; break;
                case 77:
                    ret = "cloudy-snow"; break;
                case 80:
                    ret = "cloudy-rain"; break;
                case 81:
                    ret = "cloudy-rain"; break;
                case 82:
                    ret = "cloudy-rain"; break;
                case 85:
                    ret = "cloudy-snow"; break;
                case 86:
                    ret = "cloudy-snow"; break;
                case 95:
                    ret = "cloudy-bolt"; break;
                case 96:
                    ret = "cloudy-bolt"; break;
                case 99:
                    ret = "cloudy-bolt"; break;
                default:
                    ret = "cloudy"; break;
            }
            return ret;
        }

        public static double CtoF(double c)
        {
            // Because c is a double, c * 9 is a double and the division by 5 keeps its fraction.
            // Example: 20 gives 180 / 5 = 36, plus 32 = 68; -40 maps to -40.
            return (c * 9 / 5 + 32);
        }

        public static string WindDirection(int degrees)
        {
            // Each of the 16 compass points covers 22.5 degrees, so dividing and rounding picks
            // the nearest point. Example: 100 / 22.5 = 4.44, which rounds to 4, giving "E". An
            // integer input can never land exactly on a .5 midpoint, because 22.5k + 11.25 is
            // never whole, so the rounding mode never matters.
            double val = Math.Round(degrees / 22.5);
            string[] arr = { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };
            // The modulo folds the top of the circle back to north. Example: 350 / 22.5 = 15.56
            // rounds to 16, and 16 % 16 = 0 gives "N". Likewise 370 gives 16.44, which rounds to
            // 16 and also gives "N".
            return arr[(int)(val % 16)];
        }

        public static string GetDayOfWeek(string dt)
        {
            // DateTime.Parse reads the text under the current culture and throws FormatException
            // if it cannot be parsed. Any time part is accepted, but only the date decides the
            // result.
            DateTime d = DateTime.Parse(dt);
            int day = ((int)d.DayOfWeek);
            string ret = "";
            // The DayOfWeek enum numbers Sunday as 0 through Saturday as 6. A parsed date
            // therefore always hits one of the seven cases, and the empty-string default is not
            // reached.
            switch (day)
            {
                case 0:
                    ret = "SUN";
                    break;
                case 1:
                    ret = "MON";
                    break;
                case 2:
                    ret = "TUE";
                    break;
                case 3:
                    ret = "WED";
                    break;
                case 4:
                    ret = "THU";
                    break;
                case 5:
                    ret = "FRI";
                    break;
                case 6:
                    ret = "SAT";
                    break;
                default:
                    break;
            }
            return ret;
        }
    }
}
