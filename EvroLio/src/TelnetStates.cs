namespace EvroLio;

/// <summary>
/// Telnet negotiation states
/// </summary>
public enum TelnetNegotiationState
{
	/// <summary>
	/// Data is 0, the default, so a newly created state starts in Data.
	/// </summary>
	Data,
	IAC,
	Do,
	Dont,
	Will,
	Wont,
	Subnegotiation,
	SubnegotiationData,
	SubnegotiationIAC
}

/// <summary>
/// WebSocket negotiation states
/// </summary>
public enum WebSocketNegotiationState
{
	NeedPacketStart,
	NeedPayloadLength,
	NeedMaskingKey,
	Data
}
