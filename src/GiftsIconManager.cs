/*
 * Runs the gifts button. A badge shows the gift count, refreshed every 5 seconds, and every 50
 * seconds fresh gifts are requested if fbID is set. Holding longer than 0.4 seconds shows a
 * tooltip and makes the following click do nothing. A short tap opens the gifts dialog or
 * FBloginDialog.
 */
using UnityEngine;
using System.Collections;

public class GiftsIconManager : MonoBehaviour 
{
	public UILabel num;

	public TooltipManager tooltip;

	//--------------------------------

	private float lastCounterUpdate;
	private float lastGiftsUpdate;

	private float touchStarted;
	private bool specialTooltipShowed;

	private bool longTouch;

	private float counterUpdateDelta = 5; //sec
	private float giftsUpdateDelta = 50; //sec

	private float touchTime = 0.4f;

	//---------------------------------------

	public void SetCount(int count)
	{
		// Zero or negative counts hide the badge instead of showing a number.
		if (count < 1)
			NGUITools.SetActive(num.gameObject, false);
		else
		{
			NGUITools.SetActive(num.gameObject, true);
			num.text = count.ToString();
		}
	}

	//-------------------------------------

	void Start()
	{
		GameController.Instance.giftsIcon = this;		
		
		StartCoroutine(InitDelay());
		
		lastCounterUpdate = Time.time;
		lastGiftsUpdate = Time.time;
	}

	IEnumerator InitDelay()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Vector3 pos = new Vector3(16, -13, -1) * GameController.Instance.dialogsMulty;
		
		// Scaling by dialogsMulty also scaled z, so z is set back to -1.
		pos.z = -1;
		num.transform.localPosition = pos;

		InitCounter();
	}

    private void InitCounter()
    {         
        if (GiftsController.Instance.gifts != null)
        {
            SetCount(GiftsController.Instance.gifts.Count);
        }
        else
        {
            SetCount(0);
        }
    }

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			touchStarted = Time.time;
		}
		else
		{
			// Example: pressed at 10.0 and released at 10.5 gives 0.5 > 0.4, a long touch, so
			// OnClick returns early.
			if (Time.time - touchStarted > touchTime)
				longTouch = true;
			else
				longTouch = false;

			// Zero means no press is in progress, which stops Update from showing the tooltip.
			touchStarted = 0;
		}
	}

	void OnClick()
	{
		GameController.Instance.UserActive();

		if (longTouch)
			return;
		
		tooltip.Hide();
        NGUITools.SetActive(tooltip.gameObject, false);

		if (UserController.Instance.isFB)
		{
            GiftsDialog dialog = DialogsController.Instance.GetGiftsDialog();
            dialog.tabMode = 1;
            DialogsController.Instance.Show(dialog.gameObject);
		}
		else
		{
            FBloginDialog dialog = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
            DialogsController.Instance.Show(dialog.gameObject);
		}
	}

	//---------------------------------------
	void Update()
	{
		//обновляем счетчик
		if (Time.time - counterUpdateDelta > lastCounterUpdate)
		{
			lastCounterUpdate = Time.time;
			InitCounter();
		}

		//обновляем подарки
		if (Time.time - giftsUpdateDelta > lastGiftsUpdate)
		{
			lastGiftsUpdate = Time.time;
			if (!string.IsNullOrEmpty(UserController.Instance.fbID))
			{
				FacebookController.Instance.GetActualGifts();
			}
		}

		//TOOLTIP
		if ((touchStarted > 0) && (!tooltip.panel.enabled) && (Time.time - touchStarted > touchTime))
		{
			tooltip.SetText("button_gifts", new string[] {}, string.Empty, string.Empty);
			tooltip.Show(transform.localPosition + new Vector3(20, -10, 0) * GameController.Instance.dialogsMulty, "right", 2.5f);
			return;
		}
	}
}
