using System.Collections.Generic;
using System.Text.Json;

namespace DataLinkMesWork
{
    /// <summary>
    /// The JSON request that the web service hands on, e.g.
    /// {"Name":"procedure","Param":{"name":"value"}}, or one value inside it.
    /// </summary>
    public class JsonData
    {
        private readonly JsonElement element;

        private JsonData( JsonElement element )
        {
            this.element = element;
        }

        /// <summary>
        /// Reads the request's JSON text.
        /// </summary>
        public static JsonData Parse( string json )
        {
            using ( JsonDocument document = JsonDocument.Parse( json ) )
            {
                return new JsonData( document.RootElement.Clone() );
            }
        }

        public bool ContainsKey( string key )
        {
            return element.ValueKind == JsonValueKind.Object && element.TryGetProperty( key, out _ );
        }

        /// <summary>
        /// The member named key; a missing key throws KeyNotFoundException.
        /// </summary>
        public JsonData this[string key]
        {
            get { return new JsonData( element.GetProperty( key ) ); }
        }

        /// <summary>
        /// A string's text; any other value as its JSON text.
        /// </summary>
        public override string ToString()
        {
            return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
        }

        /// <summary>
        /// The members of an object with their values as .NET values: text, long, decimal, bool,
        /// or DBNull for null; arrays and objects keep their JSON text.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, object>> Members()
        {
            foreach ( JsonProperty property in element.EnumerateObject() )
            {
                yield return new KeyValuePair<string, object>( property.Name, ToValue( property.Value ) );
            }
        }

        private static object ToValue( JsonElement value )
        {
            switch ( value.ValueKind )
            {
                case JsonValueKind.String:
                    return value.GetString();
                case JsonValueKind.Number:
                    return value.TryGetInt64( out long whole ) ? whole : (object)value.GetDecimal();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                case JsonValueKind.Null:
                    return System.DBNull.Value;
                default:
                    return value.GetRawText();
            }
        }
    }
}
