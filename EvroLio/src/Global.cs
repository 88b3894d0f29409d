namespace EvroLio;

#region Alignment

/// <summary>
/// CrtAlignment
/// </summary>
public enum CrtAlignment
{
	BottomCenter,
	BottomLeft,
	BottomRight,
	Center,
	Left,
	MiddleCenter,
	MiddleLeft,
	MiddleRight,
	Right,
	TopCenter,
	TopLeft,
	TopRight
}

#endregion

#region Session

/// <summary>
/// ConnectionType
/// </summary>
public enum ConnectionType
{
	/// <summary>
	/// None is 0, the default value, so an unset field reads as None.
	/// </summary>
	None,
	RLogin,
	Telnet,
	WebSocket
}

/// <summary>
/// ConfigSaveLocation
/// </summary>
public enum ConfigSaveLocation
{
	Absolute,
	GlobalApplicationData,
	Relative,
	UserApplicationData
}

/// <summary>
/// DoorEmulationType
/// </summary>
public enum DoorEmulationType
{
	ASCII,
	ANSI,
}

/// <summary>
/// DoorKeyLocation
/// </summary>
public enum DoorKeyLocation
{
	None,
	Local,
	Remote
}

#endregion

#region Log

/// <summary>
/// LogLevel
/// </summary>
public enum LogLevel
{
	/// <summary>
	/// The levels are declared from least to most severe, and their implicit values follow that
	/// order.
	/// </summary>
	Trace,
	Debug,
	Info,
	Warning,
	Error
}

#endregion
