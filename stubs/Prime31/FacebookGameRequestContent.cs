// Stand-in for the Prime31 Facebook plug-in's game request (app request) dialog content.
using System.Collections.Generic;

namespace Prime31
{
	public class FacebookGameRequestContent
	{
		public FacebookGameRequestActionType requestActionType;
		public List<string> recipients;
		public string title;
		public string message;
		public string data;
		public string objectId;
		public bool frictionlessRequestsEnabled;
	}
}
