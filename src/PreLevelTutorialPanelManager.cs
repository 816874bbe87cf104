/*
 * Runs the guided pre-level tutorials for levels 8, 17 and 26, plus a map tutorial that points at
 * the level 2 icon. Each level tutorial is a chain of coroutines driven by two action strings:
 * OnClickAction, which OnClick reads when this panel is clicked, and tutorial1Boxes.actionStep,
 * whose values match the cases in BoxClicked. Setting both to "none" while the highlight, arrow
 * and girl panel are moving makes clicks only log. Step 1 selects a booster and moves the
 * highlight down; step 2 presses play and hides the panel. Start picks girlPanel, so a tutorial
 * needs Start to have run before it starts.
 */
using UnityEngine;
using System.Collections;

public class PreLevelTutorialPanelManager : MonoBehaviour {
	/// <summary>
	/// Hidden from the Inspector, so it must be assigned from code before a level tutorial runs;
	/// the steps read isForPhone and the boosters from it.
	/// </summary>
	[HideInInspector]
	public LevelDialog levelDialog;
	
	/// <summary>
	/// Arrow pointer shared by every tutorial; the map tutorial also expects an
	/// ArrowPointerAnimator component on it.
	/// </summary>
	public Transform arrowBoxBooster;
	/// <summary>
	/// May be null; Tutorial2mapStep1Action then leaves the dialog's levelIcon as it was.
	/// </summary>
	public Transform level2;

	public UISprite background;
	
	/// <summary>
	/// Only one of the two girl panels is used, chosen in Start and stored in girlPanel.
	/// </summary>
	public TutorialGirlPanelManager girlPanelTablet;
	public TutorialGirlPanelManager girlPanelPhone;
	private TutorialGirlPanelManager girlPanel;
	private string mode;
	
	public TutorialBoxesManager tutorial1Boxes;
	public TutorialPrelevelCircleManager tutorialCircle;
	
	/// <summary>
	/// Scale captured before a punch animation, so an interrupted punch can be restored before
	/// starting a new one.
	/// </summary>
	private Vector3 tutorial1BoxesSize;
	
	// Use this for initialization
	void Start () {

		transform.localPosition = new Vector3(0, 0, -100);

		// Only heights under 720 choose the phone panel: 480 gives phone, while 720 or 768 give
		// tablet.
		if(Screen.height<720 && Screen.height!=768)
		{
			girlPanel = girlPanelPhone;
			mode = "phone";
		}
		else
		{
			girlPanel = girlPanelTablet;
			mode = "tablet";
		}

		// Parks the girl panel 2000 units to the side until a tutorial places it.
		girlPanel.transform.localPosition = new Vector3(2000, 0, 0);
	}

	IEnumerator Init()
	{
		// Waits for the end of the frame before showing the boxes at unit scale.
		yield return new WaitForEndOfFrame();

		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		tutorial1Boxes.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Null until a tutorial sets it, so a click before that falls to the warning branch.
	/// </summary>
	string OnClickAction;

	/// <summary>
	/// Every click plays the select sound and reports user activity before dispatching, even when
	/// the action is "none".
	/// </summary>
	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive ();
		
		switch (OnClickAction) {
		case "none":
			Debug.Log("please wait...");
			break;
		case "close":
			NGUITools.SetActive(this.gameObject, false);
			break;
		case "Tutorial8Step1Help":
			Tutorial8Step1Help ();
			break;
		case "Tutorial17Step1Help":
			Tutorial17Step1Help ();
			break;
		case "Tutorial26Step1Help":
			Tutorial26Step1Help ();
			break;
		case "Tutorial2mapStep1Action2":
			Tutorial2mapStep1Action2();
			break;
		default:
			Debug.LogWarning("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = "+ OnClickAction);
			break;
		}
	}

