// Stand-in for the Prime31 Etcetera plug-in (e-mail composer, local notifications): it only logs what it is asked.
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		public static void showEmailComposer( string toAddress, string subject, string text, bool isHTML )
		{
			Debug.Log( "[EtceteraAndroid] e-mail to " + toAddress + ", subject: " + subject + ", body: " + text + ( isHTML ? " (html)" : string.Empty ) );
		}

		public static void checkForNotifications()
		{
			Debug.Log( "[EtceteraAndroid] check for notifications" );
		}

		public static void cancelAllNotifications()
		{
			Debug.Log( "[EtceteraAndroid] cancel all notifications" );
		}

		public static void cancelNotification( int requestCode )
		{
			Debug.Log( "[EtceteraAndroid] cancel notification " + requestCode );
		}

		public static int scheduleNotification( int secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode )
		{
			Debug.Log( "[EtceteraAndroid] notification " + requestCode + " in " + secondsFromNow + " s: " + title + " / " + subtitle + " / " + tickerText + " / " + extraData );
			return requestCode;
		}
	}
}
