/*
 * Talks to the game backend over two channels. One is a JSON web API at serverAPIURL, reached by
 * GET or POST requests that carry an MD5 hash of the player's identity plus gameSecret, and used
 * for login, account merging and purchase checks. The other is AMF remoting through the
 * RemoteManager at serverAMFURL, used for gameplay data. Login runs as a chain: an Init*User
 * request, then its JSON callback, which sets serverAMFURL and assetPathURL, then InitGame* with a
 * global AMF header, then the InitGameDelay coroutine, which fills the other controllers and picks
 * the first scene. Map and camp backgrounds download one file at a time: SaveBytes writes each
 * file and restarts the scan, and the backgroundUpdate event drives the loading bar until GoToMap
 * runs.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Amf;

/// <summary>
/// Every AMF method below follows the same steps: build an Amf3Array of positional parameters, name
/// a service and method, attach one success handler and the shared onRemoteFail, then point
/// _remoteManager at serverAMFURL and call it.
/// </summary>
public class ServerController : MonoBehaviour
{
	/// <summary>
	/// Set only by the Instance getter. Cleared in OnDestroy, but only when the object being
	/// destroyed is this same instance.
	/// </summary>
	static private ServerController instance;
	/// <summary>
	/// Lives on the same GameObject as this controller. Each AMF call sets its url just before
	/// Call, so a serverAMFURL replaced by a login callback takes effect on the next request.
	/// </summary>
	private RemoteManager _remoteManager;
	/// <summary>
	/// Becomes true when Instance creates the object and false in OnDestroy. Reading this flag,
	/// unlike reading Instance, never creates the controller.
	/// </summary>
	public static bool isAlive = false;
	
	/// <summary>
	/// Creates the controller on first access. It builds a GameObject named "ServerController"
	/// under the common controller holder, adds this component and a RemoteManager, and only then
	/// runs Initialize, so the API URL and secret are set before any caller gets the instance back.
	/// </summary>
	public static ServerController Instance
	{
		get
		{
			if (instance == null)
            {
				// A new GameObject is active, so Unity runs Awake during the AddComponent on the
				// next line. That applies DontDestroyOnLoad before the object is parented.
				GameObject newGO = new GameObject();
				instance = newGO.AddComponent<ServerController>();
                newGO.name = "ServerController";
                newGO.transform.parent = Common.GetControllerHolder();
				instance._remoteManager = newGO.AddComponent<RemoteManager>();
				isAlive = true;
				instance.Initialize();
            }
			return instance;
		}
	}
	
	/// <summary>
	/// Base of every JSON API request. Each method appends path segments to it directly, so the
	/// value has to end with a slash.
	/// </summary>
	private string serverAPIURL;
	/// <summary>
	/// Appended last to GET requests so the API answers in JSON. The Android POST sends a "format"
	/// form field instead.
	/// </summary>
	private string serverAPIFORMAT;
	/// <summary>
	/// Replaced by the "gameServer" value from either login callback, with "http:" rewritten to
	/// "https:". Until then it holds whatever the inspector set.
	/// </summary>
	public string serverAMFURL;
	/// <summary>
	/// Root for background image downloads, taken from the "assetPath" login field.
	/// </summary>
	public string assetPathURL;
	[HideInInspector]
	public string serverRecourcesURL;
	/// <summary>
	/// Appended to the identity values before hashing, both in every JSON API request and in the
	/// mobile AMF password.
	/// </summary>
	public string gameSecret;
	/// <summary>
	/// Raised after a getLives response and by OnLivesInitedFake.
	/// </summary>
	public event EventHandler OnLivesRefresh;
	/// <summary>
	/// Raised after both useItem and buyItem responses, because they share one handler.
	/// </summary>
	public event EventHandler OnBusterBought;
	public event EventHandlerWWWString OnPurchaseVerified;
	/// <summary>
	/// Raised by SaveBytes after each saved file and at the end of a scan pass in
	/// GetBackgroundIfNeeded. InitGameDelay subscribes CheckBackgroundDownload, and
	/// CheckBackgroundDownload clears the event when loading ends.
	/// </summary>
	public event EventHandler backgroundUpdate;

	/// <summary>
	/// Shared between the downloaders and SaveBytes. It chooses the local folder and which
	/// downloader resumes after a file is saved. Each downloader starts at most one request per
	/// call and then returns.
	/// </summary>
	private string downloadSourceType;
	private string downloadSourceName;
	/// <summary>
	/// Counts backgroundUpdate events seen by CheckBackgroundDownload. Loading ends when this
	/// reaches mapBackgroundProcessTotal.
	/// </summary>
	private int mapBackgroundProcessCalls;
	private int mapBackgroundProcessTotal;
	/// <summary>
	/// Stored range of map indices that SaveBytes passes back into GetBackgroundIfNeeded. A value
	/// of 0 means the full range, 2..mapBackroundCount.
	/// </summary>
	private int mapBackgroundDownloadStartId;
	private int mapBackgroundDownloadEndId;
	public bool mapBackgroundDownloadInProcess;
	/// <summary>
	/// Maps each download's transaction id to the file name it should be saved under. SaveBytes
	/// reads it; entries are never removed.
	/// </summary>
	private Dictionary<string, string> backgroundsDownload;
	/// <summary>
	/// Highest map image index. Map files run from map_2.jpg up to this number.
	/// </summary>
	public int mapBackroundCount = 90;
	
	public void Initialize()
	{
		// An environment variable, when set, replaces the built-in base URL; it must also end with
		// a slash.
		serverAPIURL = Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://api.crystal.example/api/game/";
		serverAPIFORMAT = "/format/json";
		
		gameSecret = "GAME_SECRET_PLACEHOLDER";

        // This must exist before any background download, because both downloaders write
        // transaction ids into it.
        backgroundsDownload = new Dictionary<string, string>();
    }
	
	/// <summary>
	/// Requests a Facebook login. The URL is base +
	/// "init/uid/{fbID}/token/{fbToken}/hash/{md5(fbID+fbToken+gameSecret)}/format/json". The
	/// values are concatenated as they are, so each fills exactly one path segment only if it
	/// contains no slash. The reply goes to InitFBUserCallback.
	/// </summary>
	public void InitFBUser()
	{
		string fbID = UserController.Instance.fbID;
		string fbToken = UserController.Instance.fbToken;

        UDebug.Log(fbID);

        string request = serverAPIURL;
		request += "init/uid/" + fbID + "/token/" + fbToken + "/hash/" + Common.Md5Sum(fbID + fbToken + ServerController.Instance.gameSecret);
		request += serverAPIFORMAT;
		try {
			WWWSingleton.Instance.RunRequestGetString(request, new EventHandlerWWWString(InitFBUserCallback));
		} catch(Exception e) {
			// A failure here is only logged. InitGameFB runs only from the callback, so login
			// stops at this point.
			Debug.LogError("[ServerController] [InitFBUser] Exception! Message = " + e.Message);
		}
	}
	
	/// <summary>
	/// Mobile counterpart of InitFBUser. The hash covers deviceID + gameSecret only, and the reply
	/// goes to InitMobileUserCallback.
	/// </summary>
	public void InitMobileUser()
	{
		string deviceID = UserController.Instance.deviceID;
		string request = serverAPIURL;
		request += "initMobi/device_id/" + deviceID + "/hash/" + Common.Md5Sum(deviceID + ServerController.Instance.gameSecret);
		request += serverAPIFORMAT;
		try {
			WWWSingleton.Instance.RunRequestGetString(request, new EventHandlerWWWString(InitMobileUserCallback));
		} catch(Exception e) {
			Debug.LogError("[ServerController] [InitMobileUser] Exception! Message = " + e.Message);
		}	
	}
	
	/// <summary>
	/// Asks the server to attach the device account to the Facebook account. The hash is the same
	/// as in InitFBUser, and device_id comes after it as an extra segment. MergeMobileToFBCallback
	/// restarts the Facebook login on success.
	/// </summary>
	public void MergeMobileToFBUser()
	{
		string fbID = UserController.Instance.fbID;
		string fbToken = UserController.Instance.fbToken;
		string deviceID = UserController.Instance.deviceID;
		string request = serverAPIURL;
		request += "mobileFbMerge/uid/" + fbID + "/token/" + fbToken + "/hash/" + Common.Md5Sum(fbID + fbToken + ServerController.Instance.gameSecret) + "/device_id/" + deviceID;
		request += serverAPIFORMAT;
		try {
			WWWSingleton.Instance.RunRequestGetString(request, new EventHandlerWWWString(MergeMobileToFBCallback));
		} catch(Exception e) {
			Debug.LogError("[ServerController] [MergeMobileToFBUser] Exception! Message = " + e.Message);
		}
	}

	/// <summary>
	/// Second step of the Facebook login. It moves the loading bar to 50, registers the "data"
	/// header with fbId and the stored fbPASS, and calls InitService.initGame.
	/// </summary>
	public void InitGameFB()
	{
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 50;
        }
		Amf3Object headerData = new Amf3Object();
		Amf3Array requestParams = new Amf3Array();
		
		headerData["fbId"] = UserController.Instance.fbID;
		headerData["password"] = UserController.Instance.fbPASS;
		// Added as a global header, not on this request. The later AMF calls in this class set no
		// header of their own, so they depend on it.
		AMFRequest.addGlobalHeader("data", false, headerData);
		
		// The first parameter is an empty list and the second the fixed language code "en". The
		// locale read in InitFBUserCallback does not change it.
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		requestParams.DenseArray.Add("en");
		
		AMFRequest request = new AMFRequest("InitService", "initGame", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteInitGameResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// Mobile counterpart of InitGameFB. The only difference is that the header carries mobileId
	/// and a password computed here.
	/// </summary>
	public void InitGameMobile()
	{
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 50;
        }
        Amf3Object headerData = new Amf3Object();
		Amf3Array requestParams = new Amf3Array();
		
		// The password is md5(mobileID + gameSecret). mobileID was just replaced by the server's
		// userId in InitMobileUserCallback when that field was a string.
		UserController.Instance.mobilePASS = Common.Md5Sum(UserController.Instance.mobileID + ServerController.Instance.gameSecret);
		headerData["mobileId"] = UserController.Instance.mobileID;
		headerData["password"] = UserController.Instance.mobilePASS;
		AMFRequest.addGlobalHeader("data", false, headerData);
		
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		requestParams.DenseArray.Add("en");
		
		AMFRequest request = new AMFRequest("InitService", "initGame", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteInitGameResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// Asks for the profile again. onUpdateProfileResponse applies extras and lives, but not the
	/// full user data.
	/// </summary>
	public void UpdateProfile()
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		
		AMFRequest request = new AMFRequest("InitService", "getProfile", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onUpdateProfileResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// Sends seven positional parameters whose order is the server's contract: level, score, stars,
	/// cleared flag, coin change, cash change, treasures. Treasures defaults to 0.
	/// </summary>
	public void SaveLevelResults(int levelNo, int score, int stars, bool isLevelCleared, int coinsDiff, int cashDiff, int treasures=0)
	{
		Amf3Array requestParams = new Amf3Array();

		requestParams.DenseArray.Add(levelNo);
		requestParams.DenseArray.Add(score);
		requestParams.DenseArray.Add(stars);
		requestParams.DenseArray.Add(isLevelCleared);
		requestParams.DenseArray.Add(coinsDiff);
		requestParams.DenseArray.Add(cashDiff);
		requestParams.DenseArray.Add(treasures);

		AMFRequest request = new AMFRequest("UserService", "saveUserData", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteSaveLevelResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	public void RefreshLives()
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		
		AMFRequest request = new AMFRequest("LivesService", "getLives", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteGetLivesResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// AddLive and RemoveLive share onRemoteChangeLivesResponse, which expects the reply to hold
	/// the whole "lives" block.
	/// </summary>
	public void AddLive()
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		
		AMFRequest request = new AMFRequest("LivesService", "addLife", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteChangeLivesResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	public void RemoveLive()
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		
		AMFRequest request = new AMFRequest("LivesService", "removeLife", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteChangeLivesResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// Maps legacy gift labels to the current ones before sending: "addmoves" becomes "moves",
	/// "breakice" becomes "destroy", and "extra_lives_14" becomes "life". Any other label is sent
	/// unchanged, followed by the sender's id.
	/// </summary>
	public void GetGift(string label, string fromFriend)
	{

		Amf3Array requestParams = new Amf3Array();
		
		if (label=="addmoves"){ // very very hacky hack for old string version of gifts
			label="moves";
		}
        if (label == "breakice")
        { // very very hacky hack for old string version of gifts
            label = "destroy";
        }

        if (label == "extra_lives_14")
        { // very very hacky hack for old string version of gifts
            label = "life";
        }
		requestParams.DenseArray.Add(label);
		requestParams.DenseArray.Add(fromFriend);
		
		AMFRequest request = new AMFRequest("GiftsService", "acceptGift", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteGetGiftResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	public void RefreshItems()
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		
		AMFRequest request = new AMFRequest("ItemsService", "loadBoosters", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteRefreshItemsResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// UseBooster and BuyBooster differ only in the remote method name. Both end in OnBusterBought.
	/// </summary>
	public void UseBooster(string name)
	{
		Amf3Array requestParams = new Amf3Array();

		requestParams.DenseArray.Add(name);

		AMFRequest request = new AMFRequest("ItemsService", "useItem", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteUseBoosterResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}

	public void BuyBooster(string name)
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add(name);
		
		AMFRequest request = new AMFRequest("ItemsService", "buyItem", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteUseBoosterResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	public void BuyValue()
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		
		AMFRequest request = new AMFRequest("UserService", "buyValue", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteBuyValueResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// The area id is sent as is; the reply is the user's full area list, which
	/// onRemoteUnlockZoneResponse passes to UpdateAreas.
	/// </summary>
	public void UnlockZone(int areaId)
	{
		Amf3Array requestParams = new Amf3Array();;
		
		requestParams.DenseArray.Add(areaId);
		
		AMFRequest request = new AMFRequest("UserService", "unlockArea", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteUnlockZoneResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	public void AddCoins(int value)
	{
		Amf3Array requestParams = new Amf3Array();

		requestParams.DenseArray.Add(value);

		AMFRequest request = new AMFRequest("StoreService", "addCoins", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteAddCoinsResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}

	public void AddCash(int value)
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add(value);
		
		AMFRequest request = new AMFRequest("StoreService", "addCash", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteAddCashResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// The extra id is sent as given. The reply's "coins" value replaces the local balance instead
	/// of being added to it.
	/// </summary>
	public void BuyExtraCoins(int extraId)
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add(extraId);
		
		AMFRequest request = new AMFRequest("StoreService", "buyExtraCoins", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteBuyExtraCoinsResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	public void BuyExtraCash(int extraId)
	{
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add(extraId);
		
		AMFRequest request = new AMFRequest("StoreService", "buyExtraCash", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteBuyExtraCashResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// Picks the remote method by id. 1 refills lives, 2 adds a slot and refills, and 3 and 4 grant
	/// unlimited lives for a duration in seconds. All four replies go to
	/// onRemoteChangeLivesResponse.
	/// </summary>
	public void BuyExtraLives(int extraId)
	{
		Amf3Array requestParams = new Amf3Array();
		AMFRequest request = null;
		
		if (extraId==1)
		{
			request = new AMFRequest("LivesService", "refillLives", requestParams);
			requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		}
		if (extraId==2)
		{
			request = new AMFRequest("LivesService", "addSlotAndRefill", requestParams);
			requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		}
		if (extraId==3)
		{
			requestParams.DenseArray.Add(86400); // 24h
			request = new AMFRequest("LivesService", "addUnlimited", requestParams);
		}
		if (extraId==4)
		{
			// 86400 * 7 = 604800 seconds.
			requestParams.DenseArray.Add(86400*7); // 7 days
			request = new AMFRequest("LivesService", "addUnlimited", requestParams);
		}
		
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteChangeLivesResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}

    /// <summary>
    /// Uses the Facebook route when fbID is non-empty and the device route otherwise, with the same
    /// hashes as the two login requests. The receipt is appended as one path segment.
    /// </summary>
    public void SendVerifyPaymentRequest(string receipt)
    {
        string fbID = UserController.Instance.fbID;
        string fbToken = UserController.Instance.fbToken;
        string deviceID = UserController.Instance.deviceID;
        string request = serverAPIURL;

        if (!String.IsNullOrEmpty(fbID))
        {
            request += "verifyPayments/uid/" + fbID + "/token/" + fbToken + "/hash/" + Common.Md5Sum(fbID + fbToken + ServerController.Instance.gameSecret) + "/receipt/" + receipt;
        }
        else
        {
            request += "verifyMobilePayments/device_id/" + deviceID + "/hash/" + Common.Md5Sum(deviceID + ServerController.Instance.gameSecret) + "/receipt/" + receipt;
        }
        request += serverAPIFORMAT;
        
        Debug.Log("[SendVerifyPaymentRequest] request sent");

        try
        {
            // The reply is handled by VerifyPaymentIOSCallback, which the Android POST shares.
            WWWSingleton.Instance.RunRequestGetString(request, new EventHandlerWWWString(VerifyPaymentIOSCallback));
        }
        catch (Exception e)
        {
            Debug.LogError("[ServerController] [SendVerifyPaymentRequest] Exception! Message = " + e.Message);
        }

    }

    /// <summary>
    /// Sends the same identity and hash rules as a POST form rather than in the path. The order id,
    /// package id, raw purchase JSON (field "json_sig") and signature are added to either route.
    /// </summary>
    public void SendVerifyAndroidPaymentRequest(string orderId, string packageId, string originalJson, string signature)
    {
        string fbID = UserController.Instance.fbID;
        string fbToken = UserController.Instance.fbToken;
        string deviceID = UserController.Instance.deviceID;
        string request = serverAPIURL;

        WWWForm data = new WWWForm();
        if (!String.IsNullOrEmpty(fbID))
        {
            request += "verifyAndroidPayments";
            data.AddField("uid", fbID);
            data.AddField("token", fbToken);
            data.AddField("hash", Common.Md5Sum(fbID + fbToken + ServerController.Instance.gameSecret));
            data.AddField("order_id", orderId);
            data.AddField("package_id", packageId);
            data.AddField("json_sig", originalJson);
            data.AddField("signature", signature);
        }
        else
        {
            request += "verifyAndroidMobilePayments";
            data.AddField("device_id", deviceID);
            data.AddField("hash", Common.Md5Sum(deviceID + ServerController.Instance.gameSecret));
            data.AddField("order_id", orderId);
            data.AddField("package_id", packageId);
            data.AddField("json_sig", originalJson);
            data.AddField("signature", signature);
        }
        // Stands in for the "/format/json" suffix that the GET requests append to their URL.
        data.AddField("format", "json");

        try
        {
            WWWSingleton.Instance.RunRequestPostString(request, data, new EventHandlerWWWString(VerifyPaymentIOSCallback));
        }
        catch (Exception e)
        {
            Debug.LogError("[ServerController] [SendVerifyAndroidPaymentRequest] Exception! Message = " + e.Message);
        }

    }

    /// <summary>
    /// Reloads the friends list. The reply replaces GameController.friendsRawData, and Facebook
    /// friends are then fetched again.
    /// </summary>
    public void RefreshFriends() {
		Amf3Array requestParams = new Amf3Array();
		
		requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
		
		AMFRequest request = new AMFRequest("FriendsService", "loadFriends", requestParams);
		request.successHandler += new AMFRequest.OnSuccessResponseDelegate(onRemoteGetFriendsResponse);
		request.failHandler += new AMFRequest.OnFailResponseDelegate(onRemoteFail);
		_remoteManager.url = serverAMFURL;
		_remoteManager.Call(request);
	}
	
	/// <summary>
	/// Builds the same global "data" header shape as InitGameFB, using the given id and password.
	/// </summary>
	void setAMFHeader(string id, string pass)
	{
		Amf3Object header = new Amf3Object();
		header["fbId"] = id;
		header["password"] = pass;
		AMFRequest.addGlobalHeader("data", false, header);
	}

    /// <summary>
    /// Handles the Facebook login reply. Each section is optional: a missing or wrongly typed field
    /// logs a warning and the rest still runs. The locale is applied only when userData also has a
    /// string userId. InitGameFB runs afterwards in every case, so without "gameServer" the AMF
    /// calls use the previous serverAMFURL.
    /// </summary>
    private void InitFBUserCallback(string data)
    {
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            // Sets the bar to 40, below the 50 that InitGameFB sets next. The bar then goes 40,
            // 50, 80 and finally 100.
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 40;
        }

        JSONObject serverJSON = new JSONObject(data);
		if((serverJSON.HasField("userData")) && (serverJSON["userData"].type == JSONObject.Type.OBJECT))
		{
			JSONObject userData = serverJSON["userData"];
			if ((userData.HasField("userId")) && (userData["userId"].type == JSONObject.Type.STRING))
			{
				if ((userData.HasField("locale")) && (userData["locale"].type == JSONObject.Type.STRING))
				{
					GameController.Instance.UpdateLanguageFromFB(userData["locale"].str);
				} else {
					Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [locale] not found or TYPE is incorrect");
				}
			} else {
				Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [userId] not found or TYPE is incorrect");
			}
				   
		}

		if ((serverJSON.HasField("dailyBonus")) && (serverJSON["dailyBonus"].type == JSONObject.Type.OBJECT))
		{
			GameController.Instance.DailyBonusInit(serverJSON["dailyBonus"]);
		} else {
			Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [dailyBonus] not found or TYPE is incorrect");
		}

		if ((serverJSON.HasField("paymentPackages")) && (serverJSON["paymentPackages"].type == JSONObject.Type.ARRAY))
		{
			GameController.Instance.PaymentPackagesInit(serverJSON["paymentPackages"]);
		} else {
			Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [paymentPackages] not found or TYPE is incorrect");
		}

		if (serverJSON.HasField("gameServer") && (serverJSON["gameServer"].type == JSONObject.Type.STRING))
		{
			string urlWithHTTP = serverJSON["gameServer"].str;
			serverAMFURL = urlWithHTTP.Replace("http:","https:");
		} else {
			Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [gameServer] not found or TYPE is incorrect");
		}

		if (serverJSON.HasField("assetPath") && (serverJSON["assetPath"].type == JSONObject.Type.STRING))
		{
			assetPathURL = serverJSON["assetPath"].str;
		} else {
			Debug.LogWarning("[ServerController] [InitFBUserCallback] Field [assetPath] not found or TYPE is incorrect");
		}
		
		// Begin InitGame
		
		InitGameFB();
	}
	
	/// <summary>
	/// Handles the mobile login reply in the same way as InitFBUserCallback. It differs in two
	/// ways: the server's userId is stored as mobileID for the password in InitGameMobile, and an
	/// optional lives cross-promo URL is copied into Config.
	/// </summary>
	private void InitMobileUserCallback(string data)
	{
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 40;
        }
        JSONObject serverJSON = new JSONObject(data);
        if((serverJSON.HasField("userData")) && (serverJSON["userData"].type == JSONObject.Type.OBJECT))
		{
			JSONObject userData = serverJSON["userData"];
			if ((userData.HasField("userId")) && (userData["userId"].type == JSONObject.Type.STRING))
			{
				UserController.Instance.mobileID = userData["userId"].str;
			} else {
				Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [userId] not found or TYPE is incorrect");
			}
				   
		}
		
		if ((serverJSON.HasField("dailyBonus")) && (serverJSON["dailyBonus"].type == JSONObject.Type.OBJECT))
		{
			GameController.Instance.DailyBonusInit(serverJSON["dailyBonus"]);
		} else {
			Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [dailyBonus] not found or TYPE is incorrect");
		}
		
		if ((serverJSON.HasField("paymentPackages")) && (serverJSON["paymentPackages"].type == JSONObject.Type.ARRAY))
		{
			GameController.Instance.PaymentPackagesInit(serverJSON["paymentPackages"]);
		} else {
			Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [paymentPackages] not found or TYPE is incorrect");
		}
		
		if (serverJSON.HasField("gameServer") && (serverJSON["gameServer"].type == JSONObject.Type.STRING))
		{
			string urlWithHTTP = serverJSON["gameServer"].str;
			serverAMFURL = urlWithHTTP.Replace("http:","https:");
		} else {
			Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [gameServer] not found or TYPE is incorrect");
		}

		if (serverJSON.HasField("assetPath") && (serverJSON["assetPath"].type == JSONObject.Type.STRING))
		{
			assetPathURL = serverJSON["assetPath"].str;
		} else {
			Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [assetPath] not found or TYPE is incorrect");
		}

		if (serverJSON.HasField("livesXpromoUrl") && (serverJSON["livesXpromoUrl"].type == JSONObject.Type.STRING))
		{
			Config.livesXpromoUrl = serverJSON["livesXpromoUrl"].str;
		} else {
			Debug.LogWarning("[ServerController] [InitMobileUserCallback] Field [livesXpromoUrl] not found or TYPE is incorrect");
		}

		// Begin InitGame
		InitGameMobile();
	}
	
	/// <summary>
	/// Succeeds only when "userData" is the boolean true. mobileID is then cleared and the whole
	/// Facebook login runs from the start, so the merged account loads through the Facebook path.
	/// </summary>
	private void MergeMobileToFBCallback(string data)
	{
		JSONObject serverJSON = new JSONObject(data);
		if((serverJSON.HasField("userData")) && (serverJSON["userData"].type == JSONObject.Type.BOOL) && (serverJSON["userData"].b == true))
		{
			UserController.Instance.mobileID = string.Empty;
			ServerController.Instance.InitFBUser();
		} else {
			Debug.LogWarning("[ServerController] [MergeMobileToFBCallback] userData not present in answer or has error");
		}
	}
	
	/// <summary>
	/// Moves the bar to 80 and hands off to a coroutine, so the setup below can spread over several
	/// frames.
	/// </summary>
	private void onRemoteInitGameResponse(object data)
	{
		if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 80;
        }
        StartCoroutine(InitGameDelay(data));
	}
	
	/// <summary>
	/// Applies the initGame reply in a fixed order. Config and stats come first, then areas, levels
	/// and boosters, then user data, lives and gift timers, then the store product list and
	/// Facebook friends, with short pauses between stages. It then picks the first scene: a saved
	/// level, level 1 for new players, or the map, which may wait for background downloads first.
	/// </summary>
	private IEnumerator InitGameDelay(object data)
	{
		// If Resolve returns null, the casts below yield null. A value of another type throws
		// InvalidCastException and ends the coroutine.
		object content = ((AMFResponse)data).body.Content;

        Amf3Object userData = (Amf3Object)Resolver.Resolve(content, "userData");
        Amf3Array config = (Amf3Array)Resolver.Resolve(content, "config");
        Amf3Array lives = (Amf3Array)Resolver.Resolve(content, "lives");
        Amf3Array areas = (Amf3Array)Resolver.Resolve(content, "areas");
        Amf3Array levels = (Amf3Array)Resolver.Resolve(content, "levels");
        Amf3Array boosters = (Amf3Array)Resolver.Resolve(content, "boosters");
        Amf3Array gifts = (Amf3Array)Resolver.Resolve(content, "gifts");

        GameController.Instance.friendsRawData = (Amf3Array)Resolver.Resolve(content, "friends");
		
		Config.Init(config);
		StatsController.Instance.Init(config);
		yield return new WaitForSeconds(0.05f);
		GameController.Instance.LocationsInit(areas);
		
		GameController.Instance.LevelsInit(levels);
		
		GameController.Instance.BoostersInit(boosters);
		
		UserController.Instance.FillData(userData);
		
		UserController.Instance.InitLives(lives);
		
		double serverTime = Convert.ToDouble( Resolver.Resolve(content, "timestamp"));
		GiftsController.Instance.SetGiftsTimers(gifts, serverTime);
		
		yield return new WaitForSeconds(0.05f);
		
		StoreController.Instance.RequestProductList();
		yield return new WaitForSeconds(0.05f);
		
		if (UserController.Instance.isFB)
		{
			FacebookController.Instance.GetFBFriends();
		}
		
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 100;
        }
        
		yield return new WaitForSeconds(0.2f);
		
		if (!UserController.Instance.isFB)    // do not proceed in FB because we must wait for FB friends
		{
			GameController.Instance.controllerInited = true;
		}
		if (!GameController.Instance.controllerInited)  // wait for 5 sec for FB friends
		{
			// This is a flat 5-second wait. It is not cut short if controllerInited becomes true
			// during it.
			yield return new WaitForSeconds(5f);
			GameController.Instance.controllerInited = true;
		}
			
		// A saved level index above 0 skips every other branch. Otherwise the key is written back
		// as 0 and saved.
		if ((PlayerPrefs.HasKey ("levelSaved"))&&(PlayerPrefs.GetInt("levelSaved")>0))
		{
			GameController.Instance.startLevel = PlayerPrefs.GetInt("levelSaved");
			GameController.Instance.LoadLevel("LevelScene");
			yield break; // interrupt! load saved level directly
		} else 
		{
			PlayerPrefs.SetInt("levelSaved", 0);
			PlayerPrefs.Save();
		}
        if (GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
        {
            GameController.Instance.firstLoader.loadingCapsule.currentScore = 100;
        }

        // A maxLevel below 2 counts as a first session. The dialog background is made fully opaque
        // before the first loader is hidden, with a frame between steps, and level 1 starts
        // directly, counting as one attempt.
        if (UserController.Instance.maxLevel < 2)
		{
            UIPanel panel = DialogsController.Instance.dialogs.dialogsBackground.GetComponent<UIPanel>();
            panel.alpha = 1f;
            NGUITools.SetActive(DialogsController.Instance.dialogs.dialogsBackground, true);
            yield return new WaitForEndOfFrame();
            DialogsController.Instance.HideFirstLoading();
            yield return new WaitForEndOfFrame();
            GameController.Instance.startLevel = 1;
			UserController.Instance.currentLevel = 1;
			UserController.Instance.attemptsPerSession++;
			GameController.Instance.LoadLevel("LevelScene");
			yield break; // interrupt! It's the first loading
		}
        
		// Players past level 11 get map backgrounds around their current zone before the map
		// opens. For activeZone 9, the start is (9+1)/2 - 1 = 4 and the end is 4 + 3 = 7. For
		// activeZone 1 the start works out to 0, which is raised to 2, giving 2..5.
		if(UserController.Instance.maxLevel > 11) {
            backgroundUpdate += CheckBackgroundDownload;
            GameController.Instance.InitZoneNum();
            mapBackgroundProcessCalls = 0;
            // With a total of 3, each backgroundUpdate adds round(100/3) = 33 to the bar.
            mapBackgroundProcessTotal = 3;

            mapBackgroundDownloadStartId = Mathf.RoundToInt((GameController.Instance.activeZone + 1) / 2) - 1;
            if(mapBackgroundDownloadStartId < 2) {
                mapBackgroundDownloadStartId = 2;
            }
            mapBackgroundDownloadEndId = mapBackgroundDownloadStartId + mapBackgroundProcessTotal;
            // The end of the range is capped at the last map image.
            if(mapBackgroundDownloadEndId > mapBackroundCount) {
                mapBackgroundDownloadEndId = mapBackroundCount;
            }
            StartCoroutine(InitBackgroundsDownloader(mapBackgroundDownloadStartId, mapBackgroundDownloadEndId));
        } else {
            DialogsController.Instance.HideFirstLoading();
            yield return new WaitForEndOfFrame();
            GameController.Instance.levelFinishedStatus = "firstload";
            GameController.Instance.LoadLevel("MapScene");
        }
    }

    /// <summary>
    /// Checks camp_background1.jpg and camp_background2.jpg under
    /// persistentDataPath/CampBackgrounds/&lt;device&gt;/. The remote URL uses the escaped device
    /// name and the local path the raw one.
    /// </summary>
    void GetCampBackgrounds()
    {
        string deviceName = retinaProAtlasController.realDeviceName;
        string path = assetPathURL + Config.RESOURCES_PART_URL + "/camp/" + WWW.EscapeURL(deviceName) + "/";
        Debug.Log("[GetCampBackgrounds] rootUrl = "+ path);

        for (int i=1; i<=2; i++)
        {
            downloadSourceType = "CampBackgrounds";
            downloadSourceName = "camp_background" + i + ".jpg";

            string directoryPath = Application.persistentDataPath;
            string filePath = Path.Combine(directoryPath, downloadSourceType);
            filePath = Path.Combine(filePath, deviceName);
            filePath = Path.Combine(filePath, downloadSourceName);

            // The first missing file marks the set as not ready and starts one download. SaveBytes
            // calls this method again after writing, so the two files arrive one after the other,
            // and the ready flag is set only once both exist.
            if (File.Exists(filePath) == false)
            {
                PlayerPrefs.SetInt("camp_backgrounds_ready", 0);
                string downloadUrl = path + downloadSourceName;
                Debug.Log("downloadUrl = "+ downloadUrl);
                try
                {
                    string transactionId = Ucss.UCSS.HTTP.GetBytes(downloadUrl, SaveBytes, DownloadBackgroundError, DownloadBackgroundTimeout, 120);
                    backgroundsDownload[transactionId] = downloadSourceName;
                }
                catch (Exception e)
                {
                    mapBackgroundDownloadInProcess = false;
                    UDebug.LogWarning("Warning. Image [" + downloadUrl + "] not downloaded. Error message: " + e.Message);
                }
                // This returns even when starting the download threw, which ends the chain for
                // this call.
                return;
            }
        }
        PlayerPrefs.SetInt("camp_backgrounds_ready", 1);
    }

    /// <summary>
    /// Subscribed to backgroundUpdate for players past level 11. Counting and the move to the map
    /// happen only while the first loader and its capsule exist.
    /// </summary>
    void CheckBackgroundDownload() {
        UDebug.Log("");
        if(GameController.Instance.firstLoader == null || GameController.Instance.firstLoader.loadingCapsule == null) {
            return;
        }
        LoaderCapsuleManager theLoader = GameController.Instance.firstLoader.loadingCapsule;
        mapBackgroundProcessCalls++;
        // With a total of 3, the bar rises by 33 per call, and the end step sets it to 100. When
        // GetBackgroundIfNeeded found nothing missing, both counters are 90, so the step is
        // round(100/90) = 1 and the finish test passes at once.
        theLoader.currentScore += Mathf.RoundToInt(100f / mapBackgroundProcessTotal);
        if(theLoader.currentScore > 100) {
            theLoader.currentScore = 100;
        }
        // Loading ends when enough updates have arrived or when the full map set is already
        // flagged ready.
        if((mapBackgroundProcessCalls > 0 && mapBackgroundProcessCalls >= mapBackgroundProcessTotal) || (PlayerPrefs.HasKey("map_backgrounds_ready") && PlayerPrefs.GetInt("map_backgrounds_ready") == 1))
        {
            // Clearing the event removes every subscriber, so later downloads cannot trigger
            // GoToMap again. Resetting the range to 0 makes SaveBytes widen further scans to the
            // full map range.
            backgroundUpdate = null;
            mapBackgroundDownloadStartId = 0;
            mapBackgroundDownloadEndId = 0;
            mapBackgroundDownloadInProcess = false;
            
            theLoader.currentScore = 100;
            StartCoroutine(GoToMap());
        }
    }

    /// <summary>
    /// The short delay lets the bar show 100 before the first loader hides and the map scene loads.
    /// </summary>
    IEnumerator GoToMap()
    {
        yield return new WaitForSeconds(0.1f);
        DialogsController.Instance.HideFirstLoading();
        GameController.Instance.levelFinishedStatus = "firstload";
        GameController.Instance.LoadLevel("MapScene");
    }
	
	/// <summary>
	/// Takes the coin balance from the reply and adds hasAdvancedLevel to maxLevel locally, so a
	/// reply value of 1 turns maxLevel 5 into 6.
	/// </summary>
	private void onRemoteSaveLevelResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		UserController.Instance.Coins = (int) Resolver.Resolve(content, "coins");
		GameController.Instance.levelFinishedAdvansed = (int) Resolver.Resolve(content, "hasAdvancedLevel");
		// The client's copy of the progress follows the save: the next level opens and a won level keeps its best.
		UserController.Instance.maxLevel += GameController.Instance.levelFinishedAdvansed;
		// Stars and score are each maximised on their own. A level stored at 2 stars and 900
		// points, finished with 3 stars and 700, ends at 3 stars and 900.
		Level level = GameController.Instance.GetLevel(GameController.Instance.levelFinished);
		if (level != null && GameController.Instance.levelFinishedStars > 0)
		{
			level.userStars = Math.Max(level.userStars, GameController.Instance.levelFinishedStars);
			level.userTopScore = Math.Max(level.userTopScore, GameController.Instance.levelFinishedPoints);
		}
    }
	
	/// <summary>
	/// Rebuilds the five life fields into an associative Amf3Array, so InitLives receives the same
	/// shape it gets from other replies. The (int) casts unbox and throw if the server sends a
	/// value of another numeric type.
	/// </summary>
	private void onRemoteGetLivesResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		Amf3Array livesData = new Amf3Array();
		livesData.Add("lives", (int) Resolver.Resolve(content, "lives"));
		livesData.Add("lifeSlots", (int) Resolver.Resolve(content, "lifeSlots"));
		livesData.Add("lifeTimeDelta", (int) Resolver.Resolve(content, "lifeTimeDelta"));
		livesData.Add("lifeTimeLeft", (int) Resolver.Resolve(content, "lifeTimeLeft"));
		
		livesData.Add("freeLives", (int) Resolver.Resolve(content, "freeLives"));
		
		UserController.Instance.InitLives(livesData);

		if (OnLivesRefresh != null)
		{
			// A throwing subscriber is logged and ends the invocation, so subscribers after it in
			// the list are not called.
			try {
				OnLivesRefresh();
			} catch(Exception e) {
				Debug.LogWarning("OnLivesRefresh Exception: " + e.Message);
			}
		}
	}

    /// <summary>
    /// Raises OnLivesRefresh without a server call, for lives that were set locally.
    /// </summary>
    public void OnLivesInitedFake()
    {
        if (OnLivesRefresh != null)
        {
            try
            {
                OnLivesRefresh();
            }
            catch (Exception e)
            {
                Debug.LogWarning("OnLivesRefresh Exception: " + e.Message);
            }
        }
    }
	
	private void onRemoteChangeLivesResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		Amf3Array livesData = (Amf3Array)Resolver.Resolve(content, "lives");

        UserController.Instance.InitLives(livesData);
	}
	
	/// <summary>
	/// Only flags on GiftsController that the accept call came back. Nothing from the reply is
	/// applied here.
	/// </summary>
	private void onRemoteGetGiftResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		GiftsController.Instance.getGiftResponce = true;
	}

	private void onRemoteRefreshItemsResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		// Unwraps nested Amf3Wrapper layers until a non-wrapper value remains. The handlers below
		// repeat this before casting the bare array.
		while(content is Amf3Wrapper)
		{
			content = ((Amf3Wrapper)content).Content;
		}
		
		Amf3Array boostersArray = (Amf3Array)content;
		GameController.Instance.BoostersInit(boostersArray);		
	}

	/// <summary>
	/// Shared by useItem and buyItem. It only raises OnBusterBought, with the same exception guard
	/// as OnLivesRefresh.
	/// </summary>
	private void onRemoteUseBoosterResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;

		if (OnBusterBought != null)
		{
			try {
				OnBusterBought();
			} catch(Exception e) {
				Debug.LogWarning("OnBusterBought Exception: " + e.Message);
			}
		}
	}

	private void onRemoteUnlockZoneResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		while(content is Amf3Wrapper)
		{
			content = ((Amf3Wrapper)content).Content;
		}
		
		Amf3Array areasArray = (Amf3Array)content;
		UserController.Instance.UpdateAreas(areasArray);
	}

	private void onRemoteAddCoinsResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		while (content is Amf3Wrapper)
		{
			content = ((Amf3Wrapper)content).Content;
		}
		
		Amf3Array userData = (Amf3Array)content;
		// Replaces the local coin balance with the server's value, so the client never adds the
		// amount itself.
		UserController.Instance.Coins = (int)userData.AssociativeArray["coins"];
	}

	private void onRemoteAddCashResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		while (content is Amf3Wrapper)
		{
			content = ((Amf3Wrapper)content).Content;
		}
		
		Amf3Array userData = (Amf3Array)content;
		UserController.Instance.Cash = (int)userData.AssociativeArray["cash"];
	}

	private void onRemoteBuyExtraCoinsResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		while (content is Amf3Wrapper)
		{
			content = ((Amf3Wrapper)content).Content;
		}
		
		Amf3Array userData = (Amf3Array)content;
		UserController.Instance.Coins = (int)userData.AssociativeArray["coins"];
	}

	private void onRemoteBuyExtraCashResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		while (content is Amf3Wrapper)
		{
			content = ((Amf3Wrapper)content).Content;
		}
		
		Amf3Array userData = (Amf3Array)content;
		UserController.Instance.Cash = (int)userData.AssociativeArray["cash"];
	}

    /// <summary>
    /// Shared by the GET verification and the Android POST. It parses the reply and raises
    /// OnPurchaseVerified when there is a subscriber.
    /// </summary>
    private void VerifyPaymentIOSCallback(string data)
	{
        string result = "1";
        JSONObject serverJSON = new JSONObject(data);
        if ((serverJSON.HasField("result")) && (serverJSON["result"].type == JSONObject.Type.ARRAY))
        {

        }
        
		if (OnPurchaseVerified != null)
		{
            OnPurchaseVerified(result);
		}		
	}
	
	/// <summary>
	/// Refills all user fields from "userData" through FillData, the same path the initial load
	/// uses.
	/// </summary>
	private void onRemoteBuyValueResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		Amf3Object userData = (Amf3Object)Resolver.Resolve(content, "userData");
		UserController.Instance.FillData(userData);
	}

	/// <summary>
	/// Replaces the stored raw friends data and starts a new Facebook friends fetch.
	/// </summary>
	private void onRemoteGetFriendsResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		while(content is Amf3Wrapper)
		{
			content = ((Amf3Wrapper)content).Content;
		}
		
		GameController.Instance.friendsRawData = (Amf3Array)content;
		FacebookController.Instance.GetFBFriends();
	}
	
	/// <summary>
	/// Applies the refreshed profile through UpdateExtra, not FillData, together with the lives
	/// block.
	/// </summary>
	private void onUpdateProfileResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		Amf3Object userData = (Amf3Object) Resolver.Resolve(content, "userData");
		Amf3Array livesData = (Amf3Array) Resolver.Resolve(content, "lives");
		
		UserController.Instance.UpdateExtra(userData);
		UserController.Instance.InitLives(livesData);
	}
	
	/// <summary>
	/// The failure handler for every AMF call in this class. It logs the payload, hides the loading
	/// indicator and shows the connection problem dialog with localisation keys as title and
	/// message. It does not retry the request.
	/// </summary>
	private void onRemoteFail(object data)
	{
		Debug.LogError("[onRemoteFail] data = "+data);
		DialogsController.Instance.HideLoading();
		ConnectionProblemDialog dialog = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
		dialog.title = "connection_error_title";
		dialog.message = "connection_error_description";
		DialogsController.Instance.Show(dialog.gameObject, false, true);
	}

	/// <summary>
	/// Polls once per frame until GameController reports a non-zero screen height, then starts the
	/// map download scan.
	/// </summary>
	public IEnumerator InitBackgroundsDownloader(int startId=0, int endId=0) {
        while (GameController.Instance.screenHeight == 0) {
            yield return new WaitForEndOfFrame();
        }
		GetBackgroundIfNeeded(startId, endId);
    }

    /// <summary>
    /// Scans map_&lt;i&gt;.jpg from startId to endId inclusive, with 0 meaning 2 and
    /// mapBackroundCount. It starts one download for the first missing file and returns; SaveBytes
    /// calls it again after writing, so the range fills one file per pass. Once
    /// CheckBackgroundDownload resets the stored range to 0, later passes cover
    /// 2..mapBackroundCount, and the remaining maps keep downloading after the map opens.
    /// </summary>
    public void GetBackgroundIfNeeded(int startId=0, int endId=0)
    {
        mapBackgroundDownloadInProcess = true;

        string deviceName = retinaProAtlasController.realDeviceName;
        downloadSourceType = "MapBackgrounds";
        string path = assetPathURL + Config.RESOURCES_PART_URL + "/" + downloadSourceType + "/" + WWW.EscapeURL(deviceName) + "/";

        if (startId == 0)
        {
            startId = 2;
        }

        if (endId == 0)
        {
            endId = mapBackroundCount;
        }

		int downloadsCount = 0;
        for (int i = startId; i <= endId; i++)
        {
            downloadSourceName = "map_" + i + ".jpg";
			
			string directoryPath = Application.persistentDataPath;
			string filePath = Path.Combine(directoryPath, downloadSourceType);
			filePath = Path.Combine(filePath, deviceName);
			filePath = Path.Combine(filePath, downloadSourceName);
			
			if (File.Exists(filePath) == false)
			{
                // Only before the first progress event does the loader reset and show
                // "Downloading...", so later passes do not rewind the bar.
                if (mapBackgroundProcessCalls == 0 && GameController.Instance.firstLoader != null && GameController.Instance.firstLoader.loadingCapsule != null)
                {
                    GameController.Instance.firstLoader.loadingCapsule.Reset();
                    GameController.Instance.firstLoader.loadingCapsule.loading.text = "Downloading...";
                }

                downloadsCount++;
                PlayerPrefs.SetInt("map_backgrounds_ready", 0);
                string downloadUrl = path + downloadSourceName;
				try
				{
					string transactionId = Ucss.UCSS.HTTP.GetBytes(downloadUrl, SaveBytes, DownloadBackgroundError, DownloadBackgroundTimeout, 120);
                    backgroundsDownload[transactionId] = downloadSourceName;
                }
				catch (Exception e)
				{
                    mapBackgroundDownloadInProcess = false;
					Debug.LogWarning("Warning. Image [" + downloadUrl + "] not downloaded. Error message: " + e.Message);
				}
                // Returns even when starting the download threw, which leaves the remaining files
                // for a later call.
                return;
            }
        }

        // The ready flag is set only after a pass over the full range. A partial range, such as
        // 4..7, never marks the set complete.
        if(startId == 2 && endId == mapBackroundCount) {
            PlayerPrefs.SetInt("map_backgrounds_ready", 1);
        }

        // Reaching this point means no file in the range was missing, because every started
        // download returns above. Setting both counters to the full count lets
        // CheckBackgroundDownload's finish test pass on its next call.
        if(downloadsCount == 0) {
            mapBackgroundProcessCalls = mapBackroundCount;
            mapBackgroundProcessTotal = mapBackroundCount;
        }
        if (backgroundUpdate != null)
        {
            backgroundUpdate();
        }
        mapBackgroundDownloadInProcess = false;

		// Map backgrounds are complete for this range, so the camp backgrounds come next unless
		// already flagged ready. That switches downloadSourceType to "CampBackgrounds".
		if (!PlayerPrefs.HasKey("camp_backgrounds_ready") || PlayerPrefs.GetInt("camp_backgrounds_ready") == 0)
		{
			GetCampBackgrounds();
		}
    }

    public void DownloadBackgroundError(string error, string transactionId)
    {
    }

    public void DownloadBackgroundTimeout(string transactionId)
    {
    }

    /// <summary>
    /// Completion callback for both map and camp downloads. It creates the type and device folders
    /// as needed, then names the file from the transaction id. An unknown id is logged and returns
    /// without continuing the chain. After writing, it resumes whichever downloader
    /// downloadSourceType names and then raises backgroundUpdate.
    /// </summary>
    public void SaveBytes(byte[] bytes, string transactionId)
    {
		Debug.Log("bytes = "+bytes.Length);
        string deviceName = retinaProAtlasController.realDeviceName;
        string directoryPath = Application.persistentDataPath;
		string filePath = Path.Combine(directoryPath, downloadSourceType);
		if (!Directory.Exists(filePath))
		{
			Directory.CreateDirectory(filePath);
		}
		
		filePath = Path.Combine(filePath, deviceName);
		if (!Directory.Exists(filePath))
		{
			Directory.CreateDirectory(filePath);
		}

        string fileName = string.Empty;
        if(backgroundsDownload.ContainsKey(transactionId)) {
            fileName = backgroundsDownload[transactionId];
        } else {
            Debug.LogError("Cannot find transaction ["+ transactionId +"] in this.backgroundsDownload");
            return;
        }
        filePath = Path.Combine(filePath, fileName);

        // WriteAllBytes replaces any existing file at this path. A partial file from an earlier
        // run is overwritten, not appended.
        File.WriteAllBytes(filePath, bytes);
        if (downloadSourceType == "MapBackgrounds")
        {
            GetBackgroundIfNeeded(mapBackgroundDownloadStartId, mapBackgroundDownloadEndId);
        }
		if (downloadSourceType=="CampBackgrounds")
		{
			GetCampBackgrounds();
		}
        if (backgroundUpdate != null)
        {
            backgroundUpdate();
        }
    }
	
	/// <summary>
	/// Probes the base API URL with a 5-second timeout. Only the three callbacks below update
	/// GameController.internetConnected.
	/// </summary>
	public void CheckInternetConnection()
	{
		Ucss.HTTPRequest req = new Ucss.HTTPRequest();
		req.url = serverAPIURL;
		req.onError = OnConnectionError;
		req.onTimeOut = OnConnectionTimeOut;
		req.wwwCallback = OnConnectionResponse;
		req.timeOut = 5;
		Ucss.UCSS.HTTP.GetString(req);
	}
	
	private void OnConnectionError(string error, string trId)
	{
		Debug.Log("ServerController::OnConnectionError="+error);
		// An error whose text mentions 404, FileNotFoundException or "not found" still means a
		// server replied, so it counts as connected. For example, "404 Not Found" sets the flag.
		// Other errors leave the flag unchanged and schedule no retry.
		if (error.IndexOf("404")>=0 || error.IndexOf("FileNotFoundException")>=0 || error.IndexOf("not found")>=0)
		{
			GameController.Instance.internetConnected = true;
		}
	}
	
	private void OnConnectionTimeOut(string trId)
	{
		Debug.Log("ServerController::OnConnectionTimeOut="+trId);
		GameController.Instance.internetConnected = false;
		// Invoke finds the retry method by its name string, so renaming CheckInternetConnection
		// would silently stop the retries.
		Invoke("CheckInternetConnection", 1);
	}
	
	private void OnConnectionResponse(WWW www, string trId)
	{
		Debug.Log("ServerController::OnConnectionResponse="+www.isDone);
		// An unfinished response is treated as offline and retried after one second, like a
		// timeout.
		if (www.isDone)
		{
			GameController.Instance.internetConnected = true;
		} else {
			GameController.Instance.internetConnected = false;
			Invoke("CheckInternetConnection", 1);
		}
	}
	
	void Awake()
    {
        // Keeps the controller alive across the LevelScene and MapScene loads that this class
        // starts.
        DontDestroyOnLoad(gameObject.transform);
    }
	
    void OnDestroy()
    {
		// Clears the static reference only if it points at this object, so destroying a second
		// copy does not drop the live one. isAlive is cleared in either case.
		if (instance == this)
		{
			instance = null;
		}
		isAlive = false;
    }
}
