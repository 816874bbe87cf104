using Xunit;

namespace Game.Tests
{
	public class JSONObjectTests
	{
		[Fact]
		public void NestedDataReadsAsTheGameReadsItAndWritesBackTheSame()
		{
			JSONObject levels = new JSONObject( "{\"levels\":[{\"num\":1,\"x\":-120.5,\"y\":40},{\"num\":2,\"x\":10,\"y\":-3,\"a\":\"boss\"}],\"Expiration\":1735689600}" );
			Assert.Equal( 2, levels[ "levels" ].list.Count );
			Assert.Equal( -120.5f, (float)levels[ "levels" ].list[ 0 ][ "x" ].n );
			JSONObject second = levels[ "levels" ].list[ 1 ];
			Assert.Equal( 2, (int)second[ "num" ].n );
			Assert.False( levels[ "levels" ].list[ 0 ].HasField( "a" ) );
			Assert.True( second.HasField( "a" ) && second[ "a" ].type == JSONObject.Type.STRING );
			Assert.Equal( "boss", second[ "a" ].str );
			Assert.Null( levels[ "missing" ] );
			Assert.Equal( 410313600, (int)( levels[ "Expiration" ].n - 1325376000 ) );

			JSONObject record = new JSONObject();
			record.AddField( "type", "helper" );
			record.AddField( "afterPurchase", true );
			record.AddField( "level_id", 7 );
			record.AddField( "uid", "Zoë \"Z\"" );
			JSONObject array = new JSONObject();
			array.Add( record );
			string text = array.ToString();
			Assert.Equal( "[{\"type\":\"helper\",\"afterPurchase\":true,\"level_id\":7,\"uid\":\"Zoë \\\"Z\\\"\"}]", text );
			Assert.Equal( text, new JSONObject( text ).ToString() );
			Assert.True( new JSONObject( text ).list[ 0 ][ "afterPurchase" ].b );
		}

		[Fact]
		public void TextThatIsNoJsonGivesANullObject()
		{
			Assert.Equal( JSONObject.Type.NULL, new JSONObject( "gift=lives" ).type );
			Assert.Equal( JSONObject.Type.NULL, new JSONObject( "{\"data\": " ).type );
			JSONObject gift = new JSONObject( "{\"data\": {\"gift\": \"lives\", \"qty\": 1} }" );
			Assert.Null( gift[ "data" ].GetField( "id" ) );
			Assert.Equal( "lives", gift[ "data" ][ "gift" ].str );
		}
	}
}
