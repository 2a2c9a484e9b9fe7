/*
 * Defines the JSON shapes exchanged with the web editor page. Request carries an id, an action
 * type and a typed payload, and Message adds a MessageState, with JSON keys fixed by
 * JsonPropertyName.
 */
using System.Text.Json.Serialization;
using static ExtWebView2.Common.WebView2InteractionHandler;

namespace Scada.Admin.Extensions.ExtSchemeEditor.Models;

/// <summary>
/// Ts-WebView交互 报文Content部分
/// </summary>
/// <typeparam name="T"></typeparam>
public class Request<T>
{
    [JsonPropertyName("id")]
    public string Id { get; set; }
    [JsonPropertyName("actionType")]
    public string ActionType { get; set; }
    [JsonPropertyName("payload")]
    public T Payload { get; set; }
}

/// <summary>
/// Ts-WebView交互 报文Content部分
/// </summary>
/// <typeparam name="T"></typeparam>
public class Message<T>
{
    [JsonPropertyName("id")]
    public string Id { get; set; }
    [JsonPropertyName("actionType")]
    public string ActionType { get; set; }
    [JsonPropertyName("payload")]
    public T Payload { get; set; }
    /// <summary>
    /// MessageState is the nested type imported statically from WebView2InteractionHandler.
    /// </summary>
    [JsonPropertyName("messageState")]
    public MessageState MessageState { get; set; }
}
