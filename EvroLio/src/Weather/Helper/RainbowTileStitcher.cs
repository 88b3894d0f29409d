using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace EvroLio.Weather.Helper
{
    /// <summary>
    /// Builds one rainbow.ai precipitation image around a point from its 256-pixel Web-Mercator
    /// (XYZ) tiles, which the service serves at zoom 0 to 7.
    /// </summary>
    public static class RainbowTileStitcher
    {
        private const int TileSize = 256;

        /// <summary>
        /// The tile at the zoom that holds the point.
        /// </summary>
        public static (int X, int Y) LatLonToTileXY(double lat, double lon, int zoom)
        {
            (double x, double y) = LatLonToPixel(lat, lon, zoom);
            int max = (1 << zoom) - 1;
            return (Math.Clamp((int)Math.Floor(x / TileSize), 0, max), Math.Clamp((int)Math.Floor(y / TileSize), 0, max));
        }

        /// <summary>
        /// Fetches the tiles around the point at zoom, joins them, scales them by
        /// 2^(simulatedZoomLevel - zoom) and cuts out a PNG centred on the point: 256x256 for the
        /// text viewer (ansi), otherwise 455x270 to match the sixel viewer's basemap. A tile that
        /// cannot be fetched throws. debugMode writes each tile address on the screen.
        /// </summary>
        public static async Task<byte[]> GetStitchedImageAsync(HttpClient client, int zoom, double lat, double lon, string apiKey, long timeStamp, int forecastTime, int frameIndex, int simulatedZoomLevel, bool debugMode, bool ansi)
        {
            int width = ansi ? 256 : 455;
            int height = ansi ? 256 : 270;
            double scale = simulatedZoomLevel > zoom ? Math.Pow(2, simulatedZoomLevel - zoom) : 1;
            int tiles = 1 << zoom;

            // The area at zoom that becomes the image once scaled, in global pixels.
            (double centreX, double centreY) = LatLonToPixel(lat, lon, zoom);
            int areaWidth = Math.Max(1, (int)Math.Ceiling(width / scale));
            int areaHeight = Math.Max(1, (int)Math.Ceiling(height / scale));
            int left = (int)Math.Floor(centreX - areaWidth / 2.0);
            int top = (int)Math.Floor(centreY - areaHeight / 2.0);
            int firstX = (int)Math.Floor(left / (double)TileSize);
            int lastX = (int)Math.Floor((left + areaWidth - 1) / (double)TileSize);
            int firstY = (int)Math.Floor(top / (double)TileSize);
            int lastY = (int)Math.Floor((top + areaHeight - 1) / (double)TileSize);

            using Image<Rgba32> area = new Image<Rgba32>(areaWidth, areaHeight);
            for (int ty = firstY; ty <= lastY; ty++)
            {
                // Above the north or below the south edge of the map there is nothing to fetch.
                if (ty < 0 || ty >= tiles)
                {
                    continue;
                }
                for (int tx = firstX; tx <= lastX; tx++)
                {
                    // East and west wrap around the date line.
                    int x = ((tx % tiles) + tiles) % tiles;
                    string url = $"https://api.rainbow.ai/tiles/v1/precip/{timeStamp}/{forecastTime}/{zoom}/{x}/{ty}?token={apiKey}";
                    if (debugMode)
                    {
                        Door.WriteLn(url);
                    }
                    byte[] bytes = await client.GetByteArrayAsync(url);
                    using Image<Rgba32> tile = Image.Load<Rgba32>(bytes);
                    area.Mutate(ctx => ctx.DrawImage(tile, new Point(tx * TileSize - left, ty * TileSize - top), 1f));
                }
            }

            if (area.Width != width || area.Height != height)
            {
                area.Mutate(ctx => ctx.Resize(width, height));
            }

            using MemoryStream stream = new MemoryStream();
            await area.SaveAsPngAsync(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// The point's place on the whole Web-Mercator map at zoom, in pixels from the top-left.
        /// </summary>
        private static (double X, double Y) LatLonToPixel(double lat, double lon, int zoom)
        {
            double size = TileSize * Math.Pow(2, zoom);
            double latRad = Math.Clamp(lat, -85.05112878, 85.05112878) * Math.PI / 180.0;
            double x = (lon + 180.0) / 360.0 * size;
            double y = (1.0 - Math.Log(Math.Tan(latRad) + 1.0 / Math.Cos(latRad)) / Math.PI) / 2.0 * size;
            return (x, y);
        }
    }
}
