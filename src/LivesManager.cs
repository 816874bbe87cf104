/*
 * Runs the HUD lives indicator: the count, a regeneration countdown and an unlimited-lives
 * countdown, plus a long-press tooltip and a tap that opens the buy-lives dialog. Start registers
 * it with the game controller, asks the server to refresh lives and runs Init two frames later.
 * Init picks regeneration mode, unlimited mode or an idle display from UserController's lives,
 * maxLives and unlimTimeLeft. Update ticks the chosen countdown at most every 0.3 s, and when a
 * countdown ends it re-runs Init or asks the server to refresh again.
 */
using UnityEngine;
using System.Collections;

public class LivesManager : MonoBehaviour {

    public UILabel counter;
    public UILabel unlimTitle;
    public UILabel timerTitle;
    public UILocalize unlimLocalize;

    public UISprite heartSprite;
    public UISprite plusSprite;
    public UISprite backgroundSprite;

    public GameObject timerCounter;
    public UILabel timerCounterText;
    
    public TooltipManager tooltip;

    [HideInInspector]
    public bool isUnlim = false;

    /// <summary>
    /// Seconds of holding after which the tooltip shows and the following click is ignored.
    /// </summary>
    private float touchTime = .4f;
    private float touchStarted = 0f;
    private bool specialTooltipShowed = false;
    /// <summary>
    /// Vector3.zero marks the base size as not yet captured.
    /// </summary>
    private Vector3 baseSize = Vector3.zero;
    private Vector3 basePosition = Vector3.zero;
    private bool longTouch = false;

    // disabled timer when it isn't necessary
    private bool needCounter = false;

    // use to show timer except server request during long sessions
    private float startTime;

    /// <summary>
    /// Minimum gap between ticks, set to 0.3 in Start; counterLastUpdate holds the Time.time of the
    /// last tick.
    /// </summary>
    private float counterUpdateDelta;
    private float counterLastUpdate;


    public void Init() {

        // Captured only on the first Init, so later calls keep the original scale and position.
        if( baseSize == Vector3.zero ) {
            baseSize = backgroundSprite.transform.localScale;
            basePosition = backgroundSprite.transform.localPosition;
        }
        this.isUnlim = false;
        this.needCounter = false;
        NGUITools.SetActive( timerCounter, true );

        
        counter.text = UserController.Instance.lives.ToString();
        heartSprite.spriteName = "hud_lives";

        // if we have no full lives and dont have unlim state
        if( UserController.Instance.lives < UserController.Instance.maxLives && UserController.Instance.unlimTimeLeft <= 0 ) {
            this.needCounter = true;

            // Back-dates startTime by the part of the life interval already spent: with
            // lifeTimeDelta 1800 and lifeTimeLeft 600 it lies 1200 s in the past, so Update first
            // shows 10:00.
            startTime = Time.realtimeSinceStartup - ( UserController.Instance.lifeTimeDelta - UserController.Instance.lifeTimeLeft );
            // Placing the last tick more than one interval in the past makes the next Update tick
            // at once.
            counterLastUpdate = Time.time - this.counterUpdateDelta - 1f;
            NGUITools.SetActive( timerCounter, true );
            timerCounterText.text = string.Empty;

            unlimTitle.enabled = false;
        }
        else {
            needCounter = false;
            timerCounterText.text = "-";
            if( UserController.Instance.unlimTimeLeft > 0 ) {
                // Shows full lives locally while unlimited time remains; the numeric timer is
                // hidden and ShowUnlimCounter's text replaces it.
                UserController.Instance.lives = UserController.Instance.maxLives;

                isUnlim = true;
                unlimTitle.enabled = true;
                needCounter = true;
                startTime = Time.realtimeSinceStartup;
                counterLastUpdate = Time.time - this.counterUpdateDelta - 1f;
                NGUITools.SetActive( timerCounter, false );
            }
            else {
                unlimTitle.enabled = false;
            }
        }

        timerTitle.width = Mathf.RoundToInt( backgroundSprite.width - 35f * GameController.Instance.dialogsMulty );

		heartSprite.MakePixelPerfect();

        transform.localScale = new Vector3( 1.2f, 1.2f, 1f );

    }

    // use when updating lives counter from the server
    public void UseOne() {
        // Changes only the label; the stored lives count stays as it is.
        this.counter.text = ( UserController.Instance.lives - 1 ).ToString();
    }

    void Start() {
        GameController.Instance.lives = this;

        unlimLocalize.enabled = false;

        this.needCounter = false;

        counterUpdateDelta = 0.3f;
		
        counter.text = UserController.Instance.lives.ToString();
        counter.MakePixelPerfect();
        // Init runs after two end-of-frame waits, while the server refresh below is already
        // requested.
        StartCoroutine( InitDelay() );

        ServerController.Instance.RefreshLives();
    }