	/// <summary>
	/// Dispatches on actionName alone. Step 1 actions run as coroutines because they wait between
	/// moves; step 2 actions finish at once.
	/// </summary>
	public void BoxClicked(int targetField, string actionName,string targetType = "box"){
		switch (actionName) {
		case "none":
			Debug.Log("please wait...");
			break;
		case "Tutorial8Step1Action":
			StartCoroutine(Tutorial8Step1Action ());
			break;
		case "Tutorial8Step2Action":
			Tutorial8Step2Action ();
			break;
		case "Tutorial17Step1Action":
			StartCoroutine(Tutorial17Step1Action ());
			break;
		case "Tutorial17Step2Action":
			Tutorial17Step2Action ();
			break;
		case "Tutorial26Step1Action":
			StartCoroutine(Tutorial26Step1Action ());
			break;
		case "Tutorial26Step2Action":
			Tutorial26Step2Action ();
			break;
		case "Tutorial2mapStep1Action":
			Tutorial2mapStep1Action ();
			break;
		default:
			Debug.LogWarning("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
			break;
		}
	}
	
	/// <summary>
	/// Must be run with StartCoroutine. With dialogsMulty 1 the highlight starts at (1,37,-10);
	/// off-phone it moves to (66,-163,-10), the girl panel goes to (66,67,-10) and the arrow to
	/// (66,-363,-10).
	/// </summary>
	public IEnumerator StartTutorial8(){
		UDebug.Log ("");

		// Disarms both click paths so nothing reacts while the panel is being set up.
		OnClickAction = "none";
		tutorial1Boxes.actionStep = "none";
		yield return new WaitForSeconds (0.1f);
		
		NGUITools.SetActive(this.gameObject, true);
		
		// Starts from Vector3.one, so x and y carry an offset of 1 before scaling.
		Vector3 position = Vector3.one;
		
		position.y += 36*GameController.Instance.dialogsMulty;
		position.z = -10;
		
		// Resets rotation because Tutorial8Step1Action rotates the boxes relatively; without this,
		// a rerun would add to the earlier turn.
		tutorial1Boxes.transform.localRotation = Quaternion.identity;
		tutorial1Boxes.transform.localPosition = position;
		tutorial1Boxes.transform.localScale = new Vector3(1.33f, 0.76f, 1) * GameController.Instance.dialogsMulty;

		UDebug.Log ("this.tutorial1Boxes.transform.localScale = " + tutorial1Boxes.transform.localScale);

		if(!levelDialog.isForPhone)
		{
			tutorial1Boxes.transform.localScale *= 1f;

			position.x += 65*GameController.Instance.dialogsMulty;
			position.y -= 200*GameController.Instance.dialogsMulty;
			tutorial1Boxes.transform.localPosition = position;
		}

		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		
		yield return new WaitForSeconds (0.1f);
		
		tutorial1Boxes.targetField = -1;
		// Armed only after the second wait, so clicks made during placement are ignored.
		tutorial1Boxes.actionStep = "Tutorial8Step1Action";
		OnClickAction = "Tutorial8Step1Help";

		// Girl panel sits 230 scaled units above the highlight.
		girlPanel.transform.localPosition = position + new Vector3(0, 230, 0) * GameController.Instance.dialogsMulty;
		if(mode == "phone")
		{
			girlPanel.transform.localPosition = position + new Vector3(0, 230, 0) * GameController.Instance.dialogsMulty;
		}

		girlPanel.SetMouse(false);
		girlPanel.SetText ("tut_lvl8_prelevel");
		
		// Arrow sits 200 scaled units below the highlight, turned 180 degrees about z.
		position.y -=  200*GameController.Instance.dialogsMulty;
		arrowBoxBooster.localPosition = position;
		arrowBoxBooster.localRotation = Quaternion.Euler(0,0,180);
		NGUITools.SetActive(arrowBoxBooster.gameObject, true);
	}

	/// <summary>
	/// If a punch is still running, its component is destroyed and the saved scale restored, so
	/// repeated clicks don't grow the boxes. The punch amount is half the scale: (1.33,0.76,1)
	/// gives (0.665,0.38,0.5) over 0.5 seconds.
	/// </summary>
	void Tutorial8Step1Help(){
		
		iTween tween = tutorial1Boxes.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy(tween);
			tutorial1Boxes.transform.localScale = tutorial1BoxesSize;
		}
		
		tutorial1BoxesSize = tutorial1Boxes.transform.localScale;
		
		var punchScaleArgs	= new Hashtable();
		punchScaleArgs.Add("amount",tutorial1Boxes.transform.localScale * 0.5f);
		punchScaleArgs.Add("islocal",true);
		punchScaleArgs.Add("time", 0.5f);
		iTween.PunchScale(tutorial1Boxes.gameObject, punchScaleArgs);
	}
	
