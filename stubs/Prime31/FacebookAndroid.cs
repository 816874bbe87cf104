// Stand-in for the Prime31 Facebook plug-in for Android: login, session and dialogs, answered by FacebookService.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class FacebookAndroid
	{
		public static void init( bool flag )
		{
			Debug.Log( "[FacebookAndroid] init" );
		}

		public static bool isSessionValid()
		{
			return FacebookService.Instance.sessionOpen;
		}

		public static void loginWithReadPermissions( string[] permissions )
		{
			FacebookService.Instance.Login( permissions );
		}

		public static void loginWithPublishPermissions( string[] permissions )
		{
			// Granted like read permissions, without the separate publish prompt the plug-in
			// shows.
			FacebookService.Instance.Login( permissions );
		}

		public static List<object> getSessionPermissions()
		{
			return new List<object>( FacebookService.Instance.permissions );
		}

		public static string getAccessToken()
		{
			return FacebookService.Instance.accessToken;
		}

		public static void logout()
		{
			FacebookService.Instance.Logout();
		}

		public static void showGameRequestDialog( FacebookGameRequestContent content )
		{
			FacebookService.Instance.SendGameRequest( content );
		}

		public static void showFacebookShareDialog( FacebookShareContent content )
		{
			Debug.Log( "[FacebookAndroid] share " + content.contentURL + " \"" + content.quote + "\"" );
		}
	}
}
