// Stand-in for the UnityHTTP request (namespace HTTP): a body and headers sent with HttpClient, held on the
// engine's clock (Engine.Track); the callback comes in a later frame on the game thread. The stand-in
// server's self-signed certificate is trusted on the loopback address.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		private static readonly HttpClient client = new HttpClient( new HttpClientHandler
		{
			ServerCertificateCustomValidationCallback = ( message, certificate, chain, errors ) => errors == SslPolicyErrors.None || message.RequestUri.IsLoopback
		} );

		private readonly string method;
		private readonly string uri;
		private readonly byte[] bytes;
		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public Request( string method, string uri, byte[] bytes )
		{
			this.method = method;
			this.uri = uri;
			this.bytes = bytes;
		}

		public void AddHeader( string name, string value )
		{
			headers.Add( new KeyValuePair<string, string>( name, value ) );
		}

		public void Send( Action<Request> callback )
		{
			HttpRequestMessage message = new HttpRequestMessage( new HttpMethod( method.ToUpperInvariant() ), uri );
			message.Content = new ByteArrayContent( bytes ?? new byte[ 0 ] );
			foreach( KeyValuePair<string, string> header in headers )
			{
				if( !message.Headers.TryAddWithoutValidation( header.Key, header.Value ) )
				{
					message.Content.Headers.TryAddWithoutValidation( header.Key, header.Value );
				}
			}
			CancellationTokenSource timeout = new CancellationTokenSource( TimeSpan.FromSeconds( Engine.RequestTimeoutSeconds ) );
			Task<HttpResponseMessage> send = client.SendAsync( message, timeout.Token );
			Engine.Track( send );
			ResponseDispatcher.Instance.Add( send, () =>
			{
				if( send.Status != TaskStatus.RanToCompletion )
				{
					Debug.LogWarning( "[HTTP.Request] " + method + " " + uri + " failed: " + ( send.Exception != null ? send.Exception.GetBaseException().Message : "timed out" ) );
				}
				else
				{
					send.Result.Dispose();
				}
				if( callback != null )
				{
					callback( this );
				}
			} );
		}
	}
}