    IEnumerator InitDelay() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Init();
    }

    void Update() {
        if( this.needCounter && Time.time - this.counterLastUpdate > this.counterUpdateDelta ) {
            // show unlim counter
            if( this.isUnlim ) {
                // Subtracts the real time since the last tick, then moves startTime forward, so
                // each tick takes away only its own interval.
                UserController.Instance.unlimTimeLeft -= Time.realtimeSinceStartup - startTime;
                startTime = Time.realtimeSinceStartup;
                 

                // On expiry Init runs again after two frames and chooses regeneration or the idle
                // display.
                if( UserController.Instance.unlimTimeLeft <= 0 ) {
                    this.isUnlim = false;
                    unlimLocalize.enabled = false;
                    StartCoroutine(InitDelay());
                }
                else {
                    ShowUnlimCounter();
                    counterLastUpdate = Time.time - this.counterUpdateDelta;
                }
            }
            else {

                // Seconds left in the current life interval; 125 shows as "2:05".
                int timer = (int)( UserController.Instance.lifeTimeDelta - (Time.realtimeSinceStartup - startTime) );
                int minutes = timer / 60;
                int seconds = timer - ( minutes * 60 );

                string strseconds = seconds.ToString();
                if( strseconds.Length == 1 ) {
                    strseconds = "0" + strseconds;
                }

                timerCounterText.text = minutes.ToString() + ":" + strseconds;

                // Runs once, because needCounter is switched off here.
                if( timer <= 0 ) {
                    ServerController.Instance.RefreshLives();
                    this.needCounter = false;
                    NGUITools.SetActive( timerCounter, false );
                    timerCounterText.text = string.Empty;
                }
            }
            counterLastUpdate = Time.time;
        }


        // show touch tooltip

        if( this.touchStarted > 0f && !tooltip.panel.enabled && Time.time - this.touchStarted > this.touchTime ) {
            UDebug.Log( "show tootltip | this.touchStarted = " + this.touchStarted );
            
            tooltip.SetText( "life_icon" );
            // Placed 60 units right and 40 down from the indicator, scaled by the dialog
            // multiplier.
            tooltip.Show( transform.localPosition + new Vector3( 60f, -40f, 0f ) * GameController.Instance.dialogsMulty, "bottom" );
        }
    }

    // track touch time
    void OnPress( bool isDown ) {
        if( isDown ) {
            this.touchStarted = Time.time;
        }
        else {
            // Decided on release, so the OnClick that follows can tell a long press from a tap.
            if( Time.time - this.touchStarted > this.touchTime ) {
                longTouch = true;
            }
            else {
                longTouch = false;
            }
            this.touchStarted = 0f;
        }
    }

    void OnClick() {
        SoundEffectsController.Instance.PlayEffect( soundEffectsTypes.ui_select );

        GameController.Instance.UserActive();

        // Taps do nothing while any dialog is open.
        if( DialogsController.Instance.OpenedDialogs > 0 ) {
            return;
        }

        if( longTouch ) {
            return;
        }

        this.specialTooltipShowed = false;

        tooltip.Hide();
        BuyLivesDialog dialog = DialogsController.Instance.GetBuyExtraLivesDialog();
        DialogsController.Instance.Show( dialog.gameObject, false, true );
    }

    private void ShowUnlimCounter() {
        if( !unlimLocalize.enabled ) {
            unlimLocalize.enabled = true;
        }

        // if we have no action - disable gui
        if( UserController.Instance.unlimTimeLeft <= 0 ) {
            counter.text = string.Empty;

            unlimTitle.enabled = false;
            return;
        }

        // Remembers the value shown before, so the text is localized again when it changes.
        string lastLocalizeString = string.Empty;
        if( unlimLocalize.values.Length > 0 ) {
            lastLocalizeString = unlimLocalize.values[ 0 ];
        }

        // 90000 s is 1.04 days and shows 1; Mathf.RoundToInt turns 1.5 days into 2.
        if( UserController.Instance.unlimTimeLeft / 86400f >= 1 ) {
            counter.text = string.Empty;
            unlimLocalize.values = new string[] { Mathf.RoundToInt( UserController.Instance.unlimTimeLeft / 86400f ).ToString() };
            unlimLocalize.key = "text_daysLeft";
            

        }
        else if( UserController.Instance.unlimTimeLeft / 3600f >= 1 ) {
            // do show minutes too

            counter.text = string.Empty;

            // 3725 s gives minutes 62 and hours 1, then seconds 5 and minutes 2, which shows as
            // "1:02:05".
            int seconds = (int)UserController.Instance.unlimTimeLeft;

            int minutes = seconds / 60;
            int hours = minutes / 60;
            seconds = seconds - minutes * 60;
            minutes = minutes - hours * 60;

            string strminutes = minutes.ToString();
            if( strminutes.Length == 1 ) {
                strminutes = "0" + strminutes;
            }

            string strseconds = seconds.ToString();
            if( strseconds.Length == 1 ) {
                strseconds = "0" + strseconds;
            }

            unlimLocalize.values = new string[] { hours.ToString() + ":" + strminutes + ":" + strseconds };
            unlimLocalize.key = "text_timeLeft";

        }
        else {
            // dont show hours

            counter.text = string.Empty;

            // 125 s gives minutes 2 and seconds 5, which shows as "2:05".
            int seconds = (int)UserController.Instance.unlimTimeLeft;

            int minutes = seconds / 60;
            seconds = seconds - minutes * 60;

            string strseconds = seconds.ToString();
            if( strseconds.Length == 1 ) {
                strseconds = "0" + strseconds;
            }

            unlimLocalize.values = new string[] { minutes.ToString() + ":" + strseconds };
            unlimLocalize.key = "text_timeLeft";
            unlimLocalize.Localize();
            lastLocalizeString = unlimLocalize.values[ 0 ];
        }

        if( unlimLocalize.values[ 0 ] != lastLocalizeString ) {
            unlimLocalize.Localize();
        }

        // Localizes on every call, whatever the comparison above found.
        unlimLocalize.Localize();
    }
}
