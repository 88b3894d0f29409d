namespace EvroLio;


/// <summary>
/// Which external IPv4 gathering method to use.
/// </summary>
/// <remarks>
/// <list type="table">
///   <item>
///     <term>Upnp</term>
///     <description>Universal Plug-and-Play</description>
///   </item>
///   <item>
///     <term>NatPmp</term>
///     <description>NAT Port Mapping Protocol</description>
///   </item>
///   <item>
///     <term>UnicastAddress</term>
///     <description>Windows (Restricted UDP)</description>
///   </item>
///   <item>
///     <term>Http80</term>
///     <description>http://whatismyip.host-ip.info/ (web client)</description>
///   </item>
///   <item>
///     <term>Http8880</term>
///     <description>http://checkip.dyndns.org:8880 (web client)</description>
///   </item>
/// </list>
/// </remarks>
public enum GetExternalIPv4Methods
{
	/// <summary>
	/// http://whatismyip.host-ip.info/ (web client)
	/// </summary>
	Http80,
	/// <summary>
	/// http://checkip.dyndns.org:8880 (web client)
	/// </summary>
	Http8880,
	/// <summary>
	/// NAT Port Mapping Protocol (https://datatracker.ietf.org/doc/html/rfc6886)
	/// </summary>
	NatPmp,
	/// <summary>
	/// Windows (Restricted UDP)
	/// </summary>
	UnicastAddress,
	/// <summary>
	/// Universal Plug-and-Play
	/// </summary>
	Upnp
}
