/*
 * Connects the game to Facebook through the Prime31 Android plugin. It handles login and the
 * session, game-request and share dialogs, Graph requests that load friends and pending app
 * requests, and form posts that report game events to a server. Initialize subscribes to the
 * plugin's session-opened and login-failed events and then calls FBLogin. Once a session is valid,
 * OnFacebookUserAuthenticated stores the Facebook id, name, password hash and token on
 * UserController, and every later request reads them from there. GetFBFriends rebuilds
 * GameController's friends dictionary and then starts GetInvitableFriends and GetActualGifts,
 * while Friend holds one friend's profile, avatar textures and per-level scores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// A singleton component that is created on demand by Instance and kept across scene loads by
/// Awake; its work runs from plugin events, Graph callbacks and coroutines.
/// </summary>
public class FacebookController:MonoBehaviour
{
	private static FacebookController instance;
	/// <summary>
	/// On first use the getter builds a GameObject named "FacebookController", adds this component
	/// and parents it under a "Controllers" object if one exists. After OnDestroy clears the static
	/// field, the next access creates a fresh controller.
	/// </summary>
	public static FacebookController Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject holder = new GameObject();
				instance = holder.AddComponent< FacebookController >();
				holder.name = "FacebookController";
				
				GameObject parent = GameObject.Find( "Controllers" );

				if( parent != null )
				{
					holder.transform.parent = parent.transform;
				}
			}
			return instance;
		}
	}
	
	
	/* параметры для удобства задания */
	public string FBAPPID;
	/// <summary>
	/// Raised at the end of login when it has listeners and the scene is not "map"; CheckAppStatus
	/// also uses the presence of listeners as one of its conditions.
	/// </summary>
	public event EventHandler OnUserAuthenticated;
	
	
	/// <summary>
	/// Each handler is removed before it is added, so repeated calls (FBLogout calls Initialize
	/// again) leave exactly one subscription per event. Login then goes through the singleton.
	/// </summary>
	public void Initialize()
	{
		// This assignment replaces any value set in the inspector.
		FBAPPID = "YOUR_FACEBOOK_APP_ID";
		Debug.Log( "[FacebookController] [Initialize] call FacebookAndroid.init" );
		FacebookAndroid.init( true );
		Debug.Log( "[FacebookController] [Initialize] UserController.Instance.isFB = " + UserController.Instance.isFB );
		Debug.Log( "[FacebookController] [Initialize] subscribe on OnFacebookUserAuthenticated" );
		FacebookManager.sessionOpenedEvent -= OnFacebookUserAuthenticated;
		FacebookManager.loginFailedEvent -= FBloginFailedEvent;
		FacebookManager.sessionOpenedEvent += OnFacebookUserAuthenticated;
		FacebookManager.loginFailedEvent += FBloginFailedEvent;
		Debug.Log( "[FacebookController] [Initialize] call FBLogin" );
		Instance.FBLogin();
	}
	
	
	/// <summary>
	/// Turns the game's gift names into the names sent in the request data and picks the request
	/// object id for each gift; fbUserId may hold several comma-separated ids, and each one becomes
	/// a recipient. The order of the checks matters: "extra_lives_14" first becomes "lives" and
	/// then matches the "lives" check, so it gets the extra-life message and that object id. Gifts
	/// not listed keep their name and send an empty objectId.
	/// </summary>
	public void SendGiftToUser( string fbUserId, string gift, int qnt = 1 )
	{
		Debug.Log( "[FacebookController] [SendGiftToUser] fbUserId = [" + fbUserId + "] gift = [" + gift + "]" );
		string message = "Unravel the mysteries: Play Crystal Island";
		string objectId = string.Empty;
		/* добавляется проверка на соответствие настоящему наименованию бустеров, которые идут в запросе *******************/
		if( gift == "addmoves" )
		{
			gift      = "moves";
			objectId  = "310555922435839";
		}
		if( gift == "breakice" )
		{
			gift		= "destroy";
			objectId	= "1411629999111834";
		}
		if( gift == "unlock" )
		{
			objectId	= "638157949571116";
		}
		if( gift == "extra_lives_14" )
		{
			gift		= "lives";
		}
		if( gift == "extra_lives" )
		{
			gift		= "lives";
		}
		if( gift == "lives" )
		{
			message = "Extra Life: Unravel the mysteries: Play Crystal Island";
			objectId	= "1485699698313029";
		}
		/*****************************************************************************************************/
		List<string> recipients = new List<string>( fbUserId.Split( ',' ) );
		
		FacebookGameRequestContent content = new FacebookGameRequestContent();
		content.requestActionType = FacebookGameRequestActionType.Send;
		content.recipients        = recipients;
		content.title             = "Send Gift to Friend!";
		content.message           = message;
		// For gift "addmoves" with qnt 3 this yields {"data": {"gift": "moves", "qty": 3} }.
		content.data              = "{\"data\": {\"gift\": \"" + gift + "\", \"qty\": " + qnt + "} }";
		content.frictionlessRequestsEnabled = true;
		content.objectId          = objectId;
		FacebookAndroid.showGameRequestDialog( content );
		
	}
	
	
	/// <summary>
	/// Opens the plugin's share dialog with a fixed link and quote; the dialog content is the same
	/// whatever arguments are passed.
	/// </summary>
	public void InviteUser( string fbUserId, int location = 0 )
	{
		Debug.Log( "[FacebookController] [InviteUser] fbUserId = [" + fbUserId + "]" );
		
		FacebookShareContent content;
		content = new FacebookShareContent()
		{
			contentURL = "https://apps.facebook.com/crystalisland/",
			quote = "Hi! Join me in the game",
		};
		FacebookAndroid.showFacebookShareDialog( content );
	}
	
	
	/// <summary>
	/// Fetches the user's pending app requests with the stored token and hands the response
	/// dictionary to GiftsController. Only a successful, non-null response sets controllerInited,
	/// so after an error the flag keeps its previous value.
	/// </summary>
	public void GetActualGifts()
	{
		Debug.Log( "[FacebookController] [GetActualGifts]" );
		Facebook.instance.graphRequest("me/apprequests?access_token=" + UserController.Instance.fbToken, HTTPVerb.GET, ( error, obj ) =>
		{
				if( error != null )
				{
					Debug.LogError( "[FacebookController] [GetActualGifts] Request error. Message = " + error );
					return;
				}

				if( obj == null )
				{
					Debug.LogWarning( "[FacebookController] [GetActualGifts] Answer object is NULL" );
					return;
				}

				Debug.Log( "me/apprequests Graph Request finished: " );
				Utils.logObject( obj );

				var dict = obj as Dictionary< string, object >;
				GiftsController.Instance.UpdateGifts( dict );
				
				GameController.Instance.controllerInited = true;
		} );
	}
	
	
	/// <summary>
	/// The Graph request is a POST that carries method=delete, which makes it act as a delete of
	/// the request id. The response is only logged.
	/// </summary>
	public void DeleteAppRequest( string request_id )
	{
		Debug.Log( "[FacebookController] [DeleteAppRequest] request_id = " + request_id );
		var parameters = new Dictionary< string, object >();
		parameters[ "access_token" ] = UserController.Instance.fbToken;
		parameters[ "method" ] = "delete";
		Facebook.instance.graphRequest("/" + request_id, HTTPVerb.POST, parameters, ( error, obj ) =>
		{
				if( error != null )
				{
					Debug.LogError( "[FacebookController] [DeleteAppRequest] Request error. Message = " + error );
					return;
				}

				if( obj == null )
				{
					Debug.LogWarning( "[FacebookController] [DeleteAppRequest] Answer object is NULL" );
					return;
				}

				Debug.Log( "DeleteAppRequest finished: " );
				Utils.logObject( obj );
		} );
	}
	
	
	
	
	/// <summary>
	/// Rebuilds the friends dictionary from me/friends and marks every entry from this edge as
	/// installed, taking the avatar from picture.data.url. It then adds the user's own entry, lets
	/// GameController parse the friends, and chains the invitable-friends and gifts requests.
	/// </summary>
	public void GetFBFriends()
	{
		Facebook.instance.graphRequest( "/me/friends?fields=id,name,picture", HTTPVerb.GET, ( error, obj ) =>
		{
			if( error != null )
			{
				Debug.LogError( "[FacebookController] [GetFBFriends] Request error. Message = " + error );
				return;
			}
			
			if( obj == null )
			{
				Debug.LogWarning( "[FacebookController] [GetFBFriends] Answer object is NULL" );
				return;
			}

				Debug.Log( "GetFBFriends finished" );
			
				var dict = obj as Dictionary< string, object >;
				IList data_list = dict[ "data" ] as IList;
			
				// Replacing the dictionary drops every earlier entry, including invitable friends
				// from a previous run.
				GameController.Instance.friends = new Dictionary< string, Friend >();
				for( int i = 0; i < data_list.Count; i++ )
				{
					Dictionary< string, object > friend_dict = data_list[ i ] as Dictionary< string, object >;

					string fb_id = friend_dict[ "id" ].ToString();
					string name = friend_dict[ "name" ].ToString();

					Friend fr = new Friend( fb_id, name );
					fr.installed = true;
			
					Dictionary< string, object > picture_dict = friend_dict[ "picture" ] as Dictionary< string, object >;
					Dictionary< string, object > data_dict = picture_dict[ "data" ] as Dictionary< string, object >;
					fr.avatarUrl = data_dict[ "url" ].ToString();
			
					GameController.Instance.friends.Add( fb_id, fr );
				}

				// The user's own entry is keyed by fbID and flagged with me, so lists built from
				// friends can include the player.
				Friend me = new Friend( UserController.Instance.fbID, UserController.Instance.fbNAME );
				me.installed = true;
				me.me = true;
				GameController.Instance.friends.Add( UserController.Instance.fbID, me );
				
				Debug.Log( "[FacebookController] [GetFBFriends] Total friends added " + GameController.Instance.friends.Count );
				
			GameController.Instance.ParseFriendsData();
			
			Debug.Log( "[FacebookController] [GetFBFriends] call GetActualGifts" );
			// Both requests start here without waiting for each other, so their responses can
			// arrive in either order.
			Instance.GetInvitableFriends();
				Instance.GetActualGifts();
		} );
	}
	
	
	/// <summary>
	/// Adds friends who can be invited, with installed set to false, into the dictionary
	/// GetFBFriends just created; it does not reset the dictionary, so it must run after that call.
	/// These entries are the candidates for Friend.GetFriendForInvite.
	/// </summary>
	private void GetInvitableFriends()
	{
		Facebook.instance.graphRequest( "/me/invitable_friends?fields=id,name,picture", HTTPVerb.GET, ( error, obj ) =>
		{
				if( error != null )
				{
					Debug.LogError( "[FacebookController] [GetInvitableFriends] Request error. Message = " + error );
					return;
				}
		
				if( obj == null )
				{
					Debug.LogWarning( "[FacebookController] [GetInvitableFriends] Answer object is NULL" );
					return;
				}
			
				
				Debug.Log( "GetInvitableFriends finished" );
		
				var dict = obj as Dictionary< string, object >;
				IList data_list = dict[ "data" ] as IList;
			
				for( int i = 0; i < data_list.Count; i++ )
				{
					Dictionary< string, object > friend_dict = data_list[ i ] as Dictionary< string, object >;

					string fb_id = friend_dict[ "id" ].ToString();
					string name = friend_dict[ "name" ].ToString();

					Friend fr = new Friend( fb_id, name );
					fr.installed = false;
			
					Dictionary< string, object > picture_dict = friend_dict[ "picture" ] as Dictionary< string, object >;
					Dictionary< string, object > data_dict = picture_dict[ "data" ] as Dictionary< string, object >;
					fr.avatarUrl = data_dict[ "url" ].ToString();
			
					GameController.Instance.friends.Add( fb_id, fr );
				}
		} );
	}
	
	
	
	/// <summary>
	/// A coroutine, so a caller must start it with StartCoroutine. After 3 seconds it checks four
	/// things: OnUserAuthenticated has listeners, isFB is still false, and the loader dialog exists
	/// and is active. If all hold, it builds a P31Error from a JSON message and runs the
	/// login-failed path, which removes the subscriptions and hides the loader.
	/// </summary>
	public System.Collections.IEnumerator CheckAppStatus()
	{
		yield return new WaitForSeconds( 3.0f );
		
		if( Instance.OnUserAuthenticated != null && !UserController.Instance.isFB && DialogsController.Instance.dialogs != null && DialogsController.Instance.dialogs.loader != null && DialogsController.Instance.dialogs.loader.activeInHierarchy )
		{
			P31Error er = P31Error.errorFromJson( "{\"message\":\"wake up\"}" );
			FBloginFailedEvent( er );
		}
	}

	
	/// <summary>
	/// Runs on the session-opened event and is also called directly by FBLogin. Without a valid
	/// session it retries FBLogin. With a session but no fbID, or the name "Guest", it fetches the
	/// "me" profile and calls itself again, and that second call goes on to finish login. For
	/// example, on a first login fbID is empty, so getMe fills in the id and name, and the
	/// recursive call then checks permissions and stores the token.
	/// </summary>
	private void OnFacebookUserAuthenticated()
	{
		Debug.Log( "[FacebookController] [OnFacebookUserAuthenticated]" );
			if( FacebookAndroid.isSessionValid() )
			{
				if( string.IsNullOrEmpty( UserController.Instance.fbID ) || UserController.Instance.fbNAME == "Guest" )
				{
					Facebook.instance.getMe( (error, result) =>
						{
							
							if( error != null )
							{
								UnityEngine.Debug.Log( "FacebookController:: Request for user's data is failed! - error: " + error );
								// If isFB is still false at this point, FBLogout takes its other
								// branch and starts Initialize again, unless a dialog is open.
								FBLogout();
								return;
							}

							if( result == null )
							{
								UnityEngine.Debug.Log( "FacebookController:: 'me' Graph Request failed: result=" + result );
								return;
							}

							UnityEngine.Debug.Log( "FacebookController:: 'me' Graph Request result=" + result);
							UserController.Instance.isFB = true;
							PlayerPrefs.SetInt( "isFB", 1 );
							// The id is decoded from the raw result with Prime31's Json, while the
							// name is read from the result directly.
							UserController.Instance.fbID = Prime31.Json.decodeObject<Prime31.FacebookMeResult>(result).id;
							UserController.Instance.fbNAME = result.name;
							OnFacebookUserAuthenticated();
						} );
				}
				else
				{
					// If publish_actions is not among the granted permissions, this asks for it;
					// login carries on below without waiting for that request to finish.
					List<object> authorizedPermission = FacebookAndroid.getSessionPermissions();
					bool valid = false;
					foreach(object perm in authorizedPermission)
					{
						if((string) perm == "publish_actions") valid = true;
					}
					if(valid == false)
					{
						string[] permissions = { "publish_actions" };
						FacebookAndroid.loginWithPublishPermissions( permissions );
					}
					UserController.Instance.isFB = true;
					// fbPASS is the MD5 of the Facebook id followed by the server's game secret,
					// so fbID must already be set here.
					UserController.Instance.fbPASS = Common.Md5Sum( UserController.Instance.fbID + ServerController.Instance.gameSecret );
					UserController.Instance.fbToken = FacebookAndroid.getAccessToken();
					PlayerPrefs.SetInt( "isFB", 1 );
					if( OnUserAuthenticated != null )
					{
						// On the map scene, login resets game state, destroys the "Controllers"
						// object (which takes this controller with it if it is parented there) and
						// reloads StartScene instead of raising the event. On any other scene it
						// raises OnUserAuthenticated and hides the loading dialog.
						if( GameController.Instance.sceneName == "map" )
						{
							GameController.Instance.levelFinishedStatus = string.Empty;
							GameController.Instance.controllerInited = false;
							GameObject parent = GameObject.Find( "Controllers" );
							if( parent != null )
							{
								Destroy( parent );
							}
							Application.LoadLevel( "StartScene" );
						}
						else
						{
							OnUserAuthenticated();
							DialogsController.Instance.HideLoading();
						}
					}
				}
		
			}
			else
			{
				Instance.FBLogin();
			}
	}
	
	
	/// <summary>
	/// All the Do...Call methods follow one pattern: return at once unless isFB is set, post a form
	/// holding the stored token plus the event's fields, and start DoRequestByWWW without reading
	/// the response.
	/// </summary>
	public void DoDailyBonusCall( int bonus_amt )
	{
		if( !UserController.Instance.isFB )
		{
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField( "token", UserController.Instance.fbToken );
		form.AddField( "bonus_amt", bonus_amt );
		
		string url = "https://int01.game-server.example/service_og_post.php/win_bonus";
		
		StartCoroutine( DoRequestByWWW( url, form ) );
	}
	
	
	public void DoUnlockBoosterCall( string boosterId )
	{
		Debug.Log( "DoUnlockBoosterCall:: boosterId = " + boosterId );
		
		if( !UserController.Instance.isFB )
		{
			return;
		}
		
		// Maps in-game booster ids to the ids the server expects; for example "colorbox" is sent
		// as "hyper". Ids that are not listed, or that map to themselves, are sent unchanged.
		if( boosterId == "colorbox" )
		{
			boosterId = "hyper";
		}
		
		if( boosterId == "steal" )
		{
			boosterId = "steal";
		}
		
		if( boosterId == "unlock" )
		{
			boosterId = "picklock";
		}
		
		if( boosterId == "addmoves" )
		{
			boosterId = "extramoves";
		}
		
		if( boosterId == "radiusbomb" )
		{
			boosterId = "bombb";
		}
		
		if( boosterId == "breakice" )
		{
			boosterId = "icepick";
		}
		
		if( boosterId == "starbomb" )
		{
			boosterId = "tbombs";
		}
		
		if( boosterId == "swap" )
		{
			boosterId = "swap";
		}
		
		WWWForm form = new WWWForm();
		form.AddField( "token", UserController.Instance.fbToken );
		form.AddField( "booster_id", boosterId );
		
		string url = "https://int01.game-server.example/service_og_post.php/unlock_booster";
		StartCoroutine( DoRequestByWWW( url, form ) );
		
		Debug.Log( "DoUnlockBoosterCall:: end" );
	}
	
	
	/// <summary>
	/// Reports an unlocked item, sent as zone_id, and logs through UDebug.
	/// </summary>
	public void DoUnlockCampitemCall( string itemId )
	{
		UDebug.Log( "itemId = " + itemId );
		
		if( !UserController.Instance.isFB )
		{
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField( "token", UserController.Instance.fbToken );
		form.AddField( "zone_id", itemId );
		
		string url = "https://int01.game-server.example/service_og_post.php/unlock_zone";
		StartCoroutine( DoRequestByWWW( url, form ) );
		
		UDebug.Log( "end" );
	}
	
	
	/// <summary>
	/// Reports that the user passed friend userId on levelId.
	/// </summary>
	public void DoFriendPassedCall( string userId, int levelId )
	{
		if( !UserController.Instance.isFB )
		{
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField( "token", UserController.Instance.fbToken );
		form.AddField( "user_id", userId );
		form.AddField( "level_id", levelId );
		
		string url = "https://int01.game-server.example/service_og_post.php/surpass_profile";
		
		StartCoroutine( DoRequestByWWW( url, form ) );
	}
	
	
	/// <summary>
	/// Unlike the other calls, this one also sends fbID as user_id, and it posts to a different
	/// host.
	/// </summary>
	public void DoHighscoreCall( int score )
	{
		if( !UserController.Instance.isFB )
		{
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField( "token", UserController.Instance.fbToken );
		form.AddField( "user_id", UserController.Instance.fbID );
		form.AddField( "score", score );
		
		string url = "https://www.cardgame-site.example/service_og_post.php/post_highscore";
		
		StartCoroutine( DoRequestByWWW( url, form ) );
	}
	
	
	public void DoCompleteLevelCall( int levelId, int score, int stars )
	{
		if( !UserController.Instance.isFB )
		{
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField( "token", UserController.Instance.fbToken );
		form.AddField( "level_id", levelId );
		form.AddField( "score", score );
		form.AddField( "stars", stars );
		
		string url = "https://int01.game-server.example/service_og_post.php/complete_level";
		
		StartCoroutine( DoRequestByWWW( url, form ) );
	}
	
	
	/// <summary>
	/// If the environment variable OG_POST_URL is set, only the last path segment of url is kept
	/// and appended to that base. For example, with base B and a url ending in "/complete_level",
	/// the post goes to B followed by "complete_level", so B must end with its own separator. The
	/// coroutine ends once the request completes; the result is not checked.
	/// </summary>
	private IEnumerator DoRequestByWWW( string url, WWWForm postData )
	{
		string ogPostUrl = System.Environment.GetEnvironmentVariable( "OG_POST_URL" );
		if( ogPostUrl != null )
		{
			url = ogPostUrl + url.Substring( url.LastIndexOf( '/' ) + 1 );
		}
		WWW www = new WWW( url, postData );
		yield return www;
	}
	
	
	/// <summary>
	/// Removes both plugin subscriptions, so a later Initialize can add them again, and hides the
	/// loading dialog. On the "start" scene it also shows the game-type dialog.
	/// </summary>
	void FBloginFailedEvent( P31Error error )
	{
		FacebookManager.sessionOpenedEvent -= OnFacebookUserAuthenticated;
		FacebookManager.loginFailedEvent -= FBloginFailedEvent;
		DialogsController.Instance.HideLoading();
		if( GameController.Instance.sceneName == "start" )
		{
			GametypeDialog dialog = DialogsController.Instance.GetDialog( "GametypeDialog" ) as GametypeDialog;
			DialogsController.Instance.Show( dialog.gameObject, false, true );
		}
	}
	
	
	/// <summary>
	/// With no valid session it requests read permissions, and the session-opened event later runs
	/// OnFacebookUserAuthenticated; with a valid session it runs that method directly.
	/// </summary>
	public void FBLogin()
	{
		if( !FacebookAndroid.isSessionValid() )
		{
			string[] fb_permissions = { "public_profile", "email", "user_friends" };

			FacebookAndroid.loginWithReadPermissions( fb_permissions );
		}
		else
		{
			OnFacebookUserAuthenticated();
		}
	}
	
	
	/// <summary>
	/// When logged in, this clears the saved flag and fbID, logs out of the plugin, resets game
	/// state, destroys "Controllers" and reloads StartScene. When not logged in, it works as a
	/// login button instead: unless a dialog is open, it shows the loader, calls
	/// GameController.Subscribe and runs Initialize.
	/// </summary>
	public void FBLogout()
	{
		if( UserController.Instance.isFB )
		{
			PlayerPrefs.SetInt( "isFB", 0 );
			UserController.Instance.fbID = string.Empty;
			FacebookAndroid.logout();
			GameController.Instance.levelFinishedStatus = string.Empty;
			GameController.Instance.controllerInited = false;
			GameObject parent = GameObject.Find( "Controllers" );
			if( parent != null )
			{
				Destroy( parent );
			}
			Application.LoadLevel( "StartScene" );
		}
		else
		{
			if( DialogsController.Instance.OpenedDialogs > 0 )
			{
				return;
			}
			DialogsController.Instance.ShowLoader();
			GameController.Instance.Subscribe();
			Instance.Initialize();
		}
	}
	
	
	private void Awake()
	{
		DontDestroyOnLoad( this.transform.gameObject );
	}
	
	
	/// <summary>
	/// Unsubscribes only when isFB is set. The static field is cleared only if it still points to
	/// this object, so a newer instance is left in place.
	/// </summary>
	private void OnDestroy()
	{
		if( UserController.Instance.isFB )
		{
			FacebookManager.sessionOpenedEvent -= OnFacebookUserAuthenticated;
			FacebookManager.loginFailedEvent -= FBloginFailedEvent;
		}
		
		if( instance == this )
		{
			instance = null;
		}
	}
}





public class FriendScore : MyNullable
{
	public int score;
	public Friend friend;
}





/// <summary>
/// Serializable holder that pairs a friend with number and points values; me flags the user's own
/// entry.
/// </summary>
[System.Serializable]
public class FriendPoints
{
	public int points;
	public int number;
	public bool me;
	public Friend friend;
	
	public FriendPoints( Friend friend, int number, int points, bool me = false )
	{
		this.number = number;
		this.points = points;
		this.me     = me;
		this.friend = friend;
	}
}





/// <summary>
/// One friend's data. fid is the Facebook id and the key in GameController.friends; avatar textures
/// are downloaded on demand by Refresh.
/// </summary>
public class Friend : MyNullable
{
	public string id;
	public string fid;
	public string name;
	public string firstName;
	public string lastName;
	public int maxLevel;
	public int stars;
	public string avatarUrl;
	public Texture2D avatar;
	public bool installed;
	public bool me;
	public int overallScore;
	
	/// <summary>
	/// Maps a level number, counted from 1, to the friend's score on it; it is filled through
	/// highScores.
	/// </summary>
	public Dictionary< int, int > score;

	public Texture2D picture_;

	public Texture2D picture;


	public Texture2D pictureSmall;

	public Texture2D pictureNormal;

	
	private string nameURL;
	private string pictureURL;
	private string pictureNormalURL;
	private bool isGetPicture;
	private bool isGetPictureSmall;
	private bool isGetPictureNormal;
	
	/// <summary>
	/// Splits the full name on spaces: the first word becomes firstName and the second lastName,
	/// and any further words are dropped, so "A B C" gives "A" and "B". A single word sets only
	/// firstName. The picture URL uses the FACEBOOK_GRAPH_URL variable or the public Graph base,
	/// sized 128x128.
	/// </summary>
	public Friend( string fid, string full_name )
	{
		this.fid	 = fid;
		this.name  = full_name;
		string[] nameParts = this.name.Split( ' ' );
		if( nameParts.Length > 1 )
		{
			this.firstName = nameParts[ 0 ];
			this.lastName = nameParts[ 1 ];
		}
		else
		{
			this.firstName = this.name;
		}
		pictureURL = (System.Environment.GetEnvironmentVariable("FACEBOOK_GRAPH_URL") ?? "https://graph.facebook.com/") + fid + "/picture?g&width=128&height=128";
		pictureNormalURL = pictureURL;
		
		this.isGetPicture = false;
		this.isGetPictureSmall = false;
		this.isGetPictureNormal = false;
	}
	
	
	/// <summary>
	/// Write-only: assigning a string parses it into per-level scores.
	/// </summary>
	public string highScores
	{
		set
		{
			ParseHighScores( value );
		}
	}
	
	
	/// <summary>
	/// Collects the keys that are not in excludeList (which must not be null) and whose friend is
	/// not installed, then returns a random one. Up to 100 draws skip keys that are missing or
	/// null. It returns null when friends is null, when there is no candidate, or when every draw
	/// fails.
	/// </summary>
	public static Friend GetFriendForInvite( List< string > excludeList )
	{
		if( GameController.Instance.friends == null )
		{
			return null;
		}
		
		List< string > listInvite = new List< string >();
		foreach( KeyValuePair< string, Friend > row in GameController.Instance.friends )
		{
			if( !excludeList.Contains( row.Key ) && !row.Value.installed )
			{
				listInvite.Add( row.Key );
			}
		}

		if( listInvite.Count > 0 )
		{
			int random = -1;
			int blocker = 100;
			do
			{
				blocker--;
				random = UnityEngine.Random.Range( 0, listInvite.Count );
				if( random > listInvite.Count - 1 )
				{
					continue;
				}
				string key = listInvite[ random ];
				if( !GameController.Instance.friends.ContainsKey( key ) )
				{
					continue;
				}
				if( GameController.Instance.friends[ key ] == null )
				{
					continue;
				}
				return GameController.Instance.friends[ key ];
			}
			while( blocker > 0 );
		}

		return null;
	}
	
	/// <summary>
	/// These wrappers pass a downloaded texture and its size to SetPictureU; SetPictureNormal is
	/// the one used as a download callback here.
	/// </summary>
	void SetPicture( Texture2D texture )
	{
		SetPictureU( PicSize.Square, texture );
	}
	
	
	void SetPictureSmall( Texture2D texture ) 
	{
		SetPictureU( PicSize.Small, texture );
	}
	
	
	void SetPictureNormal( Texture2D texture ) 
	{
		SetPictureU( PicSize.Normal, texture );
	}


	void SetPictureLarge( Texture2D texture ) 
	{
		SetPictureU( PicSize.Large, texture );
	}
	
	
	/// <summary>
	/// Ignores a null texture, and replaces an 8x8 texture with the "def_avatar" resource. A Normal
	/// texture is also stored as the avatar on the friends entry for fid, which must exist. Once
	/// the normal picture is present, OnInit listeners are notified and their exceptions are
	/// swallowed. Listeners stay subscribed, so every later call notifies them again.
	/// </summary>
	void SetPictureU( PicSize size, Texture2D texture ) 
	{
		if( texture == null )
		{
			return;
		}

		if( texture.width == 8 && texture.height == 8 )
		{
			texture = Resources.Load< Texture2D >( "def_avatar" );
		}
		
		if( size == PicSize.Square )
		{
			picture = texture;
			isGetPicture = true;
		}
		else if( size == PicSize.Small )
		{
			pictureSmall = texture;
			isGetPictureSmall = true;
		}
		else if( size == PicSize.Normal )
		{
			pictureNormal = texture;
			GameController.Instance.friends[ fid ].avatar = texture;
			isGetPictureNormal = true;
		}
		if( initialized && OnInit != null )
		{
			try
			{
				OnInit( this );
			}
			catch
			{
				//Ошибка
			}
		}
	}
	
	
	private event EventHandlerFriend OnInit;
	
	
	/// <summary>
	/// True once the normal-size picture has been obtained, or was found already on the friends
	/// entry.
	/// </summary>
	public bool initialized
	{
		get
		{
			return isGetPictureNormal;
		}
	}
	
	
	/// <summary>
	/// Calls back at once if the friends entry for fid already has an avatar. Otherwise it queues
	/// the callback on OnInit until the normal picture arrives; Refresh starts that download, and
	/// RemoveListener removes the callback.
	/// </summary>
	public void GetFriendsTexture( EventHandlerFriend callback )
	{
		if( GameController.Instance.friends[ fid ].avatar != null )
		{
			callback( this );
		}
		else
		{
			OnInit += callback;
		}
	}
	
	
	public void RemoveListener( EventHandlerFriend callback )
	{
		OnInit -= callback;
	}
	
	
	/// <summary>
	/// Square and Small return this object's own fields. Any other size returns the avatar of the
	/// friends entry after setting clamp wrapping, so that avatar must already be loaded.
	/// </summary>
	public Texture2D GetFriendsTexture( PicSize size = PicSize.Normal )
	{
		if( size == PicSize.Square )
		{
			return picture;
		}
		
		if( size == PicSize.Small )
		{
			return pictureSmall;
		}
		
		GameController.Instance.friends[ fid ].avatar.wrapMode = TextureWrapMode.Clamp;
		return GameController.Instance.friends[ fid ].avatar;
	}
	
	
	/// <summary>
	/// Only the normal size is downloaded here. If the friends entry has no avatar, the picture is
	/// fetched from avatarUrl when it is set, or else from the constructor's URL, and
	/// SetPictureNormal receives it. If the entry already has an avatar, or fid is not a key, the
	/// picture is marked as obtained and listeners are notified. An exception while starting the
	/// request clears the flag, so a later Refresh tries again.
	/// </summary>
	public void Refresh()
	{
		if( !isGetPicture )
		{
		}
		if( !isGetPictureSmall )
		{
		}
		if( !isGetPictureNormal )
		{
			if( GameController.Instance.friends.ContainsKey( fid ) && GameController.Instance.friends[ fid ].avatar == null )
			{
				try
				{
					if( !string.IsNullOrEmpty( this.avatarUrl ) )
					{
						pictureNormalURL = this.avatarUrl;
					}
					WWWSingleton.Instance.RunRequestGetTexture( pictureNormalURL, SetPictureNormal );
				}
				catch( System.Exception ex )
				{
					isGetPictureNormal = false;
					Debug.Log( ex.Message );
				}
			}
			else
			{
				isGetPictureNormal = true;
				if( initialized && OnInit != null )
				{
					try
					{
						OnInit( this );
					}
					catch
					{
					//Ошибка
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Reads comma-separated entries of the form score-other, taking only the number before the
	/// first '-'. The n-th well-formed entry is level n, because empty or malformed entries are
	/// skipped without advancing the level: "1200-3,,800-2" gives level 1 = 1200 and level 2 = 800.
	/// Each level found in GameController.levels gets this friend's dictionary entry added to
	/// friendsOnLevel. int.Parse throws on a score that is not an integer.
	/// </summary>
	private void ParseHighScores( string scores )
	{
		if( string.IsNullOrEmpty( scores ) )
		{
			return;
		}
		
		string[] parts = scores.Split( ',' );
		if( parts.Length == 0 )
		{
			Debug.LogError( "[Friend] [ParseHighScores] scores data error. Scores = [" + scores + "]" );
			return;
		}
		
		this.score = new Dictionary< int, int >();
		int id_level = 1;
		for( int i = 0; i < parts.Length; i++ )
		{
			if( string.IsNullOrEmpty( parts[ i ] ) )
			{
				continue;
			}
			
			string[] gameParts = parts[ i ].Split( '-' );
			if( gameParts.Length < 2 )
			{
				Debug.LogError( "[Friend] [ParseHighScores] scores data error. Part[" + i + "] = [" + parts[ i ] + "]" );
				continue;
			}
			
			int scoreCur = int.Parse( gameParts[ 0 ] );
			if( !this.score.ContainsKey( id_level ) )
			{
				this.score.Add( id_level, scoreCur );
			}

			if( GameController.Instance.levels == null )
			{
				Debug.LogError( "[Friend] [ParseHighScores] GameController.Instance.levels is NULL" );
				return;
			}
			
			if( GameController.Instance.levels.ContainsKey( id_level ) )
			{
				if( GameController.Instance.levels[ id_level ].friendsOnLevel == null )
				{
					GameController.Instance.levels[ id_level ].friendsOnLevel = new List< Friend >();
				}
				GameController.Instance.levels[ id_level ].friendsOnLevel.Add( GameController.Instance.friends[ fid ] );
			}
			else
			{
				Debug.LogError( "[Friend] [ParseHighScores] Level [" + id_level + "] not found" );
			}
			
			id_level++;
		}
	}
}
