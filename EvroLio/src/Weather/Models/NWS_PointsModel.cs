namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// The National Weather Service points reply: the address of the point's gridpoint forecast.
    /// </summary>
    public class NWS_PointsModel
    {
        public class Root
        {
            public Properties properties { get; set; }
        }

        public class Properties
        {
            public string forecast { get; set; }
        }
    }
}
