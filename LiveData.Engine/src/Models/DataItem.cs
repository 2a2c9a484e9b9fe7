using System.Text.Json;
using System.Text.Json.Serialization;

namespace LiveData.Engine.Models;

public class DataItem
{
    /// <summary>
    /// 显示值
    /// </summary>
    [JsonPropertyName("DV")]
    public string DisplayValue
    {
        // Derived from Value on every read; it has no setter.
        get
        {
            return ToString();
        }
    }

    /// <summary>
    /// 原始值
    /// </summary>
    [JsonPropertyName("V")]
    public dynamic Value { get; set; }

    [JsonPropertyName("S")]
    public int State { get; set; }


    /// <summary>
    /// JsonElement values are returned as their own text, and collections other than a string are
    /// returned as JSON. Any other value uses its own ToString, and a null value gives null.
    /// </summary>
    public override string ToString()
    {
        if (Value is JsonElement jsonElement)
        {
            return jsonElement.ToString();
        }
        else if (Value is System.Collections.IEnumerable and not string)
        {
            return System.Text.Json.JsonSerializer.Serialize(Value);
        }
        else
        {
            return Value?.ToString();
        }
    }
}
