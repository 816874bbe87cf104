// Stand-in for the Facebook service behind the Prime31 plug-in: the local user, friends and pending game
// requests come from facebook.json (env FACEBOOK_SETTINGS, else stubs/Prime31/facebook.json found walking up
// from the current or the program's folder); it holds the session and the game requests sent, answers Graph
// requests, and delivers answers and events in the next frame on the game thread (Engine.When). A fresh run
// (Engine.Reset destroys this object) starts logged out.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Prime31
{
	internal class FacebookService : MonoBehaviour
	{
		private static FacebookService instance;
		public static FacebookService Instance
		{
			get
			{
				if( instance == null )
				{
					GameObject gameObject = new GameObject( "FacebookService" );
					DontDestroyOnLoad( gameObject );
					instance = gameObject.AddComponent<FacebookService>();
				}
				return instance;
			}
		}

		internal bool sessionOpen;
		internal string accessToken = string.Empty;
		internal List<string> permissions = new List<string>();

		private Dictionary<string, object> user;
		private List<object> friends;
		private string appId;
		private string appName;
		private string pictureUrl = string.Empty;
		private List<Dictionary<string, object>> requests = new List<Dictionary<string, object>>();
		private int requestCount;
		private int sessionCount;

		#region Settings

		private void Awake()
		{
			string path = SettingsPath();
			Dictionary<string, object> settings = path == null ? null : Json.decode( File.ReadAllText( path ) ) as Dictionary<string, object>;
			if( settings == null )
			{
				Debug.LogWarning( "[FacebookService] no Facebook settings file; a login will fail" );
				settings = new Dictionary<string, object>();
			}
			user = Field( settings, "user" ) as Dictionary<string, object>;
			friends = Field( settings, "friends" ) as List<object> ?? new List<object>();
			appId = Field( settings, "appId" ) as string;
			appName = Field( settings, "appName" ) as string;
			string picture = Field( settings, "picture" ) as string;
			if( picture != null )
			{
				pictureUrl = "file://" + Path.GetFullPath( Path.Combine( Path.GetDirectoryName( path ), picture ) );
			}
			foreach( object item in Field( settings, "requests" ) as List<object> ?? new List<object>() )
			{
				Dictionary<string, object> request = item as Dictionary<string, object>;
				AddRequest( Field( request, "from" ) as string, Field( user, "id" ) as string, Field( request, "message" ) as string, Field( request, "data" ) as string );
			}
		}

		private static string SettingsPath()
		{
			string path = Environment.GetEnvironmentVariable( "FACEBOOK_SETTINGS" );
			if( !string.IsNullOrEmpty( path ) )
			{
				return File.Exists( path ) ? path : null;
			}
			return Engine.FindUp( Path.Combine( "stubs", "Prime31", "facebook.json" ) );
		}

		private static object Field( Dictionary<string, object> dict, string key )
		{
			object value;
			return dict != null && dict.TryGetValue( key, out value ) ? value : null;
		}

		#endregion

		#region Session and dialogs

		internal void Login( string[] requested )
		{
			if( user == null )
			{
				// Login fails only when no user is set up; Facebook's login can also be cancelled
				// or denied, which never happens here.
				Engine.When( null, () => FacebookManager.OnLoginFailed( P31Error.errorFromJson( "{\"message\":\"no Facebook user is set up\"}" ) ) );
				return;
			}
			if( !sessionOpen )
			{
				sessionOpen = true;
				// This made-up token is not one Facebook issues: user id 42 in the second session
				// gives local-42-2, and a login while the session is open keeps the token.
				accessToken = "local-" + Field( user, "id" ) + "-" + ( ++sessionCount );
			}
			// Each requested permission is granted at once, without the prompt or the chance to
			// decline that Facebook gives; a repeated permission is stored once.
			foreach( string permission in requested )
			{
				if( !permissions.Contains( permission ) )
				{
					permissions.Add( permission );
				}
			}
			Engine.When( null, FacebookManager.OnSessionOpened );
		}

		internal void Logout()
		{
			sessionOpen = false;
			accessToken = string.Empty;
			permissions.Clear();
		}

		internal void SendGameRequest( FacebookGameRequestContent content )
		{
			if( !sessionOpen )
			{
				Debug.LogError( "[FacebookAndroid] game request dialog without a session" );
				return;
			}
			Debug.Log( "[FacebookAndroid] game request \"" + content.title + "\" to " + string.Join( ",", content.recipients ) + ": " + content.message );
			foreach( string recipient in content.recipients )
			{
				if( recipient.Trim().Length > 0 )
				{
					// Any non-blank recipient is stored, whether or not it is a known person, and
					// no dialog opens, unlike the plug-in's game request dialog.
					AddRequest( Field( user, "id" ) as string, recipient.Trim(), content.message, content.data );
				}
			}
		}

		private void AddRequest( string from, string to, string message, string data )
		{
			Dictionary<string, object> request = new Dictionary<string, object>();
			request[ "id" ] = ( ++requestCount ) + "_" + to;
			request[ "application" ] = new Dictionary<string, object> { { "name", appName }, { "id", appId } };
			request[ "to" ] = Reference( to );
			request[ "from" ] = Reference( from );
			request[ "message" ] = message;
			if( data != null )
			{
				request[ "data" ] = data;
			}
			requests.Add( request );
		}

		#endregion

		#region Graph

		internal void Graph( string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler )
		{
			Dictionary<string, object> query = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>( parameters );
			int mark = path.IndexOf( '?' );
			if( mark >= 0 )
			{
				foreach( string pair in path.Substring( mark + 1 ).Split( '&' ) )
				{
					string[] kv = pair.Split( new[] { '=' }, 2 );
					query[ Uri.UnescapeDataString( kv[ 0 ] ) ] = kv.Length > 1 ? Uri.UnescapeDataString( kv[ 1 ] ) : string.Empty;
				}
				path = path.Substring( 0, mark );
			}
			string error = null;
			object result = null;
			if( !sessionOpen )
			{
				error = "An active access token must be used to query information about the current user.";
			}
			else if( query.ContainsKey( "access_token" ) && Convert.ToString( query[ "access_token" ] ) != accessToken )
			{
				error = "Invalid OAuth access token.";
			}
			else
			{
				result = Answer( path.Trim( '/' ).Split( '/' ), verb, query, out error );
			}
			Engine.When( null, () => completionHandler( error, result ) );
		}

		private object Answer( string[] parts, HTTPVerb verb, Dictionary<string, object> query, out string error )
		{
			error = null;
			string userId = Field( user, "id" ) as string;
			string id = parts[ 0 ] == "me" ? userId : parts[ 0 ];
			if( parts.Length == 1 )
			{
				if( id == userId && verb == HTTPVerb.GET )
				{
					return new Dictionary<string, object>( user );
				}
				Dictionary<string, object> request = requests.Find( r => (string)r[ "id" ] == id );
				if( request != null && Convert.ToString( Field( query, "method" ) ) == "delete" )
				{
					requests.Remove( request );
					return new Dictionary<string, object> { { "success", true } };
				}
			}
			else if( parts.Length == 2 && parts[ 1 ] == "apprequests" && FindPerson( id ) != null )
			{
				return Data( requests.FindAll( r => (string)( (Dictionary<string, object>)r[ "to" ] )[ "id" ] == id ).ConvertAll<object>( r => r ) );
			}
			else if( parts.Length == 2 && id == userId && ( parts[ 1 ] == "friends" || parts[ 1 ] == "invitable_friends" ) )
			{
				bool installed = parts[ 1 ] == "friends";
				List<object> list = new List<object>();
				foreach( object item in friends )
				{
					Dictionary<string, object> friend = (Dictionary<string, object>)item;
					if( ( Field( friend, "installed" ) as bool? ?? false ) == installed )
					{
						Dictionary<string, object> entry = Reference( (string)friend[ "id" ] );
						entry[ "picture" ] = Data( new Dictionary<string, object> { { "url", pictureUrl } } );
						list.Add( entry );
					}
				}
				return Data( list );
			}
			// Any other path or edge ends here, while the Graph API serves many more.
			error = "(#803) Some of the aliases you requested do not exist: " + string.Join( "/", parts );
			return null;
		}

		private Dictionary<string, object> FindPerson( string id )
		{
			if( user != null && (string)user[ "id" ] == id )
			{
				return user;
			}
			return (Dictionary<string, object>)friends.Find( f => (string)( (Dictionary<string, object>)f )[ "id" ] == id );
		}

		private Dictionary<string, object> Reference( string id )
		{
			Dictionary<string, object> person = FindPerson( id );
			return new Dictionary<string, object> { { "id", id }, { "name", person == null ? id : Field( person, "name" ) } };
		}

		private static Dictionary<string, object> Data( object data )
		{
			return new Dictionary<string, object> { { "data", data } };
		}

		#endregion

		private void OnDestroy()
		{
			FacebookManager.RemoveHandlers();
		}
	}
}
