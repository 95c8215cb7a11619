// Stand-in for redmine-net-api's JSON helpers (Redmine.Net.Api.Common): the two shapes of Redmine's
// JSON that plain properties can't take.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Redmine.Net.Api.Types;

namespace Redmine.Net.Api.Common
{
    /// <summary>
    /// A custom field's "value": a string, or an array of strings for a multiple field. Written as
    /// a string when there is one value, else as an array.
    /// </summary>
    public class CustomFieldValuesConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(List<CustomFieldValue>);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            var values = token.Type == JTokenType.Array ? token.Children() : new[] { token }.AsEnumerable();
            return values.Where(x => x.Type != JTokenType.Null)
                .Select(x => new CustomFieldValue { Info = (string)x })
                .ToList();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var values = ((List<CustomFieldValue>)value).Select(x => x.Info).ToList();
            if (values.Count == 1)
                writer.WriteValue(values[0]);
            else
                serializer.Serialize(writer, values);
        }
    }

    /// <summary>A role's permission, which the JSON holds as a bare string.</summary>
    public class PermissionConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(Permission);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return new Permission { Info = (string)JToken.Load(reader) };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Permission)value).Info);
        }
    }
}
