using System.Collections.Generic;

namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// Rainbow.ai radar frames: each tile is a base64 PNG, and time holds its Unix time in seconds
    /// at the same index.
    /// </summary>
    public class RainbowAiModel
    {
        public List<string> tile { get; set; }
        public List<long> time { get; set; }

        public RainbowAiModel()
        {
            tile = new List<string>();
            time = new List<long>();
        }
    }
}
