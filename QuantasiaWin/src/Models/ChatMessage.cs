using System.Text.Json.Serialization;

namespace QuantasiaWin.Models;

/// <summary>
/// One message of a chat request: who said it ("user" or "assistant") and what.
/// </summary>
public class ChatMessage
{
    [JsonPropertyName("role")]
    public string Role { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; }
}
