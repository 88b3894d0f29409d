namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// Today's daily forecast and the current conditions of one place, from two Open-Meteo
    /// requests.
    /// </summary>
    public class CurrentCombined
    {
        public OMDailyForecastModel.Master today { get; set; } = new OMDailyForecastModel.Master();
        public OMCurrentWeatherModel.Master current { get; set; } = new OMCurrentWeatherModel.Master();
    }
}
