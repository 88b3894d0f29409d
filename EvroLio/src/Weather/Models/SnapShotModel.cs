namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// Rainbow.ai's latest snapshot: the Unix time in seconds its tile addresses are built from.
    /// </summary>
    public class SnapShotModel
    {
        public long snapshot { get; set; }
    }
}
