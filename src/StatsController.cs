/*
 * Sends gameplay analytics events to an Amazon Kinesis stream as PutRecord requests signed with
 * AWS Signature Version 4. Init copies the stream settings from server data and loads cached
 * temporary credentials from PlayerPrefs. When those credentials are missing or close to expiry,
 * GetAccessKeys requests new ones from a relay, and ReadAccessKeys caches them and sets inited.
 * Each log_ method builds one or more JSONObject events, stamps them with AddStandartParams,
 * serializes them as one JSON array, Base64-encodes it and passes it to SendData. SendData wraps
 * the payload in a PutRecord body, derives the signing key and signature, and posts it with the
 * signed headers; the log methods do not check inited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Amf;
using Ucss;
using UnityEngine;

public class StatsController : MonoBehaviour
{
	private static StatsController instance;

	/// <summary>
	/// Sent as gameId in every event.
	/// </summary>
	private string gameId = "crystalisland_android";

	/// <summary>
	/// These defaults stay in effect only until Init overwrites them with server values.
	/// </summary>
	private string kinesisPartitionKey = "LB_Shard1";
	private string kinesisStreamName = "RaltetiaCrystalIsland";
	/// <summary>
	/// Credentials start empty and are filled either from PlayerPrefs in Init or from the relay
	/// response in ReadAccessKeys.
	/// </summary>
	private string kinesisAccessKey = string.Empty;
	private string kinesisSecretKey = string.Empty;
	private string kinesisSessionToken = string.Empty;
	/// <summary>
	/// Expiry value compared with GameController.Instance.startSec + 4000; the initial 0 always
	/// fails that check, which forces a refresh.
	/// </summary>
	private int kinesisAccessKeyValidTill = 0;
	private string kinesisEndpoint = "https://kinesis.us-east-1.amazonaws.com";
	private string kinesisHostUrl = "kinesis.us-east-1.amazonaws.com";
	private string kinesisRegion = "us-east-1";
	private string kinesisApiVer = "20131104";
	
	/// <summary>
	/// Relay that issues temporary credentials; Init overwrites it with the server value.
	/// </summary>
	private string awsInitEndpoint = "https://stsrelay01.analytics.example/getToken/";
	private string awsRelayEndpoint = "https://kinesisrelay01.analytics.example/postKinesis/";

	/// <summary>
	/// Set true only when a non-empty access key and secret are held and their expiry passes the
	/// startSec + 4000 check.
	/// </summary>
	private bool _inited = false;
	/// <summary>
	/// Counts timeouts of the credential request; nothing in this class resets it.
	/// </summary>
	private int initTries = 0;

	public StatsController ()
	{
	}

	public bool inited
	{
		get
		{
			return _inited;
		}
	}

	public static StatsController Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject container = new GameObject () ;
				instance = container.AddComponent<StatsController> () ;
				container.name = "StatsController" ;
				// Parented under Common.GetControllerHolder(); this getter does not call
				// DontDestroyOnLoad.
				container.transform.parent = Common.GetControllerHolder() ;
			}
			return instance ;
		}
	}

	private string timeZoneName = null ;

	public void Init(Amf3Array data)
	{		
		UnityEngine.Debug.Log("[StatsController] [Init] data = " + data.ToString()) ;

		// Every setting here is read from the server-supplied associative array and replaces its
		// default.
		kinesisPartitionKey = data.AssociativeArray["kinesisPartitionKey"].ToString() ;
		kinesisStreamName = data.AssociativeArray["kinesisStreamName"].ToString() ;
		kinesisEndpoint = data.AssociativeArray["kinesisEndpoint"].ToString() ;
		kinesisHostUrl = data.AssociativeArray["kinesisHostUrl"].ToString() ;
		kinesisRegion = data.AssociativeArray["kinesisRegion"].ToString() ;
		kinesisApiVer = data.AssociativeArray["kinesisApiVer"].ToString() ;
		
		awsInitEndpoint = data.AssociativeArray["awsInitEndpoint"].ToString() ;
		awsRelayEndpoint = data.AssociativeArray["awsRelayEndpoint"].ToString() ;

		// The interval is 300 seconds, and the last send time is moved back by one interval, so
		// for example 1000 becomes 700.
		log_online_users_send_delta = 5f * 60f;
		log_online_users_last_time = log_online_users_last_time - log_online_users_send_delta;

		log_online_users_initial_sent = false;

		if (UnityEngine.PlayerPrefs.HasKey("kinesisAccessKey"))
		{
			kinesisAccessKey = UnityEngine.PlayerPrefs.GetString("kinesisAccessKey") ;
		}
		if (UnityEngine.PlayerPrefs.HasKey("kinesisSecretKey"))
		{
			kinesisSecretKey = UnityEngine.PlayerPrefs.GetString("kinesisSecretKey") ;
		}
		if (UnityEngine.PlayerPrefs.HasKey("kinesisSessionToken"))
		{
			kinesisSessionToken = UnityEngine.PlayerPrefs.GetString("kinesisSessionToken") ;
		}

		// Missing key or secret: fetch new credentials and return with inited still false until
		// ReadAccessKeys succeeds.
		if (string.IsNullOrEmpty(kinesisAccessKey) || string.IsNullOrEmpty(kinesisSecretKey))
		{
			GetAccessKeys() ;
			return ;
		}

		if (UnityEngine.PlayerPrefs.HasKey("kinesisAccessKeyValidTill"))
		{
			kinesisAccessKeyValidTill = UnityEngine.PlayerPrefs.GetInt("kinesisAccessKeyValidTill") ;
		}

		// Credentials expiring near start are treated as stale; for example validTill 10000 with
		// startSec 7000 gives 10000 <= 11000, so a refresh is requested.
		if (kinesisAccessKeyValidTill <= GameController.Instance.startSec + 4000)
		{
			GetAccessKeys() ;
			return ;
		}
		
		// Reached only with cached credentials that passed both checks, so no network request is
		// made.
		_inited = true ;
	}
	
	public float log_online_users_send_delta;
	public float log_online_users_last_time;
	public bool log_online_users_initial_sent;
	
	public void log_online_users(bool initialLogin)
	{
		JSONObject	data	= new JSONObject () ;

		data.AddField("type", "log_online_users") ;
		// The bool is sent as the lowercase string "true" or "false", not as a JSON boolean.
		data.AddField("initialLogin", initialLogin.ToString().ToLower()) ;
		
		data = AddStandartParams(data) ;
		
		JSONObject	dataArray = new JSONObject () ;
		dataArray.Add (data) ;
		
		string json_data = dataArray.ToString() ; 
		UDebug.Log("json_data = " + json_data) ;
		
		SendData(Base64Encode(json_data)) ;
	}
	
	public void log_level_start(int level_id, List<Booster> prelevelBoosters)
	{
		JSONObject	dataArray = new JSONObject () ;
		
		JSONObject	data	= new JSONObject () ;
		data.AddField("type", "attempts") ;
		data.AddField("level_id", level_id) ;
		data = AddStandartParams(data) ;
        // With boosters, the attempt event is followed by one helper event per booster, and all go
        // out in a single record; without boosters only the attempt event is sent.
        if(prelevelBoosters != null && prelevelBoosters.Count > 0 )
        {
            dataArray.Add (data) ;
            for(int i =0;i<prelevelBoosters.Count;i++)
            {
                JSONObject	boost	= new JSONObject () ;
                boost.AddField("type", "helper") ;
                boost.AddField("currencyType", "coins") ;
                string helper_id = prelevelBoosters[i].name;

                // Internal booster names are mapped to the ids reported to analytics; any other
                // name passes through unchanged.
                if(helper_id == "addmoves")
                {
                    helper_id = "moves";
                }
                if(helper_id == "breakice")
                {
                    helper_id = "destroy";
                }

                boost.AddField("helper_id", helper_id) ;
                // The flag is consumed: the first helper event after a purchase reports true and
                // resets it to 0, so the remaining boosters in the same call report false; here
                // the value is a JSON boolean.
                if(PlayerPrefs.HasKey("afterPurchaseFlag"))
                {
                    if(PlayerPrefs.GetInt("afterPurchaseFlag")==1)
                    {
                        PlayerPrefs.SetInt("afterPurchaseFlag",0);
                        boost.AddField("afterPurchase", true);
                    }else
                    {
                        boost.AddField("afterPurchase", false);
                    }
                }else
                {
                    boost.AddField("afterPurchase", false);
                }
                boost.AddField("currencyCost", prelevelBoosters[i].coinsPrice) ;
                boost.AddField("level_id", level_id) ;
                boost = AddStandartParams(boost) ;
                dataArray.Add (boost) ;
            }
        }else
        {
            dataArray.Add (data) ;
        }
		string json_data = dataArray.ToString() ; 
		UDebug.Log("json_data = " + json_data) ;
		
		SendData(Base64Encode(json_data)) ;
	}
	
	public void log_succes_level(int level_id, int stars, int score, int moves_left, bool is_buyer)
	{
		string stars_ach = string.Empty;
		
		// Any star count outside 1 to 3 leaves stars_ach as an empty string.
		if (stars == 1)
		{
			stars_ach = "one_star";
		}
		if (stars == 2)
		{
			stars_ach = "two_stars";
		}
		if (stars == 3)
		{
			stars_ach = "three_stars";
		}		
		
		JSONObject	dataArray = new JSONObject () ;
		
		JSONObject	data	= new JSONObject () ;
		data.AddField("type", "stars_num") ;
		data.AddField("stars_ach", stars_ach) ;
		data.AddField("level_id", level_id) ;
		data = AddStandartParams(data) ;
		dataArray.Add (data) ;
		
		JSONObject	data2	= new JSONObject () ;
		data2.AddField("type", "score") ;
		data2.AddField("score", score) ;
		data2.AddField("level_id", level_id) ;
		data2 = AddStandartParams(data2) ;
		dataArray.Add (data2) ;
		
		JSONObject	data3	= new JSONObject () ;
		data3.AddField("type", "moves_left") ;
		// Moves left is reported under the key num_bubbles.
		data3.AddField("num_bubbles", moves_left) ;
		data3.AddField("is_buyer", is_buyer.ToString().ToLower()) ;
		data3.AddField("level_id", level_id) ;
		data3 = AddStandartParams(data3) ;
		dataArray.Add (data3) ;
		
		string json_data = dataArray.ToString() ; 
		UDebug.Log("json_data = " + json_data) ;
		
		SendData(Base64Encode(json_data)) ;		
	}

	public void log_fail_level(int level_id, string fail_id)
	{		
		JSONObject	dataArray = new JSONObject () ;
		
		JSONObject	data	= new JSONObject () ;
		data.AddField("type", "fail_reason") ;
		data.AddField("fail_id", fail_id) ;
		data.AddField("level_id", level_id) ;
		data = AddStandartParams(data) ;
		dataArray.Add (data) ;		
		
		string json_data = dataArray.ToString() ; 
		UDebug.Log("json_data = " + json_data) ;
		
		SendData(Base64Encode(json_data)) ;		
	}	
		
	public void log_ondemand_booster(int level_id, int price, Booster bost)
	{
		JSONObject	data	= new JSONObject () ;
		data.AddField("type", "helper") ;
		data.AddField("currencyType", "coins") ;
		string helper_id = bost.name;
		// Both extra-moves booster names are mapped to "moves" as well as "addmoves".
		if(helper_id == "addmoves" || helper_id == Boosters.extra_moves_ingame.ToString() || helper_id == Boosters.extra_moves.ToString())
		{
			helper_id = "moves";
		}
		if(helper_id == "breakice")
		{
			helper_id = "destroy";
		}
		
		data.AddField("helper_id", helper_id) ;
		// Consumes afterPurchaseFlag the same way log_level_start does, but sends the value as the
		// string "true" or "false".
		if(PlayerPrefs.HasKey("afterPurchaseFlag"))
		{
			if(PlayerPrefs.GetInt("afterPurchaseFlag")==1)
			{
				PlayerPrefs.SetInt("afterPurchaseFlag",0);
				data.AddField("afterPurchase", "true");
			}else
			{
				data.AddField("afterPurchase", "false");
			}
		}else
		{
			data.AddField("afterPurchase", "false");
		}
		data.AddField("currencyCost", price) ;
		data.AddField("level_id", level_id) ;
		data = AddStandartParams(data) ;
		
		JSONObject	dataArray = new JSONObject () ;
		dataArray.Add (data) ;
		string json_data = dataArray.ToString() ; 
		UDebug.Log("json_data = " + json_data) ;
		
		SendData(Base64Encode(json_data)) ;		
	}

	public void log_dailybonus(int coins)
	{
		JSONObject	data	= new JSONObject () ;

		data.AddField("type", "daily_bonus_award") ;
		data.AddField("currencyType", "coins") ;
		data.AddField("currencyAward", coins) ;

		data = AddStandartParams(data) ;
		
		JSONObject	dataArray = new JSONObject () ;
		dataArray.Add (data) ;
		
		string json_data = dataArray.ToString() ; 
		UDebug.Log("json_data = " + json_data) ;
		
		SendData(Base64Encode(json_data)) ;		
	}
	
	public void log_free_coins(int coins)
	{		
		JSONObject	data	= new JSONObject () ;
		
		data.AddField("type", "free_coin_award") ;
		data.AddField("currencyType", "coins") ;
		data.AddField("currencyAward", coins) ;
		
		data = AddStandartParams(data) ;
		
		JSONObject	dataArray = new JSONObject () ;
		dataArray.Add (data) ;
		
		string json_data = dataArray.ToString() ; 
		UDebug.Log("json_data = " + json_data) ;
		
		SendData(Base64Encode(json_data)) ;
	}	
	
	private JSONObject AddStandartParams(JSONObject data)
	{
		// Whole seconds since the Unix epoch, taken from local DateTime.Now and truncated to int.
		int time = (int)(DateTime.Now.Subtract (new DateTime (1970, 1, 1))).TotalSeconds ;		
				
		data.AddField("gameId", gameId) ;
		data.AddField("timestamp", time) ;
				
		// Facebook users are identified by fbID; everyone else is sent as a guest with deviceID.
		if (UserController.Instance.isFB && !string.IsNullOrEmpty(UserController.Instance.fbID))
		{
			data.AddField("isGuest", "false") ;
			data.AddField("uid", UserController.Instance.fbID) ;
		}
		else
		{
			data.AddField("isGuest", "true") ;
			data.AddField("uid", UserController.Instance.deviceID.ToString()) ;
		}
		
		return data ;
	}

	private void SendData(string payload_data)
	{
		UDebug.Log("payload = " + payload_data) ;

		// The PutRecord body is built by string concatenation, and the Base64 payload contains no
		// quotes; the partition key and stream name are inserted as they are.
		var data = "{\"Data\":\"" + payload_data + "\",\"PartitionKey\":\"" + kinesisPartitionKey + "\",\"StreamName\":\"" + kinesisStreamName + "\"}";

		DateTime currentTime = DateTime.UtcNow ;
		
		if (string.IsNullOrEmpty(timeZoneName))
		{
            timeZoneName = "UTC";
        }
		
		String shortDate = currentTime.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) ;
		String longDate = currentTime.ToString("yyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "T" + currentTime.ToString("HHmmss", System.Globalization.CultureInfo.InvariantCulture) + "Z" ;
		UDebug.Log("longDate = " + longDate) ;

		// Signing key chain: an HMAC keyed with "AWS4" plus the secret signs the date, and that
		// result keys an HMAC over the region, then over "kinesis", then over "aws4_request". Each
		// step needs the previous step's output as its key, so the order cannot change.
		var keyString = "AWS4" + kinesisSecretKey ;
		
		var hmac256 = new System.Security.Cryptography.HMACSHA256();
		hmac256.Key = GetBytes(keyString);
		
		byte[] firstHash = hmac256.ComputeHash(GetBytes(shortDate));
		hmac256.Key = firstHash;
		
		byte[] secondHash = hmac256.ComputeHash(GetBytes(kinesisRegion));
		hmac256.Key = secondHash;
		
		byte[] thirdHash = hmac256.ComputeHash(GetBytes("kinesis"));
		hmac256.Key = thirdHash;
		
		byte[] keyFinalHash = hmac256.ComputeHash(GetBytes("aws4_request"));
		
		byte[] body = GetBytes(data);
		
		// Every header placed here is signed; insertion order does not matter because
		// CreateCanonicalRequest sorts the names.
		var cParams = new System.Collections.Hashtable() ;
		cParams.Add("host", kinesisHostUrl) ;
		cParams.Add("content-type", "application/x-amz-json-1.1") ;
		cParams.Add("x-amz-date", longDate) ;
		cParams.Add("x-amz-target", "Kinesis_" + kinesisApiVer + ".PutRecord") ;
		cParams.Add("x-amz-security-token", kinesisSessionToken) ;
		// Uses the UTF-8 byte count of the body, which differs from the string length for
		// non-ASCII text.
		cParams.Add("content-length", body.Length) ;
		cParams.Add("user-agent", "LDP") ;
		cParams.Add("connection", "keep-alive") ;
		
		var canonicalRequest = CreateCanonicalRequest(cParams, data);
		
		// The canonical request is reduced to a lowercase hex SHA-256 before it goes into the
		// string to sign.
		var stringToSignHash = getHashSha256(canonicalRequest);
		
		// Algorithm, timestamp, credential scope and canonical request hash, one per line; the
		// scope must match the one used to derive keyFinalHash.
		var stringToSign = "AWS4-HMAC-SHA256\n" + longDate + "\n" + shortDate + "/" + kinesisRegion + "/kinesis/aws4_request\n" + stringToSignHash;
		
		hmac256.Key = keyFinalHash;
		var shaSignature = hmac256.ComputeHash(GetBytes(stringToSign));
		
		// The sorted header names form SignedHeaders and are taken before authorization is added,
		// so authorization is not itself signed; the names are already lowercase, matching the
		// canonical request.
		string[] keys = new string[cParams.Keys.Count];
		cParams.Keys.CopyTo(keys, 0);
		Array.Sort(keys);
		cParams.Add("authorization", "AWS4-HMAC-SHA256 Credential=" + kinesisAccessKey + "/" + shortDate + "/" + kinesisRegion + "/kinesis/aws4_request" + ", SignedHeaders=" + string.Join(";", keys) + ", Signature=" + ByteArrayToString(shaSignature)) ;
		
		// The posted body is the UTF-8 of the same data string whose hash was signed, so the two
		// must stay in step.
		HTTP.Request postReq = new HTTP.Request("post", kinesisEndpoint, body);
		
		// Adds every header, including authorization; the Hashtable's enumeration order does not
		// affect the request.
		foreach(System.Collections.DictionaryEntry entry in cParams)
		{
			postReq.AddHeader(entry.Key.ToString(), entry.Value.ToString()) ;
		}
		
		// The response is not inspected, so a failed send is neither retried nor logged here.
		postReq.Send((request) => {
		});
	}
	
	private void ReadPostAnswer(byte[] data, string transactionId)
	{
		UDebug.Log("data = " + GetString(data)) ;
		
		// Frees the transaction entry once the response has been logged.
		UCSS.HTTP.RemoveTransaction(transactionId) ;
	}
	
	private void SendDataTimeout(string transactionId)
	{
		UDebug.LogWarning("transactionId = " + transactionId) ;
		UCSS.HTTP.RemoveTransaction(transactionId) ;
	}
	
	private void SendDataError(string error, string transactionId)
	{
		UDebug.LogError(error) ;
		UCSS.HTTP.RemoveTransaction(transactionId) ;
	}
	
	public static string TimeZoneName(DateTime dt)
	{
		// Picks the daylight or standard name for dt and keeps each word's initial, e.g. "Central
		// European Summer Time" gives "CEST"; empty parts from repeated spaces are skipped.
		string tsname = System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(dt)
			? System.TimeZone.CurrentTimeZone.DaylightName
				: System.TimeZone.CurrentTimeZone.StandardName;
		
		string n = string.Empty;
		var arr = tsname.Split(new[] {' '});
		foreach (var tse in arr)
			if (tse.Length >= 1)
				n += tse.Substring(0, 1);
		
		return n;
	}
	
	private static byte[] GetBytes(string str)
	{
		return System.Text.Encoding.UTF8.GetBytes(str) ;
	}

	private static string GetString(byte[] bytes)
	{
		return System.Text.Encoding.UTF8.GetString(bytes) ;
	}
	
	public static string Base64Encode(string plainText) 
	{
		var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
		return System.Convert.ToBase64String(plainTextBytes);
	}
	
	public static string Base64Decode(string base64EncodedData) 
	{
		var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
		return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
	}
	
	public static string ByteArrayToString(byte[] ba)
	{
	  // Two lowercase hex digits per byte, e.g. {0x0a, 0xff} gives "0aff".
	  System.Text.StringBuilder hex = new System.Text.StringBuilder(ba.Length * 2);
	  foreach (byte b in ba)
		hex.AppendFormat("{0:x2}", b);
	  return hex.ToString();
	}

	/// <summary>
	/// Puts delim between items and none after the last, e.g. {"a","b"} with ";" gives "a;b"; an
	/// empty array gives "".
	/// </summary>
	private static string ConvertStringArrayToString(string[] array, string delim = ".")
	{
	    System.Text.StringBuilder sb = new System.Text.StringBuilder();
	    int cnt = 0;
	    foreach (string s in array)
	    {
	        cnt++;
	        sb.Append(s);
	        if (cnt < array.Length)
	        {
	            sb.Append(delim);
	        }
	    }
	    return sb.ToString();
	}

	/// <summary>
	/// Lowercase hex SHA-256 of the UTF-8 text, the form used for both the payload hash and the
	/// string to sign.
	/// </summary>
	public static string getHashSha256(string text)
	{
	    byte[] bytes = GetBytes(text);
	    System.Security.Cryptography.SHA256Managed sha256 = new System.Security.Cryptography.SHA256Managed();
        byte[] hash = sha256.ComputeHash(bytes);
	    string hashString = string.Empty;
	    foreach (byte x in hash)
	    {
	        hashString += string.Format("{0:x2}", x);
	    }
	    return hashString;
	}

	/// <summary>
	/// Builds the canonical request: method, path, empty query, sorted header lines, a blank line,
	/// the signed header list and the payload hash, joined by newlines.
	/// </summary>
	private string CreateCanonicalRequest(System.Collections.Hashtable cParams, string payload)
	{
		var adata = new List<string>();
		
		// Task 1a: POST
		adata.Add("POST");
		
		// Task 1b: /
		adata.Add("/");
		
		// Task 1c: Empty query string
		adata.Add(string.Empty);
		
		// Sort the headers
		var sdata = new System.Collections.Generic.SortedDictionary<string, string>();
				
		 foreach (System.Collections.DictionaryEntry entry in cParams)
		{
			// Names are lowercased and values trimmed; two names that differ only in case would
			// make Add throw.
			sdata.Add(entry.Key.ToString().ToLower(), entry.Value.ToString().Trim());
		}

		foreach (var kvp in sdata)
		{
			adata.Add(kvp.Key + ":" + kvp.Value);
		}	
		
		// Task 1d: SignedHeaders
		string[] keys = new string[sdata.Keys.Count];
		sdata.Keys.CopyTo(keys, 0);
		// The blank line closes the header block before the signed header list.
		adata.Add (string.Empty);
		adata.Add(ConvertStringArrayToString(keys, ";"));
		
		// Task 1e: Payload hash
		adata.Add(getHashSha256(payload));
		
		// Join it all together with newlines
		return string.Join("\n", adata.ToArray ());
	}
	
	private void GetAccessKeys()
	{
		HTTPRequest request = new HTTPRequest() ;
		
		WWWForm	form = new WWWForm() ;
		String token = string.Empty ;
		String userId = string.Empty ;
		
		if (UserController.Instance.isFB && !string.IsNullOrEmpty(UserController.Instance.fbID))
		{
			token = UserController.Instance.fbToken ;
			userId = UserController.Instance.fbID ;
		}
		else
		{
			// Guests send "guest" plus a random number from 1000 to 99998, since Unity's int
			// Random.Range excludes the maximum.
			token = "guest" + UnityEngine.Random.Range(1000, 99999).ToString() ;
			userId = "guest" ;
		}
				
		form.AddField("token", token) ;
		form.AddField("userId", userId) ;
		// The hash field is Md5Sum over token followed by userId.
		form.AddField("hash", Common.Md5Sum(token + userId)) ;
		
		request.url = awsInitEndpoint ; 
		request.formData = form ;
		// Success goes to ReadAccessKeys, timeout to a retry in GetAccessKeysTimeout, and error
		// only to logging.
		request.stringCallback = new EventHandlerHTTPString(ReadAccessKeys);
		request.timeOut = 60 ;
		request.onTimeOut = new EventHandlerServiceTimeOut(GetAccessKeysTimeout) ;
		request.onError = new EventHandlerServiceError(GetAccessKeysError) ;
		
		// send request
		UCSS.HTTP.PostForm(request);
	}
			
	private void ReadAccessKeys(string data, string transactionId)
	{
		// Each field is used only when present with the expected type; otherwise the previous
		// value is kept.
		JSONObject	json	= new JSONObject (data) ;
	
		if (json.HasField("SecretAccessKey") && json["SecretAccessKey"].type == JSONObject.Type.STRING)
		{
			kinesisSecretKey = json["SecretAccessKey"].str ;
		}
		if (json.HasField("AccessKeyId") && json["AccessKeyId"].type == JSONObject.Type.STRING)
		{
			kinesisAccessKey = json["AccessKeyId"].str ;
		}
		if (json.HasField("SessionToken") && json["SessionToken"].type == JSONObject.Type.STRING)
		{
			kinesisSessionToken = json["SessionToken"].str ;
		}
		if (json.HasField("Expiration") && json["Expiration"].type == JSONObject.Type.NUMBER)
		{
			// The received Expiration has a fixed offset subtracted before it is stored and
			// compared.
			kinesisAccessKeyValidTill = (int)(json["Expiration"].n - 1325376000);
		}
		
		// Saved even when incomplete; the next Init repeats the same checks on these values.
		PlayerPrefs.SetString("kinesisAccessKey", kinesisAccessKey);
		PlayerPrefs.SetString("kinesisSecretKey", kinesisSecretKey);
		PlayerPrefs.SetString("kinesisSessionToken", kinesisSessionToken);
		PlayerPrefs.SetInt("kinesisAccessKeyValidTill", kinesisAccessKeyValidTill);

		// Same acceptance rule as Init; when it fails, inited stays false and no further request
		// is made.
		if (kinesisAccessKeyValidTill > GameController.Instance.startSec + 4000 && !string.IsNullOrEmpty(kinesisAccessKey) && !string.IsNullOrEmpty(kinesisSecretKey)) 
		{
			_inited = true ;
		}
		
		UCSS.HTTP.RemoveTransaction(transactionId) ;	
	}
	
	private void GetAccessKeysTimeout(string transactionId)
	{
		Debug.LogWarning("[GetAccessKeysTimeout] <<<<<<<<<<<<<<") ;
		
		UCSS.HTTP.RemoveTransaction(transactionId) ;
		
		// The first request plus four retries: timeouts 1 to 4 retry, and the fifth timeout stops.
		initTries++ ;
		if (initTries < 5)
		{
			GetAccessKeys() ;
		}
	}

	private void GetAccessKeysError(string error, string transactionId)
	{
		Debug.LogError(error) ;
		
		// No retry on error, so inited stays false unless a later Init succeeds.
		UCSS.HTTP.RemoveTransaction(transactionId) ;
	}
}
