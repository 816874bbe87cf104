/*
 * Drives one friend row in a level dialog. It fills the rank, name and score labels from a
 * FriendPoints entry and sets the row's button to invite or send a life. It also loads the
 * friend's avatar through a callback registered on the Friend. Init defers this filling by 0.1 s,
 * after which Update grows the avatar in from nothing over about a second. ResetLine returns the
 * row to the default avatar and unhooks the callback so the row can be reused.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour
{
    //Children components
    public LevelDialog dialog;

    public UnityEngine.Material defMaterial;
    public Texture defTexture;

    public UILabel number;
    public UILabel nameText;
    public UILabel score;
    public UITexture avatar;
    public PlayerLineButtonManager button;

    /// <summary>
    /// Set by the owner before Init. friend.friend may be null, in which case only the rank and
    /// score are filled.
    /// </summary>
    [HideInInspector]
    public FriendPoints friend;
    [HideInInspector]
    public bool inviteIt;
    private bool initialized;
    private bool animationEnded;

    /// <summary>
    /// Cached so the same delegate given to GetFriendsTexture can later be passed to
    /// RemoveListener.
    /// </summary>
    private EventHandlerFriend avatarCallback;
    [HideInInspector]
    public PicSize PictureSize = PicSize.Normal;

    /// <summary>
    /// The value -1 keeps Update's animation idle until InitInSec records the start time.
    /// </summary>
    private float startTime = -1;
    private Vector3 avatarSize = new Vector3(49, 49, 0);
    private float phoneAvatarFix = 0.92f;

    private float showTime = 1.2f;
    private float pictureShowTime = 0.8f;
    private bool friendDataExists;

    /// <summary>
    /// Scales the avatar for the dialog, applying the 0.92 factor on phones. It keeps the avatar
    /// hidden, showing the default texture, until two frames have ended.
    /// </summary>
    void Start()
    {
        avatar.width = Mathf.RoundToInt(avatar.width * GameController.Instance.dialogsMulty);
        avatar.height = Mathf.RoundToInt(avatar.height * GameController.Instance.dialogsMulty);
        if (dialog.isForPhone)
        {
            avatar.width = Mathf.RoundToInt(avatar.width * phoneAvatarFix);
            avatar.height = Mathf.RoundToInt(avatar.height * phoneAvatarFix);
        }
        avatar.enabled = false;
        avatar.material.mainTexture = defTexture;
        StartCoroutine(InitDefAvatar());
    }

    IEnumerator InitDefAvatar()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        avatar.enabled = true;
    }


    public void Init()
    {
        // Invoke finds InitInSec by name, so renaming that method breaks this call without a
        // compiler error.
        Invoke("InitInSec", 0.1f);
    }

    void InitInSec()
    {

        if (friend != null && friend.friend!=null)
        {
            friendDataExists = true;
        }
        else
        {
            friendDataExists = false;
        }
        initialized = true;
        animationEnded = false;
        startTime = Time.time;

        bool needShare = false;
        if (number)
        {
            if (friend != null)
            {
                if (friend.number > 0)
                {
                    // A rank of 0 or below shows no number; rank 3 shows #3.
                    number.text = "#" + friend.number + string.Empty;
                }
                else
                {
                    number.text = string.Empty;
                }
            }
            else
            {
                number.text = string.Empty;
            }
        }

        if (score)
        {
            // An invite row without Friend data gets an empty score, because the points line at
            // the end also skips invite rows.
            if (inviteIt && friendDataExists)
            {
                score.text = "INVITE";
                button.SetType("invite");
                button.transform.localPosition = new Vector3(25, -20, 0) * GameController.Instance.dialogsMulty;
            }
            else
            {
                score.text = string.Empty;
            }
        }

        if (nameText && friendDataExists && (!string.IsNullOrEmpty(friend.friend.firstName)))
        {
            UDebug.Log(Common.StringMaxLength(friend.friend.firstName, 11, string.Empty));
            nameText.text = Common.StringMaxLength(friend.friend.firstName, 11, string.Empty);
        }
        else if (nameText)
        {
            nameText.text = string.Empty;
        }


        if (friend != null)
        {
            if ((friend != null) && (friend.friend != null))
            {
                // friend.me and friend.friend.me are checked separately. The button is positioned
                // whenever needShare holds, but it becomes the life button only if the Friend is
                // not the user either.
                needShare = (!friend.me && friend.friend.installed && !inviteIt);
                if (!string.IsNullOrEmpty(friend.friend.fid))
                {
                    if (avatarCallback == null)
                    {
                        avatarCallback = OnPlayerInitialized;
                    }
                    friend.friend.GetFriendsTexture(avatarCallback);
                    friend.friend.Refresh();
                }
                if (needShare && (!friend.friend.me))
                {
                    button.SetType("life");
                }
                if (needShare)
                {
                    button.transform.localPosition = new Vector3(25, -20, 0) * GameController.Instance.dialogsMulty;
                }
            }
        }
        else
        {
            // With no entry at all, the avatar gets no material.
            avatar.material = null;
        }


        if (score && !inviteIt && friend!=null)
        {
            score.text = Common.PointsToFormatString(friend.points, false);
        }
    }

    /// <summary>
    /// Builds a fresh material with the default texture, hiding the avatar first if the shader
    /// lookup fails. It then unhooks the avatar callback and clears the button so the row can show
    /// another friend.
    /// </summary>
    public void ResetLine()
    {
        Shader shader = Shader.Find("Unlit/Transparent Colored");
        if (shader == null)
        {
            Debug.LogError("[Player] [Reset] Shader not found");
            avatar.enabled = false;
        }
        Material material = new Material(shader);
        material.name = "DefAvatar";
        avatar.material = material;
        avatar.material.mainTexture = defTexture;

        if (avatarCallback != null)
        {
            friend.friend.RemoveListener(avatarCallback);
        }
        avatarCallback = null;
        button.SetType("none");
    }

    public void DoAction(string type)
    {
        // playerClickable lives on the dialog, so one click locks every row of that dialog for
        // three seconds, whatever the action type.
        if (dialog.playerClickable)
        {
            if (type == "invite")
            {
                SelectFriendsDialog selectDialog=DialogsController.Instance.GetSelectFriendsDialog();
                selectDialog.forGift = "invite";
                DialogsController.Instance.Show(selectDialog.gameObject, true, true);
            }
            else if (type == "life")
            {
                
                FacebookController.Instance.SendGiftToUser(friend.friend.fid, "lives", 1);
            }
            dialog.playerClickable = false;
            StartCoroutine(EnablePlayerClickable());
        }
    }

    IEnumerator EnablePlayerClickable()
    {
        yield return new WaitForSeconds(3.0f);
        dialog.playerClickable = true;
    }


    void OnPlayerInitialized(Friend loadedFriend)
    {
        // StartCoroutine needs an active object, so the row is activated first. If a parent keeps
        // it inactive, the avatar is not loaded and the callback stays registered.
        if (!gameObject.activeInHierarchy)
        {
            NGUITools.SetActive(gameObject, true);
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (avatar)
        {
            StartCoroutine(InitAvatar(loadedFriend));
        }
        // Unhooking after the first call makes the callback fire once per Init.
        if (avatarCallback != null)
        {
            friend.friend.RemoveListener(avatarCallback);
        }
    }

    /// <summary>
    /// Contains no yield before its end, so it runs to completion inside StartCoroutine. Each
    /// avatar gets its own material, named after the friend id, and a texture of PictureSize.
    /// </summary>
    IEnumerator InitAvatar(Friend loadedFriend)
    {
        Shader shader = Shader.Find("Unlit/Transparent Colored");
        if (shader == null)
        {
            Debug.LogError("[Player] [InitAvatar] Shader not found");
            avatar.enabled = false;
        }
        Material material = new Material(shader);
        material.name = "ForAvatar" + loadedFriend.fid;
        avatar.enabled = false;
        avatar.material = material;
      
        avatar.mainTexture = loadedFriend.GetFriendsTexture(PictureSize);
        
        avatar.enabled = true;
        yield break;
    }
    
    void Update()
    {
        if (!initialized)
        {
            return;
        }

        if (!animationEnded)
        {
            // Both scales ease from 0 to 1 as the sine of 0 to 90 degrees. scaleCrop, over 0.8 s,
            // sets the avatar size; scalePicture, over 1.2 s, only decides when the animation
            // ends.
            var scalePicture = Mathf.Sin(Mathf.Clamp01((Time.time - startTime) / showTime) * 90 * Mathf.Deg2Rad);
            var scaleCrop = Mathf.Sin(Mathf.Clamp01((Time.time - startTime) / pictureShowTime) * 90 * Mathf.Deg2Rad);
            if (startTime > 0)
            {
                if (avatar)
                {
                    // This floor keeps the size above zero on the first frame.
                    if (scaleCrop < 0.01f)
                    {
                        scaleCrop = 0.01f;
                    }

                    // At 0.4 s, for example, scaleCrop is sin 45°, about 0.707, so the avatar is
                    // about 35 times mult pixels wide.
                    float mult = GameController.Instance.multy / GameController.Instance.dialogsResolution * GameController.Instance.pixelSize;
                    avatar.width = Mathf.RoundToInt(avatarSize.x * mult * scaleCrop);
                    avatar.height = Mathf.RoundToInt(avatarSize.y * mult * scaleCrop);

                    if (dialog.isForPhone)
                    {
                        avatar.width = Mathf.RoundToInt(avatar.width * phoneAvatarFix);
                        avatar.height = Mathf.RoundToInt(avatar.height * phoneAvatarFix);
                    }
                }

                if ((scalePicture == 1) && (scaleCrop == 1))
                {
                    animationEnded = true;
                }
            }
        }

    }

    void OnDestroy()
    {
    }
}
