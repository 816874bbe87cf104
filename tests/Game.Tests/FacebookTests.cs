using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection( "Engine" )]
	public class FacebookTests : IDisposable
	{
		public FacebookTests()
		{
			Engine.Reset();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable( "FACEBOOK_SETTINGS", null );
			Engine.Reset();
		}

		private static object Graph( string path, HTTPVerb verb = HTTPVerb.GET, Dictionary<string, object> parameters = null )
		{
			string error = "no answer";
			object answer = null;
			Facebook.instance.graphRequest( path, verb, parameters, ( e, o ) => { error = e; answer = o; } );
			Engine.Step();
			Assert.Null( error );
			return answer;
		}

		private static IList Data( object answer )
		{
			return ( (Dictionary<string, object>)answer )[ "data" ] as IList;
		}

		private static string Field( object item, string key, string inner = null )
		{
			object value = ( (Dictionary<string, object>)item )[ key ];
			return ( inner == null ? value : ( (Dictionary<string, object>)value )[ inner ] ).ToString();
		}

		[Fact]
		public void LoginLoadsTheUserAndFriendsAndGameRequestsComeAndGo()
		{
			int opened = 0;
			FacebookManager.sessionOpenedEvent += () => opened++;
			FacebookAndroid.init( true );
			Assert.False( FacebookAndroid.isSessionValid() );
			FacebookAndroid.loginWithReadPermissions( new[] { "public_profile", "email", "user_friends" } );
			Assert.Equal( 0, opened );
			Engine.Step();
			Assert.Equal( 1, opened );
			Assert.True( FacebookAndroid.isSessionValid() );
			Assert.Contains( "user_friends", FacebookAndroid.getSessionPermissions() );
			string token = FacebookAndroid.getAccessToken();

			FacebookMeResult me = null;
			Facebook.instance.getMe( ( error, result ) => me = result );
			Engine.Step();
			Assert.Equal( "100000", me.id );
			Assert.Equal( "Local Player", me.name );

			IList friends = Data( Graph( "/me/friends?fields=id,name,picture" ) );
			Assert.Equal( new[] { "Anna Berg", "Boris Lund", "Clara Moss" }, new[] { Field( friends[ 0 ], "name" ), Field( friends[ 1 ], "name" ), Field( friends[ 2 ], "name" ) } );
			string picture = Field( ( (Dictionary<string, object>)friends[ 0 ] )[ "picture" ], "data", "url" );
			Assert.True( File.Exists( picture.Substring( "file://".Length ) ) );
			IList invitable = Data( Graph( "/me/invitable_friends?fields=id,name,picture" ) );
			Assert.Equal( "100004", Field( invitable[ 0 ], "id" ) );

			IList inbox = Data( Graph( "me/apprequests?access_token=" + token ) );
			Assert.Single( inbox );
			Assert.Equal( "Anna Berg", Field( inbox[ 0 ], "from", "name" ) );
			Assert.Equal( "YOUR_FACEBOOK_APP_ID", Field( inbox[ 0 ], "application", "id" ) );
			Assert.Equal( "lives", new JSONObject( Field( inbox[ 0 ], "data" ) )[ "data" ][ "gift" ].str );

			FacebookGameRequestContent content = new FacebookGameRequestContent();
			content.requestActionType = FacebookGameRequestActionType.Send;
			content.recipients = new List<string> { "100001", "100000" };
			content.data = "{\"data\": {\"gift\": \"moves\", \"qty\": 1} }";
			FacebookAndroid.showGameRequestDialog( content );
			IList annasInbox = Data( Graph( "100001/apprequests" ) );
			Assert.Equal( "Local Player", Field( annasInbox[ 0 ], "from", "name" ) );
			inbox = Data( Graph( "me/apprequests?access_token=" + token ) );
			Assert.Equal( 2, inbox.Count );

			Dictionary<string, object> delete = new Dictionary<string, object> { { "access_token", token }, { "method", "delete" } };
			Assert.Equal( "True", Field( Graph( "/" + Field( inbox[ 0 ], "id" ), HTTPVerb.POST, delete ), "success" ) );
			inbox = Data( Graph( "me/apprequests?access_token=" + token ) );
			Assert.Equal( "moves", new JSONObject( Field( Assert.Single( inbox ), "data" ) )[ "data" ][ "gift" ].str );

			string refused = null;
			Facebook.instance.graphRequest( "/" + Field( inbox[ 0 ], "id" ), HTTPVerb.POST, new Dictionary<string, object> { { "access_token", "stale" }, { "method", "delete" } }, ( e, o ) => refused = e );
			Engine.Step();
			Assert.NotNull( refused );
			FacebookAndroid.logout();
			Assert.False( FacebookAndroid.isSessionValid() );
		}

		[Fact]
		public void WithoutAFacebookUserTheLoginFails()
		{
			Environment.SetEnvironmentVariable( "FACEBOOK_SETTINGS", Path.Combine( Path.GetTempPath(), "no-such-facebook.json" ) );
			P31Error failure = null;
			FacebookManager.loginFailedEvent += e => failure = e;
			FacebookAndroid.loginWithReadPermissions( new[] { "public_profile" } );
			Engine.Step();
			Assert.NotNull( failure );
			Assert.False( FacebookAndroid.isSessionValid() );
		}
	}
}
