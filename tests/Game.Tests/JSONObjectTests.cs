using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	/// <summary>JSON read by the game (GameController's init data, the level positions) and written by it
	/// (StatsController's records), through the JSONObject stand-in.</summary>
	public class JSONObjectTests : GameTest
	{
		[Fact]
		public void TheInitAnswerFillsPackagesAndDailyBonusAndARecordWritesBackTheSame()
		{
			JSONObject answer = new JSONObject( "{\"dailyBonus\":{\"isBonus\":1,\"consecutive\":6},\"paymentPackages\":[{\"id\":\"3\",\"title\":\"Pile\",\"description\":\"Coins\",\"currency\":\"500\",\"usd\":\"5\"},{\"id\":\"12\",\"title\":\"Hearts\",\"description\":\"Lives\",\"currency\":\"5\",\"usd\":\"50\"}],\"levels\":[{\"num\":1,\"x\":-120.5,\"y\":40},{\"num\":2,\"x\":10,\"y\":-3,\"a\":\"boss\"}],\"Expiration\":1735689600}" );
			GameController.Instance.DailyBonusInit( answer[ "dailyBonus" ] );
			GameController.Instance.PaymentPackagesInit( answer[ "paymentPackages" ] );
			Assert.True( GameController.Instance.dailyBonus.isBonus );
			Assert.Equal( 4, GameController.Instance.dailyBonus.consecutive );
			Assert.Equal( 500, GameController.Instance.extraCoins[ "coins3" ].value );
			Assert.Equal( "Pile", GameController.Instance.extraCoins[ "coins3" ].title );
			Assert.Equal( 100f, GameController.Instance.extraLives[ "lives12" ].price );
			JSONObject second = answer[ "levels" ].list[ 1 ];
			Assert.Equal( -120.5f, (float)answer[ "levels" ].list[ 0 ][ "x" ].n );
			Assert.True( second.HasField( "a" ) && second[ "a" ].type == JSONObject.Type.STRING && second[ "a" ].str == "boss" );
			Assert.False( answer[ "levels" ].list[ 0 ].HasField( "a" ) );
			Assert.Null( answer[ "missing" ] );
			Assert.Equal( 410313600, (int)( answer[ "Expiration" ].n - 1325376000 ) );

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
		}

		private static Dictionary<string, object> Request( string id, string data )
		{
			return new Dictionary<string, object>
			{
				{ "id", id },
				{ "to", new Dictionary<string, object> { { "id", "100000" } } },
				{ "from", new Dictionary<string, object> { { "id", "100001" }, { "name", "Anna Berg" } } },
				{ "application", new Dictionary<string, object> { { "id", "app" } } },
				{ "data", data }
			};
		}

		[Fact]
		public void AGiftRequestWhoseDataIsNoGiftObjectIsSkipped()
		{
			UserController.Instance.fbID = "100000";
			FacebookController.Instance.FBAPPID = "app";
			GameController.Instance.friends = new Dictionary<string, Friend>();
			List<object> requests = new List<object>
			{
				Request( "1_100000", "gift=lives" ),
				Request( "2_100000", "{\"data\": " ),
				Request( "3_100000", "{\"data\": {\"id\": 4} }" ),
				Request( "4_100000", "{\"data\": {\"gift\": \"destroy\", \"qty\": 1} }" )
			};
			GiftsController.Instance.UpdateGifts( new Dictionary<string, object> { { "data", requests } } );
			Gift gift = Assert.Single( GiftsController.Instance.gifts );
			Assert.Equal( "4_100000", gift.fullID );
			Assert.Equal( "breakice", gift.name );
		}
	}
}
