/*
 * Shows the daily return bonus for the player's current streak and pays it out. The streak day
 * picks one entry from the comma-separated Config.dailyBonus_returnDays, which is shown and stored
 * in totalBonus. Any button press animates a coin to the screen corner, credits totalBonus through
 * the server and closes the dialog. The share action also posts to Facebook or asks the player to
 * log in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyBonusDialog : DialogsParent
{
	public UILabel totalBonusCoins;
	
	public UISprite[] daysBackgrounds;
	public UILabel[] daysTitles;
	public UILabel[] daysNums;
	public UILabel[] daysValues;
	
	public UISprite okButtonBackground;
	public UILabel okButtonText;
	public BoxCollider okButtonCollider;
	
	public GameObject bonusCoinIcon;
	public UIPanel animateCoin;

	private int totalBonus;
	
	private float countersTime = 1f;
	
	
	public override void InitDialog()
	{
		base.InitDialog();
		
		// Clamps the streak to 0..4 so it can index the day sprites and the bonus list.
		if(GameController.Instance.dailyBonus.consecutive < 0) {
			GameController.Instance.dailyBonus.consecutive = 0;
		}
		
		if(GameController.Instance.dailyBonus.consecutive > 4) {
			GameController.Instance.dailyBonus.consecutive = 4;
		}
		
		for(int i = 0; i < this.daysBackgrounds.Length; i++) {
			if(i == GameController.Instance.dailyBonus.consecutive) {
				daysBackgrounds[i].spriteName = "buy_coins_holder_active";
				daysBackgrounds[i].MakePixelPerfect();
			}
		}
		
		// The config string must have at least as many comma-separated entries as there are
		// daysValues labels, or indexing fails.
		string[] dayAmounts = Config.dailyBonus_returnDays.Split(new char[] { ',' });
		for(int i = 0; i < this.daysValues.Length; i++) {
			daysValues[i].text = dayAmounts[i];
			daysValues[i].MakePixelPerfect();
		}
		
		//It is better to deactivate this until friends will be init
		okButtonBackground.alpha = 0.5f;
		okButtonText.alpha = 0.5f;
		okButtonCollider.enabled = false;

		bool updateFBinstalledFriends = false;
		if(GameController.Instance.friends != null && GameController.Instance.friends.Count > 0)
		{
			List<Friend> friends = new List<Friend>();
			foreach (KeyValuePair<string, Friend> _friend in GameController.Instance.friends) {
				if( _friend.Value.installed && _friend.Value.fid != UserController.Instance.fbID) {
					friends.Add(_friend.Value);
				}
			}
			if(friends.Count > 0) { 
				updateFBinstalledFriends = true;
				friends = Common.ShuffleList(friends);
				// The friend bonus is the number of friends who have installed the game, excluding
				// the player, times Config.dailyBonus_friendBonus. For example, 3 such friends at
				// 10 each give 30.
				GameController.Instance.dailyBonus.fr_bonus = friends.Count * Config.dailyBonus_friendBonus;
			}
		}
		
		//Activate it again
		okButtonBackground.alpha = 1f;
		okButtonText.alpha = 1f;
		okButtonCollider.enabled = true;
		dialogClickAllowed = true;
			
			string[] _days = Config.dailyBonus_returnDays.Split(new char[] { ',' });
			// For example, if the list were "10,20,30,40,50", a streak of 7 clamps to 4 and the
			// bonus is 50.
			int _bonus = int.Parse(_days[GameController.Instance.dailyBonus.consecutive]);
			totalBonus = _bonus;
			
			totalBonusCoins.text = Mathf.RoundToInt(_bonus).ToString();
	}
		
	public override void DialogOpened()
	{
		base.DialogOpened();
		
		if(!UserController.Instance.isFB)
		{
			// Players not logged in to Facebook get the login dialog on top of the bonus.
			FBloginDialog dialog = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
			DialogsController.Instance.Show(dialog.gameObject, false, true);
		}
	}
	
	public override void DoAction (string actionType = "")
	{
		if (!dialogClickAllowed)
			return;
		// The bonus is paid once: every action, including share, starts the payout and closes the
		// dialog.
		dialogClickAllowed = false;
		StartCoroutine(AnimateBonus());
		
		if(actionType == "share") {
			if(UserController.Instance.isFB) {
				FacebookController.Instance.DoDailyBonusCall(totalBonus);
			} else {
				FBloginDialog dialog = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
				DialogsController.Instance.Show(dialog.gameObject, false, true);
			}
		}
	}
	
	private IEnumerator AnimateBonus()
	{
		AnimateCoin();
		yield return new WaitForSeconds(1f);
		DialogsController.Instance.Close(gameObject, true);

	}
	
	private void AnimateCoin()
	{
		animateCoin.enabled = true;
		
		// Moves the coin to the top-left corner, 30 scaled units in from each edge. For example,
		// an 800x600 screen with a multiplier of 1 gives the point (-370, 270).
		float newPosX = (GameController.Instance.screenWidth/2)*(-1) + 30f * GameController.Instance.dialogsMulty;
		float newPosY = (GameController.Instance.screenHeight/2) - 30f * GameController.Instance.dialogsMulty;
		Vector3 newPos = new Vector3(newPosX, newPosY, animateCoin.transform.localPosition.z);
		
		Hashtable h = new Hashtable();
		h.Add("position", newPos);
		h.Add("islocal", true);
		h.Add("time", 0.4f);
		h.Add("easetype", iTween.EaseType.linear);
		h.Add("oncompletetarget", this.gameObject);
		// iTween calls CoinIconMoveFinish by name on this object when the move ends, passing the
		// coin object so it can be destroyed.
		h.Add("oncomplete", "CoinIconMoveFinish");
		h.Add("oncompleteparams", animateCoin.gameObject);
		
		iTween.MoveTo(animateCoin.gameObject, h);
		
		StatsController.Instance.log_dailybonus(totalBonus);
		ServerController.Instance.AddCoins(totalBonus);
	}
	
	private void CoinIconMoveFinish(GameObject go) 
	{
		Destroy(go);
	}
	
		private void CashIconMoveFinish(GameObject go) 
	{
		Destroy(go);
	}
	
	private IEnumerator AnimateCounter(int value, int previus = 0) 
	{
		float current = 0;
		do {
			// Counts up from previus to previus + value over countersTime seconds at a rate tied
			// to frame time. The final line sets the exact total to correct any overshoot. For
			// example, with value 0 the loop runs once and shows previus.
			current += value/countersTime * Time.deltaTime;
			totalBonusCoins.text = Mathf.RoundToInt(current + previus).ToString();
			yield return new WaitForEndOfFrame();
		} while (current < value);

		totalBonusCoins.text = Mathf.RoundToInt(value + previus).ToString();
	}
	
	protected override void InitSpecialElements()
	{
	}
}
