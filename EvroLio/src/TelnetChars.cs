/*
 * Names the byte values of telnet commands, where IAC (0xff) starts each command in the data
 * stream, and of the option codes.
 */
namespace EvroLio;

/// <summary>
/// Telnet Commands
/// </summary>
public enum TelnetCommand : byte
{
	EndSubnegotiation = 0xf0,
	NoOperation = 0xf1,
	DataMark = 0xf2,
	Break = 0xf3,
	InterruptProcess = 0xf4,
	AbortOutput = 0xf5,
	AreYouThere = 0xf6,
	EraseCharacter = 0xf7,
	EraseLine = 0xf8,
	GoAhead = 0xf9,
	Subnegotiation = 0xfa,
	Will = 0xfb,
	Wont = 0xfc,
	Do = 0xfd,
	Dont = 0xfe,
	IAC = 0xff
}

/// <summary>
/// Telnet Options
/// </summary>
public enum TelnetOption : sbyte
{
	/// <summary>
	/// The signed sbyte base lets None use -1, which no listed option code takes.
	/// </summary>
	None = -1,
	TransmitBinary = 0,
	Echo = 1,
	SuppressGoAhead = 3,
	TerminalType = 24,
	WindowSize = 31,
	LineMode = 34
}
