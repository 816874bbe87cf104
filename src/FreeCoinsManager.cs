/*
 * Drives the free-coins countdown and the coin-collect animation. Start registers with
 * GameController and waits one frame so counterBack has its laid-out width. While the timer is
 * active, the mm:ss label and fill bar are then redrawn at most every 0.3 seconds. ShowAddCoins
 * moves a coin in two linear tweens chained by Invoke, and the second tween's completion hides it.
 */
using UnityEngine;
using System.Collections;

public class FreeCoinsManager : MonoBehaviour 
{
	public UISprite counterLine;
	public UISprite counterBack;
	public UILabel counterText;
	public UIPanel animateCoin;

    private float lastTimerUpdate;
    /// <summary>
    /// Stays 0 until the first frame has passed, which skips the bar update.
    /// </summary>
    private int fullSize;
	
	void Start()
	{
		GameController.Instance.freeCoinsManager = this;

        StartCoroutine(InitBaseSize());
	}

    private IEnumerator InitBaseSize()
    {
        yield return new WaitForEndOfFrame();
        fullSize = counterBack.width;

        ShowCounter();
    }
	
	void Update()
	{
        if ((GameController.Instance.isFreeCoinsTimerActive) && (Time.time - lastTimerUpdate >= 0.3f))
			ShowCounter();	
	}
	
	void ShowCounter()
	{
		lastTimerUpdate = Time.time;
		float time = GameController.Instance.currentFreeCoinsTimer;
		// Example: 125.7 seconds gives min 2 and sec 5, shown as 2:05; only seconds get a leading
		// zero.
		int min = (int)time / 60;
		int sec = (int)(time - (min * 60));

		string minS = min.ToString();
		string secS = sec.ToString();

		if (secS.Length == 1)
			secS = "0" + secS;
		
		counterText.text = minS + ":" + secS;

        if (fullSize > 0)
        {
            // The fill uses a rounded pixel width over the full width; e.g. fullSize 200 at half
            // of free_coins_timer gives 100, so the fill is 0.5.
            int currentSize =  Mathf.RoundToInt(fullSize * GameController.Instance.currentFreeCoinsTimer / Config.free_coins_timer);
            counterLine.fillAmount = (float)currentSize / fullSize;
        }
	}
	
	public void ShowPopup()
	{
        FreeCoinsDialog dialog = DialogsController.Instance.GetDialog("FreeCoinsDialog") as FreeCoinsDialog;
		DialogsController.Instance.Show(dialog.gameObject, true);
	}
	
	public void ShowAddCoins()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_collectCoin);
		
		NGUITools.SetActive(animateCoin.gameObject, true);
		animateCoin.enabled = true;
		animateCoin.transform.localPosition = new Vector3(30, -25, 1) * GameController.Instance.dialogsMulty;
		
		Vector3 targetPos = new Vector3(50 * GameController.Instance.dialogsMulty, -90 * GameController.Instance.dialogsMulty, animateCoin.transform.localPosition.z);
		
		Hashtable args = new Hashtable();
		args.Add("position", targetPos);
		args.Add("islocal", true);
		args.Add("time", 0.4f);
		args.Add("easetype",iTween.EaseType.linear);
		iTween.MoveTo(animateCoin.gameObject, args);		
		// The return leg starts 0.5 s later, after the 0.4 s first move has ended.
		Invoke("FinalCoinAnim", 0.5f);
	}
	
	void FinalCoinAnim()
	{
		Vector3 targetPos = new Vector3(-20, -10, 1) * GameController.Instance.dialogsMulty;
		
		Hashtable args = new Hashtable();
		args.Add("position", targetPos);
		args.Add("islocal", true);
		args.Add("time", 0.4f);
		args.Add("easetype",iTween.EaseType.linear);
		
		// When the move ends, iTween calls CoinIconMoveFinish on this object and passes it the
		// coin object.
		args.Add("oncompletetarget", gameObject);
		args.Add("oncomplete", "CoinIconMoveFinish");
		args.Add("oncompleteparams", animateCoin.gameObject);
		
		iTween.MoveTo(animateCoin.gameObject, args);      
	}
	
	void CoinIconMoveFinish(GameObject go)
	{
		animateCoin.enabled = false;
		NGUITools.SetActive(animateCoin.gameObject, false);
	}
	
	public void DisableCounter()
	{
        counterText.color = Color.red;
        counterLine.color = Color.red;
        counterLine.alpha = 0.3f;
	}
	
	public void EnableCounter()
	{
        counterText.color = Color.white;
        counterLine.color = Color.white;
        counterLine.alpha = 1;
	}
}
