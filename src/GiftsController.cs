/*
 * Keeps the player's pending gifts and per-type gift timers in a singleton component that is
 * created on first use. UpdateGifts rebuilds the gift list from a parsed request listing. It keeps
 * only requests sent to the current user through the current app, then pushes the resulting count
 * to the gifts icon. SetGiftsTimers instead rebuilds the list from server rows and works out, for
 * each gift type, a point on the GameController clock, which it also writes to PlayerPrefs. Each
 * of these methods, and AddDebugGift, replaces the list rather than adding to it, so the last one
 * called wins.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GiftsController : MonoBehaviour
{
    [HideInInspector]
    public bool getGiftResponce;

    /// <summary>
    /// For singleton pattern
    /// </summary>
    static GiftsController instance;
    /// <summary>
    /// Replaced as a whole by UpdateGifts, SetGiftsTimers and AddDebugGift; anyone holding the old
    /// reference keeps the old list.
    /// </summary>
    public List<Gift> gifts;
    /// <summary>
    /// Keyed by addmoves, breakice, unlock and lives. Each value is the remaining seconds added to
    /// GameController.Instance.GetTime() when SetGiftsTimers ran, or 0 if the server sent no row
    /// for that type. It stays null until SetGiftsTimers first runs.
    /// </summary>
    public Dictionary<string, int> giftsTimer;

    /// <summary>
    /// Unity calls Awake inside AddComponent, so when created through Instance this runs before
    /// instance is assigned and before the object is parented to the controller holder.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    /// <summary>
    /// instance is assigned only here, so this always returns the component it created itself.
    /// </summary>
    public static GiftsController Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject();
                instance = go.AddComponent<GiftsController>();
                go.name = "GiftsController";
                go.transform.parent = Common.GetControllerHolder();
                instance.Initialize();                
            }

            return instance;
        }
    }

    void Initialize()
    {
    }
    /// <summary>
    /// List.Remove drops only the first matching entry and does nothing if the gift is not in the
    /// list.
    /// </summary>
    public void DeleteGift(Gift gift)
    {
        gifts.Remove(gift);
    }
    /// <summary>
    /// Replaces the list with five fixed entries: three lives, one breakice and one unlock. They
    /// share one request id and sender, so they differ only by name.
    /// </summary>
    public void AddDebugGift()
    {
        gifts = new List<Gift>();
        Gift gift = new Gift();
        gift.fullID = "123_456";
        gift.fromFBID = "100000000000001";
        gift.fromFBNAME = "Tester";
        gift.name = "lives";
        gift.fromFriend = GameController.Instance.GetFriend("400000000000001");
        gifts.Add(gift);
        gift = new Gift();
        gift.fullID = "123_456";
        gift.fromFBID = "100000000000001";
        gift.fromFBNAME = "Tester";
        gift.name = "breakice";
        gift.fromFriend = GameController.Instance.GetFriend("400000000000001");
        gifts.Add(gift);
        gift = new Gift();
        gift.fullID = "123_456";
        gift.fromFBID = "100000000000001";
        gift.fromFBNAME = "Tester";
        gift.name = "unlock";
        gift.fromFriend = GameController.Instance.GetFriend("400000000000001");
        gifts.Add(gift);
        gift = new Gift();
        gift.fullID = "123_456";
        gift.fromFBID = "100000000000001";
        gift.fromFBNAME = "Tester";
        gift.name = "lives";
        gift.fromFriend = GameController.Instance.GetFriend("400000000000001");
        gifts.Add(gift);
        gift = new Gift();
        gift.fullID = "123_456";
        gift.fromFBID = "100000000000001";
        gift.fromFBNAME = "Tester";
        gift.name = "lives";
        gift.fromFriend = GameController.Instance.GetFriend("400000000000001");
        gifts.Add(gift);

    }
    /// <summary>
    /// Expects answer["data"] to be a list of requests, each a dictionary with id, to, from,
    /// application and data, where data is itself JSON text. The list is cleared first, so a reply
    /// without data leaves no gifts and returns before the icon count is touched.
    /// </summary>
    public void UpdateGifts(Dictionary<string, object> answer)
    {
        gifts = new List<Gift>();
        if (!answer.ContainsKey("data"))
        {
            Debug.LogWarning("[GiftsController] [UpdateGifts] answer does NOT have 'data' key");
            return;
        }
        var requests = answer["data"] as IList;
        foreach (var request in requests)
        {
            Dictionary<string, object> requestData = request as Dictionary<string, object>;
            if (!requestData.ContainsKey("to"))
            {
                Debug.LogWarning("[GiftsController] [UpdateGifts] requestData does NOT have 'to' key");
                continue;
            }
            Dictionary<string, object> to = requestData["to"] as Dictionary<string, object>;
            // Requests sent to anyone other than the logged-in user are skipped without a warning.
            if (to["id"].ToString() != UserController.Instance.fbID)
            {
                continue;
            }
            Dictionary<string, object> application = requestData["application"] as Dictionary<string, object>;

            // Requests from other apps are dropped the same way.
            if (application["id"].ToString() != FacebookController.Instance.FBAPPID)
            {
                continue;
            }
            if (!requestData.ContainsKey("data"))
            {
                Debug.LogWarning("[GiftsController] [UpdateGifts] requestData does NOT have 'data' key");
                continue;
            }
            // The request's data value is parsed again as JSON. A gift is accepted only if it is
            // an object whose data field is an object with a string gift field, such as
            // {"data":{"gift":"lives"}}.
            JSONObject giftData = new JSONObject(requestData["data"].ToString());
            if (giftData.type != JSONObject.Type.OBJECT)
            {
                continue;
            }
            if (giftData["data"].type != JSONObject.Type.OBJECT)
            {
                Debug.LogWarning("[GiftsController] [UpdateGifts] JSON data Error. giftdata[data].type = " + giftData["data"].type);
                continue;
            }
            if ((giftData["data"].GetField("gift") == null) || (giftData["data"]["gift"].type != JSONObject.Type.STRING))
            {
                Debug.LogWarning("[GiftsController] [UpdateGifts] JSON data Error. giftdata[data][gift] is NULL or is not string");
                continue;
            }
            string giftID = giftData["data"]["gift"].str;
            UDebug.Log("giftID = " + giftID);

            if (string.IsNullOrEmpty(giftID))
            {
                Debug.LogWarning("[GiftsController] [UpdateGifts] JSON data Error. giftdata[data][gift] is NULL or empty");
                continue;
            }
            // Maps the names moves and destroy to the keys used by giftsTimer, so a moves gift is
            // stored as addmoves and a destroy gift as breakice.
            if (giftID == "moves")
            {
                giftID = "addmoves";
            }
            if (giftID == "destroy")
            {
                giftID = "breakice";
            }
            // The sender is checked only after the payload, so a request with a valid payload but
            // no from entry is logged and skipped.
            if (!requestData.ContainsKey("from"))
            {
                Debug.LogWarning("[GiftsController] [UpdateGifts] requestData does NOT have 'from' key");
                continue;
            }
            Dictionary<string, object> from = requestData["from"] as Dictionary<string, object>;
            Gift gift = new Gift();
            gift.fullID = requestData["id"].ToString();
            gift.fromFBID = from["id"].ToString();
            gift.fromFBNAME = from["name"].ToString();
            gift.name = giftID;
            // fromFriend comes from GameController's friend lookup by sender id; received keeps
            // its default of false.
            gift.fromFriend = GameController.Instance.GetFriend(gift.fromFBID);

            gifts.Add(gift);
        }
        // The icon shows how many requests passed every filter above, not how many were in the
        // reply.
        if (GameController.Instance.giftsIcon != null)
        {
            GameController.Instance.giftsIcon.SetCount(gifts.Count);
        }
        
    }
    /// <summary>
    /// Each row holds a timestamp and a label. The parameter shadows the field, which is why the
    /// list is reached as this.gifts.
    /// </summary>
    public void SetGiftsTimers(Amf.Amf3Array gifts, double serverTime)
    {
        this.gifts = new List<Gift>();
        // Every type starts at 0, so a type with no row still has an entry.
        giftsTimer = new Dictionary<string, int>();
        giftsTimer["addmoves"] = 0;
        giftsTimer["breakice"] = 0;
        giftsTimer["unlock"] = 0;
        giftsTimer["lives"] = 0;

        if (gifts != null)
        {
            int count = gifts.DenseArray.Count;
            for (int i = 0; i < count; i++)
            {
                Amf.Amf3Object row = (Amf.Amf3Object)gifts.DenseArray[i];
                double timestamp = Convert.ToDouble(row["timestamp"]);
                string label = (string)row["label"];
                // Labels are lower-cased before matching, so Lives counts as lives. The Gift keeps
                // this label unmapped, so a moves row is named moves here although its timer goes
                // under addmoves.
                label = label.ToLower();
                Gift gift = new Gift();
                gift.name = label;
                this.gifts.Add(gift);
                // Lives use their own limit; every other label uses the booster limit.
                int limit = Config.boosterTimeLimit;
                if (label == "lives")
                {
                    limit = Config.livesTimeLimit;
                }
                float remaining = 0;

                // A timestamp of 0 or below gives a remaining of 0. If more than the limit has
                // elapsed, remaining is negative: limit 3600 with 4000 seconds elapsed gives -400,
                // placing the timer before the current time.
                if (timestamp > 0)
                {
                    // Remaining seconds: with limit 3600, server time 10000 and timestamp 9000,
                    // remaining is 3600 - 1000 = 2600.
                    remaining = (float)(limit - (serverTime - timestamp));
                }
                // Only these four labels set a timer; any other label just adds a Gift. A repeated
                // label overwrites the earlier row's timer and its PlayerPrefs value.
                if (label == "moves")
                {
                    giftsTimer["addmoves"] = (int)remaining + GameController.Instance.GetTime();
                    PlayerPrefs.SetInt("addmoves_gift_timer", giftsTimer["addmoves"]);
                }
                if (label == "destroy")
                {
                    giftsTimer["breakice"] = (int)remaining + GameController.Instance.GetTime();
                    PlayerPrefs.SetInt("breakice_gift_timer", giftsTimer["breakice"]);
                }
                if (label == "unlock")
                {
                    giftsTimer["unlock"] = (int)remaining + GameController.Instance.GetTime();
                    PlayerPrefs.SetInt("unlock_gift_timer", giftsTimer["unlock"]);
                }
                if (label == "lives")
                {
                    giftsTimer["lives"] = (int)remaining + GameController.Instance.GetTime();
                    PlayerPrefs.SetInt("lives_gift_timer", giftsTimer["lives"]);
                }

            }
        }
    }
}
