using System.Collections.Generic;

namespace EvroLio.Weather.Models.WeatherModel
{
    /// <summary>
    /// RainViewer's weather-maps.json: the image host and the radar and satellite frames. A new Wx
    /// holds empty frame lists, so a failed download can be counted without null checks.
    /// </summary>
    public class Wx
    {
        public string host { get; set; }
        public Radar radar { get; set; } = new Radar();
        public Satellite satellite { get; set; } = new Satellite();

        /// <summary>
        /// Past radar frames, oldest first, then the nowcast frames.
        /// </summary>
        public class Radar
        {
            public List<Frame> past { get; set; } = new List<Frame>();
            public List<Frame> nowcast { get; set; } = new List<Frame>();
        }

        public class Satellite
        {
            public List<Frame> infrared { get; set; } = new List<Frame>();
        }

        /// <summary>
        /// One frame: its Unix time in seconds and the path that follows host in its image address.
        /// </summary>
        public class Frame
        {
            public long time { get; set; }
            public string path { get; set; }
        }
    }
}
