/*
 * Animates a floating score label. Fly moves it up by 1.5 field sizes with a linear iTween and
 * lowers its alpha on each tween update. When the move ends, MoveFinished hands the object back
 * through Recycle<FlyScoreManager>, so one instance can fly many times.
 */
using UnityEngine; 
using System.Collections;

public class FlyScoreManager : MonoBehaviour {
	
	public UILabel label;
	
	private bool sizeInited = false;
	
	private float alpha = 1f;
	
	public void Fly() { 
		
		alpha = 1f;
		
		this.label.alpha = 1f;
		this.label.MakePixelPerfect();
		
		Vector3 targetPosition = new Vector3(
			this.transform.localPosition.x,
			this.transform.localPosition.y + GameController.Instance.fieldSize*1.5f,
			this.transform.localPosition.z
		);
		
		// Duration grows with distance at 0.008 s per unit: fieldSize 100 gives a 150-unit climb
		// lasting 1.2 s.
		float time = Mathf.Abs( this.transform.localPosition.y - targetPosition.y) * 0.008f;
		
		label.MakePixelPerfect();
		
		// The flag keeps a reused instance from multiplying its font size by pixelSize again on
		// every flight.
		if (!sizeInited) {
			sizeInited = true;
			label.fontSize = Mathf.RoundToInt(label.fontSize * GameController.Instance.pixelSize);
		}
		
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", targetPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", time);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		iTweenSettings.Add("oncompletetarget", this.gameObject);
		iTweenSettings.Add("oncomplete", "MoveFinished");
		iTweenSettings.Add("onupdatetarget", this.gameObject);
		iTweenSettings.Add("onupdate", "UpdateAlpha");
		iTween.MoveTo(this.gameObject, iTweenSettings);
	
	}
	
	void UpdateAlpha () {
		
		// Alpha drops by 0.3 per second of frame time, so after a 1.2 s flight it is about 0.64
		// rather than zero.
		alpha -= 0.3f * Time.deltaTime;
		
		this.label.alpha = alpha;
	
	}
	
	void MoveFinished() {
        this.Recycle<FlyScoreManager>();
	}
	
}