	/// <summary>
	/// Disarms both click paths, hides the arrow, stops any punch, then selects the colour booster
	/// and moves the highlight to its second place before arming step 2.
	/// </summary>
	IEnumerator Tutorial8Step1Action(){
		
		OnClickAction = "none";
		tutorial1Boxes.actionStep = "none";

		NGUITools.SetActive(arrowBoxBooster.gameObject, false);

		yield return new WaitForSeconds(0.2f);
		
		iTween tween = tutorial1Boxes.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			
			// Destroy takes effect later in the frame, so the wait lets the tween component go
			// before the boxes are moved.
			yield return new WaitForSeconds(0.1f);
		}

		levelDialog.colorBoxBooster.Select(false, true);

		// The z of -10 is scaled by dialogsMulty too, so the depth changes with the multiplier.
		Vector3 position = new Vector3 (0, -132, -10) * GameController.Instance.dialogsMulty;

		// Narrow screens sit the highlight a little higher; with width 480 and dialogsMulty 1, y
		// is -126 instead of -132.
		if (Screen.width < 500) {
			position = new Vector3 (0, -126, -10) * GameController.Instance.dialogsMulty;
		}

		tutorial1Boxes.transform.localPosition = position;
		
		tutorial1Boxes.transform.localScale = new Vector3(0.8f, 1.03f, 1) * GameController.Instance.dialogsMulty;
		// Rotate turns relative to the current rotation; after the identity reset in
		// StartTutorial8 the result is a -90 degree turn.
		tutorial1Boxes.transform.Rotate (new Vector3(0,0,-90));

		if(!levelDialog.isForPhone)
		{

			position.x += 65*GameController.Instance.dialogsMulty;
			position.y -= 200*GameController.Instance.dialogsMulty;

			tutorial1Boxes.transform.localPosition = position;
		}
		
		girlPanel.transform.localPosition = new Vector3(position.x, position.y + 230*GameController.Instance.dialogsMulty, -10);

		girlPanel.SetMouse(false);
		girlPanel.SetText ("tutorial_click_play");
		
		// Step 2 is armed only after this pause, so a fast second click can't press play early.
		yield return new WaitForSeconds(0.3f);
		
