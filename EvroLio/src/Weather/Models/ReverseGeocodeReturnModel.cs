namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// The town a reverse lookup found, or the error that stopped it.
    /// </summary>
    public class ReverseGeocodeReturnModel
    {
        public bool Error { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
    }
}
