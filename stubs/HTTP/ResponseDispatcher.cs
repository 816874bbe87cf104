// Stand-in for UnityHTTP's hidden dispatcher object: it calls the requests' callbacks on the game thread, in
// the first frame that finds their answers arrived.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	internal class ResponseDispatcher : MonoBehaviour
	{
		private static ResponseDispatcher instance;
		internal static ResponseDispatcher Instance
		{
			get
			{
				if( instance == null )
				{
					GameObject gameObject = new GameObject( "ResponseDispatcher" );
					DontDestroyOnLoad( gameObject );
					instance = gameObject.AddComponent<ResponseDispatcher>();
				}
				return instance;
			}
		}

		private readonly List<KeyValuePair<Task, Action>> pending = new List<KeyValuePair<Task, Action>>();

		internal void Add( Task task, Action done )
		{
			pending.Add( new KeyValuePair<Task, Action>( task, done ) );
		}

		private void Update()
		{
			foreach( KeyValuePair<Task, Action> entry in pending.ToArray() )
			{
				if( entry.Key.IsCompleted )
				{
					pending.Remove( entry );
					entry.Value();
				}
			}
		}
	}
}
