using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Evtalix.EasyProjects.Client
{
    /// <summary>
    /// For the date-only fields (start, end, completion, fixed and entry dates): the date is
    /// written and read as the clock shows it, without time zone, so converting the other dates
    /// to UTC never moves it to another day.
    /// </summary>
    public class FixedDateConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue(((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.Value)
            {
                case DateTime date:
                    return DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
                case DateTimeOffset offset:
                    return offset.DateTime;
                case string text when text.Length > 0:
                    return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).DateTime;
                default:
                    return objectType == typeof(DateTime) ? (object)default(DateTime) : null;
            }
        }
    }

    /// <summary>
    /// Reads the service's dates with the DateTimeStyles EpRestApi gives it.
    /// </summary>
    public class EpDateTimeConverter : IsoDateTimeConverter
    {
    }

    /// <summary>
    /// Reads an empty string or null sent for a number as null for int? and 0 for int.
    /// </summary>
    public class EpEmptyIntConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(int) || objectType == typeof(int?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null || reader.Value as string == "")
                return objectType == typeof(int) ? (object)0 : null;

            return Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
        }
    }
}
