// Stand-in for the Prime31 Facebook plug-in's event hub (session opened, login failed).
using System;

namespace Prime31
{
	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;

		internal static void OnSessionOpened()
		{
			if( sessionOpenedEvent != null )
			{
				sessionOpenedEvent();
			}
		}

		internal static void OnLoginFailed( P31Error error )
		{
			if( loginFailedEvent != null )
			{
				loginFailedEvent( error );
			}
		}

		internal static void RemoveHandlers()
		{
			sessionOpenedEvent = null;
			loginFailedEvent = null;
		}
	}
}
