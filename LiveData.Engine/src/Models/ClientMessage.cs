/*
 * A client request that names a view in its "id" JSON field, with an optional token.
 */
using System.Text.Json.Serialization;

namespace LiveData.Engine.Models;

public class ClientMessage
{
    [JsonPropertyName("id")]
    public string? ViewId { get; set; }
    [JsonPropertyName("token")]
    public string? Token { get; set; }
}
