namespace EvroLio;

/// <summary>
/// Defines common character masks.
/// </summary>
public static class CharacterMask
{
	#region Members

	/// <summary>
	/// Accept all characters.
	/// </summary>
	public const string All = """`1234567890-=\qwertyuiop[]asdfghjkl;'zxcvbnm,./~!@#$%^&*()_+|QWERTYUIOP{}ASDFGHJKL:"ZXCVBNM<>? """;

	/// <summary>
	/// Allow alpha only (A-Z, a-z).
	/// </summary>
	public const string Alpha = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM";

	/// <summary>
	/// Allow alpha and space only (A-Z, a-z, and space).
	/// </summary>
	public const string AlphaWithSpace = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM ";

	/// <summary>
	/// Allow numeric only (0-9).
	/// </summary>
	public const string Numeric = "1234567890";

	/// <summary>
	/// Allow numeric and space only (0-9, and space).
	/// </summary>
	public const string NumericWithSpace = "1234567890 ";

	/// <summary>
	/// Allow alpha and numeric only (A-Z, a-z, and 0-9).
	/// </summary>
	public const string Alphanumeric = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM1234567890";

	/// <summary>
	/// Allow alpha, numeric and space only (A-Z, a-z, 0-9, and space).
	/// </summary>
	public const string AlphanumericWithSpace = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM1234567890 ";

	/// <summary>
	/// Allow valid file name characters but not any of these: \ / : * ? " < > |
	/// </summary>
	public const string FileName = """1234567890-=qwertyuiop[]asdfghjkl;'zxcvbnm,.~!@#$%^&()_+QWERTYUIOP{}ASDFGHJKLZXCVBNM """;

	/// <summary>
	/// Allow valid file name characters but not any of these: \ / : * " < > |
	/// </summary>
	public const string FileNameWithWildcard = """1234567890-=qwertyuiop[]asdfghjkl;'zxcvbnm,.~!@#$%^&()_+QWERTYUIOP{}ASDFGHJKLZXCVBNM? """;

	/// <summary>
	/// Allow numeric, ',', 'c' or 'C'
	/// </summary>
	public const string NumericListWithCancel = "1234567890,cC ";

	/// <summary>
	/// Allow numeric, 'a' or 'A'
	/// </summary>
	public const string NumericListWithAbort = "1234567890,aA ";

	/// <summary>
	/// Allows digits, 'a' or 'A', and space, like NumericListWithAbort without the comma. The
	/// trailing space here and in several masks above belongs to the allowed set, so trimming these
	/// literals would stop callers from typing a space. The triple-quoted raw literals let '"' and
	/// '\' appear without escapes.
	/// </summary>
	public const string NumericWithAbort = "1234567890aA ";

	/// <summary>
	/// Allow 'y', 'Y', 'n' or 'N'
	/// </summary>
	public const string YesNo = "YyNn";

	/// <summary>
	/// Allow 'S','s','F' or 'f'
	/// </summary>
	public const string SlowFast = "SsFf";

	/// <summary>
	/// Allow 'V', 'v', 'c', or 'C'
	/// </summary>
	public const string VerboseCondensed = "VvCc";

	#endregion
}
