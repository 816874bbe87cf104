// Stand-in for the Prime31 plug-ins' debug helper that prints an object as JSON.
namespace Prime31
{
	public static class Utils
	{
		public static void logObject( object obj )
		{
			UnityEngine.Debug.Log( Json.encode( obj ) );
		}
	}
}
