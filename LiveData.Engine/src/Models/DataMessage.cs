/*
 * The payload sent to clients, holding the server time "ST" and items keyed by string under "D".
 * Each instance gets a new Id that is left out of the JSON.
 */
using System.Text.Json.Serialization;

namespace LiveData.Engine.Models;

public class DataMessage
{
    [JsonIgnore]
    public Guid Id { get; } = Guid.NewGuid();

    [JsonPropertyName("ST")]
    public DateTime ServerTime { get; set; } = DateTime.Now;
    [JsonPropertyName("D")]
    public Dictionary<string, DataItem> Data { get; set; } = new Dictionary<string, DataItem>();
}
