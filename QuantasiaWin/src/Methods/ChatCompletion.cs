using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using QuantasiaWin.Models;

namespace QuantasiaWin.Methods;

/// <summary>
/// The OpenAI-style chat request to a service.
/// </summary>
public static class ChatCompletion
{
    /// <summary>
    /// Sends the conversation so far to the service and returns its answer. A refused connection,
    /// a time-out or an error status throws.
    /// </summary>
    public static async Task<string> SendAsync(HttpClient client, Service service, List<ChatMessage> messages)
    {
        using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, service.Url.TrimEnd('/') + "/chat/completions");
        if (!string.IsNullOrEmpty(service.ApiKey))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", service.ApiKey);
        }
        request.Content = new StringContent(JsonSerializer.Serialize(new { model = service.Model, messages }), Encoding.UTF8, "application/json");

        using HttpResponseMessage response = await client.SendAsync(request);
        response.EnsureSuccessStatusCode();
        using JsonDocument answer = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        return answer.RootElement.GetProperty("choices")[0].GetProperty("message").GetProperty("content").GetString() ?? string.Empty;
    }
}
