using UnityEngine;
using System.Collections;

/// <summary> Requests download. </summary>
public class WWWSingleton : MonoBehaviour 
{
	private static WWWSingleton instance;

	/// <summary>
	/// The first access creates a holder object under the controller holder, so callers never get
	/// null.
	/// </summary>
	public static WWWSingleton Instance
	{ 
		get
		{
			if (instance == null)
			{
				GameObject container = new GameObject();
				instance = container.AddComponent<WWWSingleton>();
				container.name = "WWWCoroutineSingleton";
				container.transform.parent = Common.GetControllerHolder();
			}
			return instance;
		}
	}

	public void Initialize()
	{
	}

	void Awake()
	{
		// A second copy destroys itself, which keeps one coroutine host across scene loads.
		if (instance == null) 
		{
			instance = this;
		}
		
		if (instance != this)
		{
			DestroyObject(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
	}

	/// <summary>
	/// A negative value keeps the screen from sleeping, and it is reapplied on every pause and
	/// resume.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		//add hack for no sleep lock on iphone
		Screen.sleepTimeout = -1;
	}
	
	
	/// <summary> Run a WWW-request for loading a picture. </summary>
	public void RunRequestGetTexture( string url, EventHandlerWWWTexture callback )
	{
		StartCoroutine( RunRequestCoroutineGetTexture( url, callback ) );
	}

	/// <summary> Run a WWW-request for loading a picture. </summary>
	private IEnumerator RunRequestCoroutineGetTexture( string url, EventHandlerWWWTexture callback ) 
	{
		WWW www = new WWW( url );
		yield return www;
		
		// On failure the texture callback is never called, so callers must not wait on it.
		if( string.IsNullOrEmpty( www.error ) )		
		{
			if( callback != null )
				callback( www.texture );
		}
		else
		{
			Debug.LogError( "[WWWSingleton] [RunRequestCoroutineGetTexture] Download by url = " + url + " ERROR. Message = " + www.error );
		}
	}
	
	/// <summary> Run a WWW-request for loading bytes. </summary>
	public void RunRequestGetBytes( string url, EventHandlerWWWBytes callback )
	{
		StartCoroutine( RunRequestCoroutineGetBytes( url, callback ) );
	}

	/// <summary> Run a WWW-request for loading bytes. </summary>
	private IEnumerator RunRequestCoroutineGetBytes( string url, EventHandlerWWWBytes callback ) 
	{
		WWW www = new WWW( url );
		yield return www;
		
		// On failure the error is only logged and the bytes callback is never called.
		if( string.IsNullOrEmpty( www.error ) )		
		{
			if( callback != null )
				callback( www.bytes );
		}
		else
		{			
			UDebug.LogWarning( "[" + url + "] error. " + www.error );
		}
	}

	/// <summary> Run a WWW-request for loading a string. </summary>
	public void RunRequestGetString( string url, EventHandlerWWWString callback )
	{
		StartCoroutine( RunRequestCoroutineGetString( url, callback ) );
	}

	/// <summary> Run a WWW-request for loading a string. </summary>
	private IEnumerator RunRequestCoroutineGetString( string url, EventHandlerWWWString callback ) 
	{
		WWW www = new WWW( url );
		yield return www;
		
		// String requests hide the loading dialog and show the connection error instead of calling
		// back, so a failed load never reaches the callback.
		if( string.IsNullOrEmpty( www.error ) )		
		{
			if( callback != null )
				callback( www.text );
		}
		else
		{
			DialogsController.Instance.HideLoading();
			
			ConnectionProblemDialog connectionProblem =  DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
			connectionProblem.title = "connection_error_title";
			connectionProblem.message = "connection_error_description";
			DialogsController.Instance.Show(connectionProblem.gameObject);
		}
	}

	/// <summary> Run a WWW-request posting a form and loading a string. </summary>
	public void RunRequestPostString( string url, WWWForm data, EventHandlerWWWString callback )
	{
		StartCoroutine( RunRequestCoroutinePostString( url, data, callback ) );
	}

	/// <summary> Run a WWW-request posting a form and loading a string. </summary>
	private IEnumerator RunRequestCoroutinePostString( string url, WWWForm data, EventHandlerWWWString callback ) 
	{
		WWW www = new WWW( url, data );
		yield return www;
		
		// A failed post is handled the same way as a failed string load.
		if( string.IsNullOrEmpty( www.error ) )		
		{
			if( callback != null )
				callback( www.text );
		}
		else
		{
			DialogsController.Instance.HideLoading();
			
			ConnectionProblemDialog connectionProblem =  DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
			connectionProblem.title = "connection_error_title";
			connectionProblem.message = "connection_error_description";
			DialogsController.Instance.Show(connectionProblem.gameObject);
		}
	}
}