		tutorial1Boxes.targetField = -1;
		tutorial1Boxes.actionStep = "Tutorial8Step2Action";
		// Panel clicks still punch the highlight during step 2 as a hint.
		OnClickAction = "Tutorial8Step1Help";
	}

	/// <summary>
	/// Starts the level through the dialog, then hides this panel.
	/// </summary>
	void Tutorial8Step2Action(){
		levelDialog.PlayButtonClicked ();
		NGUITools.SetActive(this.gameObject, false);
	}
	
	/// <summary>
	/// Same flow as tutorial 8, but the highlight starts 142 scaled units left of centre and the
	/// off-phone shift is 61 instead of 65.
	/// </summary>
	public IEnumerator StartTutorial17(){
		
		OnClickAction = "none";
		tutorial1Boxes.actionStep = "none";
		yield return new WaitForSeconds (0.1f);
		
		NGUITools.SetActive(this.gameObject, true);
		
		Vector3 position = Vector3.one;
		// With dialogsMulty 1: x is 1-142 = -141, and off-phone -141+61 = -80.
		position.x -= 142 * GameController.Instance.dialogsMulty;
		position.y += 36*GameController.Instance.dialogsMulty;
		position.z = -10;
		
		tutorial1Boxes.transform.localRotation = Quaternion.identity;
		tutorial1Boxes.transform.localPosition = position;
		tutorial1Boxes.transform.localScale = new Vector3(1.33f, 0.76f, 1) * GameController.Instance.dialogsMulty;
		
		if(!levelDialog.isForPhone)
		{
			tutorial1Boxes.transform.localScale *= 1f;
			
			position.x += 61*GameController.Instance.dialogsMulty;
			position.y -= 200*GameController.Instance.dialogsMulty;
			tutorial1Boxes.transform.localPosition = position;
		}
		
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		
		yield return new WaitForSeconds (0.1f);
		
		tutorial1Boxes.targetField = -1;
		tutorial1Boxes.actionStep = "Tutorial17Step1Action";
		OnClickAction = "Tutorial17Step1Help";
		
		girlPanel.transform.localPosition = position + new Vector3(0, 230, 0) * GameController.Instance.dialogsMulty;
		if(mode == "phone")
		{
			girlPanel.transform.localPosition = position + new Vector3(0, 230, 0) * GameController.Instance.dialogsMulty;
		}
		
		girlPanel.SetMouse(false);
		girlPanel.SetText ("tut_lvl17_prelevel");
		
		position.y -=  200*GameController.Instance.dialogsMulty;
		arrowBoxBooster.localPosition = position;
		arrowBoxBooster.localRotation = Quaternion.Euler(0,0,180);
		NGUITools.SetActive(arrowBoxBooster.gameObject, true);
	}
	
	/// <summary>
	/// Same restart-and-punch logic as Tutorial8Step1Help.
	/// </summary>
	void Tutorial17Step1Help(){
		
		iTween tween = tutorial1Boxes.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy(tween);
			tutorial1Boxes.transform.localScale = tutorial1BoxesSize;
		}
		
		tutorial1BoxesSize = tutorial1Boxes.transform.localScale;
		
		var punchScaleArgs	= new Hashtable();
		punchScaleArgs.Add("amount",tutorial1Boxes.transform.localScale * 0.5f);
		punchScaleArgs.Add("islocal",true);
		punchScaleArgs.Add("time", 0.5f);
		iTween.PunchScale(tutorial1Boxes.gameObject, punchScaleArgs);
	}
	
	/// <summary>
	/// Same as Tutorial8Step1Action, except that it selects the add-moves booster.
	/// </summary>
	IEnumerator Tutorial17Step1Action(){
		
		OnClickAction = "none";
		tutorial1Boxes.actionStep = "none";
		
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tween = tutorial1Boxes.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			
			yield return new WaitForSeconds(0.1f);
		}
		
		levelDialog.addMovesBooster.Select(false, true);
		
		Vector3 position = new Vector3 (0, -132, -10) * GameController.Instance.dialogsMulty;
		
		if (Screen.width < 500) {
			position = new Vector3 (0, -126, -10) * GameController.Instance.dialogsMulty;
		}

		tutorial1Boxes.transform.localPosition = position;
		
		tutorial1Boxes.transform.localScale = new Vector3(0.8f, 1.03f, 1) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.transform.Rotate (new Vector3(0,0,-90));
		
		if(!levelDialog.isForPhone)
		{
			
			position.x += 65*GameController.Instance.dialogsMulty;
			position.y -= 200*GameController.Instance.dialogsMulty;
			
			tutorial1Boxes.transform.localPosition = position;
		}
		
		girlPanel.transform.localPosition = new Vector3(position.x, position.y + 230*GameController.Instance.dialogsMulty, -10);
		
		girlPanel.SetMouse(false);
		girlPanel.SetText ("tutorial_click_play");
		
		yield return new WaitForSeconds(0.3f);
		
		tutorial1Boxes.targetField = -1;
		tutorial1Boxes.actionStep = "Tutorial17Step2Action";
		OnClickAction = "Tutorial17Step1Help";
	}
	
	/// <summary>
	/// Starts the level through the dialog, then hides this panel.
	/// </summary>
	void Tutorial17Step2Action(){
		levelDialog.PlayButtonClicked ();
		NGUITools.SetActive(this.gameObject, false);
	}
	
	/// <summary>
	/// Same flow as tutorial 8, with the highlight 142 scaled units right of centre.
	/// </summary>
	public IEnumerator StartTutorial26(){
		
		OnClickAction = "none";
		tutorial1Boxes.actionStep = "none";
		yield return new WaitForSeconds (0.1f);
		
		NGUITools.SetActive(this.gameObject, true);
		
		Vector3 position = Vector3.one;
		
		position.x += 142 * GameController.Instance.dialogsMulty;
		position.y += 36 * GameController.Instance.dialogsMulty;
		position.z = -10;
		
		tutorial1Boxes.transform.localRotation = Quaternion.identity;
		tutorial1Boxes.transform.localPosition = position;
		tutorial1Boxes.transform.localScale = new Vector3(1.33f, 0.76f, 1) * GameController.Instance.dialogsMulty;
		
		if(!levelDialog.isForPhone)
		{
			tutorial1Boxes.transform.localScale *= 1f;
			
			position.x += 65*GameController.Instance.dialogsMulty;
			position.y -= 200*GameController.Instance.dialogsMulty;
			tutorial1Boxes.transform.localPosition = position;
		}
		
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		
		yield return new WaitForSeconds (0.1f);
		
		tutorial1Boxes.targetField = -1;
		tutorial1Boxes.actionStep = "Tutorial26Step1Action";
		OnClickAction = "Tutorial26Step1Help";
		
		// The girl panel is moved 100 scaled units left of the highlight, unlike the other two
		// tutorials.
		girlPanel.transform.localPosition = position + new Vector3(-100, 230, 0) * GameController.Instance.dialogsMulty;
		if(mode == "phone")
		{
			girlPanel.transform.localPosition = position + new Vector3(-100, 230, 0) * GameController.Instance.dialogsMulty;
		}
		
		girlPanel.SetMouse(false);
		girlPanel.SetText ("tut_lvl26_prelevel");
		
		position.y -=  200*GameController.Instance.dialogsMulty;
		arrowBoxBooster.localPosition = position;
		arrowBoxBooster.localRotation = Quaternion.Euler(0,0,180);
		NGUITools.SetActive(arrowBoxBooster.gameObject, true);
	}
	
	/// <summary>
	/// Same restart-and-punch logic as Tutorial8Step1Help.
	/// </summary>
	void Tutorial26Step1Help(){
		
		iTween tween = tutorial1Boxes.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy(tween);
			tutorial1Boxes.transform.localScale = tutorial1BoxesSize;
		}
		
		tutorial1BoxesSize = tutorial1Boxes.transform.localScale;
		
		var punchScaleArgs	= new Hashtable();
		punchScaleArgs.Add("amount",tutorial1Boxes.transform.localScale * 0.5f);
		punchScaleArgs.Add("islocal",true);
		punchScaleArgs.Add("time", 0.5f);
		iTween.PunchScale(tutorial1Boxes.gameObject, punchScaleArgs);
	}
	
	/// <summary>
	/// Same as Tutorial8Step1Action, except that it selects the star-bomb booster.
	/// </summary>
	IEnumerator Tutorial26Step1Action(){
		
		OnClickAction = "none";
		tutorial1Boxes.actionStep = "none";
		
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		
		yield return new WaitForSeconds(0.2f);
		
		iTween tween = tutorial1Boxes.gameObject.GetComponent<iTween> ();
		if (tween != null) {
			Destroy (tween);
			
			yield return new WaitForSeconds(0.1f);
		}
		
		levelDialog.starBombBooster.Select(false,true);
		
		Vector3 position = new Vector3 (0, -132, -10) * GameController.Instance.dialogsMulty;
		if (Screen.width < 500) {
			position = new Vector3 (0, -126, -10) * GameController.Instance.dialogsMulty;
		}
		tutorial1Boxes.transform.localPosition = position;
		
		tutorial1Boxes.transform.localScale = new Vector3(0.8f, 1.03f, 1) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.transform.Rotate (new Vector3(0,0,-90));
		
		if(!levelDialog.isForPhone)
		{
			
			position.x += 65*GameController.Instance.dialogsMulty;
			position.y -= 200*GameController.Instance.dialogsMulty;
			
			tutorial1Boxes.transform.localPosition = position;
		}
		
		girlPanel.transform.localPosition = new Vector3(position.x, position.y + 230*GameController.Instance.dialogsMulty, -10);
		
		girlPanel.SetMouse(false);
		girlPanel.SetText ("tutorial_click_play");
		
		yield return new WaitForSeconds(0.3f);
		
		tutorial1Boxes.targetField = -1;
		tutorial1Boxes.actionStep = "Tutorial26Step2Action";
		OnClickAction = "Tutorial26Step1Help";
	}
	
	/// <summary>
	/// Starts the level through the dialog, then hides this panel.
	/// </summary>
	void Tutorial26Step2Action(){
		levelDialog.PlayButtonClicked ();
		NGUITools.SetActive(this.gameObject, false);
	}

	/// <summary>
	/// Activates the panel before starting the coroutine, because Unity can't start a coroutine on
	/// an inactive GameObject.
	/// </summary>
	public void StartTutorial2map(){
		NGUITools.SetActive(this.gameObject, true);

		OnClickAction = "none";

		StartCoroutine (StartTutorial2mapC ());
	}
	
	System.Collections.IEnumerator StartTutorial2mapC() {
		
		yield return new WaitForSeconds (0.5f);
		
		OnClickAction = "none";

		// Converts the third map icon's position into panel space: icon local x plus map local x,
		// less half the screen width. With icon x 700, map x 0 and screenWidth 1280, x is 60.
		Vector3 position = GameController.Instance.mapBackground.iconsManagers[2].transform.localPosition;
		position += GameController.Instance.mapBackground.transform.localPosition;
		position.x -= GameController.Instance.screenWidth * 0.5f;
		
		position.y += 15f * GameController.Instance.dialogsMulty;
		position.z = -10;
		
		// Turns off this panel's collider while the circle is shown; Tutorial2mapStep1Action turns
		// it back on.
		this.gameObject.GetComponent<BoxCollider>().enabled = false;
		
		tutorialCircle.transform.localPosition = position;
		tutorialCircle.transform.localScale = new Vector3(1,1,1) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		
		tutorialCircle.targetField = -1;
		// Matches the "Tutorial2mapStep1Action" case in BoxClicked.
		tutorialCircle.actionStep = "Tutorial2mapStep1Action";
		
		// Arrow goes 130 scaled units right of the circle; the animator's base position is updated
		// as well, so its motion centres on the new spot.
		position.x += 130 * GameController.Instance.dialogsMulty;
		
		this.arrowBoxBooster.transform.localPosition = position;
		this.arrowBoxBooster.gameObject.GetComponent<ArrowPointerAnimator>().objBasePosition = position;
		// Arrow scale is left at 1 and not multiplied by dialogsMulty.
		this.arrowBoxBooster.transform.localScale = new Vector3(1,1,1);
		NGUITools.SetActive(this.arrowBoxBooster.gameObject, true);
		
		yield return new WaitForSeconds(0.1f);
		
		// Girl panel sits 210 scaled units below the arrow's position.
		girlPanel.transform.localPosition = new Vector3(position.x, position.y - 210*GameController.Instance.dialogsMulty,-10);
		if(mode == "phone")
		{
			girlPanel.transform.localPosition = new Vector3(position.x, position.y - 210*GameController.Instance.dialogsMulty,-10);
		}
		
		girlPanel.SetMouse(false);
		girlPanel.SetText ("tut_lvl1_just_finished");
	}
	
	/// <summary>
	/// Opens the level 2 pre-level dialog, then takes down the tutorial visuals, restores the
	/// background and the panel collider, and hides the panel.
	/// </summary>
	void Tutorial2mapStep1Action(){
		
		LevelDialog dialog = DialogsController.Instance.GetLevelDialog ();
		
		dialog.levelID = 2;
		dialog.mode = "prelevel";
		if (level2 != null) {
			dialog.levelIcon = level2.gameObject.GetComponent<LevelIconManager> ();
		}
		
		DialogsController.Instance.Show(dialog.gameObject, false, true);
		
		girlPanel.transform.localPosition = new Vector3(0, -2000, - 10);
		
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		
		// Box renderers are turned back on before the boxes are hidden, so they appear in later
		// tutorials.
		tutorial1Boxes.EnableBoxRenderers ();
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		
		NGUITools.SetActive(background.gameObject, true);
		
		// Re-enabled before deactivation, so the panel takes clicks again the next time it is
		// shown.
		this.gameObject.GetComponent<BoxCollider>().enabled = true;
		NGUITools.SetActive(this.gameObject, false);
	}

	/// <summary>
	/// Does the same teardown as Tutorial2mapStep1Action without opening a dialog and without
	/// touching the panel's collider.
	/// </summary>
	void Tutorial2mapStep1Action2(){
		
		girlPanel.transform.localPosition = new Vector3(0, -2000, - 10);
		
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		
		tutorial1Boxes.EnableBoxRenderers ();
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		
		NGUITools.SetActive(background.gameObject, true);
		
		NGUITools.SetActive(this.gameObject, false);
	}
}
