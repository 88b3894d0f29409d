namespace EvroLio;

/// <summary>
/// One entry of LORLEDORLog.
/// </summary>
public class LogEventArgs : EventArgs
{
	public LogEventArgs(LogLevel level, string message)
	{
		Level = level;
		Message = message;
	}

	public LogLevel Level { get; }

	public string Message { get; }
}
