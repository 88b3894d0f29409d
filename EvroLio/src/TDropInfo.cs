namespace EvroLio;

/// <summary>
/// What the door read from the BBS's DOOR32.SYS drop file.
/// </summary>
public class TDropInfo
{
	/// <summary>
	/// The caller's access level (line 8).
	/// </summary>
	public int Access { get; set; }

	/// <summary>
	/// The descriptor of the caller's connection (line 2).
	/// </summary>
	public int SocketHandle { get; set; }
}
