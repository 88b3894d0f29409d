/*
 * Captures the whole Windows console screen buffer, characters and attributes, through kernel32's
 * ReadConsoleOutput, and later writes the same cells back with WriteConsoleOutput. Save fills the
 * three fields and Restore reuses them, so Save must run first. Restore does nothing until a Save
 * has read successfully.
 */
using System.Runtime.InteropServices;

namespace EvroLio
{
    public class ConsoleScreenBuffer
    {
        // Windows API constants
        private const int STD_OUTPUT_HANDLE = -11;

        // CHAR_INFO structure
        [StructLayout(LayoutKind.Sequential)]
        public struct CHAR_INFO
        {
            /// <summary>
            /// Mirrors the Win32 CHAR_INFO cell: one character plus its attribute word, laid out in
            /// declaration order for marshalling.
            /// </summary>
            public char UnicodeChar;
            public short Attributes;
        }

        // COORD structure
        [StructLayout(LayoutKind.Sequential)]
        public struct COORD
        {
            public short X;
            public short Y;

            public COORD(short x, short y)
            {
                X = x;
                Y = y;
            }
        }

        // SMALL_RECT structure
        [StructLayout(LayoutKind.Sequential)]
        public struct SMALL_RECT
        {
            /// <summary>
            /// Win32 rectangle with inclusive edges, so a full buffer runs from 0 to width-1 and
            /// from 0 to height-1.
            /// </summary>
            public short Left;
            public short Top;
            public short Right;
            public short Bottom;
        }

        // Import necessary Windows API functions
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GetStdHandle(int nStdHandle);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReadConsoleOutput(
            IntPtr hConsoleOutput,
            [Out] CHAR_INFO[] lpBuffer,
            COORD dwBufferSize,
            COORD dwBufferCoord,
            ref SMALL_RECT lpReadRegion);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteConsoleOutput(
            IntPtr hConsoleOutput,
            CHAR_INFO[] lpBuffer,
            COORD dwBufferSize,
            COORD dwBufferCoord,
            ref SMALL_RECT lpWriteRegion);

        // Fields for saving the screen
        private CHAR_INFO[] _saved;
        /// <summary>
        /// Passed by ref to both calls, so the read can update it to the region actually copied,
        /// and Restore writes to that same region.
        /// </summary>
        private SMALL_RECT _region;
        private COORD _size;

        public void Save()
        {
            IntPtr hConsoleOutput = GetStdHandle(STD_OUTPUT_HANDLE);
            // Uses the buffer size, not the visible window, so rows scrolled off screen are
            // captured too. For example, an 80x25 buffer gives 2000 cells and a rectangle ending
            // at 79,24.
            short width = (short)Console.BufferWidth;
            short height = (short)Console.BufferHeight;
            _size = new COORD(width, height);
            _saved = new CHAR_INFO[width * height];

            _region = new SMALL_RECT
            {
                Left = 0,
                Top = 0,
                Right = (short)(width - 1),
                Bottom = (short)(height - 1)
            };

            // A failed read leaves nothing saved, so Restore does not write back a blank buffer.
            if (!ReadConsoleOutput(hConsoleOutput, _saved, _size, new COORD(0, 0), ref _region))
                _saved = null;
        }

        public void Restore()
        {
            if (_saved == null)
                return;

            IntPtr hConsoleOutput = GetStdHandle(STD_OUTPUT_HANDLE);
            // The write's result is ignored, and the array is read from 0,0 just as Save filled
            // it.
            WriteConsoleOutput(hConsoleOutput, _saved, _size, new COORD(0, 0), ref _region);
        }
    }
}
