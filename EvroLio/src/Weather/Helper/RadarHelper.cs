/*
 * Turns weather radar frames, infrared satellite frames and fixed weather maps into animated or
 * single-image displays for a text door session, either as ANSI character cells or as sixel
 * graphics. Each frame viewer first runs a fill step that downloads or decodes every frame and
 * shows a progress line on row 1. The ANSI viewers can also reverse-geocode a ring of nearby
 * places to label the map. Each viewer then loops over the frames until the user presses E,
 * drawing a legend, a frame and timestamp line, and an options line around each picture. ANSI
 * frames are lists of cell strings laid out in 80-cell rows from screen row 3, while sixel frames
 * are blended over one basemap fetched per run and written at column 12, row 5. For unregistered
 * users, frames after the fourth are replaced by an evaluation notice, and beta builds end the
 * process once the first frame's timestamp is later than the configured expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvroLio.Weather.Models;
using EvroLio.Weather.Models.WeatherModel;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Advanced;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace EvroLio.Weather.Helper
{
    /// <summary>
    /// Every member is static and the class has no fields, so frames, place names and key choices
    /// pass only through parameters and return values.
    /// </summary>
    public static class RadarHelper
    {
        /// <summary>
        /// The weather radar blipmap text radar viewer.
        /// </summary>
        /// <param name="client">HttpClient.<see cref="HttpClient"/></param>
        /// <param name="model">Wx weather model.<see cref="Wx"/></param>
        /// <param name="mapZoom">Map zoom level, 0-15.</param>
        /// <param name="latitude">Latitude of location</param>
        /// <param name="longitude">Longitude of location</param>
        /// <param name="city">City name of location</param>
        /// <param name="imageZoom">Zoom level for radar blipmaps</param>
        /// <param name="desc">Radar display size</param>
        /// <param name="useBaseMap">Generate city names on radar basemap</param>
        /// <param name="limitBaseMap">Limit generation of city names on radar basemap</param>
        /// <param name="emailAddress">Email addres for Nominatim</param>
        /// <param name="isBeta">Limit viewing for beta only</param>
        /// <param name="expireDate">Expire date for beta only</param>
        /// <param name="geocodeApi">Geocode Api in use</param>     
        /// <param name="apiKey">API Key string</param>        
        /// <param name="isRegistered">AI-WX registered</param>
        /// <param name="slowConnection">Is slow text connection</param>
        /// <returns></returns>
        public static async Task<bool> ConvertRadar(HttpClient client, 
                                                    Wx model, 
                                                    int mapZoom, 
                                                    double latitude, 
                                                    double longitude, 
                                                    string city, 
                                                    int imageZoom, 
                                                    string desc, 
                                                    bool useBaseMap,
                                                    bool limitBaseMap,
                                                    string emailAddress,
                                                    bool isBeta,
                                                    string expireDate,
                                                    string geocodeApi,
                                                    string apiKey,        
                                                    bool isRegistered,
                                                    bool slowConnection,
                                                    int pauseTime)
        {
            // Returned at the end of the method; the early returns below bypass it.
            bool viewAgain = false;
            // Stays a fresh CityModel when useBaseMap is false, so any place name it does not set
            // is passed on to DisplayRadarImages unchanged.
            CityModel cityModel = new CityModel();
            // Outer list is one entry per frame in display order (past frames first, then nowcast
            // frames); each inner list is that frame's cells.
            List<List<string>> images = new List<List<string>>();
            // Frame indexes below this count are past frames and later indexes are nowcast frames,
            // the same split FillRadarImages uses when it builds the URLs.
            int radarCount = model.radar.past.Count;
            // Holds the FUTURE tag once the loop has crossed into nowcast frames; it is cleared at
            // the start of each pass.
            string futureData;
            // Cursor into whichever timestamp list the current frame comes from; it runs alongside
            // idx and restarts at zero at the past/nowcast boundary.
            int current = 0;

            // Reverse geocoding runs before any radar frame is downloaded, so its progress text on
            // row 1 is replaced later by the frame progress line.
            if (useBaseMap)
                cityModel = await InitBaseMap(client, limitBaseMap, latitude, longitude, desc, city, emailAddress, geocodeApi, apiKey); 

            // A basemap failure stops the viewer before any frames are fetched, clears row 1 for
            // the message and waits for a key through More.
            if (cityModel.error)
            {
                Door.GotoXY(1, 1);
                Door.ClrEol();
                Door.GotoXY(1, 1);
                Door.TextColor(Door.LightRed);
                Door.Write("Error initializing basemap: " + cityModel.message);
                Door.More();
                return false;
            }

            // Downloads and converts every past and nowcast frame; a null result means at least
            // one frame came back with no cells.
            images = await FillRadarImages(client, model, mapZoom, latitude, longitude, imageZoom, isBeta, expireDate);

            // The message goes to row 6, below row 1 (progress) and row 3 (where ConvertImage
            // writes its own error), so both stay visible.
            if (images == null)
            {
                Door.GotoXY(1, 6);
                Door.Write("Error creating radar map, check your lwsdoor.ini settings.");
                Door.More();
                return false;
            }

            bool radarChecked = false;
            // Only the first frame's size gates the viewer; if it has no cells the method returns
            // false without prompting.
            if (images[0].Count > 0)
            {
                //Check if there are any displayable blipmaps in the list before displaying.
                for (int rcount = 0; rcount < images.Count; rcount++)
                {
                    // Scans every cell of every frame and stops at nothing, so the whole set is
                    // read even after a blip has been found.
                    for (int icount = 0; icount < images[rcount].Count; icount++)
                    {
                        // A cell counts as activity when it is non-null and differs from the plain
                        // black space string. For example, a set of frames whose cells all equal
                        // that string leaves radarChecked false and triggers the prompt below.
                        if (images[rcount][icount] != null && images[rcount][icount] != "\u001b[0;30m ")
                            radarChecked = true;
                    }
                }

                // When no cell shows activity, the user is asked before an empty animation starts.
                if (radarChecked == false)
                {
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.TextColor(Door.White);
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[33;1mAI-WX\u001b[37;1m did not detect any blips of activity on the radar.");

                    Door.TextColor(Door.Yellow);
                    Door.GotoXY(1, 3);
                    Door.Write($"Continue viewing blank radar screen? [Y/N]: ");
                    char? yesNo = Door.ReadKey();

                    // Y or y carries on, N or n returns false, and any other key also falls
                    // through with no default case, so the animation still runs.
                    switch (yesNo)
                    {
                        case 'Y':
                        case 'y':
                            break;
                        case 'N':
                        case 'n':
                            return false;
                    }  
                }
                

                //Proceed with displaying blipmaps if found.
                char? choice = 'C';
                // The screen is cleared once before the animation; every later frame overwrites
                // the previous one in place.
                Door.ClrScr();
                do
                {
                    // Resetting here makes each pass restart at the first past timestamp and drop
                    // the FUTURE tag.
                    current = 0;
                    futureData = "";
                    for (int idx = 0; idx < images.Count(); idx++)
                    {
                        DateTime utcDateTime;

                        // Worked case with 3 past and 2 nowcast frames: idx 0 to 2 read past[0] to
                        // past[2] and leave current at 3; at idx 3 current equals radarCount, so
                        // it resets to 0 and reads nowcast[0]; idx 4 reads nowcast[1].
                        if (idx < radarCount)
                        {
                            //Past model data
                            utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.radar.past[current].time);
                        }
                        else
                        {
                            //Future model data
                            if (current == radarCount)
                            {
                                // Set at the first nowcast frame and kept for the remaining frames
                                // of this pass.
                                current = 0;
                                futureData = "\u001b[34;1m FUTURE\u001b[30;1m";
                            }

                            // Timestamps are seconds since the Unix epoch, added to a UTC base, so
                            // the header shows UTC and not local time.
                            utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.radar.nowcast[current].time);
                        }

                        string dt = utcDateTime.ToString("yyyy-MM-dd HH:mm:ss");

                        Door.GotoXY(1, 1);
                        Door.TextBackground(Door.Black);
                        Door.TextColor(Door.Green);
                        // The legend is redrawn on every frame because the frame rows and pause
                        // prompts share the screen with it.
                        Door.Write($"\u001b[32;1mLT-RAIN \u001b[0m\u001b[32m RAIN \u001b[33;1m HV-RAIN \u001b[0m\u001b[31m SEVERE \u001b[0m\u001b[35m HAIL \u001b[30;1m | \u001b[35;1m ICE \u001b[31;1m MIX \u001b[37;1m LT-SNOW \u001b[36;1m SNOW \u001b[34;1m HV-SNOW");

                        Door.GotoXY(1, 2);
                        Door.TextBackground(Door.Black);
                        // The frame counter is zero-padded to two digits. The trailing spaces wipe
                        // leftover characters when this line is shorter than the one before it,
                        // for example when the FUTURE tag disappears on a new pass.
                        Door.Write($"\u001b[30;1m{desc} view: {(idx + 1).ToString("D2")} of {images.Count}, UTC TimeStamp: {dt} {futureData}       ");

                        // The options line is rewritten on every frame, which restores "(P)ause"
                        // after a pause prompt has replaced it with "(P)roceed".
                        Door.GotoXY(1, 24);
                        Door.TextBackground(Door.Black);
                        Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)ause  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit  ");
                        Door.GotoXY(66, 24);
                        Door.Write($"\u001b[30;1mAI-WX Weather");

                        // Put city name at center map and adjacent locations.
                        Door.GotoXY(40, 12);
                        // The centre marker is drawn before the frame rows; DisplayRadarImages
                        // draws it again after row 12, because that row's cells overwrite it.
                        Door.TextBackground(Door.Black);
                        Door.Write($"\u001b[33;1m + {city} ");

                        // Frames 1 to 4 (idx 0 to 3) always animate. From the fifth frame on,
                        // unregistered users get the evaluation notice instead. With 10 frames, an
                        // unregistered user sees frames 1 to 4 and then the notice for frames 5 to
                        // 10.
                        if (idx > 3)
                        {
                            if (isRegistered)
                                choice = DisplayRadarImages(images[idx], city, cityModel.cityN, cityModel.cityS, cityModel.cityW, cityModel.cityE, cityModel.cityNW, cityModel.citySW, cityModel.cityNE, cityModel.citySE);
                            else
                                choice = DisplayUnregistered();
                        }
                        else
                        {
                            // Each display call returns 'E' when the user chose exit and 'C'
                            // otherwise, including after a pause was resumed.
                            choice = DisplayRadarImages(images[idx], city, cityModel.cityN, cityModel.cityS, cityModel.cityW, cityModel.cityE, cityModel.cityNW, cityModel.citySW, cityModel.cityNE, cityModel.citySE);
                        }                                                                                                       

                        // Advances the timestamp cursor in step with idx so the next frame reads
                        // the next entry of the same list.
                        current++;

                        //Check for user defined slow connection delay
                        if (slowConnection)
                            Thread.Sleep(pauseTime );
                        else
                            Thread.Sleep(200);

                        // Exiting mid-animation returns true straight away, without finishing the
                        // pass.
                        if (choice == 'E')
                            return true;
                    }

                    // A slightly longer pause marks the end of a pass before the loop starts again
                    // from the first frame.
                    Thread.Sleep(400);
                } while (choice == 'C');

                viewAgain = true;
            }
            else
            {
                viewAgain = false;
            }

            // False here only when the first frame had no cells.
            return viewAgain;
        }

        public static async Task<bool> ConvertRainbowAiRadar(HttpClient client,
                                                    RainbowAiModel model,
                                                    int mapZoom,
                                                    double latitude,
                                                    double longitude,
                                                    string city,
                                                    int imageZoom,
                                                    string desc,
                                                    bool useBaseMap,
                                                    bool limitBaseMap,
                                                    string emailAddress,
                                                    bool isBeta,
                                                    string expireDate,
                                                    string geocodeApi,
                                                    string apiKey,
                                                    bool isRegistered,
                                                    bool slowConnection,
                                                    int pauseTime)
        {
            // Same flow as ConvertRadar, but frames arrive as Base64 tiles inside the model rather
            // than being fetched per frame, and timestamps come from model.time by frame index.
            bool viewAgain = false;
            // No error check on the basemap result follows in this viewer, so a failed lookup
            // simply leaves its place name unset.
            CityModel cityModel = new CityModel();
            List<List<string>> images = new List<List<string>>();

            // The tile count drives both the fill step and the timestamp lookup, so model.time
            // must hold an entry for every tile.
            int radarCount = model.tile.Count;
            string futureData;
            int current = 0;

            // Reverse geocoding runs before the tiles are decoded, so its row-1 progress text is
            // replaced by the tile progress line.
            if (useBaseMap)
                cityModel = await InitBaseMap(client, limitBaseMap, latitude, longitude, desc, city, emailAddress, geocodeApi, apiKey);

            // Every tile is decoded and converted before anything is shown; a conversion failure
            // yields an empty frame rather than a null list.
            images = await FillRainbowAiRadarImages(model, imageZoom, isBeta, expireDate);

            bool radarChecked = false;
            // An empty first frame ends the viewer with false, without a prompt.
            if (images[0].Count > 0)
            {
                //Check if there are any displayable blipmaps in the list before displaying.
                for (int rcount = 0; rcount < images.Count; rcount++)
                {
                    for (int icount = 0; icount < images[rcount].Count; icount++)
                    {
                        // Same activity test as the other ANSI viewers: any non-null cell that is
                        // not the plain black space string counts.
                        if (images[rcount][icount] != null && images[rcount][icount] != "\u001b[0;30m ")
                            radarChecked = true;
                    }
                }

                if (radarChecked == false)
                {
                    // Rows 1 to 6 are cleared because the fill and basemap steps may have left
                    // progress text or error messages there (conversion errors go to row 3 and
                    // geocoding errors to row 2).
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.GotoXY(1, 2);
                    Door.ClrEol();
                    Door.GotoXY(1, 3);
                    Door.ClrEol();
                    Door.GotoXY(1, 4);
                    Door.ClrEol();
                    Door.GotoXY(1, 5);
                    Door.ClrEol();
                    Door.GotoXY(1, 6);
                    Door.ClrEol();
                    Door.TextColor(Door.White);
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[33;1mAI-WX\u001b[37;1m did not detect any blips of activity on the radar.");

                    Door.TextColor(Door.Yellow);
                    Door.GotoXY(1, 3);
                    Door.Write($"Continue viewing blank radar screen? [Y/N]: ");
                    char? yesNo = Door.ReadKey();

                    // Y or y continues, N or n returns false, and any other key also continues
                    // because there is no default case.
                    switch (yesNo)
                    {
                        case 'Y':
                        case 'y':
                            break;
                        case 'N':
                        case 'n':
                            return false;
                    }
                }


                //Proceed with displaying blipmaps if found.
                char? choice = 'C';
                // Cleared once; later frames are drawn over the previous ones.
                Door.ClrScr();
                do
                {
                    // Per-pass reset, so the FUTURE tag and the cursor start over each time the
                    // loop wraps.
                    current = 0;
                    futureData = "";
                    for (int idx = 0; idx < images.Count(); idx++)
                    {
                        DateTime utcDateTime;

                        if (idx < radarCount)
                        {
                            //Past model data
                            utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.time[idx]);
                        }
                        else
                        {
                            //Future model data
                            if (current == radarCount)
                            {
                                current = 0;
                                futureData = "\u001b[34;1m FUTURE\u001b[30;1m";
                            }

                            utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.time[idx]);
                        }

                        string dt = utcDateTime.ToString("yyyy-MM-dd HH:mm:ss");

                        Door.GotoXY(1, 1);
                        Door.TextBackground(Door.Black);
                        Door.TextColor(Door.Green);
                        Door.Write($"\u001b[32;1mLT-RAIN \u001b[0m\u001b[32m RAIN \u001b[33;1m HV-RAIN \u001b[0m\u001b[31m SEVERE \u001b[0m\u001b[35m HAIL \u001b[30;1m | \u001b[35;1m ICE \u001b[31;1m MIX \u001b[37;1m LT-SNOW \u001b[36;1m SNOW \u001b[34;1m HV-SNOW");

                        Door.GotoXY(1, 2);
                        Door.TextBackground(Door.Black);
                        // The trailing spaces erase anything left from a longer header on an
                        // earlier frame.
                        Door.Write($"\u001b[30;1m{desc} view: {(idx + 1).ToString("D2")} of {images.Count}, UTC TimeStamp: {dt} {futureData}       ");

                        Door.GotoXY(1, 24);
                        Door.TextBackground(Door.Black);
                        // Rewritten on every frame so a "(P)roceed" prompt left by a pause goes
                        // back to "(P)ause".
                        Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)ause  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit  ");
                        Door.GotoXY(66, 24);
                        Door.Write($"\u001b[30;1mAI-WX Weather");

                        // Put city name at center map and adjacent locations.
                        Door.GotoXY(40, 12);
                        Door.TextBackground(Door.Black);
                        // Drawn before the rows; DisplayRadarImages redraws it after row 12, which
                        // would otherwise cover it.
                        Door.Write($"\u001b[33;1m + {city} ");

                        // The first four frames always play; from the fifth, unregistered users
                        // see the evaluation notice in place of the frame.
                        if (idx > 3)
                        {
                            if (isRegistered)
                                choice = DisplayRadarImages(images[idx], city, cityModel.cityN, cityModel.cityS, cityModel.cityW, cityModel.cityE, cityModel.cityNW, cityModel.citySW, cityModel.cityNE, cityModel.citySE);
                            else
                                choice = DisplayUnregistered();
                        }
                        else
                        {
                            choice = DisplayRadarImages(images[idx], city, cityModel.cityN, cityModel.cityS, cityModel.cityW, cityModel.cityE, cityModel.cityNW, cityModel.citySW, cityModel.cityNE, cityModel.citySE);
                        }

                        current++;

                        //Check for user defined slow connection delay
                        if (slowConnection)
                            Thread.Sleep(pauseTime);
                        else
                            Thread.Sleep(200);

                        // E ends the viewer with true mid-pass.
                        if (choice == 'E')
                            return true;
                    }

                    // Pause between passes before the animation restarts.
                    Thread.Sleep(400);
                } while (choice == 'C');

                viewAgain = true;
            }
            else
            {
                viewAgain = false;
            }

            return viewAgain;
        }

        /// <summary>
        /// Decodes each Base64 tile in model.tile and converts it to a list of ANSI cell strings,
        /// showing a progress count and a coloured progress mark per tile on row 1. Frames keep
        /// tile order, so frame i matches model.time[i] in the viewer.
        /// </summary>
        private static async Task<List<List<string>>> FillRainbowAiRadarImages(RainbowAiModel model, int imageZoom, bool isBeta, string expireDate)
        {
            List<List<string>> images = new List<List<string>>();

            // Tile count sets both the loop length and the "of N" part of the progress text.
            int totalCount = model.tile.Count;
            int index = 0;
            double progressPct = 0;
            // Glyph written once per tile as a progress mark.
            char progressChar = '\u00FE';

            //Generate blipmaps
            for (int idx = 0; idx < totalCount; idx++)
            {
                // Percentage of tiles done, rounded, used only to colour the mark. Example with 12
                // tiles: the 6th gives 50 (light green), the 7th gives 58 (yellow) and the 10th
                // gives 83 (light red).
                progressPct = Math.Round(CalculatePercentageComplete(totalCount, idx + 1));

                string img = (idx + 1).ToString("D2");
                // The first tile writes the whole caption and its mark. Later tiles rewrite only
                // the count, which starts at column 24 just after the caption text, and add one
                // mark further right.
                if (idx == 0)
                {
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[37;1mProcessing radar image {img} of {totalCount} \u001b[32;1m{progressChar}");
                }
                else
                {
                    Door.GotoXY(24, 1);
                    Door.Write($"\u001b[37;1m{img} of {totalCount}");

                    Door.GotoXY(idx + 32, 1);
                    // Colour bands: up to 50 percent light green, above 50 and below 80 yellow, 80
                    // and over light red.
                    if (progressPct <= 50)
                        Door.TextColor(Door.LightGreen);
                    if (progressPct > 50 && progressPct < 80)
                        Door.TextColor(Door.Yellow);
                    if (progressPct >= 80)
                        Door.TextColor(Door.LightRed);
                    Door.Write($"{progressChar}");
                }
                
                // The tile string must be valid Base64; Convert.FromBase64String throws
                // FormatException otherwise, and that exception leaves this method because the
                // decode is outside ConvertRainbowAiImage's try block.
                byte[] imageBytes = Convert.FromBase64String(model.tile[index]);

                //Create image and add.
                images.Add(await ConvertRainbowAiImage(imageBytes, imageZoom));

                //Check if beta has expired.
                if (isBeta)
                {
                    DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.time[0]);
                    DateTime expireValue = DateTime.Parse(expireDate);
                    // DateTime comparison looks only at ticks and ignores Kind, so the parsed
                    // expiry, which has no Kind, is compared as if it were UTC.
                    if (utcDateTime > expireValue)
                    {
                        Door.GotoXY(1, 1);
                        Door.ClrEol();
                        Door.GotoXY(1, 1);
                        Door.TextColor(Door.LightGreen);
                        Door.Write("This beta copy has expired.");
                        Door.ReadKey();
                        // After the notice and a key press, the door is shut down and the process
                        // exits with code 0; nothing after this runs.
                        Door.Shutdown();
                        Environment.Exit(0);
                    }
                }

                index++;
            }

            return images;
        }

        /// <summary>
        /// Converts image bytes already in memory into one ANSI string per cell, using the same
        /// pipeline as ConvertImage, with one extra zoom step.
        /// </summary>
        public static async Task<List<string>> ConvertRainbowAiImage(byte[] imageBytes, int zoom)
        {
            List<string> image = new();

            try
            {
                // Zoom maps to a scale factor: 0 to 0.5, 1 to 1, 2 to 2, 3 to 2.25, 4 to 2.5, 5 to
                // 3, 6 to 4, 7 to 5. Any other value keeps the 2.5 default, so 4 and unknown
                // levels behave alike.
                float zoomFactor = 2.5f;
                if (zoom == 0)
                    zoomFactor = 0.5f;
                if (zoom == 1)
                    zoomFactor = 1f;
                if (zoom == 2)
                    zoomFactor = 2f;
                if (zoom == 3)
                    zoomFactor = 2.25f;
                if (zoom == 4)
                    zoomFactor = 2.5f;
                if (zoom == 5)
                    zoomFactor = 3f;
                if (zoom == 6)
                    zoomFactor = 4f;
                if (zoom == 7)
                    zoomFactor = 5f;

                // The bytes are first passed through ReduceImageSize with 20, and the result is
                // loaded with the chosen factor into an array of ANSI cells.
                ImageProcessing.ANSI[] imgANSIArray = ImageProcessing.LoadImage(ImageProcessing.ReduceImageSize(imageBytes,20), zoomFactor);

                // Each cell's ToString output becomes one list entry, so list order is the cell
                // order that DisplayRadarImages lays out in 80-cell rows.
                for (int idx = 0; idx < imgANSIArray.Length; idx++)
                {
                    image.Add(imgANSIArray[idx].ToString());
                }
            }

            catch (Exception ex)
            {
                // On any failure, the message goes to row 3 and the list returned holds whatever
                // cells were added before the exception, which is none when decoding or loading
                // failed.
                Door.GotoXY(1, 3);
                Door.TextColor(Door.LightRed);
                Door.Write("ConvertRainbowAiImage() error: " + ex.Message);
            }

            return image;
        }

        /// <summary>
        /// Sixel viewer for tile data: it checks the beta expiry first, builds every frame blended
        /// over one basemap, draws an optional frame and the legend once, then loops through the
        /// frames until E is pressed.
        /// </summary>
        public static async Task<bool> ConvertRainbowAiSixelRadar(HttpClient client,
                                                    RainbowAiModel model,
                                                    int mapZoom,
                                                    double latitude,
                                                    double longitude,
                                                    int imageZoom,
                                                    string desc,
                                                    bool useBaseMap,
                                                    bool limitBaseMap,
                                                    string emailAddress,
                                                    bool isBeta,
                                                    string expireDate,
                                                    string apiKey,
                                                    bool isRegistered,
                                                    bool slowConnection,
                                                    int pauseTime,
                                                    bool frameRadar,
                                                    int frameBack,
                                                    int frameFore)
        {
            // Stays false when no frames were produced.
            bool viewAgain = false;
            List<string> sixelRadar = new List<string>();
            string dateLabel = string.Empty;

            // Timestamps are read from model.time by frame index, so model.time needs an entry for
            // every tile.
            int radarCount = model.tile.Count;

            // Expiry is checked before any download, using the first tile's time; an expired beta
            // shuts the door down and exits the process.
            if (isBeta)
            {
                DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.time[0]);
                DateTime expireValue = DateTime.Parse(expireDate);
                if (utcDateTime > expireValue)
                {
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.GotoXY(1, 1);
                    Door.TextColor(Door.LightGreen);
                    Door.Write("This beta copy has expired.");
                    Door.ReadKey();
                    Door.Shutdown();
                    Environment.Exit(0);
                }
            }

            // The basemap and all frames are built before the screen is cleared for the animation.
            sixelRadar = await FillRainbowAiSixelRadarImages(client, model, mapZoom, latitude, longitude, imageZoom, isBeta, expireDate, apiKey);

            // An empty frame list skips the animation and returns false.
            if (sixelRadar.Count > 0)
            {
                //Create weather options banner
                char? result = 'C';
                // Cleared once; only row 2, row 24 and the sixel area change from frame to frame.
                Door.ClrScr();

                // Two nested boxes make a border around the sixel area (columns 5 to 75 by rows 3
                // to 23, and 10 to 70 by 4 to 22), with a two-letter tag at the top left and a
                // single glyph at the bottom right.
                if (frameRadar)
                {
                    Door.DrawBox(5, 3, 75, 23, frameFore, frameBack, CrtPanel.BorderStyle.Single);
                    Door.DrawBox(10, 4, 70, 22, frameFore, frameBack, CrtPanel.BorderStyle.Single);
                    Door.GotoXY(7, 4);
                    Door.TextBackground(frameBack);
                    Door.TextColor(frameFore);
                    Door.Write("WX");
                    Door.GotoXY(73, 22);
                    Door.TextBackground(frameBack);
                    char c = '\u00df';
                    Door.TextColor(Door.LightGreen);
                    Door.Write($"{c}");

                    // A 26-character strip in the frame background colour is drawn on row 24 from
                    // column 28; DisplaySixelImage redraws it after every frame because it
                    // rewrites row 24.
                    Door.TextBackground(Door.Black);
                    Door.TextColor(frameBack);
                    Door.GotoXY(28, 24);
                    Door.Write($"{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}");
                }

                // Legend and options are drawn once here rather than per frame as in the ANSI
                // viewers; DisplaySixelImage keeps the options line current.
                Door.GotoXY(1, 1);
                Door.TextBackground(Door.Black);
                Door.TextColor(Door.Green);
                Door.Write($"\u001b[32;1mLT-RAIN \u001b[0m\u001b[32m RAIN \u001b[33;1m HV-RAIN \u001b[0m\u001b[31m SEVERE \u001b[0m\u001b[35m HAIL \u001b[30;1m | \u001b[35;1m ICE \u001b[31;1m MIX \u001b[37;1m LT-SNOW \u001b[36;1m SNOW \u001b[34;1m HV-SNOW");

                Door.GotoXY(1, 24);
                Door.TextBackground(Door.Black);
                Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)ause  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit  ");
                Door.GotoXY(66, 24);
                Door.Write($"\u001b[30;1mAI-WX Weather");

                int current = 0;

                do
                {
                    // Per-pass reset of the timestamp cursor and the FUTURE tag.
                    current = 0;
                    dateLabel = "";
                    for (int idx = 0; idx < sixelRadar.Count(); idx++)
                    {
                        DateTime utcDateTime;

                        if (idx < radarCount)
                        {
                            //Past model data
                            utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.time[idx]);
                        }
                        else
                        {
                            //Nowcast or future
                            if (current == radarCount)
                            {
                                current = 0;
                                dateLabel = "\u001b[34;1m FUTURE\u001b[30;1m";
                            }
                            utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.time[idx]);
                        }

                        string dt = utcDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        Door.GotoXY(1, 2);
                        Door.TextBackground(Door.Black);
                        // Only the counter line changes per frame; its trailing spaces wipe a
                        // longer previous header.
                        Door.Write($"\u001b[30;1m{desc} view: {(idx + 1).ToString("D2")} of {sixelRadar.Count}, UTC TimeStamp: {dt} {dateLabel}       ");

                        // From the fifth frame on, unregistered users see the sixel evaluation
                        // notice instead of the frame.
                        if (idx > 3)
                        {
                            if (isRegistered)
                                result = DisplaySixelImage(sixelRadar[idx], frameRadar, frameBack, frameFore);
                            else
                                result = DisplayUnregisteredSixel();
                        }
                        else
                        {
                            // At the start of each pass, rows 21 and 22, where
                            // DisplayUnregisteredSixel writes its notice, are cleared so the
                            // notice from the previous pass does not stay over the first frames.
                            if (isRegistered == false && idx == 0)
                            {
                                Door.TextBackground(Door.Black);
                                Door.GotoXY(1, 21);
                                Door.ClrEol();
                                Door.GotoXY(1, 22);
                                Door.ClrEol();
                            }
                            result = DisplaySixelImage(sixelRadar[idx], frameRadar, frameBack, frameFore);
                        }
                        current++;

                        //Check for user defined slow connection delay
                        if (slowConnection)
                            Thread.Sleep(pauseTime + 500);
                        else
                            Thread.Sleep(500);

                        // E from a display call ends the viewer with true.
                        if (result == 'E')
                            return true;
                    }

                    // Short gap before the animation restarts from the first frame.
                    Thread.Sleep(50);
                } while (result == 'C');

                viewAgain = true;
            }
            else
            {
                viewAgain = false;
            }

            return viewAgain;
        }

        /// <summary>
        /// Fetches one 455 by 270 static basemap centred on the coordinates at mapZoom, then
        /// decodes each tile and blends it over a copy of that basemap, returning one sixel string
        /// per tile in tile order.
        /// </summary>
        private static async Task<List<string>> FillRainbowAiSixelRadarImages(HttpClient client, RainbowAiModel model, int mapZoom, double latitude, double longitude, int imageZoom, bool isBeta, string expireDate, string apiKey)
        {
            List<string> images = new List<string>();

            int totalCount = model.tile.Count;
            int index = 0;
            double progressPct = 0;
            char progressChar = '\u00FE';

            // Rows 1 and 2 are cleared so the loading text and any leftover messages do not mix
            // with the progress line.
            Door.GotoXY(1, 1);
            Door.ClrEol();
            Door.GotoXY(1, 1);
            Door.Write($"\u001b[37;1mLoading basemap...");
            Door.GotoXY(1, 2);
            Door.ClrEol();

            //Create background image only one time for reuse
            string backMap = FormattableString.Invariant($"https://maps.geoapify.com/v1/staticmap?style=osm-bright-smooth&width=455&height=270&center=lonlat:{longitude},{latitude}&zoom={mapZoom}&apiKey={apiKey}");
            // A failed basemap download throws out of this method, since there is no try block
            // around it.
            byte[] backBytes = await client.GetByteArrayAsync(backMap);
            using Image<Rgba32> background = Image.Load<Rgba32>(backBytes);

            //Generate blipmaps without background
            for (int idx = 0; idx < totalCount; idx++)
            {
                // Rounded percentage used only for the mark colour: at most 50 light green, above
                // 50 and below 80 yellow, 80 and over light red.
                progressPct = Math.Round(CalculatePercentageComplete(totalCount, idx + 1));

                string img = (idx + 1).ToString("D2");
                // The first tile writes the full caption; later tiles rewrite only the count from
                // column 24 and add one mark per tile on row 1.
                if (idx == 0)
                {
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[37;1mProcessing radar image {img} of {totalCount} \u001b[32;1m{progressChar}");
                }
                else
                {
                    Door.GotoXY(24, 1);
                    Door.Write($"\u001b[37;1m{img} of {totalCount}");

                    Door.GotoXY(idx + 32, 1);
                    if (progressPct <= 50)
                        Door.TextColor(Door.LightGreen);
                    if (progressPct > 50 && progressPct < 80)
                        Door.TextColor(Door.Yellow);
                    if (progressPct >= 80)
                        Door.TextColor(Door.LightRed);
                    Door.Write($"{progressChar}");
                }

                // Conversion failures become an empty string in the list, so the frame count
                // always equals the tile count.
                images.Add(await ConvertRainbowAiSixelImage(model.tile[index], background));
                index++;
            }

            return images;
        }

        /// <summary>
        /// Decodes one Base64 tile, draws it over a clone of the basemap at the top-left corner
        /// with 70 percent blend, then lowers the result to 72 DPI and encodes it as sixel text.
        /// </summary>
        public static async Task<string> ConvertRainbowAiSixelImage(string tile, Image<Rgba32> back)
        {
            string sixelText = string.Empty;

            try
            {
                // Decoding sits inside the try block, so a malformed tile produces an empty string
                // and a written message instead of an exception.
                byte[] tileBytes = Convert.FromBase64String(tile);

                // Cloning keeps the shared basemap unchanged for later tiles; both the clone and
                // the overlay are disposed at the end of the block.
                using (var background = back.Clone())
                using (var overlay = Image.Load<Rgba32>(tileBytes))
                {                    
                    // The overlay is placed at the origin with no scaling, so it lines up with the
                    // basemap only from the top-left corner.
                    int overlayX = 0;
                    int overlayY = 0;

                    background.Mutate(ctx =>
                    {
                        // Source-over composition with normal blending at 0.7 lets the basemap
                        // show through the radar colours, and transparent tile areas leave it
                        // untouched.
                        ctx.DrawImage(overlay, new Point(overlayX, overlayY), new GraphicsOptions
                        {
                            ColorBlendingMode = PixelColorBlendingMode.Normal,
                            AlphaCompositionMode = PixelAlphaCompositionMode.SrcOver,
                            Antialias = true,
                            AntialiasSubpixelDepth = 32,
                            BlendPercentage = 0.7f
                        });
                    });

                    // ReduceDpi is given 72 and ConvertToSixelNewer is given 1 as its second
                    // argument.
                    sixelText = ImageProcessing.ConvertToSixelNewer(ImageProcessing.ReduceDpi(background, 72), 1);
                }
            }
            catch (Exception ex)
            {
                // Errors are written at the current cursor position with WriteLn, and the empty
                // sixelText is returned.
                Door.WriteLn("An error occurred: " + ex.Message);
            }

            return sixelText;
        }

        /// <summary>
        /// The weather satellite - infrared imagery text viewer.
        /// </summary>
        /// <param name="client">HttpClient.<see cref="HttpClient"/></param>
        /// <param name="model">Wx weather model.<see cref="Wx"/></param>
        /// <param name="mapZoom">Map zoom level, 0-15.</param>
        /// <param name="latitude">Latitude of location</param>
        /// <param name="longitude">Longitude of location</param>
        /// <param name="city">City name of location</param>
        /// <param name="imageZoom">Zoom level for infrared images</param>
        /// <param name="desc">Radar display size</param>
        /// <param name="useBaseMap">Generate city names on basemap</param>
        /// <param name="limitBaseMap">Returns fewer adjacent cities</param>
        /// <param name="emailAddress">Email address for Nominatim</param>
        /// <param name="isBeta">Limit viewing for beta only</param>
        /// <param name="expireDate">Expire date for beta only</param>
        /// <param name="geocodeApi">Api used for reverse geocoding</param>
        /// <param name="apiKey">API key if not using OpenStreetMap</param>
        /// <param name="isRegistered">AI-WX registered</param>
        /// <param name="slowConnection">Is this a slow textmode connection</param>
        /// <param name="pauseTime">User defined delay pause for slow connections</param>
        /// <returns></returns>
        public static async Task<bool> ConvertInfrared(HttpClient client,
                                                       Wx model,
                                                       int mapZoom,
                                                       double latitude,
                                                       double longitude,
                                                       string city,
                                                       int imageZoom,
                                                       string desc,
                                                       bool useBaseMap,
                                                       bool limitBaseMap,
                                                       string emailAddress,
                                                       bool isBeta,
                                                       string expireDate,
                                                       string geocodeApi,
                                                       string apiKey,
                                                       bool isRegistered,
                                                       bool slowConnection,
                                                       int pauseTime)
        {
            // Infrared counterpart of ConvertRadar: frames come from the model's infrared list,
            // the legend shows cloud cover levels, and there is no past/nowcast split or FUTURE
            // tag.
            bool viewAgain = false;
            CityModel cityModel = new CityModel();
            List<List<string>> images = new List<List<string>>();

            // Place names are looked up before the infrared frames are fetched.
            if (useBaseMap)
                cityModel = await InitBaseMap(client, limitBaseMap, latitude, longitude, desc, city, emailAddress, geocodeApi, apiKey);

            // Unlike the radar fill, this fill never returns null; a failed frame is added as an
            // empty list and later shows nothing.
            images = await FillInfraredImages(client, model, mapZoom, latitude, longitude, imageZoom, isBeta, expireDate);

            bool radarChecked = false;
            // Only the first frame's cell count decides whether the viewer runs at all.
            if (images[0].Count > 0)
            {
                //Check if there are any displayable images in the list before displaying.
                for (int rcount = 0; rcount < images.Count; rcount++)
                {
                    for (int icount = 0; icount < images[rcount].Count; icount++)
                    {
                        // Activity test shared with the radar viewers: any non-null cell other
                        // than the plain black space string.
                        if (images[rcount][icount] != null && images[rcount][icount] != "\u001b[0;30m ")
                            radarChecked = true;
                    }
                }

                if (radarChecked == false)
                {
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.TextColor(Door.White);
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[33;1mAI-WX\u001b[37;1m did not detect any blips of activity on the radar.");

                    Door.TextColor(Door.Yellow);
                    Door.GotoXY(1, 3);
                    Door.Write($"Continue viewing blank radar screen? [Y/N]: ");
                    char? yesNo = Door.ReadKey();

                    // Only N or n stops here with false; every other key, including Y, continues
                    // to the animation.
                    switch (yesNo)
                    {
                        case 'N':
                        case 'n':
                            return false;
                    }
                }

                //Proceed with displaying images if found.
                char? choice = 'C';
                // Cleared once before the loop; frames are drawn over each other.
                Door.ClrScr();
                do
                {
                    for (int idx = 0; idx < images.Count(); idx++)
                    {
                        // Frame idx reads the infrared entry at the same index, so timestamps and
                        // frames stay in the order FillInfraredImages built them.
                        DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.satellite.infrared[idx].time);
                        string dt = utcDateTime.ToString("yyyy-MM-dd HH:mm:ss");

                        Door.GotoXY(1, 1);
                        Door.TextBackground(Door.Black);
                        Door.TextColor(Door.Green);
                        Door.Write($"\u001b[30;1mLIGHT CLOUD COVER  \u001b[37;1m|  \u001b[0m\u001b[37m MODERATE CLOUD COVER  \u001b[37;1m|  \u001b[37;1m DENSE CLOUD COVER");

                        Door.GotoXY(1, 2);
                        Door.TextBackground(Door.Black);
                        // Trailing spaces erase leftovers from a longer earlier header.
                        Door.Write($"\u001b[30;1m{desc} view: {(idx + 1).ToString("D2")} of {images.Count}, UTC TimeStamp: {dt}             ");

                        Door.GotoXY(1, 24);
                        Door.TextBackground(Door.Black);
                        // Rewritten every frame so a pause prompt's "(P)roceed" gives way to
                        // "(P)ause" again.
                        Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)ause  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit  ");
                        Door.GotoXY(66, 24);
                        Door.Write($"\u001b[30;1mAI-WX Weather");

                        // Put city name at center map.
                        Door.GotoXY(40, 12);
                        Door.TextBackground(Door.Black);
                        Door.Write($"\u001b[33;1m + {city} ");

                        // The fifth frame onward is replaced by the evaluation notice when the
                        // user is not registered.
                        if (idx > 3)
                        {
                            if (isRegistered)
                                choice = DisplayRadarImages(images[idx], city, cityModel.cityN, cityModel.cityS, cityModel.cityW, cityModel.cityE, cityModel.cityNW, cityModel.citySW, cityModel.cityNE, cityModel.citySE);
                            else
                                choice = DisplayUnregistered();
                        }
                        else
                        {
                            choice = DisplayRadarImages(images[idx], city, cityModel.cityN, cityModel.cityS, cityModel.cityW, cityModel.cityE, cityModel.cityNW, cityModel.citySW, cityModel.cityNE, cityModel.citySE);
                        }

                        //Check for user defined slow connection delay
                        if (slowConnection)
                            Thread.Sleep(pauseTime);
                        else
                            Thread.Sleep(200);

                        // E exits with true.
                        if (choice == 'E')
                            return true;
                    }

                    Thread.Sleep(400);
                } while (choice == 'C');

                viewAgain = true;
            }
            else
            {
                viewAgain = false;
            }

            return viewAgain;
        }

        /// <summary>
        /// The weather sixel radar viewer.
        /// </summary>
        /// <param name="client">HttpClient.<see cref="HttpClient"/></param>
        /// <param name="model">Wx weather model.<see cref="Wx"/></param>
        /// <param name="mapZoom">Map zoom level, 0-15.</param>
        /// <param name="latitude">Latitude of location</param>
        /// <param name="longitude">Longitude of location</param>
        /// <param name="city">City name of location</param>
        /// <param name="imageZoom">Zoom level for radar blipmaps</param>
        /// <param name="desc">Radar display size</param>
        /// <param name="useBaseMap">Generate city names on radar basemap</param>
        /// <param name="limitBaseMap">Returns fewer adjacent cities</param>
        /// <param name="emailAddress">Email address for Nominatim</param>
        /// <param name="isBeta">Limit viewing for beta only</param>
        /// <param name="expireDate">Expire date for beta only</param>
        /// <param name="apiKey">API key if not using OpenStreetMap</param>
        /// <param name="isRegistered">AI-WX registered</param>
        /// <param name="slowConnection">Is this a slow textmode connection</param>
        /// <param name="pauseTime">User defined delay pause for slow connections</param>
        /// <param name="frameRadar">Draw sixel radar frame</param>
        /// <param name="frameBack">Radar frame background color</param>
        /// <param name="frameFore">Radar frame foreground color</param>
        /// <returns></returns>
        public static async Task<bool> ConvertSixelRadar(HttpClient client, 
                                                         Wx model, 
                                                         int mapZoom, 
                                                         double latitude, 
                                                         double longitude, 
                                                         string city, 
                                                         int imageZoom, 
                                                         string desc, 
                                                         bool useBaseMap, 
                                                         bool limitBaseMap,
                                                         string emailAddress,
                                                         bool isBeta,
                                                         string expireDate,
                                                         string apiKey,
                                                         bool isRegistered,
                                                         bool slowConnection,
                                                         int pauseTime,
                                                         bool frameRadar,
                                                         int frameBack,
                                                         int frameFore)
        {
            // Sixel viewer for the past and nowcast radar frames: it checks the beta expiry,
            // builds all frames over one basemap, draws an optional border and the legend once,
            // then animates until E.
            bool viewAgain = false;
            List<string> sixelRadar = new List<string>();
            string dateLabel = string.Empty;

            // Indexes below this count are past frames; later ones are nowcast, matching
            // FillSixelRadarImages.
            int radarCount = model.radar.past.Count;

            // Expiry is judged from the first past frame's time before any download; when expired,
            // the door shuts down and the process exits.
            if (isBeta)
            {
                DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.radar.past[0].time);
                DateTime expireValue = DateTime.Parse(expireDate);
                if (utcDateTime > expireValue)
                {
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.GotoXY(1, 1);
                    Door.TextColor(Door.LightGreen);
                    Door.Write("This beta copy has expired.");
                    Door.ReadKey();
                    Door.Shutdown();
                    Environment.Exit(0);
                }
            }

            // All frames are built before the screen is cleared for viewing.
            sixelRadar = await FillSixelRadarImages(client, model, mapZoom, latitude, longitude, city, imageZoom, isBeta, expireDate, apiKey);

            // A null or empty frame list skips the animation and returns false.
            if (sixelRadar != null && sixelRadar.Count > 0)
            {
                //Create weather options banner
                char? result = 'C';
                Door.ClrScr();

                if (frameRadar)
                {
                    // Nested boxes frame the sixel area, with a two-letter tag at the top left and
                    // a single glyph at the bottom right.
                    Door.DrawBox(5, 3, 75, 23, frameFore, frameBack, CrtPanel.BorderStyle.Single);
                    Door.DrawBox(10, 4, 70, 22, frameFore, frameBack, CrtPanel.BorderStyle.Single);
                    Door.GotoXY(7, 4);
                    Door.TextBackground(frameBack);
                    Door.TextColor(frameFore);
                    Door.Write("WX");
                    Door.GotoXY(73, 22);
                    Door.TextBackground(frameBack);
                    char c = '\u00df';
                    Door.TextColor(Door.LightGreen);
                    Door.Write($"{c}");

                    // The row-24 strip in the frame background colour; DisplaySixelImage draws it
                    // again after each frame.
                    Door.TextBackground(Door.Black);
                    Door.TextColor(frameBack);
                    Door.GotoXY(28, 24);
                    Door.Write($"{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}");
                }

                // Legend and options are drawn once; later frames change only row 2, the sixel
                // area and row 24.
                Door.GotoXY(1, 1);
                Door.TextBackground(Door.Black);
                Door.TextColor(Door.Green);
                Door.Write($"\u001b[32;1mLT-RAIN \u001b[0m\u001b[32m RAIN \u001b[33;1m HV-RAIN \u001b[0m\u001b[31m SEVERE \u001b[0m\u001b[35m HAIL \u001b[30;1m | \u001b[35;1m ICE \u001b[31;1m MIX \u001b[37;1m LT-SNOW \u001b[36;1m SNOW \u001b[34;1m HV-SNOW");

                Door.GotoXY(1, 24);
                Door.TextBackground(Door.Black);
                Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)ause  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit  ");
                Door.GotoXY(66, 24);
                Door.Write($"\u001b[30;1mAI-WX Weather");

                int current = 0;

                do
                {
                    // Per-pass reset so each pass starts at past[0] with no FUTURE tag.
                    current = 0;
                    dateLabel = "";
                    for (int idx = 0; idx < sixelRadar.Count(); idx++)
                    {
                        DateTime utcDateTime;

                        // Same indexing as ConvertRadar: with 3 past and 2 nowcast frames, idx 0
                        // to 2 read past[0] to past[2], and idx 3 and 4 read nowcast[0] and
                        // nowcast[1] after current resets at the boundary.
                        if (idx < radarCount)
                        {
                            //Past model data
                            utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.radar.past[current].time);
                        }
                        else
                        {
                            //Nowcast or future
                            if (current == radarCount)
                            {
                                // The FUTURE tag is set at the first nowcast frame and stays for
                                // the rest of the pass.
                                current = 0;
                                dateLabel = "\u001b[34;1m FUTURE\u001b[30;1m";
                            }
                            utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.radar.nowcast[current].time);
                        }

                        string dt = utcDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        Door.GotoXY(1, 2);
                        Door.TextBackground(Door.Black);
                        // Trailing spaces clear a longer previous header.
                        Door.Write($"\u001b[30;1m{desc} view: {(idx + 1).ToString("D2")} of {sixelRadar.Count}, UTC TimeStamp: {dt} {dateLabel}       ");

                        // From the fifth frame on, unregistered users see the sixel notice.
                        if (idx > 3)
                        {
                            if (isRegistered)
                                result = DisplaySixelImage(sixelRadar[idx],  frameRadar,  frameBack,  frameFore);
                            else
                                result = DisplayUnregisteredSixel();
                        }
                        else
                        {
                            // Clears the two notice rows at the start of each pass so the previous
                            // pass's notice does not sit over the first four frames.
                            if (isRegistered == false && idx == 0)
                            {
                                Door.TextBackground(Door.Black);
                                Door.GotoXY(1, 21);
                                Door.ClrEol();
                                Door.GotoXY(1, 22);
                                Door.ClrEol();
                            }
                            result = DisplaySixelImage(sixelRadar[idx], frameRadar, frameBack, frameFore);
                        }
                        // Keeps the timestamp cursor in step with idx.
                        current++;

                        //Check for user defined slow connection delay
                        if (slowConnection)
                            Thread.Sleep(pauseTime + 500);
                        else
                            Thread.Sleep(500);

                        // E returns true straight away.
                        if (result == 'E')
                            return true;
                    }

                    // Short gap before the next pass.
                    Thread.Sleep(50);
                } while (result == 'C');

                viewAgain = true;
            }
            else
            { 
                viewAgain = false;
            }

            return viewAgain;
        }

        /// <summary>
        /// Displays a map selected from a list of supported sixel maps.
        /// </summary>
        /// <param name="client">HttpClient.<see cref="HttpClient"/></param>
        /// <param name="map">Single char representing one of the supported map radars</param>
        /// <returns>Bool for success/failure</returns>
        public static async Task<bool> ConvertSixelMap(HttpClient client, string map)
        {
            // GetSixelImage picks the URL for the map key and returns sixel text, or an empty
            // string when the download or conversion failed.
            string sixelImage = await GetSixelImage(client, map);
            // On failure, the error message written by RetrieveSixelImage stays on screen until a
            // key is pressed through More.
            if (string.IsNullOrEmpty(sixelImage))
            {
                Door.More();
                return false;
            }

            // Row 1 held the "Loading map..." text, so it is cleared before the sixel is drawn
            // from the top-left corner.
            Door.TextBackground(Door.Black);
            Door.GotoXY(1, 1);
            Door.ClrEol();
            Door.GotoXY(1, 1);
            Door.WriteSixel(sixelImage);

            return true;
        }

        /// <summary>
        /// The weather satellite - infrared imagery viewer.
        /// </summary>
        /// <param name="client">HttpClient.<see cref="HttpClient"/></param>
        /// <param name="model">Wx weather model.<see cref="Wx"/></param>
        /// <param name="mapZoom">Map zoom level, 0-15.</param>
        /// <param name="latitude">Latitude of location</param>
        /// <param name="longitude">Longitude of location</param>
        /// <param name="city">City name of location</param>
        /// <param name="imageZoom">Zoom level for radar blipmaps</param>
        /// <param name="desc">Radar display size</param>
        /// <param name="useBaseMap">Generate city names on radar basemap</param>
        /// <param name="limitBaseMap">Returns fewer adjacent cities</param>
        /// <param name="emailAddress">Email address for Nominatim</param>
        /// <param name="isBeta">Limit viewing for beta only</param>
        /// <param name="expireDate">Expire date for beta only</param>
        /// <param name="apiKey">API key if not using OpenStreetMap</param>
        /// <param name="isRegistered">AI-WX registered</param>
        /// <param name="slowConnection">Is this a slow textmode connection</param>
        /// <param name="pauseTime">User defined delay pause for slow connections</param>
        /// <param name="frameRadar">Draw sixel radar frame</param>
        /// <param name="frameBack">Radar frame background color</param>
        /// <param name="frameFore">Radar frame foreground color</param>
        /// <returns></returns>
        public static async Task<bool> ConvertSixelInfrared(HttpClient client,
                                                         Wx model,
                                                         int mapZoom,
                                                         double latitude,
                                                         double longitude,
                                                         string city,
                                                         int imageZoom,
                                                         string desc,
                                                         bool useBaseMap,
                                                         bool limitBaseMap,
                                                         string emailAddress,
                                                         bool isBeta,
                                                         string expireDate,
                                                         string apiKey,
                                                         bool isRegistered,
                                                         bool slowConnection,
                                                         int pauseTime,
                                                         bool frameRadar,
                                                         int frameBack,
                                                         int frameFore)
        {
            // Sixel infrared viewer: it builds all frames over one basemap and animates them with
            // the cloud-cover legend until E. Unlike the radar sixel viewers, it draws no optional
            // border, and it redraws the legend and options on every frame.
            bool viewAgain = false;
            List<string> sixelRadar = new List<string>();
            string dateLabel = string.Empty;

            // The expiry check reads the first past radar frame's time, not an infrared time, so
            // the model's radar.past list must hold at least one entry when isBeta is set.
            if (isBeta)
            {
                DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.radar.past[0].time);
                DateTime expireValue = DateTime.Parse(expireDate);
                if (utcDateTime > expireValue)
                {
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.GotoXY(1, 1);
                    Door.TextColor(Door.LightGreen);
                    Door.Write("This beta copy has expired.");
                    Door.ReadKey();
                    Door.Shutdown();
                    Environment.Exit(0);
                }
            }

            // Every infrared frame is fetched and converted before the screen is cleared.
            sixelRadar = await FillSixelInfraredImages(client, model, mapZoom, latitude, longitude, city, imageZoom, isBeta, expireDate, apiKey);     

            // An empty list skips the viewer and returns false.
            if (sixelRadar.Count > 0)
            {
                //Create weather options banner
                char? result = 'C';
                Door.ClrScr();

                do
                {
                    for (int i = 0; i < sixelRadar.Count(); i++)
                    {
                        // Frame i uses the infrared entry at the same index for its UTC timestamp.
                        DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.satellite.infrared[i].time);
                        string dt = utcDateTime.ToString("yyyy-MM-dd HH:mm:ss");

                        Door.GotoXY(1, 1);
                        Door.TextBackground(Door.Black);
                        Door.TextColor(Door.Green);
                        Door.Write($"\u001b[30;1mLIGHT CLOUD COVER  \u001b[37;1m|  \u001b[0m\u001b[37m MODERATE CLOUD COVER  \u001b[37;1m|  \u001b[37;1m DENSE CLOUD COVER");
                        Door.GotoXY(1, 2);
                        Door.TextBackground(Door.Black);
                        // Trailing spaces erase leftovers from a longer previous header.
                        Door.Write($"\u001b[30;1m{desc} view: {(i + 1).ToString("D2")} of {sixelRadar.Count}, UTC TimeStamp: {dt}             ");

                        Door.GotoXY(1, 24);
                        Door.TextBackground(Door.Black);
                        Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)ause  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit  ");
                        Door.GotoXY(66, 24);
                        Door.Write($"\u001b[30;1mAI-WX Weather");

                        // The fifth and later frames become the sixel notice for unregistered
                        // users.
                        if (i > 3)
                        {
                            if (isRegistered)
                                result = DisplaySixelImage(sixelRadar[i], frameRadar, frameBack, frameFore);
                            else
                                result = DisplayUnregisteredSixel();
                        }
                        else
                        {
                            // At the start of each pass, rows 21 and 22, where the unregistered
                            // notice sits, are cleared.
                            if (isRegistered == false && i == 0)
                            {
                                Door.TextBackground(Door.Black);
                                Door.GotoXY(1, 21);
                                Door.ClrEol();
                                Door.GotoXY(1, 22);
                                Door.ClrEol();
                            }
                            result = DisplaySixelImage(sixelRadar[i], frameRadar, frameBack, frameFore);
                        }

                        //Check for user defined slow connection delay
                        if (slowConnection)
                            Thread.Sleep(pauseTime + 500);
                        else
                            Thread.Sleep(500);

                        // E ends the viewer with true.
                        if (result == 'E')
                            return true;
                    }

                    Thread.Sleep(50);
                } while (result == 'C');

                viewAgain = true;
            }
            else
            { 
                viewAgain = false;
            }

            return viewAgain;
        }

        /// <summary>
        /// Shows the ANSI evaluation notice over the map centre and on row 16 in place of a frame,
        /// then polls once for a key without waiting. E or e returns 'E'. P or p shows a
        /// Proceed/Exit prompt and blocks until a key: E exits and any other key resumes. Every
        /// other case returns 'C'.
        /// </summary>
        public static char DisplayUnregistered()
        {
            // Options 
            Door.GotoXY(40, 12);
            Door.TextBackground(Door.Black);
            Door.Write($"\u001b[33;1m + UNREGISTERED EVALUATION COPY ");
            Door.GotoXY(11, 16);
            Door.TextBackground(Door.Black);
            Door.Write($"\u001b[37;1m If registered, you would see the rest of the animation loop. ");

            // Non-blocking check: with no key waiting, the notice stays up only for the caller's
            // frame delay.
            if (Door.KeyPressed())
            {
                char? choice = Door.ReadKey();
                switch (choice)
                {
                    case 'E':
                    case 'e':
                        return 'E';
                    case 'P':
                    case 'p':
                        Door.GotoXY(1, 24);
                        Door.TextBackground(Door.Black);
                        // The prompt replaces the options line until the caller redraws row 24 on
                        // the next frame.
                        Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)roceed  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit ");
                        Door.GotoXY(66, 24);
                        Door.Write($"\u001b[30;1mAI-WX Weather");

                        char? pauseChoice = Door.ReadKey();
                        switch (pauseChoice)
                        {
                            case 'E':
                            case 'e':
                                return 'E';
                        }

                        break;
                }
            }

            return 'C';
        }

        /// <summary>
        /// Sixel version of the evaluation notice, written on rows 21 and 22; the sixel viewers
        /// clear those rows at the start of each pass. Key handling matches DisplayUnregistered: E
        /// exits, P pauses until a key, anything else continues.
        /// </summary>
        public static char DisplayUnregisteredSixel()
        {
            // Options 
            Door.GotoXY(16, 21);
            Door.TextBackground(Door.Black);
            Door.Write($"\u001b[33;1m UNREGISTERED EVALUATION COPY ");
            Door.GotoXY(1, 22);
            Door.TextBackground(Door.Black);
            Door.Write($"\u001b[37;1m If registered, you would see the rest of the animation. ");

            // Polls once without blocking; with no key waiting, the animation carries on.
            if (Door.KeyPressed())
            {
                char? choice = Door.ReadKey();
                switch (choice)
                {
                    case 'E':
                    case 'e':
                        return 'E';
                    case 'P':
                    case 'p':
                        Door.GotoXY(1, 24);
                        Door.TextBackground(Door.Black);
                        Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)roceed  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit ");
                        Door.GotoXY(66, 24);
                        Door.Write($"\u001b[30;1mAI-WX Weather");

                        // Blocks until a key: E exits and any other key resumes the animation.
                        char? pauseChoice = Door.ReadKey();
                        switch (pauseChoice)
                        {
                            case 'E':
                            case 'e':
                                return 'E';
                        }

                        break;
                }
            }

            return 'C';
        }

        /// <summary>
        /// Builds the set of place names used to label the ANSI map: it computes points around the
        /// centre in four or eight compass directions and reverse-geocodes each point in the fixed
        /// order N, S, W, E, NW, SW, NE, SE, writing a progress counter on row 1.
        /// </summary>
        private static async Task<CityModel> InitBaseMap(HttpClient client,
                                                            bool limitBaseMap,
                                                            double latitude, 
                                                            double longitude, 
                                                            string desc,
                                                            string city,                                                     
                                                            string emailAddress,
                                                            string geocodeApi,
                                                            string apiKey)
        {
            CityModel cityModel = new CityModel();
            // Set only when the first lookup through the "B" service reports an error; after that,
            // every remaining lookup uses ReverseGeoCode instead.
            bool BigDataCloudError = false;

            int current = 1;
            // Progress total: 8 lookups normally, 4 when limitBaseMap drops the diagonal
            // directions.
            int totalBase = 8;
            if (limitBaseMap)
                totalBase = 4;

            ReverseGeocodeReturnModel reverseGeocode;

            //Display nearest locations around central coordinates
            int diameter = 10;
            if (desc == "Radar")
                diameter = 60;
            if (desc == "Zoom")
                diameter = 6;
            if (desc == "Wide")
                diameter = 180;

            // The diagonal points stay as fresh LatLonModel values when limitBaseMap is set; they
            // are then never geocoded, so those place names stay unset.
            LatLonModel latlonNW = new LatLonModel();
            LatLonModel latlonSW = new LatLonModel();
            LatLonModel latlonNE = new LatLonModel();
            LatLonModel latlonSE = new LatLonModel();

            // Each call gets the centre, the distance, a compass direction and the caller's city,
            // email address and key, and returns the point to look up for that direction.
            LatLonModel latlonN = GeoCalculator.CalculateNewCoordinates(latitude, longitude, diameter, "N", city, emailAddress, apiKey);
            LatLonModel latlonS = GeoCalculator.CalculateNewCoordinates(latitude, longitude, diameter, "S", city, emailAddress, apiKey);
            LatLonModel latlonW = GeoCalculator.CalculateNewCoordinates(latitude, longitude, diameter, "W", city, emailAddress, apiKey);
            LatLonModel latlonE = GeoCalculator.CalculateNewCoordinates(latitude, longitude, diameter, "E", city, emailAddress, apiKey);

            if (limitBaseMap == false)
            {
                latlonNW = GeoCalculator.CalculateNewCoordinates(latitude, longitude, diameter, "NW", city, emailAddress, apiKey);
                latlonSW = GeoCalculator.CalculateNewCoordinates(latitude, longitude, diameter, "SW", city, emailAddress, apiKey);
                latlonNE = GeoCalculator.CalculateNewCoordinates(latitude, longitude, diameter, "NE", city, emailAddress, apiKey);
                latlonSE = GeoCalculator.CalculateNewCoordinates(latitude, longitude, diameter, "SE", city, emailAddress, apiKey);
            }

            Door.GotoXY(1, 1);
            Door.ClrEol();
            Door.GotoXY(1, 1);
            Door.TextColor(Door.Yellow);
            Door.Write($"\u001b[37;1mGenerating area basemap {current} of {totalBase}  \u001b[31;1m{'ß'}");

            // The geocoder choice is "B", compared case-insensitively, for ReverseGeoCodeBigData;
            // any other value uses ReverseGeoCode.
            if (geocodeApi.Equals("B", StringComparison.InvariantCultureIgnoreCase))
            {
                reverseGeocode = await ApiHelper.ReverseGeoCodeBigData(client, latlonN);
                // Only this first lookup checks the Error flag; the later ones take Name as
                // returned.
                if (!reverseGeocode.Error)
                    cityModel.cityN = reverseGeocode.Name;
                else
                {
                    // The error message goes to row 2 so it stays visible under the row-1 progress
                    // line.
                    BigDataCloudError = true;
                    Door.GotoXY(1, 2);
                    Door.ClrEol();
                    Door.GotoXY(1, 2);
                    Door.TextColor(Door.LightRed);
                    Door.Write("BigDataCloud error: " + reverseGeocode.Message);
                }
            }
            else
            {
                reverseGeocode = await ApiHelper.ReverseGeoCode(client, latlonN);
                if (!reverseGeocode.Error)
                    cityModel.cityN = reverseGeocode.Name;
                else
                {
                    Door.GotoXY(1, 2);
                    Door.ClrEol();
                    Door.GotoXY(1, 2);
                    Door.TextColor(Door.LightRed);
                    Door.Write("OpenStreetMap error: " + reverseGeocode.Message);
                }

                // A 300 ms pause follows every ReverseGeoCode request, so eight lookups add about
                // 2.4 seconds; the "B" path has no such pause.
                Thread.Sleep(300);
            }

            // The counter moves on before the next caption is written, so it shows the lookup
            // about to run.
            current++;

            Door.GotoXY(1, 1);
            Door.Write($"\u001b[37;1mGenerating area basemap {current} of {totalBase}  \u001b[31;1m{'\u00de'}");
            // The second to eighth lookups repeat one pattern: the "B" service unless it failed on
            // the first lookup, otherwise ReverseGeoCode with the 300 ms pause.
            if (!BigDataCloudError && geocodeApi.Equals("B", StringComparison.InvariantCultureIgnoreCase))
            {
                reverseGeocode = await ApiHelper.ReverseGeoCodeBigData(client, latlonS);
                cityModel.cityS = reverseGeocode.Name;
            }
            else
            {
                reverseGeocode = await ApiHelper.ReverseGeoCode(client, latlonS);
                cityModel.cityS = reverseGeocode.Name;
                Thread.Sleep(300);
            }

            current++;

            Door.GotoXY(1, 1);
            Door.Write($"\u001b[37;1mGenerating area basemap {current} of {totalBase}  \u001b[33;1m{'\u00dc'}");
            if (!BigDataCloudError && geocodeApi.Equals("B", StringComparison.InvariantCultureIgnoreCase))
            {
                reverseGeocode = await ApiHelper.ReverseGeoCodeBigData(client, latlonW);
                cityModel.cityW = reverseGeocode.Name;
            }
            else
            {
                reverseGeocode = await ApiHelper.ReverseGeoCode(client, latlonW);
                cityModel.cityW = reverseGeocode.Name;
                Thread.Sleep(300);
            }
            
            
            current++;

            Door.GotoXY(1, 1);
            Door.Write($"\u001b[37;1mGenerating area basemap {current} of {totalBase}  \u001b[33;1m{'\u00dd'}");
            if (!BigDataCloudError && geocodeApi.Equals("B", StringComparison.InvariantCultureIgnoreCase))
            {
                reverseGeocode = await ApiHelper.ReverseGeoCodeBigData(client, latlonE);
                cityModel.cityE = reverseGeocode.Name;
            }
            else
            {
                reverseGeocode = await ApiHelper.ReverseGeoCode(client, latlonE);
                cityModel.cityE = reverseGeocode.Name;
                Thread.Sleep(300);
            }
            
            current++;

            // The four diagonal lookups run only when the full basemap was requested.
            if (limitBaseMap == false)
            {
                Door.GotoXY(1, 1);
                Door.Write($"\u001b[37;1mGenerating area basemap {current} of {totalBase}  \u001b[33;1m{'ß'}");
                if (!BigDataCloudError && geocodeApi.Equals("B", StringComparison.InvariantCultureIgnoreCase))
                {
                    reverseGeocode = await ApiHelper.ReverseGeoCodeBigData(client, latlonNW);
                    cityModel.cityNW = reverseGeocode.Name;
                }
                else
                {
                    reverseGeocode = await ApiHelper.ReverseGeoCode(client, latlonNW);
                    cityModel.cityNW = reverseGeocode.Name;
                    Thread.Sleep(300);
                }    

                current++;

                Door.GotoXY(1, 1);
                Door.Write($"\u001b[37;1mGenerating area basemap {current} of {totalBase}  \u001b[32;1m{'\u00de'}");
                if (!BigDataCloudError && geocodeApi.Equals("B", StringComparison.InvariantCultureIgnoreCase))
                {
                    reverseGeocode = await ApiHelper.ReverseGeoCodeBigData(client, latlonSW);
                    cityModel.citySW = reverseGeocode.Name;
                }
                else
                {
                    reverseGeocode = await ApiHelper.ReverseGeoCode(client, latlonSW);
                    cityModel.citySW = reverseGeocode.Name;
                    Thread.Sleep(300);
                }

                current++;

                Door.GotoXY(1, 1);
                Door.Write($"\u001b[37;1mGenerating area basemap {current} of {totalBase}  \u001b[32;1m{'\u00dc'}");
                if (!BigDataCloudError && geocodeApi.Equals("B", StringComparison.InvariantCultureIgnoreCase))
                {
                    reverseGeocode = await ApiHelper.ReverseGeoCodeBigData(client, latlonNE);
                    cityModel.cityNE = reverseGeocode.Name;
                }
                else
                {
                    reverseGeocode = await ApiHelper.ReverseGeoCode(client, latlonNE);
                    cityModel.cityNE = reverseGeocode.Name;
                    Thread.Sleep(300);
                }
                

                current++;

                Door.GotoXY(1, 1);
                Door.Write($"\u001b[37;1mGenerating area basemap {current} of {totalBase}  \u001b[32;1m{'\u00fe'}");
                if (!BigDataCloudError && geocodeApi.Equals("B", StringComparison.InvariantCultureIgnoreCase))
                {
                    reverseGeocode = await ApiHelper.ReverseGeoCodeBigData(client, latlonSE);
                    cityModel.citySE = reverseGeocode.Name;
                }
                else
                {
                    reverseGeocode = await ApiHelper.ReverseGeoCode(client, latlonSE);
                    cityModel.citySE = reverseGeocode.Name;
                    Thread.Sleep(300);
                }
                
                current++;
            }            

            // Names that were never looked up keep whatever a new CityModel holds;
            // DisplayRadarImages and MapCityNames skip null and empty names.
            return cityModel;
        }

        /// <summary>
        /// Fetches every past frame and then every nowcast frame as an image tile and converts each
        /// into ANSI cells. It returns null as soon as one frame comes back empty, so the caller
        /// can report a single error instead of showing a partial set.
        /// </summary>
        private static async Task<List<List<string>>> FillRadarImages(HttpClient client, 
                                                                      Wx model, 
                                                                      int mapZoom, 
                                                                      double latitude, 
                                                                      double longitude,
                                                                      int imageZoom,
                                                                      bool isBeta,
                                                                      string expireDate)
        {
            List<List<string>> images = new List<List<string>>();

            // This value fills the colour segment of each tile URL.
            string color = "256";
            int radarCount = model.radar.past.Count;
            // Past frames come first, then nowcast frames; with 6 past and 3 nowcast there are 9
            // frames, and the progress line reads "of 9".
            int totalCount = model.radar.past.Count + model.radar.nowcast.Count;
            // Index into whichever list the frame comes from; it resets to zero when the loop
            // reaches the first nowcast frame.
            int index = 0;
            string currentUrl;
            double progressPct = 0;
            char progressChar = '\u00FE';

            for (int idx = 0; idx < totalCount; idx++)
            {
                // Rounded percentage for the mark colour: 50 or below light green, above 50 and
                // below 80 yellow, 80 and up light red.
                progressPct = Math.Round(CalculatePercentageComplete(totalCount, idx + 1));

                string img = (idx + 1).ToString("D2");
                // The first frame writes the caption with its mark at column 33, just after "NN of
                // NN " when both counts have two digits. Later frames rewrite the count from
                // column 24 and put their mark at idx plus 33, one column further right each time.
                if (idx == 0)
                {
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[37;1mProcessing radar image {img} of {totalCount} \u001b[32;1m{progressChar}");
                }
                else
                {
                    Door.GotoXY(24, 1);
                    Door.Write($"\u001b[37;1m{img} of {totalCount}");

                    Door.GotoXY(idx + 33, 1);
                    if (progressPct <= 50)
                        Door.TextColor(Door.LightGreen);
                    if (progressPct > 50 && progressPct < 80)
                        Door.TextColor(Door.Yellow);
                    if (progressPct >= 80)
                        Door.TextColor(Door.LightRed);
                    Door.Write($"{progressChar}");
                }


                if (idx < radarCount)
                {
                    // The tile path is built as host + frame path / colour / zoom / lat / lon,
                    // followed by a fixed size and options segment. Latitude and longitude are
                    // formatted with the invariant culture.
                    currentUrl = FormattableString.Invariant($"{model.host}{model.radar.past[index].path}/{color}/{mapZoom}/{latitude}/{longitude}/4/1_1.png");
                }
                else
                {
                    // At the first nowcast frame, index equals radarCount and is reset, so nowcast
                    // entries are read from their start.
                    if (index == radarCount)
                        index = 0;
                    currentUrl = FormattableString.Invariant($"{model.host}{model.radar.nowcast[index].path}/{color}/{mapZoom}/{latitude}/{longitude}/4/1_1.png");
                }

                //Create image and add.
                
                List<string>? image = await ConvertImage(client, currentUrl, imageZoom);

                // ConvertImage returns an empty list after any download or conversion error; that
                // ends the fill with null, leaving ConvertImage's message on row 3.
                if (image != null)
                {
                    if (image.Count() == 0)
                        return null;
                }

                images.Add(image);

                //Check if beta has expired.
                if (isBeta)
                {
                    DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.radar.past[0].time);
                    DateTime expireValue = DateTime.Parse(expireDate);                    
                    if (utcDateTime > expireValue)
                    {
                        Door.GotoXY(1, 1);
                        Door.ClrEol();
                        Door.GotoXY(1, 1);
                        Door.TextColor(Door.LightGreen);
                        Door.Write("This beta copy has expired.");
                        Door.ReadKey();
                        Door.Shutdown();
                        // After the notice and a key press, the door is shut down and the process
                        // ends with code 0.
                        Environment.Exit(0);
                    }
                }

                // index advances with idx, apart from the reset at the nowcast boundary.
                index++;
            }

            return images;
        }

        /// <summary>
        /// Fetches each infrared frame listed in the model and converts it into ANSI cells, with
        /// the same row-1 progress display as the radar fill. A failed frame is added as an empty
        /// list rather than ending the fill.
        /// </summary>
        private static async Task<List<List<string>>> FillInfraredImages(HttpClient client,
                                                                      Wx model,
                                                                      int mapZoom,
                                                                      double latitude,
                                                                      double longitude,
                                                                      int imageZoom,
                                                                      bool isBeta,
                                                                      string expireDate)
        {
            List<List<string>> images = new List<List<string>>();

            string color = "256";
            string currentUrl;
            double progressPct = 0;
            char progressChar = '\u00FE';

            // Frame order follows the infrared list, which is the order ConvertInfrared reads its
            // timestamps in.
            for (int i = 0; i < model.satellite.infrared.Count; i++)
            {
                // Rounded percentage used only to choose the progress colour.
                progressPct = Math.Round(CalculatePercentageComplete(model.satellite.infrared.Count, i + 1));

                string img = (i + 1).ToString("D2");
                // The infrared caption is longer than the radar one, so the count is rewritten
                // from column 27 rather than 24.
                if (i == 0)
                {
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[37;1mProcessing infrared image {img} of {model.satellite.infrared.Count}\u001b[32;1m  {progressChar}");
                }
                else
                {
                    Door.GotoXY(27, 1);
                    Door.Write($"\u001b[37;1m{img} of {model.satellite.infrared.Count}");

                    // Progress marks start at column 38 for the second frame, because the infrared
                    // caption is three characters longer and puts two spaces before the first mark.
                    Door.GotoXY(i + 37, 1);
                    if (progressPct <= 50)
                        Door.TextColor(Door.LightGreen);
                    if (progressPct > 50 && progressPct < 80)
                        Door.TextColor(Door.Yellow);
                    if (progressPct >= 80)
                        Door.TextColor(Door.LightRed);
                    Door.Write($"{progressChar}");
                }

                // The tile URL uses the same colour segment as the radar fill and a different
                // fixed tail, with coordinates in invariant formatting.
                currentUrl = FormattableString.Invariant($"{model.host}{model.satellite.infrared[i].path}/{color}/{mapZoom}/{latitude}/{longitude}/0/0_0.png");

                //Create image and add.
                images.Add(await ConvertImage(client, currentUrl, imageZoom));

                //Check if beta has expired.
                if (isBeta)
                {
                    DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(model.satellite.infrared[0].time);
                    DateTime expireValue = DateTime.Parse(expireDate);
                    if (utcDateTime > expireValue)
                    {
                        Door.GotoXY(1, 1);
                        Door.ClrEol();
                        Door.GotoXY(1, 1);
                        Door.TextColor(Door.LightGreen);
                        Door.Write("This beta copy has expired.");
                        Door.ReadKey();
                        Door.Shutdown();
                        Environment.Exit(0);
                    }
                }
            }

            return images;
        }

        /// <summary>
        /// Writes one ANSI frame row by row from screen row 3, polling the keyboard after each row
        /// and overlaying place-name labels and the centre marker at fixed rows. Returns 'E' when
        /// the user exits and 'C' otherwise.
        /// </summary>
        public static char DisplayRadarImages(List<string> image, 
                                              string city, 
                                              string cityN, 
                                              string cityS, 
                                              string cityW, 
                                              string cityE, 
                                              string cityNW, 
                                              string citySW, 
                                              string cityNE, 
                                              string citySE)
        {
            // Screen rows start at 3, below the legend (row 1) and the header (row 2).
            int row = 3;
            int col = 1;
            StringBuilder sb = new StringBuilder();
            // The cell list is read in groups of 80. When col reaches 80, that cell is not
            // appended; the 79 cells gathered so far are written as one screen row and the buffer
            // starts over.
            for (int i = 0; i < image.Count(); i++)
            {
                if (col < 80)
                {
                    sb.Append(image[i]);
                }

                if (col == 80)
                {
                    // Only rows 3 to 23 are written, at most 21 rows, which keeps row 24 free for
                    // the options line; cells past that are still walked but not written.
                    if (row < 24)
                    {
                        Door.GotoXY(1, row);
                        Door.Write($"{sb.ToString()}");
                        // Checking for a key after each row lets E or P take effect in the middle
                        // of a frame.
                        if (Door.KeyPressed())
                        {
                            // E or e exits straight away. P or p shows the Proceed/Exit prompt and
                            // blocks: E exits and any other key carries on drawing. Any other key
                            // is consumed and ignored.
                            char? result = Door.ReadKey();
                            switch (result)
                            {
                                case 'E':
                                case 'e':
                                    return 'E';
                                case 'P':
                                case 'p':

                                    // Options 
                                    Door.GotoXY(1, 24);
                                    Door.TextBackground(Door.Black);
                                    Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)roceed  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit ");
                                    Door.GotoXY(66, 24);
                                    Door.Write($"\u001b[30;1mAI-WX Weather");

                                    char? pauseChoice = Door.ReadKey();
                                    switch (pauseChoice)
                                    {
                                        case 'E':
                                        case 'e':
                                            return 'E';
                                    }

                                    break;
                            }
                        }
                    }

                    // Each label is drawn just after its row is written, so it sits on top of the
                    // map cells. A name that is null or equal to the centre city is skipped.
                    if (row == 5 && cityN != null && cityN != city)
                        MapCityNames("N", cityN, cityS, cityW, cityE, cityNW, citySW, cityNE, citySE);
                    // Both northern diagonals share row 7, one on the left and one on the right.
                    if (row == 7)
                    {
                        if (cityNW != null && cityNW != city)
                            MapCityNames("NW", cityN, cityS, cityW, cityE, cityNW, citySW, cityNE, citySE);
                        if (cityNE != null && cityNE != city)
                            MapCityNames("NE", cityN, cityS, cityW, cityE, cityNW, citySW, cityNE, citySE);
                    }
                    if (row == 11 && cityW != null && cityW != city)
                        MapCityNames("W", cityN, cityS, cityW, cityE, cityNW, citySW, cityNE, citySE);
                    if (row == 13 && cityE != null && cityE != city)
                        MapCityNames("E", cityN, cityS, cityW, cityE, cityNW, citySW, cityNE, citySE);
                    if (row == 17 && citySW != null && citySW != city)
                        MapCityNames("SW", cityN, cityS, cityW, cityE, cityNW, citySW, cityNE, citySE);
                    if (row == 18 && citySE != null && citySE != city)
                        MapCityNames("SE", cityN, cityS, cityW, cityE, cityNW, citySW, cityNE, citySE);
                    if (row == 21 && cityS != null && cityS != city)
                        MapCityNames("S", cityN, cityS, cityW, cityE, cityNW, citySW, cityNE, citySE);

                    // The centre marker is redrawn after row 12 because writing that row erased
                    // the one the caller placed at column 40. The city name is cut to 38
                    // characters first.
                    if (row == 12)
                    {
                        if (city.Length > 38)
                            city = city.Substring(0, 38);
                        Door.GotoXY(40, 12);
                        Door.TextBackground(Door.Black);
                        Door.Write($"\u001b[33;1m + {city} ");
                    }


                    col = 1;
                    row++;

                    sb.Clear();
                }
                else
                {
                    // col counts 1 to 80 inside each group of 80 cells.
                    col++;
                }
            }

            // Returned when the frame finished without an exit key, including after a pause that
            // was resumed.
            return 'C';
        }

        /// <summary>
        /// Percentage of steps done as a double. For example, step 3 of 12 gives 25.0; callers
        /// round it and use it only for the progress colour.
        /// </summary>
        private static double CalculatePercentageComplete(int totalSteps, int step)
        {
            return ((double)step / totalSteps) * 100.0;
        }

        /// <summary>
        /// Draws one place-name label in dark grey at a fixed screen position chosen by direction.
        /// The other names passed in are ignored. Names are cut to 30 characters for labels near
        /// the left or middle and to 18 for those starting at columns 60 or 64.
        /// </summary>
        public static void MapCityNames(string direction, 
                                        string cityN, 
                                        string cityS, 
                                        string cityW, 
                                        string cityE, 
                                        string cityNW, 
                                        string citySW, 
                                        string cityNE, 
                                        string citySE)
        {
                // A direction string with no matching case draws nothing.
                switch (direction)
                {
                    case "N":
                        // Empty and null names are skipped, so directions that were never geocoded
                        // leave the map bare.
                        if (!string.IsNullOrEmpty(cityN))
                        {
                            if (cityN.Length > 30)
                                cityN = cityN.Substring(0, 30);
                            Door.GotoXY(30, 5);
                            Door.TextBackground(Door.Black);
                            Door.Write($"\u001b[30;1m {cityN} ");
                        }
                        break;
                    case "S":
                        if (!string.IsNullOrEmpty(cityS))
                        {
                            if (cityS.Length > 30)
                                cityS = cityS.Substring(0, 30);
                            Door.GotoXY(30, 21);
                            Door.TextBackground(Door.Black);
                            Door.Write($"\u001b[30;1m {cityS} ");
                        }
                        break;
                    case "W":
                        if (!string.IsNullOrEmpty(cityW))
                        {
                            if (cityW.Length > 30)
                                cityW = cityW.Substring(0, 30);
                            Door.GotoXY(4, 11);
                            Door.TextBackground(Door.Black);
                            Door.Write($"\u001b[30;1m {cityW} ");
                        }
                        break;
                    case "E":
                        if (!string.IsNullOrEmpty(cityE))
                        {
                            // Labels on the right side get the shorter 18-character limit.
                            if (cityE.Length > 18)
                                cityE = cityE.Substring(0, 18);
                            Door.GotoXY(64, 13);
                            Door.TextBackground(Door.Black);
                            Door.Write($"\u001b[30;1m {cityE} ");                        
                        }
                        break;
                    case "NW":
                        if (!string.IsNullOrEmpty(cityNW))
                        {
                            if (cityNW.Length > 30)
                                cityNW = cityNW.Substring(0, 30);
                            Door.GotoXY(6, 7);
                            Door.TextBackground(Door.Black);
                            Door.Write($"\u001b[30;1m {cityNW} ");                            
                        }
                        break;
                    case "NE":
                        if (!string.IsNullOrEmpty(cityNE))
                        {
                            if (cityNE.Length > 18)
                                cityNE = cityNE.Substring(0, 18);
                            Door.GotoXY(60, 7);
                            Door.TextBackground(Door.Black);
                            Door.Write($"\u001b[30;1m {cityNE} ");                        
                        }
                        break;
                    case "SW":
                        if (!string.IsNullOrEmpty(citySW))
                        {
                            if (citySW.Length > 30)
                                citySW = citySW.Substring(0, 30);
                            Door.GotoXY(6, 17);
                            Door.TextBackground(Door.Black);
                            Door.Write($"\u001b[30;1m {citySW} ");                            
                        }
                        break;
                    case "SE":
                        if (!string.IsNullOrEmpty(citySE))
                        {
                            if (citySE.Length > 18)
                                citySE = citySE.Substring(0, 18);
                            Door.GotoXY(60, 18);
                            Door.TextBackground(Door.Black);
                            Door.Write($"\u001b[30;1m {citySE} ");                            
                        }
                        break;
                }
            
        }

        /// <summary>
        /// Downloads one image and turns it into a list of ANSI cell strings for
        /// DisplayRadarImages. On any failure it writes the error on row 3 and returns whatever
        /// cells it had built, which is none when the download or decoding failed. Callers treat an
        /// empty list as a failed frame.
        /// </summary>
        public static async Task<List<string>> ConvertImage(HttpClient client, string imageUrl, int zoom)
        {
            List<string> image = new();

            try
            {
                // Zoom maps to a scale factor: 0 to 0.5, 1 to 1, 2 to 2, 3 to 2.25, 4 to 2.5, 5 to
                // 3, 6 to 4. Any other level, 7 included, keeps the 2.5 default.
                float zoomFactor = 2.5f;
                if (zoom == 0)
                    zoomFactor = 0.5f;
                if (zoom == 1)
                    zoomFactor = 1f;
                if (zoom == 2)
                    zoomFactor = 2f;
                if (zoom == 3)
                    zoomFactor = 2.25f;
                if (zoom == 4)
                    zoomFactor = 2.5f;
                if (zoom == 5)
                    zoomFactor = 3f;
                if (zoom == 6)
                    zoomFactor = 4f;

                // GetByteArrayAsync throws on a failed request or a non-success status; the catch
                // below turns that into an empty frame.
                byte[] imageBytes = await client.GetByteArrayAsync(imageUrl);

                // ReduceImageSize is given 20 and its result is converted at the chosen scale into
                // an array of ANSI cells, one per character position.
                ImageProcessing.ANSI[] imgANSIArray = ImageProcessing.LoadImage(ImageProcessing.ReduceImageSize(imageBytes,20), zoomFactor);

                for (int idx = 0; idx < imgANSIArray.Length; idx++)
                {
                    image.Add(imgANSIArray[idx].ToString());
                }
            }

            catch (Exception ex)
            {
                // Row 3 is used for the message so it appears under the progress line while the
                // fill continues.
                Door.GotoXY(1, 3);
                Door.TextColor(Door.LightRed);
                Door.Write("ConvertImage() error: " + ex.Message);
            }

            return image;
        }

        /// <summary>
        /// Maps a single-character key to the URL of a fixed weather map image, shows "Loading
        /// map..." on row 1, and hands the URL and key to RetrieveSixelImage, which also uses the
        /// key to pick the conversion factor.
        /// </summary>
        private static async Task<string> GetSixelImage(HttpClient client, string map)
        {
            //Get the correct image and zoom level
            Door.GotoXY(1, 1);
            Door.ClrEol();
            Door.GotoXY(1, 1);
            Door.Write($"\u001b[37;1mLoading map...");

            Door.GotoXY(1, 2);
            string imageUrl = "";
            // Keys are case-sensitive. A key with no case leaves imageUrl empty; the request is
            // still made, and any exception it raises ends in RetrieveSixelImage's catch, so the
            // caller gets an empty string.
            switch (map)
            {
                case "B": //no zoom
                    imageUrl = "https://www.wpc.ncep.noaa.gov/noaa/noaad1.gif";
                    break;
                case "G": //no zoom
                    imageUrl = "https://graphical.weather.gov/images/conus/MaxT1_conus.png";
                    break;
                case "H":
                    imageUrl = "https://graphical.weather.gov/images/conus/PoP121_conus.png";
                    break;
                case "J":
                    imageUrl = "https://graphical.weather.gov/images/conus/Wx1_conus.png";
                    break;
                case "K":  //no zoom                    
                    imageUrl = "https://www.ssec.wisc.edu/data/us_comp/image0.jpg";
                    break;
                case "N":  //no zoom                    
                    imageUrl = "https://www.ssec.wisc.edu/localweather/us_radar_sat_wx_comp/latest.gif";
                    break;
                case "O": //no zoom                    
                    imageUrl = "https://www.ssec.wisc.edu/data/comp/latest_cmoll.gif";
                    break;
                case "R": //no zoom                    
                    imageUrl = "https://www.ssec.wisc.edu/data/sst/latest_sst.gif";
                    break;
                case "I":
                    imageUrl = "https://s.w-x.co/staticmaps/acttemp_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "M":
                    imageUrl = "https://s.w-x.co/staticmaps/us_radar_plus_usen_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "D":
                    imageUrl = "https://s.w-x.co/staticmaps/24h_temp_chg_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "5":
                    imageUrl = "https://s.w-x.co/staticmaps/WEB_Current_Weather_Map_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "6":
                    imageUrl = "https://s.w-x.co/staticmaps/us_wind_cur_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "7":
                    imageUrl = "https://s.w-x.co/staticmaps/WEB_24hour_Precip_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "8":
                    imageUrl = "https://s.w-x.co/staticmaps/severe_us_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "9":
                    imageUrl = "https://s.w-x.co/staticmaps/trvlthun_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "@":
                    imageUrl = "https://s.w-x.co/staticmaps/ussat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "#":
                    imageUrl = "https://s.w-x.co/staticmaps/asiasat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "$":
                    imageUrl = "https://s.w-x.co/staticmaps/mexsat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "%":
                    imageUrl = "https://s.w-x.co/staticmaps/caribsat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "^":
                    imageUrl = "https://s.w-x.co/staticmaps/europe_sat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "&":
                    imageUrl = "https://s.w-x.co/staticmaps/sasat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "*":
                    imageUrl = "https://s.w-x.co/staticmaps/euro-africasat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "[":
                    imageUrl = "https://s.w-x.co/staticmaps/aussiesat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "]":
                    imageUrl = "https://s.w-x.co/staticmaps/atl_oce_sat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "~":
                    imageUrl = "https://s.w-x.co/staticmaps/pac_oce_sat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "U": //8day high map                                        
                    imageUrl = "https://s.w-x.co/staticmaps/us_wxhi1_1280x720.jpg?format=auto&optimize=medium&width=828";
                    break;
                case "Y": //8day low map                    
                    imageUrl = "https://s.w-x.co/staticmaps/us_wxlo1_1280x720.jpg?format=auto&optimize=medium&width=828";
                    break;
                case "?": //48 hour rain/snow map                    
                    imageUrl = "https://s.w-x.co/staticmaps/WEB_48hour_rain_snow_1280x720.jpg?format=auto&optimize=medium&width=828";
                    break;
                case "=": //dew point map           
                    imageUrl = "https://s.w-x.co/staticmaps/actdew_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case "<": //wind chill map                   
                    imageUrl = "https://s.w-x.co/staticmaps/actchill_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
                case ">": //heat map                    
                    imageUrl = "https://s.w-x.co/staticmaps/actheat_1280x720.jpg?crop=16:9&width=800&format=pjpg&auto=webp&quality=60";
                    break;
            }

            // The key is passed on as well, because RetrieveSixelImage picks the conversion factor
            // from it.
            return await RetrieveSixelImage(client, imageUrl, map);
        }

        /// <summary>
        /// Fetches one 512 by 300 static basemap centred on the coordinates, then builds a sixel
        /// string for each past frame followed by each nowcast frame through
        /// ImageProcessing.ConvertSixelImage, passing the shared basemap to every call.
        /// </summary>
        private static async Task<List<string>> FillSixelRadarImages(HttpClient client, 
                                                                     Wx model, 
                                                                     int mapZoom, 
                                                                     double latitude, 
                                                                     double longitude, 
                                                                     string city, 
                                                                     int imageZoom, 
                                                                     bool isBeta,
                                                                     string expireDate,
                                                                     string apiKey)
        {
            List<string> images = new List<string>();

            string color = "512";          //Enhanced Reflectivity image that represents areas with minimal, light, moderate, and heavy amounts of precipitation, the locations of tornadoes, hail, and squall lines and other intense features that make up a severe thunderstorm. 
            int radarCount = model.radar.past.Count;
            // With 6 past and 3 nowcast frames, 9 sixel strings are built and the progress line
            // reads "of 9".
            int totalCount = model.radar.past.Count + model.radar.nowcast.Count;
            int index = 0;
            string currentUrl;
            double progressPct = 0;
            char progressChar = '\u00FE';

            // Row 1 is cleared so the basemap loading text does not mix with earlier output.
            Door.GotoXY(1, 1);
            Door.ClrEol();
            Door.GotoXY(1, 1);
            Door.Write($"\u001b[37;1mLoading basemap...");

            //Create background image only one time for reuse
            string backMap = FormattableString.Invariant($"https://maps.geoapify.com/v1/staticmap?style=osm-bright-smooth&width=512&height=300&center=lonlat:{longitude},{latitude}&zoom={mapZoom}&apiKey={apiKey}");
            // A failed basemap request throws out of this method, since nothing here catches it.
            byte[] backBytes = await client.GetByteArrayAsync(backMap);
            using Image<Rgba32> background = Image.Load<Rgba32>(backBytes);

            //Generate blipmaps without background
            for (int idx = 0; idx < totalCount; idx++)
            {
                // Rounded percentage that only picks the mark colour.
                progressPct = Math.Round(CalculatePercentageComplete(totalCount, idx + 1));

                string img = (idx + 1).ToString("D2");
                // First frame writes the full caption with its mark at column 33; later frames
                // rewrite the count from column 24 and place marks at idx plus 33.
                if (idx == 0)
                {
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[37;1mProcessing radar image {img} of {totalCount} \u001b[32;1m{progressChar}");
                }
                else
                {
                    Door.GotoXY(24, 1);
                    Door.Write($"\u001b[37;1m{img} of {totalCount}");

                    Door.GotoXY(idx + 33, 1);
                    if (progressPct <= 50)
                        Door.TextColor(Door.LightGreen);
                    if (progressPct > 50 && progressPct < 80)
                        Door.TextColor(Door.Yellow);
                    if (progressPct >= 80)
                        Door.TextColor(Door.LightRed);
                    Door.Write($"{progressChar}");
                }

                if (idx < radarCount)
                {
                    currentUrl = FormattableString.Invariant($"{model.host}{model.radar.past[index].path}/{color}/{imageZoom}/{latitude}/{longitude}/4/1_1.png");
                }
                else
                {
                    // Resets at the first nowcast frame so nowcast entries are read from the
                    // start, keeping the frame order the viewer's timestamps expect.
                    if (index == radarCount)
                        index = 0;
                    currentUrl = FormattableString.Invariant($"{model.host}{model.radar.nowcast[index].path}/{color}/{imageZoom}/{latitude}/{longitude}/4/1_1.png");
                }

                images.Add(await ImageProcessing.ConvertSixelImage(client, currentUrl, city, imageZoom, latitude, longitude, background));
                // index follows idx, apart from the reset at the nowcast boundary.
                index++;
            }

            return images;
        }

        /// <summary>
        /// Infrared counterpart of FillSixelRadarImages: one 512 by 300 basemap, then one sixel
        /// string per infrared frame in list order, built by ImageProcessing.ConvertSixelImage over
        /// that basemap.
        /// </summary>
        private static async Task<List<string>> FillSixelInfraredImages(HttpClient client, 
                                                                      Wx model, 
                                                                      int mapZoom, 
                                                                      double latitude, 
                                                                      double longitude, 
                                                                      string city, 
                                                                      int imageZoom, 
                                                                      bool isBeta,
                                                                      string expireDate,
                                                                      string apiKey)
        {
            List<string> images = new List<string>();

            string color = "512";          //Enhanced Reflectivity image that represents areas with minimal, light, moderate, and heavy amounts of precipitation, the locations of tornadoes, hail, and squall lines and other intense features that make up a severe thunderstorm. 
            // One frame per infrared entry; ConvertSixelInfrared reads timestamps from the same
            // list by index.
            int totalCount = model.satellite.infrared.Count;
            int index = 0;
            string currentUrl;
            double progressPct = 0;
            char progressChar = '\u00FE';

            Door.GotoXY(1, 1);
            Door.ClrEol();
            Door.GotoXY(1, 1);
            Door.Write($"\u001b[37;1mLoading basemap...");

            //Create background image only one time for reuse
            string backMap = FormattableString.Invariant($"https://maps.geoapify.com/v1/staticmap?style=osm-bright-smooth&width=512&height=300&center=lonlat:{longitude},{latitude}&zoom={mapZoom}&apiKey={apiKey}");
            // Basemap download errors are not caught here and end the method with an exception.
            byte[] backBytes = await client.GetByteArrayAsync(backMap);
            using Image<Rgba32> background = Image.Load<Rgba32>(backBytes);

            //Generate blipmaps without background
            for (int idx = 0; idx < totalCount; idx++)
            {
                // Rounded percentage for the mark colour only.
                progressPct = Math.Round(CalculatePercentageComplete(totalCount, idx + 1));

                string img = (idx + 1).ToString("D2");
                // The infrared caption is three characters longer than the radar one, so the count
                // is rewritten from column 27, the first mark sits at column 36 and later marks at
                // idx plus 36.
                if (idx == 0)
                {
                    Door.GotoXY(1, 1);
                    Door.ClrEol();
                    Door.GotoXY(1, 1);
                    Door.Write($"\u001b[37;1mProcessing infrared image {img} of {totalCount} \u001b[32;1m{progressChar}");
                }
                else
                {
                    Door.GotoXY(27, 1);
                    Door.Write($"\u001b[37;1m{img} of {totalCount}");

                    Door.GotoXY(idx + 36, 1);
                    if (progressPct <= 50)
                        Door.TextColor(Door.LightGreen);
                    if (progressPct > 50 && progressPct < 80)
                        Door.TextColor(Door.Yellow);
                    if (progressPct >= 80)
                        Door.TextColor(Door.LightRed);
                    Door.Write($"{progressChar}");
                }

                // The tile URL uses imageZoom and the model's infrared path at this index, with
                // coordinates in invariant formatting.
                currentUrl = FormattableString.Invariant($"{model.host}{model.satellite.infrared[index].path}/{color}/{imageZoom}/{latitude}/{longitude}/0/0_0.png");

                images.Add(await ImageProcessing.ConvertSixelImage(client, currentUrl, city, imageZoom, latitude, longitude, background));
                index++;
            }

            return images;
        }

        /// <summary>
        /// Shows one sixel frame at column 12, row 5, then restores the options line and the
        /// optional border strip on row 24. The keyboard is polled before and after drawing, so a
        /// key pressed while a large sixel is being sent is still seen. Returns 'E' on exit and 'C'
        /// otherwise.
        /// </summary>
        private static char DisplaySixelImage(string image, bool frameRadar, int frameBack, int frameFore)
        {     
            // Polling before drawing lets the user exit or pause without waiting for this frame to
            // be sent.
            if (Door.KeyPressed())
            {
                char? result = Door.ReadKey();
                switch (result)
                {
                    case 'E':
                    case 'e':
                        return 'E';
                    case 'P':
                    case 'p':

                        // Options 
                        Door.GotoXY(1, 24);
                        Door.TextBackground(Door.Black);
                        // Pause prompt: it replaces the options line and blocks; E exits and any
                        // other key resumes and draws the frame.
                        Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)roceed  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit ");
                        Door.GotoXY(66, 24);
                        Door.Write($"\u001b[30;1mAI-WX Weather");

                        char? pauseChoice = Door.ReadKey();
                        switch (pauseChoice)
                        {
                            case 'E':
                            case 'e':
                                return 'E';
                        }

                        break;
                }
            }

            Door.GotoXY(12, 5);
            // The sixel goes to row 5, inside the optional border the viewers draw from row 3.
            Door.WriteSixel(image);

            // Row 24 is rewritten after every frame, which puts "(P)ause" back after a pause
            // prompt.
            Door.GotoXY(1, 24);
            Door.TextBackground(Door.Black);
            Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)ause  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit  ");

            // The border strip in the frame background colour is redrawn on row 24 from column 28
            // whenever the border is enabled.
            if (frameRadar)
            {
                Door.TextBackground(Door.Black);
                Door.TextColor(frameBack);
                Door.GotoXY(28, 24);
                Door.Write($"{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00db'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}{'\u00dc'}");
            }

            Door.GotoXY(66, 24);
            Door.Write($"\u001b[30;1mAI-WX Weather");

            // Second poll after drawing, with the same E and P handling as the first.
            if (Door.KeyPressed())
            {
                // Get Input
                char? result = Door.ReadKey();
                switch (result)
                {
                    case 'E':
                    case 'e':
                        return 'E';
                    case 'P':
                    case 'p':

                        // Options 
                        Door.GotoXY(1, 24);
                        Door.TextBackground(Door.Black);
                        Door.Write($"\u001b[37;1mOptions: \u001b[36;1m(\u001b[33;1mP\u001b[36;1m)roceed  \u001b[36;1m(\u001b[33;1mE\u001b[36;1m)xit ");
                        Door.GotoXY(66, 24);
                        Door.Write($"\u001b[30;1mAI-WX Weather");

                        char? pauseChoice = Door.ReadKey();
                        switch (pauseChoice)
                        {
                            case 'E':
                            case 'e':
                                return 'E';
                        }

                        break;
                }
            }

            // Returned when no exit key was pressed, including after a resumed pause.
            return 'C';
        }

        /// <summary>
        /// Downloads an image, converts it to sixel text with a factor chosen by the map key, and
        /// returns an empty string after any failure. The empty string is what ConvertSixelMap
        /// treats as failure.
        /// </summary>
        public static async Task<string> RetrieveSixelImage(HttpClient client, string imageUrl, string map)
        {
            string sixelText = string.Empty;
            try
            {
                byte[] imageBytes = await client.GetByteArrayAsync(imageUrl);
                // Loaded as 32-bit RGBA and disposed once the sixel text is built.
                using (Image<Rgba32> image = Image.Load<Rgba32>(imageBytes))
                {
                    // Factors by key: G, H and J use 0.9; ?, N, O, U and Y use 0.75; the listed
                    // symbol, digit and letter keys use 0.8. The default 0.55 covers B, K and R,
                    // and any other key.
                    switch (map)
                    {
                        case "G":
                        case "H":
                        case "J":
                            //Conversions
                            sixelText = ImageProcessing.ConvertToSixelNewer(image, 0.9);
                            break;
                        case "?":
                        case "N":
                        case "O":
                        case "U":
                        case "Y":
                            sixelText = ImageProcessing.ConvertToSixelNewer(image, 0.75);
                            break;
                        case "#":
                        case "$":
                        case "%":
                        case "&":
                        case "*":
                        case "5":
                        case "6":
                        case "7":
                        case "8":
                        case "9":
                        case "<":
                        case "=":
                        case ">":
                        case "@":
                        case "D":
                        case "I":
                        case "M":
                        case "[":
                        case "]":
                        case "^":
                        case "~":
                            sixelText = ImageProcessing.ConvertToSixelNewer(image, 0.8);
                            break;
                        default:
                            sixelText = ImageProcessing.ConvertToSixelNewer(image, 0.55);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message goes to row 3 in light red, and the empty sixelText is returned.
                Door.GotoXY(1, 3);
                Door.TextColor(Door.LightRed);
                Door.Write("An error occurred: " + ex.Message);
            }

            return sixelText;
        }
    }
}
