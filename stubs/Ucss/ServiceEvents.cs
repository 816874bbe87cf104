// Stand-in for the Ucss asset's service callbacks that the project's Ucss/Events.cs does not hold.
using UnityEngine;

namespace Ucss
{
	public delegate void EventHandlerServiceError( string error, string transactionId );
	public delegate void EventHandlerServiceTimeOut( string transactionId );
	public delegate void EventHandlerWWW( WWW www, string transactionId );
}
