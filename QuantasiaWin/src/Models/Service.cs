namespace QuantasiaWin.Models;

/// <summary>
/// An OpenAI-style chat service that callers can talk to.
/// </summary>
public class Service
{
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The API's base address; requests go to {Url}/chat/completions.
    /// </summary>
    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// Sent as a bearer token when set.
    /// </summary>
    public string ApiKey { get; set; } = string.Empty;

    public string Model { get; set; } = string.Empty;

    public bool Enabled { get; set; }

    public string Description { get; set; } = string.Empty;
}
