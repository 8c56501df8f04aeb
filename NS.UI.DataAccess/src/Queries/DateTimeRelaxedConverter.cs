using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace NS.UI.DataAccess.Queries;

/// <summary>
/// Reads any date text DateTime.Parse understands (with or without a zone), not only ISO 8601.
/// </summary>
public class DateTimeRelaxedConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => DateTime.Parse(reader.GetString()!, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString("O", CultureInfo.InvariantCulture));
}
