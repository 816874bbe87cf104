// Stand-in for the Ucss asset's HTTP service: each transaction is a WWW (HttpClient underneath, on the
// engine's clock) whose callback comes on the game thread (Engine.When). A request that has not answered, or has
// failed, by its time-out (at most the engine's wait for an answer) is reported as timed out.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ucss
{
	public class HttpService
	{
		private sealed class Transaction
		{
			public string id;
			public WWW www;
			public DateTime deadline;
			public EventHandlerHTTPBytes bytesCallback;
			public EventHandlerHTTPString stringCallback;
			public EventHandlerWWW wwwCallback;
			public EventHandlerServiceError onError;
			public EventHandlerServiceTimeOut onTimeOut;
		}

		internal static readonly HttpService Instance = new HttpService();

		private readonly List<Transaction> transactions = new List<Transaction>();
		private int count;

		public string GetBytes( string url, EventHandlerHTTPBytes onOk, EventHandlerServiceError onError, EventHandlerServiceTimeOut onTimeOut, int timeOut )
		{
			Transaction t = Begin( new WWW( url ), timeOut, onError, onTimeOut );
			t.bytesCallback = onOk;
			return t.id;
		}

		public string GetString( HTTPRequest request )
		{
			return Begin( new WWW( request.url ), request );
		}

		public string PostForm( HTTPRequest request )
		{
			return Begin( new WWW( request.url, request.formData ), request );
		}

		public void RemoveTransaction( string transactionId )
		{
			transactions.RemoveAll( t => t.id == transactionId );
		}

		private string Begin( WWW www, HTTPRequest request )
		{
			Transaction t = Begin( www, request.timeOut, request.onError, request.onTimeOut );
			t.stringCallback = request.stringCallback;
			t.wwwCallback = request.wwwCallback;
			return t.id;
		}

		private Transaction Begin( WWW www, int timeOut, EventHandlerServiceError onError, EventHandlerServiceTimeOut onTimeOut )
		{
			Transaction t = new Transaction();
			t.id = ( ++count ).ToString();
			t.www = www;
			float seconds = timeOut > 0 ? Math.Min( timeOut, Engine.RequestTimeoutSeconds ) : Engine.RequestTimeoutSeconds;
			t.deadline = DateTime.UtcNow.AddSeconds( seconds );
			t.onError = onError;
			t.onTimeOut = onTimeOut;
			transactions.Add( t );
			Engine.When( () => t.www.isDone || DateTime.UtcNow >= t.deadline, () => Finish( t ) );
			return t;
		}

		private void Finish( Transaction t )
		{
			if( !transactions.Remove( t ) )
			{
				return;
			}
			bool failed = t.www.isDone && !string.IsNullOrEmpty( t.www.error );
			if( ( !t.www.isDone || failed ) && DateTime.UtcNow >= t.deadline )
			{
				if( t.onTimeOut != null )
				{
					t.onTimeOut( t.id );
				}
				return;
			}
			if( failed )
			{
				if( t.onError != null )
				{
					t.onError( t.www.error, t.id );
				}
				return;
			}
			if( t.bytesCallback != null )
			{
				t.bytesCallback( t.www.bytes, t.id );
			}
			if( t.stringCallback != null )
			{
				t.stringCallback( t.www.text, t.id );
			}
			if( t.wwwCallback != null )
			{
				t.wwwCallback( t.www, t.id );
			}
		}
	}
}
