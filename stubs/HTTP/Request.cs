// Stand-in for the UnityHTTP request (namespace HTTP): a body and headers POSTed through WWW (on the engine's
// clock); the callback comes on the game thread in the frame after the answer (Engine.When).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		private readonly string method;
		private readonly string uri;
		private readonly byte[] bytes;
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public Request( string method, string uri, byte[] bytes )
		{
			this.method = method;
			this.uri = uri;
			this.bytes = bytes;
		}

		public void AddHeader( string name, string value )
		{
			headers[ name ] = value;
		}

		public void Send( Action<Request> callback )
		{
			WWW www = new WWW( uri, bytes, headers );
			Engine.When( () => www.isDone, () =>
			{
				if( www.error != null )
				{
					Debug.LogWarning( "[HTTP.Request] " + method + " " + uri + " failed: " + www.error );
				}
				if( callback != null )
				{
					callback( this );
				}
			} );
		}
	}
}
