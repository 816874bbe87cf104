// Stand-in for the Prime31 plug-ins' JSON helper (dictionaries, lists and plain values), over System.Text.Json.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Prime31
{
	public static class Json
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static object decode( string json )
		{
			try
			{
				using( JsonDocument doc = JsonDocument.Parse( json ?? string.Empty ) )
				{
					return Read( doc.RootElement );
				}
			}
			catch( JsonException )
			{
				return null;
			}
		}

		private static object Read( JsonElement element )
		{
			switch( element.ValueKind )
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach( JsonProperty property in element.EnumerateObject() )
					{
						dict[ property.Name ] = Read( property.Value );
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach( JsonElement item in element.EnumerateArray() )
					{
						list.Add( Read( item ) );
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if( element.TryGetInt64( out whole ) )
					{
						return whole;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string encode( object obj )
		{
			return JsonSerializer.Serialize( obj, options );
		}

		public static T decodeObject<T>( object jsonObject )
		{
			if( jsonObject is T )
			{
				return (T)jsonObject;
			}
			string json = jsonObject as string ?? encode( jsonObject );
			return JsonSerializer.Deserialize<T>( json, options );
		}
	}
}
