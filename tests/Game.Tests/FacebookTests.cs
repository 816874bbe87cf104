using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Facebook sign-in (stand-in service, stubs/Prime31/facebook.json) as FacebookController and
	/// GiftsController use it: login, the user, friends, the gift inbox, sending and deleting game requests.</summary>
	public class FacebookTests : GameTest
	{
		public FacebookTests()
		{
			new GameObject( "Controllers" );
		}

		private static IList Inbox( string userId )
		{
			IList data = null;
			Facebook.instance.graphRequest( userId + "/apprequests", HTTPVerb.GET, ( error, obj ) => data = ( (Dictionary<string, object>)obj )[ "data" ] as IList );
			Engine.Step();
			return data;
		}

		[Fact]
		public void LoginLoadsTheUserFriendsAndGiftsAndGiftRequestsComeAndGo()
		{
			bool authenticated = false;
			FacebookController.Instance.OnUserAuthenticated += () => authenticated = true;
			FacebookController.Instance.Initialize();
			Assert.False( authenticated );
			Assert.True( Engine.RunUntil( () => authenticated, 2 ) );
			Assert.True( UserController.Instance.isFB );
			Assert.Equal( "100000", UserController.Instance.fbID );
			Assert.Equal( "Local Player", UserController.Instance.fbNAME );
			Assert.Equal( FacebookAndroid.getAccessToken(), UserController.Instance.fbToken );

			GameController.Instance.friendsRawData = new Amf.Amf3Array();
			FacebookController.Instance.GetFBFriends();
			Assert.True( Engine.RunUntil( () => GameController.Instance.controllerInited, 1 ) );
			Dictionary<string, Friend> friends = GameController.Instance.friends;
			Assert.Equal( new[] { "Anna Berg", "Boris Lund", "Clara Moss", "Local Player" }, friends.Values.Where( f => f.installed ).Select( f => f.name ).OrderBy( n => n ).ToArray() );
			Assert.Equal( new[] { "David Nolan", "Eva Olsen" }, friends.Values.Where( f => !f.installed ).Select( f => f.name ).OrderBy( n => n ).ToArray() );
			Gift gift = Assert.Single( GiftsController.Instance.gifts );
			Assert.Equal( "lives", gift.name );
			Assert.Equal( "Anna Berg", gift.fromFBNAME );
			Assert.Same( friends[ "100001" ], gift.fromFriend );

			FacebookController.Instance.SendGiftToUser( gift.fromFBID, "addmoves" );
			FacebookController.Instance.DeleteAppRequest( gift.fullID );
			Engine.Step();
			Dictionary<string, object> sent = (Dictionary<string, object>)Assert.Single( Inbox( "100001" ) );
			Assert.Equal( "100000", ( (Dictionary<string, object>)sent[ "from" ] )[ "id" ] );
			Assert.Equal( "moves", new JSONObject( (string)sent[ "data" ] )[ "data" ][ "gift" ].str );
			FacebookController.Instance.GetActualGifts();
			Engine.Step();
			Assert.Empty( GiftsController.Instance.gifts );
		}

		[Fact]
		public void WithoutAFacebookUserTheLoginFailsAndThePlayerStaysAGuest()
		{
			Environment.SetEnvironmentVariable( "FACEBOOK_SETTINGS", Path.Combine( Path.GetTempPath(), "no-such-facebook.json" ) );
			bool authenticated = false;
			FacebookController.Instance.OnUserAuthenticated += () => authenticated = true;
			FacebookController.Instance.Initialize();
			Engine.Run( 1f );
			Assert.False( authenticated );
			Assert.False( UserController.Instance.isFB );
			Assert.False( FacebookAndroid.isSessionValid() );
		}
	}
}
