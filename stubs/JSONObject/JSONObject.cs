// Stand-in for the JSONObject asset: a JSON tree that parses and prints text, over System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL
	}

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public string str;
	public double n;
	public bool b;

	private List<string> keys;

	public JSONObject()
	{
	}

	public JSONObject( string json )
	{
		try
		{
			using( JsonDocument doc = JsonDocument.Parse( json ?? string.Empty ) )
			{
				Read( doc.RootElement );
			}
		}
		catch( JsonException )
		{
		}
	}

	private JSONObject( JsonElement element )
	{
		Read( element );
	}

	private void Read( JsonElement element )
	{
		switch( element.ValueKind )
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach( JsonProperty property in element.EnumerateObject() )
				{
					keys.Add( property.Name );
					list.Add( new JSONObject( property.Value ) );
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				foreach( JsonElement item in element.EnumerateArray() )
				{
					list.Add( new JSONObject( item ) );
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = element.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = element.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = element.GetBoolean();
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	public JSONObject this[ string key ]
	{
		get { return GetField( key ); }
	}

	public JSONObject GetField( string key )
	{
		if( keys == null )
		{
			return null;
		}
		int index = keys.IndexOf( key );
		return index < 0 ? null : list[ index ];
	}

	public bool HasField( string key )
	{
		return keys != null && keys.Contains( key );
	}

	public void AddField( string key, string value )
	{
		AddField( key, new JSONObject { type = Type.STRING, str = value } );
	}

	public void AddField( string key, int value )
	{
		AddField( key, new JSONObject { type = Type.NUMBER, n = value } );
	}

	public void AddField( string key, bool value )
	{
		AddField( key, new JSONObject { type = Type.BOOL, b = value } );
	}

	private void AddField( string key, JSONObject value )
	{
		if( type != Type.OBJECT )
		{
			type = Type.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
		}
		keys.Add( key );
		list.Add( value );
	}

	public void Add( JSONObject value )
	{
		if( type != Type.ARRAY )
		{
			type = Type.ARRAY;
			list = new List<JSONObject>();
			keys = null;
		}
		list.Add( value );
	}

	public override string ToString()
	{
		using( MemoryStream stream = new MemoryStream() )
		{
			using( Utf8JsonWriter writer = new Utf8JsonWriter( stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping } ) )
			{
				Write( writer );
			}
			return Encoding.UTF8.GetString( stream.ToArray() );
		}
	}

	private void Write( Utf8JsonWriter writer )
	{
		switch( type )
		{
			case Type.OBJECT:
				writer.WriteStartObject();
				for( int i = 0; i < list.Count; i++ )
				{
					writer.WritePropertyName( keys[ i ] );
					list[ i ].Write( writer );
				}
				writer.WriteEndObject();
				break;
			case Type.ARRAY:
				writer.WriteStartArray();
				foreach( JSONObject item in list )
				{
					item.Write( writer );
				}
				writer.WriteEndArray();
				break;
			case Type.STRING:
				writer.WriteStringValue( str );
				break;
			case Type.NUMBER:
				writer.WriteNumberValue( n );
				break;
			case Type.BOOL:
				writer.WriteBooleanValue( b );
				break;
			default:
				writer.WriteNullValue();
				break;
		}
	}
}
