/*
 * Moves a latitude/longitude point a given number of kilometers in a compass direction, using a
 * small-distance approximation on a sphere of radius 6371 km, and offers strict greater-than
 * comparisons of two latitudes or two longitudes. CalculateNewCoordinates handles eight directions
 * and also fills the city, email and apikey fields that the reverse-geocode calls read.
 * CalculateNewCoordinatesSimple handles the four main directions and sets only the coordinates.
 */
using System;
using EvroLio.Weather.Models.WeatherModel;

namespace EvroLio.Weather.Helper
{
    public class GeoCalculator
    {
        /// <summary>
        /// Turns kilometers into an angle as kilometers / 6371 radians. North and south add that
        /// angle to latitude, while east and west add it divided by cos(latitude) to longitude,
        /// because a degree of longitude shrinks away from the equator. For example, 100 km east at
        /// 60° gives 100/6371 ≈ 0.0157 rad, divided by 0.5 gives ≈ 0.0314 rad, which is ≈ 1.80° of
        /// longitude. Results are not wrapped, so near a pole or the ±180° line they can leave the
        /// usual ranges.
        /// </summary>
        public static LatLonModel CalculateNewCoordinates(double latitude, double longitude, int kilometers, string direction, string city, string email, string apikey)
        {
            var latLon = new LatLonModel();

            double latRad = DegreeToRadian(latitude);
            double lonRad = DegreeToRadian(longitude);
            double distanceRad = kilometers / 6371.0;
            // A diagonal splits the distance over both axes, so NE, NW, SE and SW also land the
            // given kilometers away.
            if (direction.Length == 2)
                distanceRad /= Math.Sqrt(2);

            // For a diagonal, each axis gets the scaled angle; for example, 10 km NE gives
            // 10/6371/√2 ≈ 0.00111 rad, about 0.064°, north and the matching amount east.
            double newLatRad = latRad;
            double newLonRad = lonRad;
            latLon.city = city;
            latLon.email = email;
            latLon.apikey = apikey;

            // ToUpper lets "ne" match "NE". The length check above uses the raw string, so only
            // two-character inputs get the diagonal scaling, and an unknown input of any length
            // throws ArgumentException.
            switch (direction.ToUpper())
            {
                case "N":
                    newLatRad += distanceRad;
                    break;
                case "S":
                    newLatRad -= distanceRad;
                    break;
                case "E":
                    newLonRad += distanceRad / Math.Cos(latRad);
                    break;
                case "W":
                    newLonRad -= distanceRad / Math.Cos(latRad);
                    break;
                case "NW":
                    newLatRad += distanceRad;
                    newLonRad -= distanceRad / Math.Cos(latRad);
                    break;
                case "SW":
                    newLatRad -= distanceRad;
                    newLonRad -= distanceRad / Math.Cos(latRad);
                    break;
                case "NE":
                    newLatRad += distanceRad;
                    newLonRad += distanceRad / Math.Cos(latRad);
                    break;
                case "SE":
                    newLatRad -= distanceRad;
                    newLonRad += distanceRad / Math.Cos(latRad);
                    break;
                default:
                    throw new ArgumentException("Invalid direction. Use 'N', 'S', 'E', or 'W'.");
            }

            // Convert new latitude and longitude back to degrees
            double newLatitude = RadianToDegree(newLatRad);
            double newLongitude = RadianToDegree(newLonRad);
            // Latitude and longitude are both rounded to 9 decimals.
            latLon.lat = Math.Round(newLatitude,9);
            latLon.lon = Math.Round(newLongitude,9);

            return latLon;
        }

        /// <summary>
        /// Returns true only when nLatitude is strictly greater than cLatitude, and equal values
        /// give false. Both values go through the same positive degree-to-radian factor, so the
        /// outcome matches comparing the degrees directly.
        /// </summary>
        public static bool CalculateGreaterLat(double cLatitude, double nLatitude)
        {
            double latRad = DegreeToRadian(cLatitude);
            double new_latRad = DegreeToRadian(nLatitude);

            if (new_latRad > latRad)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same strict comparison as CalculateGreaterLat, applied to longitude.
        /// </summary>
        public static bool CalculateGreaterLon(double cLongitude, double nLongitude)
        {
            double lonRad = DegreeToRadian(cLongitude);
            double new_lonRad = DegreeToRadian(nLongitude);

            if (new_lonRad > lonRad)
            {
                return true;
            }

            return false;
        }

        // Simpler variant: only the four main directions, only latitude and longitude are set
        public static LatLonModel CalculateNewCoordinatesSimple(double latitude, double longitude, int kilometers, string direction)
        {
            // Unlike CalculateNewCoordinates, there is no diagonal case and no rounding, and city,
            // email and apikey stay at their defaults.
            var latLon = new LatLonModel();

            double latRad = DegreeToRadian(latitude);
            double lonRad = DegreeToRadian(longitude);
            double distanceRad = kilometers / 6371.0;

            double newLatRad = latRad;
            double newLonRad = lonRad;

            switch (direction.ToUpper())
            {
                case "N":
                    newLatRad += distanceRad;
                    break;
                case "S":
                    newLatRad -= distanceRad;
                    break;
                case "E":
                    newLonRad += distanceRad / Math.Cos(latRad);
                    break;
                case "W":
                    newLonRad -= distanceRad / Math.Cos(latRad);
                    break;
                default:
                    throw new ArgumentException("Invalid direction. Use 'N', 'S', 'E', or 'W'.");
            }

            // Convert new latitude and longitude back to degrees
            double newLatitude = RadianToDegree(newLatRad);
            double newLongitude = RadianToDegree(newLonRad);
            latLon.lat = newLatitude;
            latLon.lon = newLongitude;
            return latLon;
        }

        // Helper method to convert degrees to radians
        private static double DegreeToRadian(double degree)
        {
            return degree * (Math.PI / 180.0);
        }

        // Helper method to convert radians to degrees
        private static double RadianToDegree(double radian)
        {
            return radian * (180.0 / Math.PI);
        }
    }
}
