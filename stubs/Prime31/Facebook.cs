// Stand-in for the Prime31 Facebook plug-in's Graph client; the answers come from FacebookService.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public void graphRequest( string path, HTTPVerb verb, Action<string, object> completionHandler )
		{
			graphRequest( path, verb, null, completionHandler );
		}

		public void graphRequest( string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler )
		{
			// Nothing goes over the network, unlike the plug-in; the local answer comes in the
			// next frame.
			FacebookService.Instance.Graph( path, verb, parameters, completionHandler );
		}

		public void getMe( Action<string, FacebookMeResult> completionHandler )
		{
			graphRequest( "me", HTTPVerb.GET, ( error, obj ) =>
			{
				completionHandler( error, error == null ? Json.decodeObject<FacebookMeResult>( obj ) : null );
			} );
		}
	}
}
