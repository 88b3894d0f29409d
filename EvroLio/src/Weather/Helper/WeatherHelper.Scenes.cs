/*
 * Draws six fixed weather scenes on the door terminal, each covering screen rows 2 through 12 from
 * column 1 and leaving row 1 untouched. Every method follows the same sequence: set a starting
 * colour on Door, then for each row call Door.GotoXY and write a literal that carries its own ANSI
 * SGR colour codes and is passed through Cp437Converter.ConvertToCP437, and finally set the
 * background back to black. The methods keep no state and take no input. Rows are overwritten, not
 * cleared, so only the characters inside each literal replace earlier text.
 */
using EvroLio;

namespace EvroLio.Weather.Helper
{
	public static partial class WeatherHelper
	{
		/// <summary>
		/// Clear-sky scene. Rows 2 to 7 are white-on-blue sky (37;44) with a yellow sun in rows 3
		/// to 5 built from block characters. Rows 8 to 10 add dark hill segments on black through
		/// 30;1;40. Row 11 is the bright green ground line and row 12 a line of yellow upper half
		/// blocks. Rows 9 to 12 are the same literals as in DrawPartlyCloudy.
		/// </summary>
		public static void DrawSunny()
		{
			// Each literal below opens with its own SGR foreground code, so this colour is in
			// force only until the first write.
			Door.TextColor(Door.White);
			Door.GotoXY(1, 2);
			// Row 2 is plain sky: a band of spaces on the blue background with no drawing
			// characters.
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m                                                                               " ));
			Door.GotoXY(1, 3);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m        \x1b[33;44m  ▄████▄  \x1b[37;44m                                                             " ));
			Door.GotoXY(1, 4);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m        \x1b[33;44m ■██████■ \x1b[37;44m                                                             " ));
			Door.GotoXY(1, 5);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m        \x1b[33;44m  ▀████▀  \x1b[37;44m                                                             " ));
			Door.GotoXY(1, 6);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m         \x1b[33;44m        \x1b[37;44m                                                              " ));
			Door.GotoXY(1, 7);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m                                                                               " ));
			Door.GotoXY(1, 8);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m                                                      \x1b[30;1;40m▒░\x1b[37;44m   \x1b[30;1;40m▒░\x1b[37;44m                  " ));
			Door.GotoXY(1, 9);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒░\x1b[37;44m                                             \x1b[30;1;40m▒░\x1b[37;44m   \x1b[30;1;40m▒░▒▒▒░░░▒▒░\x1b[37;44m  \x1b[30;1;40m▒▒░\x1b[37;44m          " ));
			Door.GotoXY(1, 10);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒▒▒▒░\x1b[37;44m            \x1b[30;1;40m▒▒░░\x1b[37;44m                       \x1b[30;1;40m▒▒░░░▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒░\x1b[37;44m          " ));
			Door.GotoXY(1, 11);
			// The shading characters let the black background show through the bright green,
			// giving the ground its texture.
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[32;1;40m░░▒▒▒▒▒▒▒▒▒▒▒▒░░░░░░░░▒▒▒▒▒▒▒▒▒░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░▒▒▒▒▒▒▒▒▒▒░░░░" ));
			Door.GotoXY(1, 12);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[33;40m▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀" ));
			// Leaves the background black for whatever is written after the scene, whatever SGR
			// state the last literal left behind.
			Door.TextBackground(Door.Black);
		}
		/// <summary>
		/// Same layout as DrawSunny with ▓ cloud masses added to sky rows 2 to 8. The clouds are
		/// drawn in the sky's own white-on-blue codes, and the sun rows stay as they are.
		/// </summary>
		public static void DrawPartlyCloudy()
		{
			Door.TextColor(Door.White);
			Door.GotoXY(1, 2);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m                                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓                         " ));
			Door.GotoXY(1, 3);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m        \x1b[33;44m  ▄████▄  \x1b[37;44m                      ▓▓▓▓▓▓ ▓▓▓▓                            " ));
			Door.GotoXY(1, 4);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m        \x1b[33;44m ■██████■ \x1b[37;44m                                           ▓▓▓▓▓▓ ▓▓▓▓       " ));
			Door.GotoXY(1, 5);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m        \x1b[33;44m  ▀████▀  \x1b[37;44m                                         ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓  " ));
			Door.GotoXY(1, 6);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m         \x1b[33;44m        \x1b[37;44m     ▓▓▓ ▓▓▓▓▓▓▓▓                            ▓▓▓▓▓▓▓▓▓▓▓▓▓▓   " ));
			Door.GotoXY(1, 7);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓                                         " ));
			Door.GotoXY(1, 8);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[37;44m                       ▓▓▓▓▓▓▓▓▓▓▓▓▓▓                 \x1b[30;1;40m▒░\x1b[37;44m   \x1b[30;1;40m▒░\x1b[37;44m                  " ));
			Door.GotoXY(1, 9);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒░\x1b[37;44m                                             \x1b[30;1;40m▒░\x1b[37;44m   \x1b[30;1;40m▒░▒▒▒░░░▒▒░\x1b[37;44m  \x1b[30;1;40m▒▒░\x1b[37;44m          " ));
			Door.GotoXY(1, 10);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒▒▒▒░\x1b[37;44m            \x1b[30;1;40m▒▒░░\x1b[37;44m                       \x1b[30;1;40m▒▒░░░▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒░\x1b[37;44m          " ));
			Door.GotoXY(1, 11);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[32;1;40m░░▒▒▒▒▒▒▒▒▒▒▒▒░░░░░░░░▒▒▒▒▒▒▒▒▒░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░▒▒▒▒▒▒▒▒▒▒░░░░" ));
			Door.GotoXY(1, 12);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[33;40m▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀" ));
			Door.TextBackground(Door.Black);
		}
		/// <summary>
		/// Overcast scene. The sky switches to 47;1 (white background, bold), so the ▓ clouds sit
		/// on a pale sky. Rows 8 to 10 keep the 30;1;40 hill segments, and rows 11 and 12 match the
		/// clear scenes. The rain, storm and snow scenes start from this cloud layout and add their
		/// own marks.
		/// </summary>
		public static void DrawCloudy()
		{
			// Row 2's literal sets only background and bold, so the foreground of the ▓ clouds in
			// the top rows comes from this call rather than from the literals.
			Door.TextColor(Door.White);
			Door.GotoXY(1, 2);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓                         " ));
			Door.GotoXY(1, 3);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                        ▓▓▓▓▓▓ ▓▓▓▓                            " ));
			Door.GotoXY(1, 4);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                                             ▓▓▓▓▓▓ ▓▓▓▓       " ));
			Door.GotoXY(1, 5);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                                           ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓  " ));
			Door.GotoXY(1, 6);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                      ▓▓▓ ▓▓▓▓▓▓▓▓                            ▓▓▓▓▓▓▓▓▓▓▓▓▓▓   " ));
			Door.GotoXY(1, 7);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓                                         " ));
			Door.GotoXY(1, 8);
			// After each hill segment the literal returns to 47;1, which changes only the
			// background. The foreground stays 30 for the rest of the row, which is harmless here
			// only because spaces follow.
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                       ▓▓▓▓▓▓▓▓▓▓▓▓▓▓                 \x1b[30;1;40m▒░\x1b[47;1m   \x1b[30;1;40m▒░\x1b[47;1m                  " ));
			Door.GotoXY(1, 9);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒░\x1b[47;1m                                             \x1b[30;1;40m▒░\x1b[47;1m   \x1b[30;1;40m▒░▒▒▒░░░▒▒░\x1b[47;1m  \x1b[30;1;40m▒▒░\x1b[47;1m          " ));
			Door.GotoXY(1, 10);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒▒▒▒░\x1b[47;1m            \x1b[30;1;40m▒▒░░\x1b[47;1m                       \x1b[30;1;40m▒▒░░░▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒░\x1b[47;1m          " ));
			Door.GotoXY(1, 11);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[32;1;40m░░▒▒▒▒▒▒▒▒▒▒▒▒░░░░░░░░▒▒▒▒▒▒▒▒▒░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░▒▒▒▒▒▒▒▒▒▒░░░░" ));
			Door.GotoXY(1, 12);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[33;40m▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀" ));
			Door.TextBackground(Door.Black);
		}
		/// <summary>
		/// Rain variant of the cloudy scene: backquote marks fall through rows 4 to 10, with a "."
		/// in row 8. Wherever rain marks follow a hill segment, the literal inserts \x1b[0m before
		/// 47;1. This resets all attributes, so the marks are drawn in the default foreground
		/// instead of the hill's bright black.
		/// </summary>
		public static void DrawCloudyRain()
		{
			Door.TextColor(Door.White);
			Door.GotoXY(1, 2);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓                         " ));
			Door.GotoXY(1, 3);
			// WriteLn moves the cursor past row 3, but the GotoXY that follows sets row 4, column
			// 1 directly, so the next row still lands in place.
			Door.WriteLn(Cp437Converter.ConvertToCP437("\x1b[47;1m                                        ▓▓▓▓▓▓ ▓▓▓▓                            " ));
			Door.GotoXY(1, 4);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                     `     ` `               ▓▓▓▓▓▓ ▓▓▓▓       " ));
			Door.GotoXY(1, 5);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                        `  `     `         ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓  " ));
			Door.GotoXY(1, 6);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                      ▓▓▓ ▓▓▓▓▓▓▓▓          `  `    `         ▓▓▓▓▓▓▓▓▓▓▓▓▓▓   " ));
			Door.GotoXY(1, 7);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓    `  `    `             `    `   `     " ));
			Door.GotoXY(1, 8);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                       ▓▓▓▓▓▓▓▓▓▓▓▓▓▓           .     \x1b[30;1;40m▒░\x1b[47;1m   \x1b[30;1;40m▒░\x1b[0m\x1b[47;1m       `  `  `    " ));
			Door.GotoXY(1, 9);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒░\x1b[0m\x1b[47;1m                       ` `  ` `              \x1b[30;1;40m▒░\x1b[47;1m   \x1b[30;1;40m▒░▒▒▒░░░▒▒░\x1b[47;1m  \x1b[30;1;40m▒▒░\x1b[47;1m          " ));
			Door.GotoXY(1, 10);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒▒▒▒░\x1b[47;1m            \x1b[30;1;40m▒▒░░\x1b[0m\x1b[47;1m         `  `          \x1b[30;1;40m▒▒░░░▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒░\x1b[47;1m          " ));
			Door.GotoXY(1, 11);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[32;1;40m░░▒▒▒▒▒▒▒▒▒▒▒▒░░░░░░░░▒▒▒▒▒▒▒▒▒░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░▒▒▒▒▒▒▒▒▒▒░░░░" ));
			Door.GotoXY(1, 12);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[33;40m▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀" ));
			Door.TextBackground(Door.Black);
		}
		/// <summary>
		/// Storm variant of the rain scene. ▐ characters in 30;1 (bright black) trace bolts among
		/// the rain marks in rows 4 to 7, 9 and 10. Unlike the other scenes it starts with a
		/// numeric Door.TextBackground call and makes no TextColor call.
		/// </summary>
		public static void DrawCloudyBolt()
		{
			// Row 2's literal sets only the foreground (30;1), so that row's background comes from
			// this call. Rows 3 onward set 47;1 themselves.
			Door.TextBackground(7);
			Door.GotoXY(1, 2);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1m                                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓                         " ));
			Door.GotoXY(1, 3);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                        ▓▓▓▓▓▓ ▓▓▓▓                            " ));
			Door.GotoXY(1, 4);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                     `     `\x1b[30;1m▐ `   ▐          ▓▓▓▓▓▓ ▓▓▓▓       " ));
			Door.GotoXY(1, 5);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                        `  ` ▐     ▐       ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓  " ));
			Door.GotoXY(1, 6);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                      ▓▓▓ ▓▓▓▓▓▓▓▓          ` ▐    `▐ `       ▓▓▓▓▓▓▓▓▓▓▓▓▓▓   " ));
			Door.GotoXY(1, 7);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓    `    ▐     ▐`         `    `   `     " ));
			Door.GotoXY(1, 8);
			// The \x1b[0m reset followed by 30;1 and 47;1 restores bright black on the pale sky
			// after the hill, so the rain marks after it share the bolt colour.
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                       ▓▓▓▓▓▓▓▓▓▓▓▓▓▓           .     \x1b[30;1;40m▒░\x1b[47;1m   \x1b[30;1;40m▒░\x1b[0m\x1b[30;1m\x1b[47;1m       `  `  `    " ));
			Door.GotoXY(1, 9);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒░\x1b[0m\x1b[30;1m\x1b[47;1m                      ` ` ▐ ` `              \x1b[30;1;40m▒░\x1b[47;1m   \x1b[30;1;40m▒░▒▒▒░░░▒▒░\x1b[47;1m  \x1b[30;1;40m▒▒░\x1b[47;1m          " ));
			Door.GotoXY(1, 10);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;1;40m▒▒▒▒▒░\x1b[47;1m            \x1b[30;1;40m▒▒░░\x1b[0m\x1b[30;1m\x1b[47;1m        ▐`  `          \x1b[30;1;40m▒▒░░░▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒░\x1b[47;1m          " ));
			Door.GotoXY(1, 11);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[32;1;40m░░▒▒▒▒▒▒▒▒▒▒▒▒░░░░░░░░▒▒▒▒▒▒▒▒▒░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░▒▒▒▒▒▒▒▒▒▒░░░░" ));
			Door.GotoXY(1, 12);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[33;40m▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀" ));
			Door.TextBackground(Door.Black);
		}
		/// <summary>
		/// Snow variant: the rain marks become "*" flakes. Hills and ground are drawn with 37;47
		/// and 30;47, so they sit on the same white background as the sky instead of on black. Row
		/// 12 is still the yellow half-block line that every scene ends with.
		/// </summary>
		public static void DrawCloudySnow()
		{
			Door.TextColor(Door.White);
			Door.GotoXY(1, 2);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓                         " ));
			Door.GotoXY(1, 3);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                        ▓▓▓▓▓▓ ▓▓▓▓                            " ));
			Door.GotoXY(1, 4);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                           * *               ▓▓▓▓▓▓ ▓▓▓▓       " ));
			Door.GotoXY(1, 5);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                                        *  *     *         ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓  " ));
			Door.GotoXY(1, 6);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                      ▓▓▓ ▓▓▓▓▓▓▓▓          *  *    *         ▓▓▓▓▓▓▓▓▓▓▓▓▓▓   " ));
			Door.GotoXY(1, 7);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                    ▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓▓    *  *    *             *    *   *     " ));
			Door.GotoXY(1, 8);
			// These hill segments use 37;47 without bold, so they stand out from the 47;1 sky only
			// through their shading characters in white.
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[47;1m                       ▓▓▓▓▓▓▓▓▓▓▓▓▓▓           .     \x1b[37;47m▒░\x1b[47;1m   \x1b[37;47m▒░\x1b[0m\x1b[47;1m       *  *  *    " ));
			Door.GotoXY(1, 9);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;47m▒▒░\x1b[0m\x1b[47;1m                       * *  * *              \x1b[37;47m▒░\x1b[47;1m   \x1b[37;47m▒░▒▒▒░░░▒▒░\x1b[47;1m  \x1b[37;47m▒▒░\x1b[47;1m          " ));
			Door.GotoXY(1, 10);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;47m▒▒▒▒▒░            \x1b[37;47m▒▒░░\x1b[0m\x1b[47;1m         *  *          \x1b[37;47m▒▒░░░▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒▒░\x1b[47;1m          " ));
			Door.GotoXY(1, 11);
			// The ground row uses 30;47 where the other five scenes use 32;1;40 bright green on
			// black.
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[30;47m░░▒▒▒▒▒▒▒▒▒▒▒▒░░░░░░░░▒▒▒▒▒▒▒▒▒░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░░▒▒▒▒▒▒▒▒▒▒░░░░" ));
			Door.GotoXY(1, 12);
			Door.Write(Cp437Converter.ConvertToCP437("\x1b[33;40m▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀▀" ));
			// Leaves the background black after the scene, just as the other five methods do.
			Door.TextBackground(Door.Black);
		}
	}
}
