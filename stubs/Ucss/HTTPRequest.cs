// Stand-in for the Ucss asset's HTTP request description (address, form, callbacks, time-out in seconds).
using UnityEngine;

namespace Ucss
{
	public class HTTPRequest
	{
		public string url;
		public WWWForm formData;
		public EventHandlerHTTPString stringCallback;
		public EventHandlerWWW wwwCallback;
		public int timeOut;
		public EventHandlerServiceTimeOut onTimeOut;
		public EventHandlerServiceError onError;
	}
}
