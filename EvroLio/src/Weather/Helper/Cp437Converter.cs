using System.Text;

namespace EvroLio.Weather.Helper
{
    /// <summary>
    /// Turns Unicode text into the form Door writes: each char holds the CP437 byte value of its
    /// glyph.
    /// </summary>
    public static class Cp437Converter
    {
        private static Encoding _cp437;

        /// <summary>
        /// Each glyph becomes the char whose code is its CP437 byte (▀ is '\u00DF'); ASCII,
        /// escape sequences included, stays as it is, and a glyph CP437 lacks becomes '?'.
        /// </summary>
        public static string ConvertToCP437(string text)
        {
            if (_cp437 == null)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                _cp437 = Encoding.GetEncoding(437, new EncoderReplacementFallback("?"), DecoderFallback.ReplacementFallback);
            }

            byte[] bytes = _cp437.GetBytes(text);
            StringBuilder result = new StringBuilder(bytes.Length);
            foreach (byte b in bytes)
            {
                result.Append((char)b);
            }
            return result.ToString();
        }
    }
}
