/*
 * Shows a booster's owned count as a badge, hiding itself when the count is zero or less or the
 * booster is unavailable.
 */
using UnityEngine;
using System.Collections;

public class CountInformerManager : MonoBehaviour {
	public BoosterIngameIconManager booster;
	public UILabel num;
	public UISprite sprite;
	
	private int _cnt;
	private int startCount;

	public int Count {
		set {
			_cnt = value;
			if(_cnt > 0) {
				NGUITools.SetActive(gameObject, true);
				num.text = _cnt.ToString();
				num.MakePixelPerfect();
				sprite.MakePixelPerfect();
			} else {
				NGUITools.SetActive(gameObject, false);
			}
		}
	}

	void Start() {
		StartCoroutine(Init());
	}

	/// <summary>
	/// After a one-second wait, reads the count from GameController.boosters by the booster's name;
	/// if the lookup fails, startCount stays 0 and the badge hides.
	/// </summary>
	private IEnumerator Init() {
		yield return new WaitForSeconds(1f);

		if(booster != null && !string.IsNullOrEmpty(booster.boosterName.ToString()) && GameController.Instance.boosters  != null && 
		   GameController.Instance.boosters.ContainsKey(booster.boosterName.ToString())) {
			startCount = GameController.Instance.boosters[booster.boosterName.ToString()].userCount;
		}

		Count = startCount;
		
		if(booster != null && !booster.avaiable) {
			NGUITools.SetActive(gameObject, false);
		}
	}
}
