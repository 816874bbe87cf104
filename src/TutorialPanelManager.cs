/*
 * Runs the in-game tutorial overlay: each public StartTutorialN coroutine waits a moment, then
 * places highlight boxes, circles, an arrow and a speech panel over board fields or booster
 * buttons, and sets which step the next input will run. Input comes back by name. Clicks on this
 * object go through OnClick using the string in OnClickAction. The highlight objects report drags
 * to BoxDrag and clicks to BoxClicked, passing the actionStep string they were given. A step
 * handler checks the gesture, forwards a one-field OnDrag or a booster effect to the jewel on the
 * target field, and then either starts a coroutine for the next step or destroys this object.
 * Board data comes from the JewelsController and GameLevelController singletons, and the phone or
 * tablet speech panel is chosen once in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialPanelManager : MonoBehaviour {
	public UIPanel panel;
	/// <summary>
	/// Arrow for board steps. Each step moves it a fixed offset from the highlighted spot (two
	/// field widths, or 100 to 150 units scaled by dialogsMulty) and sets its localRotation to
	/// point back at that spot.
	/// </summary>
	public Transform arrowBox;
	/// <summary>
	/// Second arrow. Every StartTutorial coroutine except 34 and 46 deactivates it. Those two place
	/// it 40 scaled units left of the circle, and later steps park it at y -2000 instead of
	/// deactivating it.
	/// </summary>
	public Transform arrowBoxBooster;
	/// <summary>
	/// Dimming sprite behind the overlay. Its alpha drops to 0.2 while a forced move plays and
	/// returns to 0.78 when the next instruction appears. Several steps switch the sprite off while
	/// the player watches the board, and closing steps turn off its collider so clicks reach this
	/// object.
	/// </summary>
	public UISprite background;
	public TutorialGirlPanelManager girlPanelTablet;
	public TutorialGirlPanelManager girlPanelPhone;
	/// <summary>
	/// Start sets this to either girlPanelPhone or girlPanelTablet. Every later position and text
	/// call goes through this field.
	/// </summary>
	private TutorialGirlPanelManager girlPanel;
	/// <summary>
	/// Holds "phone" or "tablet" as set in Start. It is only read to pick speech-panel offsets.
	/// </summary>
	private string mode;
	public TutorialCircleManager tutorialCircle;
	/// <summary>
	/// Only Tutorial5 uses this second circle, to mark a second field at the same time as
	/// tutorialCircle.
	/// </summary>
	public TutorialCircleManager tutorialCircle2;
	/// <summary>
	/// Main drag target of a swap step. Its targetField and actionStep tell BoxDrag which field to
	/// move and which handler to run.
	/// </summary>
	public TutorialIngameBoxesManager tutorial1Boxes;
	public TutorialIngameBoxesManager tutorial2Boxes;
	/// <summary>
	/// Alternate drag target for the other side of the same swap. Its handlers carry the suffix "a"
	/// and drag in the opposite direction.
	/// </summary>
	public TutorialIngameBoxesManager tutorial3Boxes;
	public Tutorial11Manager tutorial11Manager;
	public Tutorial41Manager tutorial41Manager;
	public TutorialIngameBoxesManager tutorial21Boxes;
	public TutorialIngameBoxesManager tutorial21IceTetrisBoxes;
	/// <summary>
	/// Rest scale of tutorialCircle, saved by the Step1Help methods just before they start a punch.
	/// The Step1Action methods write it back when they stop a punch that is still running.
	/// </summary>
	private Vector3 tutorialCircleSize;
	private Vector3 tutorial1BoxesSize;
	/// <summary>
	/// Rest scale of tutorial2Boxes, saved and restored the same way by Tutorial41Step1Help.
	/// </summary>
	private Vector3 tutorial2BoxesSize;
	private Vector3 tutorial21BoxesSize;
	private Vector3 tutorial21IceTetrisBoxesSize;
		
	/// <summary>
	/// Selects which case in OnClick runs on a click on this object. It stays null until a
	/// StartTutorial coroutine sets it, and a switch on null falls to the default warning, so a
	/// click made that early only logs.
	/// </summary>
	private string OnClickAction;

	/// <summary>
	/// Runs once before the first frame. Besides choosing the layout, it pushes the overlay to
	/// local z -100. girlPanel stays null until this runs, and each StartTutorial coroutine touches
	/// girlPanel only after its opening wait.
	/// </summary>
	private void Start () {
		transform.localPosition = new Vector3(0, 0, -100);
		// Screens narrower than 720 pixels use the phone layout.
		if (Screen.width < 720 && Screen.width != 768) {
			//phone
			this.girlPanel = this.girlPanelPhone;
			// The layout is decided from Screen.width at startup only. A later resize does not
			// change mode or girlPanel.
			this.mode = "phone";
		} else {
			//tablet
			this.girlPanel = this.girlPanelTablet;
			this.mode = "tablet";
		}
	}

	/// <summary>
	/// NGUI sends OnClick here once this object's BoxCollider is enabled, which the closing step of
	/// many tutorials does. The call first reports user activity to GameController and then runs
	/// the step named in OnClickAction. Several tutorials put the same name in OnClickAction and in
	/// tutorialCircle.actionStep, so a click on the dim panel and a click on the circle advance the
	/// same way.
	/// </summary>
	private void OnClick() {
		GameController.Instance.UserActive();
		switch (this.OnClickAction) {
			// Placeholder while a step animates or waits, so clicks during that time have no
			// effect beyond the log line.
			case "none":
				Debug.Log("please wait...");
				break;
			// Ends the tutorial by destroying the overlay, which also stops every coroutine still
			// running on it. Unlike the close case in BoxClicked, this does not set Time.timeScale
			// back to 1.
			case "close":
				Destroy(gameObject);
				break;
			// In Tutorial34 a click on the panel only punches the circle. The step moves on only
			// through the circle's own actionStep.
			case "Tutorial34Step1Help":
				this.Tutorial34Step1Help();
				break;
			case "Tutorial34Step1Action":
				this.Tutorial34Step1Action();
				break;
			case "Tutorial34Step2Action":
				this.Tutorial34Step2Action();
				break;
			case "Tutorial41Step1Help":
				this.Tutorial41Step1Help();
				break;
			case "Tutorial42Step1Action":
				this.Tutorial42Step1Action();
				break;
			case "Tutorial46Step1Help":
				this.Tutorial46Step1Help();
				break;
			case "Tutorial51Step1Action":
				this.Tutorial51Step1Action();
				break;
			case "Tutorial61Step1Action":
				this.Tutorial61Step1Action();
				break;
			case "Tutorial71Step1Action":
				this.Tutorial71Step1Action();
				break;
			case "Tutorial81Step1Action":
				this.Tutorial81Step1Action();
				break;
			case "Tutorial91Step1Action":
				this.Tutorial91Step1Action();
				break;
			case "Tutorial101Step1Action":
				this.Tutorial101Step1Action();
				break;
			default:
				// An unknown or null action only logs a warning, and the overlay stays as it is.
				Debug.LogWarning("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + this.OnClickAction);
				break;
		}
	}

	/// <summary>
	/// Called by a highlight box when the player drags on it. actionName is the actionStep that the
	/// current step assigned to that box. targetField is the board field whose jewel gets moved.
	/// </summary>
	public void BoxDrag(int targetField, string actionName, Vector2 delta, string targetType="box") {
		// Each handler checks the drag direction itself, so a drag in the wrong direction reaches
		// the handler and is ignored there. Names ending in "a" come from tutorial3Boxes. Names
		// without the suffix come from tutorial1Boxes.
		switch (actionName) {
			case "none":
				Debug.Log("please wait...");
				break;
			case "Tutorial1Step2":
				this.Tutorial1Step2(targetField, delta);
				break;
			case "Tutorial1Step2a":
				this.Tutorial1Step2a(targetField, delta);
				break;
			case "Tutorial1Step3":
				this.Tutorial1Step3(targetField, delta);
				break;
			case "Tutorial1Step3a":
				this.Tutorial1Step3a(targetField, delta);
				break;
			case "Tutorial3Step2":
				this.Tutorial3Step2(targetField, delta);
				break;
			case "Tutorial3Step2a":
				this.Tutorial3Step2a(targetField, delta);
				break;
			case "Tutorial3Step3":
				this.Tutorial3Step3(targetField, delta);
				break;
			case "Tutorial3Step3a":
				this.Tutorial3Step3a(targetField, delta);
				break;
			case "Tutorial4Step2":
				this.Tutorial4Step2(targetField, delta);
				break;
			case "Tutorial4Step3":
				this.Tutorial4Step3(targetField, delta);
				break;
			case "Tutorial4Step2a":
				this.Tutorial4Step2a(targetField, delta);
				break;
			case "Tutorial4Step3a":
				this.Tutorial4Step3a(targetField, delta);
				break;
			case "Tutorial7Step2":
				this.Tutorial7Step2(targetField, delta);
				break;
			case "Tutorial7Step3":
				this.Tutorial7Step3(targetField, delta);
				break;
			case "Tutorial7Step2a":
				this.Tutorial7Step2a(targetField, delta);
				break;
			case "Tutorial7Step3a":
				this.Tutorial7Step3a(targetField, delta);
				break;
			case "Tutorial8Step2":
				this.Tutorial8Step2(targetField, delta);
				break;
			case "Tutorial8Step2a":
				this.Tutorial8Step2a(targetField, delta);
				break;
			case "Tutorial11Step2":
				this.Tutorial11Step2(targetField, delta);
				break;
			case "Tutorial11Step2a":
				this.Tutorial11Step2a(targetField, delta);
				break;
			case "Tutorial15Step2":
				this.Tutorial15Step2(targetField, delta);
				break;
			case "Tutorial15Step2a":
				this.Tutorial15Step2a(targetField, delta);
				break;
			case "Tutorial21Step2":
				this.Tutorial21Step2(targetField, delta);
				break;
			case "Tutorial21Step2a":
				this.Tutorial21Step2a(targetField, delta);
				break;
			case "Tutorial29Step2":
				this.Tutorial29Step2(targetField, delta);
				break;
			case "Tutorial29Step2a":
				this.Tutorial29Step2a(targetField, delta);
				break;
			default:
				// Unknown names only log a warning, and the drag is dropped.
				UDebug.LogWarning("action parse error! actionName = " + actionName);
				break;
		}
	}

	/// <summary>
	/// Click counterpart of BoxDrag, used by boxes and circles whose actionStep names a click step.
	/// The pause coroutine starts only for a real field, meaning targetField is not -1, of type
	/// "box". It runs alongside, and the switch below does not wait for it. Circles are given
	/// targetField -1, so their clicks skip the pause.
	/// </summary>
	public void BoxClicked(int targetField, string actionName, string targetType="box") {
		if (targetField != -1 && targetType == "box") {
			StartCoroutine(DoBoxClickPause(targetField));
		}
		if (targetField != -1 && targetType == "bomb") {
		}
		switch (actionName) {
			case "close":
				// Tutorial91Step2 sets the time scale to 0, and this case sets it back to 1 before
				// the overlay is destroyed, so play resumes after closing that way.
				Time.timeScale = 1f;
				Destroy(gameObject);
				break;
			case "Tutorial10Step1Action":
				this.Tutorial10Step1Action();
				break;
			case "Tutorial10Step2Action":
				this.Tutorial10Step2Action();
				break;
			case "Tutorial13Step1Action":
				this.Tutorial13Step1Action();
				break;
			case "Tutorial13Step2Action":
				this.Tutorial13Step2Action();
				break;
			case "Tutorial19Step1Action":
				this.Tutorial19Step1Action();
				break;
			case "Tutorial19Step2Action":
				this.Tutorial19Step2Action();
				break;
			case "Tutorial23Step1Action":
				this.Tutorial23Step1Action();
				break;
			case "Tutorial23Step2Action":
				this.Tutorial23Step2Action();
				break;
			case "Tutorial29Step1Action":
				// Tutorial29Step1Action is an iterator, so it has to be started as a coroutine.
				// Calling it directly would only build the enumerator and run none of its body.
				StartCoroutine(this.Tutorial29Step1Action());
				break;
			case "Tutorial34Step1Action":
				this.Tutorial34Step1Action();
				break;
			case "Tutorial34Step2Action":
				this.Tutorial34Step2Action();
				break;
			case "Tutorial41Step2":
				// Tutorial41Step2 is also an iterator and must be started here to run at all.
				StartCoroutine(this.Tutorial41Step2());
				break;
			case "Tutorial42Step1Action":
				this.Tutorial42Step1Action();
				break;
			case "Tutorial46Step1Action":
				this.Tutorial46Step1Action();
				break;
			case "Tutorial51Step1Action":
				this.Tutorial51Step1Action();
				break;
			case "Tutorial61Step1Action":
				this.Tutorial61Step1Action();
				break;
			case "Tutorial71Step1Action":
				this.Tutorial71Step1Action();
				break;
			case "Tutorial81Step1Action":
				this.Tutorial81Step1Action();
				break;
			case "Tutorial91Step1Action":
				this.Tutorial91Step1Action();
				break;
			case "Tutorial101Step1Action":
				this.Tutorial101Step1Action();
				break;
			default:
				Debug.LogWarning("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
				break;
		}
	}
	
	/// <summary>
	/// Waits 0.15 s of scaled time and then ends. targetField is not read, and nothing runs after
	/// the wait.
	/// </summary>
	private IEnumerator DoBoxClickPause(int targetField) {
		yield return new WaitForSeconds(0.15f);
	}

	private IEnumerator DoBombClickPause(int targetField) {
		yield return new WaitForSeconds(0.15f);
	}
#region Tutorial1
	/// <summary>
	/// Two-phase swap lesson. Phase one highlights fields 30 and 31; a correct drag forces the
	/// swap, and after one second Tutorial1Step2Action sets up phase two on fields 48 to 50. Phase
	/// two's drag leads to Tutorial1Step3Action, which circles the amulet and waits for a click to
	/// close.
	/// </summary>
	public IEnumerator StartTutorial1() {
		UDebug.Log("StartTutorial1");
		// Hidden before the wait so it never shows during this tutorial.
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		OnClickAction = "none";
		int field = 30; //30
		// Board positions are field offsets from GetFieldPosition added to the play area's local
		// position. This keeps the boxes over the jewels even when the play area is not at the
		// origin.
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localPosition = tutPos1;
		// Box size follows dialogsMulty. For example, with dialogsMulty 2 the scale becomes (1.1,
		// 1.1, 2).
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial3Boxes.targetField = field;
		// Field 30 is dragged right and field 31 left, so either box ends in the same exchange
		// when 31 is 30's right-hand neighbour.
		tutorial3Boxes.actionStep = "Tutorial1Step2a";
		
		field = 31; //31
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		// The drag handler reads targetField from this box, so the box position and targetField
		// must name the same field.
		tutorial1Boxes.actionStep = "Tutorial1Step2";
		// The arrow sits two field widths right of field 31.
		pos1.x += GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		// Both branches set the same height, 20 percent of screenHeight above centre, so phone and
		// tablet share this position.
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		}
		this.girlPanel.SetMouse(false);
		// SetText takes a key string, not the text shown to the player.
		this.girlPanel.SetText("tut_lvl1");
	}

	/// <summary>
	/// A drag counts as "left" only when delta.x is below -5 and horizontal movement outweighs
	/// vertical.
	/// </summary>
	private void Tutorial1Step2(int targetField, Vector2 delta) { //31 move left
		// Example: delta (-12, 4) passes, because -12 is below -5 and 12 exceeds 4. Delta (-12,
		// 15) is rejected because vertical movement wins, and (-5, 0) is rejected because -5 is
		// not below -5.
		if (delta.x >= -5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		// Only tutorial1Boxes has its step cleared, but both boxes are deactivated on the next
		// lines and Tutorial1Step2Action assigns fresh steps to both.
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		// Lowers the dim so the forced swap is visible. Tutorial1Step2Action raises it back to
		// 0.78.
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		// With no jewel on the field, the overlay is deactivated rather than destroyed. The boxes
		// are already hidden at this point and the dim stays at 0.2.
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		// The player's drag only picks the direction. The jewel always receives an exact one-field
		// drag, sent to every script on its manager's object, after allowDrugChecking is set true.
		jewel.jManager.SendMessage("OnDrag", new Vector2(- GameController.Instance.fieldSize, 0f));
		// Next phase runs as a coroutine because it waits one second for the swap to play out
		// before redrawing.
		StartCoroutine(this.Tutorial1Step2Action());
	}

	private void Tutorial1Step2a(int targetField, Vector2 delta) { //30 move right
		// Mirror of the left check. Delta.x must be above 5 and horizontal movement must exceed
		// vertical.
		if (delta.x <= 5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(GameController.Instance.fieldSize, 0f));
		// Both sides of the first swap lead to the same second phase.
		StartCoroutine(this.Tutorial1Step2Action());
	}
	
	/// <summary>
	/// Runs one second after the forced swap and brings back the full dim, the arrow and both boxes
	/// for the second swap.
	/// </summary>
	private IEnumerator Tutorial1Step2Action() {
		yield return new WaitForSeconds(1);
		this.background.alpha = 0.78f;
		NGUITools.SetActive(arrowBox.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		int field = 48; //48
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		// The box is turned 90 degrees and has a 0.56 by 0.55 scale, so its drawn shape differs
		// from the unrotated first phase.
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		tutorial3Boxes.transform.localPosition = tutPos1;
		tutorial3Boxes.transform.localScale = new Vector3(0.56f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		// The box is drawn at field 48 but reports field 49 to the handler. For example, field 48
		// gives targetField 49.
		tutorial3Boxes.targetField = field + 1;
		tutorial3Boxes.actionStep = "Tutorial1Step3a";
		
		field = 50; //50
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial1Step3";
		// Arrow is placed two field widths right of field 50, the same offset as in phase one.
		pos1.x += GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl1_phase2");
	}
	
	private void Tutorial1Step3(int targetField, Vector2 delta) { //50 move left
		// Second-phase drags are ignored while the board is busy: swaps disallowed, touch off, or
		// jewels still repositioning after the first swap. A drag made too early does nothing and
		// can be repeated.
		if (JewelsController.Instance.allowPlayerSwap == false || GameLevelController.Instance.touchAllowed == false || JewelsController.Instance.inReposition == true) {
			return;
		}
		// The direction test runs only after the board-state test has passed.
		if (delta.x >= -5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(- GameController.Instance.fieldSize, 0f));
		// Unlike phase one, this leads to the closing step rather than another swap.
		StartCoroutine(this.Tutorial1Step3Action());
	}

	/// <summary>
	/// Same board-state and direction rules as Tutorial1Step3, mirrored to the right.
	/// </summary>
	private void Tutorial1Step3a(int targetField, Vector2 delta) { //49 move right
		if (JewelsController.Instance.allowPlayerSwap == false || GameLevelController.Instance.touchAllowed == false || JewelsController.Instance.inReposition == true) {
			return;
		}
		if (delta.x <= 5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(GameController.Instance.fieldSize, 0f));
		StartCoroutine(this.Tutorial1Step3Action());
	}

	/// <summary>
	/// Closing step of Tutorial1. It waits one second, circles the amulet field and switches input
	/// to click-to-close.
	/// </summary>
	private IEnumerator Tutorial1Step3Action() {
		yield return new WaitForSeconds(1);
		// From here a click anywhere on the overlay destroys it through OnClick.
		this.OnClickAction = "close";
		this.background.alpha = 0.78f;
		int amuletFieldId = JewelsController.Instance.levelMap.GetFieldIdWithAmulet();
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		// The circle is centred on whichever field GetFieldIdWithAmulet returns, so it follows the
		// amulet wherever the swaps left it.
		Vector3 tut1Pos = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(amuletFieldId);
		tutorialCircle.transform.localPosition = tut1Pos;
		tutorialCircle.transform.localScale = new Vector3(0.6f, 0.6f, 1f) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		tutorialCircle.targetField = -1;
		// With targetField -1 and step "close", a click on the circle reaches the close case of
		// BoxClicked, which also resets Time.timeScale.
		tutorialCircle.actionStep = "close";
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("tut_lvl1_phase3");
		
		// Turns on this object's collider so OnClick receives clicks, and turns off the
		// background's collider so it stops taking them. GameLevelController.ResetTutorial is then
		// handed this overlay object.
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial1
#region Tutorial2
	/// <summary>
	/// Single-step lesson with no board input. It circles a spot near the top-left corner, points
	/// the arrow at it and closes on any click.
	/// </summary>
	public IEnumerator StartTutorial2() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "close";
		// Example: screenWidth 640, screenHeight 960 and dialogsMulty 1 give (-235, 400, -10),
		// that is 85 units in from the left edge and 80 down from the top, measured from the
		// centre.
		Vector3 pos1 = new Vector3(- GameController.Instance.screenWidth * 0.5f + 85f * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight * 0.5f - 80f * GameController.Instance.dialogsMulty, -10f);
		tutorialCircle.transform.localScale = new Vector3(1.55f, 1.55f, 1f) * GameController.Instance.dialogsMulty;
		// On iPad device names, or any screen with an aspect ratio below 1.4 (such as 4:3 = 1.33),
		// both position and circle size are enlarged.
		if (retinaProAtlasController.realDeviceName == "iPad" || retinaProAtlasController.realDeviceName == "iPad@2x" || (((float)Screen.height / (float)Screen.width) < 1.4f) ) {
			// The whole vector is scaled, including z. The example above becomes (-272.6, 464,
			// -11.6). A 640 by 1136 screen has a ratio of about 1.78, so it is not enlarged unless
			// the device name matches.
			pos1 *= 1.16f;
			tutorialCircle.transform.localScale *= 1.19f;
		}
		tutorialCircle.transform.localPosition = pos1;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "close";
		// Arrow sits 150 scaled units below the circle, after any enlargement. The 180-degree turn
		// makes it point up at the circle.
		pos1.y -= 150f * GameController.Instance.dialogsMulty;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 180f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		}
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("tut_lvl2_moves");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial2
#region Tutorial3
	/// <summary>
	/// Two-phase vertical swap lesson. Phase one uses fields 51/52 and 64, phase two uses 89 to 91,
	/// and the second drag destroys the overlay right after forcing the move.
	/// </summary>
	public IEnumerator StartTutorial3() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		OnClickAction = "none";
		int field = 51; //51
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		// The box is shifted half a field right and stretched to 0.75 on y, so once rotated it is
		// drawn wider than one field.
		tutPos1.x += GameController.Instance.fieldSize * 0.5f;
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		tutorial3Boxes.transform.localPosition = tutPos1;
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.75f, 1f) * GameController.Instance.dialogsMulty;
		// The box is placed from field 51 but reports field 52. For example, field 51 gives
		// targetField 52, which its handler drags down.
		tutorial3Boxes.targetField = field + 1;
		tutorial3Boxes.actionStep = "Tutorial3Step2a";
		
		field = 64; //64
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial3Step2";
		// Arrow is placed two field widths below field 64 and turned 180 degrees to point up.
		pos1.y -= GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 180f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl3");
	}

	private void Tutorial3Step2(int targetField, Vector2 delta) { //64 move up
		// Up drag test. Delta.y must exceed 5 and vertical movement must beat horizontal. For
		// example, (3, 20) passes and (25, 20) is rejected.
		if (delta.y <= 5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, GameController.Instance.fieldSize));
		StartCoroutine(this.Tutorial3Step2Action());
	}

	private void Tutorial3Step2a(int targetField, Vector2 delta) { //52 move down
		// Down drag test. Delta.y must be below -5 with vertical movement dominant.
		if (delta.y >= -5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		// A negative y delta of one field width moves the jewel down one row.
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, -GameController.Instance.fieldSize));
		StartCoroutine(this.Tutorial3Step2Action());
	}
	
	private IEnumerator Tutorial3Step2Action() {
		yield return new WaitForSeconds(1);
		this.background.alpha = 0.78f;
		NGUITools.SetActive(arrowBox.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		int field = 89; //89
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		tutorial3Boxes.transform.localPosition = tutPos1;
		tutorial3Boxes.transform.localScale = new Vector3(0.56f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		// Box drawn at field 89 reports field 90, the one it drags right.
		tutorial3Boxes.targetField = field + 1;
		tutorial3Boxes.actionStep = "Tutorial3Step3a";
		
		field = 91; //91
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial3Step3";
		pos1.x += GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		// Arrow is placed two fields right of 91 and rotated -90 degrees to point back toward the
		// box.
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, -90f);
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl3_phase2");
	}
	
	private void Tutorial3Step3(int targetField, Vector2 delta) { //91 move left
		// As in Tutorial1 phase two, the drag waits for the board to settle after the first swap.
		if (JewelsController.Instance.allowPlayerSwap == false || GameLevelController.Instance.touchAllowed == false || JewelsController.Instance.inReposition == true) {
			return;
		}
		if (delta.x >= -5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(- GameController.Instance.fieldSize, 0f));
		// Destroying the overlay right after sending the drag ends the tutorial. The jewel's
		// manager carries out the swap on its own.
		Destroy(this.gameObject);
	}

	private void Tutorial3Step3a(int targetField, Vector2 delta) { //90 move right
		if (JewelsController.Instance.allowPlayerSwap == false || GameLevelController.Instance.touchAllowed == false || JewelsController.Instance.inReposition == true) {
			return;
		}
		if (delta.x <= 5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}
#endregion Tutorial3
#region Tutorial4
	/// <summary>
	/// Same two-phase swap as Tutorial3, with an extra passive highlight on field 40 in phase one
	/// and phase two on fields 88 to 90.
	/// </summary>
	public IEnumerator StartTutorial4() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		NGUITools.SetActive(tutorial2Boxes.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		OnClickAction = "none";
		int field = 51; //51
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		tutorial3Boxes.transform.localPosition = tutPos1;
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial3Boxes.targetField = field + 1;
		tutorial3Boxes.actionStep = "Tutorial4Step2a";
		
		field = 40; //40
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		// Raised half a field and flattened to 0.38 on y, so it covers part of field 40 and part
		// of the field above it. No targetField or actionStep is set, so it only marks the spot.
		pos1.y += (GameController.Instance.fieldSize * 0.5f);
		tutorial2Boxes.transform.localPosition = pos1;
		tutorial2Boxes.transform.localScale = new Vector3(0.55f, 0.38f, 1f) * GameController.Instance.dialogsMulty;
		
		field = 64; //64
		pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial4Step2";
		pos1.y -= GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 180f);
		// Speech panel sits higher here, at 25 percent of screenHeight, than in most board
		// lessons.
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.25f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.25f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl4");
	}

	private void Tutorial4Step2(int targetField, Vector2 delta) { //64 move up
		if (delta.y <= 5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		// tutorial2Boxes is hidden here and is not re-enabled by Tutorial4Step2Action, so phase
		// two shows only the two drag boxes.
		NGUITools.SetActive(tutorial2Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, GameController.Instance.fieldSize));
		StartCoroutine(this.Tutorial4Step2Action());
	}

	private void Tutorial4Step2a(int targetField, Vector2 delta) { //52 move down
		if (delta.y >= -5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial2Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, -GameController.Instance.fieldSize));
		StartCoroutine(this.Tutorial4Step2Action());
	}
	
	private IEnumerator Tutorial4Step2Action() {
		yield return new WaitForSeconds(1);
		this.background.alpha = 0.78f;
		NGUITools.SetActive(arrowBox.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		int field = 88; //88
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		tutorial3Boxes.transform.localPosition = tutPos1;
		tutorial3Boxes.transform.localScale = new Vector3(0.56f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		// Box drawn at field 88 reports field 89 as its drag target.
		tutorial3Boxes.targetField = field + 1;
		tutorial3Boxes.actionStep = "Tutorial4Step3a";
		
		field = 90; //90
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial4Step3";
		pos1.x += GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, -90f);
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl4_phase2");
	}
		
	/// <summary>
	/// Second-phase left drag on field 90. It waits for the board to settle and then ends the
	/// tutorial.
	/// </summary>
	private void Tutorial4Step3(int targetField, Vector2 delta) { //90 move left
		if (JewelsController.Instance.allowPlayerSwap == false || GameLevelController.Instance.touchAllowed == false || JewelsController.Instance.inReposition == true) {
			return;
		}
		if (delta.x >= -5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(- GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Second-phase right drag on field 89. It uses the same board-state gate and also destroys the
	/// overlay.
	/// </summary>
	private void Tutorial4Step3a(int targetField, Vector2 delta) { //89 move right
		if (JewelsController.Instance.allowPlayerSwap == false || GameLevelController.Instance.touchAllowed == false || JewelsController.Instance.inReposition == true) {
			return;
		}
		if (delta.x <= 5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}
#endregion Tutorial4
#region Tutorial5
	/// <summary>
	/// Click-to-close lesson that circles fields 4 and 6 together. arrowBox is deactivated at the
	/// start and this coroutine only moves it, so it is not shown.
	/// </summary>
	public IEnumerator StartTutorial5() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "close";
		int field = 4;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		// The z is forced to -10 so the circle sits in front of the board layer.
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1;
		tutorialCircle.transform.localScale = new Vector3(0.57f, 0.57f, 1f) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "close";
		
		field = 6;
		pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		pos1.z = -10f;
		tutorialCircle2.transform.localPosition = pos1;
		tutorialCircle2.transform.localScale = new Vector3(0.57f, 0.57f, 1f) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialCircle2.gameObject, true);
		tutorialCircle2.targetField = -1;
		tutorialCircle2.actionStep = "close";
		
		// pos1 still holds field 6 here, so the arrow is placed 150 scaled units below the second
		// circle.
		pos1.y -= 150f * GameController.Instance.dialogsMulty;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 180f);
		// Negative screenHeight times 0 is 0, so the speech panel sits at the vertical centre.
		girlPanel.transform.localPosition = new Vector3(0f, -GameController.Instance.screenHeight * 0, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, -GameController.Instance.screenHeight * 0, -10);
		}
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("tut_lvl5");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial5
#region Tutorial7
	/// <summary>
	/// Two-phase lesson. First a vertical swap on fields 45 and 55, then a horizontal swap between
	/// the colour-box field and the field whose id is one higher.
	/// </summary>
	public IEnumerator StartTutorial7() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		OnClickAction = "none";
		int field = 45; //45
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		tutorial3Boxes.transform.localPosition = tutPos1;
		// The box is stretched to 0.93 on y and turned 90 degrees. Unlike Tutorial3, its
		// targetField is the field it is drawn on, 45, not the next one.
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.93f, 1f) * GameController.Instance.dialogsMulty;
		tutorial3Boxes.targetField = field;
		tutorial3Boxes.actionStep = "Tutorial7Step2a";
		
		field = 55; //55
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial7Step2";
		pos1.y -= GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 180f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl7");
	}

	private void Tutorial7Step2(int targetField, Vector2 delta) { //55 move up
		if (delta.y <= 5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, GameController.Instance.fieldSize));
		StartCoroutine(this.Tutorial7Step2Action());
	}

	private void Tutorial7Step2a(int targetField, Vector2 delta) { //45 move down
		if (delta.y >= -5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, -GameController.Instance.fieldSize));
		StartCoroutine(this.Tutorial7Step2Action());
	}
	
	private IEnumerator Tutorial7Step2Action() {
		yield return new WaitForSeconds(1);
		this.background.alpha = 0.78f;
		NGUITools.SetActive(arrowBox.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		// The field is looked up at run time, so this phase follows the colour box wherever the
		// level places it.
		int field = JewelsController.Instance.levelMap.GetFieldIdWithColorBox(); //field of color box
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		tutorial3Boxes.transform.localPosition = tutPos1;
		// Rotated and only 0.18 tall, the box forms a thin strip on the colour-box field.
		tutorial3Boxes.transform.localScale = new Vector3(0.56f, 0.18f, 1f) * GameController.Instance.dialogsMulty;
		tutorial3Boxes.targetField = field;
		tutorial3Boxes.actionStep = "Tutorial7Step3a";
		
		// Assumes the field whose id is one higher is the right-hand neighbour in the same row.
		field++; //field of box next to the color box
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial7Step3";
		pos1.x += GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, -90f);
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl7_phase2");
	}

	/// <summary>
	/// Left drag on the neighbour field. It waits for the board to settle, then ends the tutorial.
	/// </summary>
	private void Tutorial7Step3(int targetField, Vector2 delta) { //move left
		if (JewelsController.Instance.allowPlayerSwap == false || GameLevelController.Instance.touchAllowed == false || JewelsController.Instance.inReposition == true) {
			return;
		}
		if (delta.x >= -5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(- GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Right drag on the colour-box field. It uses the same board-state gate and ends the tutorial.
	/// </summary>
	private void Tutorial7Step3a(int targetField, Vector2 delta) { //color box field, move right
		if (JewelsController.Instance.allowPlayerSwap == false || GameLevelController.Instance.touchAllowed == false || JewelsController.Instance.inReposition == true) {
			return;
		}
		if (delta.x <= 5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}
#endregion Tutorial7
#region Tutorial8
	/// <summary>
	/// Single vertical swap on fields 65 and 77. Either drag ends the tutorial at once.
	/// </summary>
	public IEnumerator StartTutorial8() {
		UDebug.Log("StartTutorial1");
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		OnClickAction = "none";
		int field = 65; //65
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localPosition = tutPos1;
		// A flat 0.55 by 0.18 strip on field 65 that is not rotated, unlike the strips in
		// Tutorial7 and Tutorial29's second step.
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.18f, 1f) * GameController.Instance.dialogsMulty;
		tutorial3Boxes.targetField = field;
		tutorial3Boxes.actionStep = "Tutorial8Step2a";
		
		field = 77; //77
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial8Step2";
		pos1.y -= GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 180f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl8_in_game");
	}

	/// <summary>
	/// Up drag on field 77. No board-state gate is applied, because it is the only swap in this
	/// lesson.
	/// </summary>
	private void Tutorial8Step2(int targetField, Vector2 delta) { //77 move up
		if (delta.y <= 5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, GameController.Instance.fieldSize));
		Destroy(this.gameObject);
	}

	private void Tutorial8Step2a(int targetField, Vector2 delta) { //65 move down
		if (delta.y >= -5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		// This handler clears tutorial3Boxes' step, whereas the other "a" handlers clear
		// tutorial1Boxes'. Since the overlay is destroyed a few lines on, either choice ends the
		// input.
		this.tutorial3Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, -GameController.Instance.fieldSize));
		Destroy(this.gameObject);
	}
#endregion Tutorial8
#region Tutorial10
	/// <summary>
	/// Booster lesson. It circles booster button index 2 and waits for a click on it.
	/// Tutorial10Step1Action then moves the circle to the amulet field, and a click there applies
	/// the effect.
	/// </summary>
	public IEnumerator StartTutorial10() {
		Debug.Log("StartTutorial10");
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "none";
		// Booster index 2 must exist in onDemandBoosters.boosters, or this indexer throws.
		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters[2].gameObject.transform.position;
		// Setting the world position and then reading localPosition turns the booster's world
		// point into this circle's local space. Only z is then changed, to -10.
		tutorialCircle.transform.position = boosterPos;
		Vector3 pos1 = tutorialCircle.transform.localPosition;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1;
		tutorialCircle.transform.localScale = new Vector3(0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial10Step1Action";
		tutorialCircle.targetField = -1;
		// An empty targetType keeps both type checks in BoxClicked from matching, even apart from
		// targetField being -1.
		tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		// Arrow is placed 120 scaled units above the button with no rotation.
		arrowBox.transform.localPosition = pos1 + new Vector3(0f, 120f * GameController.Instance.dialogsMulty, 0f);
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl10");
		
	}
	
	/// <summary>
	/// Second step of Tutorial10. It runs when the booster circle is clicked and moves the circle
	/// onto the amulet field for the follow-up click.
	/// </summary>
	private void Tutorial10Step1Action() {
		OnClickAction = "none";
		iTween itw = tutorialCircle.gameObject.GetComponent<iTween>();
		// Stops any punch-scale animation still on the circle. The saved tutorialCircleSize is
		// then restored so the circle does not stay mid-punch.
		if (itw != null) {
			Destroy(itw);
			tutorialCircle.transform.localScale = tutorialCircleSize;
		}
		int amuletFieldId = JewelsController.Instance.levelMap.GetFieldIdWithAmulet();
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tut1Pos = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(amuletFieldId);
		tut1Pos.z = -10f;
		tutorialCircle.transform.localPosition = tut1Pos;
		// Scale is set fresh after the optional restore, so the circle's size here never depends
		// on tutorialCircleSize.
		tutorialCircle.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial10Step2Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		tut1Pos.y -= 100f * GameController.Instance.dialogsMulty;
		arrowBox.transform.localPosition = tut1Pos;
		// The arrow goes 100 scaled units below the amulet field, turned 179.9 degrees to point up
		// at it.
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 179.9f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl10_phase2");
	}

	/// <summary>
	/// Applies StealByBooster to the jewel on the amulet field. The overlay is destroyed even when
	/// no jewel or manager is found, so the lesson ends either way.
	/// </summary>
	private void Tutorial10Step2Action() {
		int fieldId = JewelsController.Instance.levelMap.GetFieldIdWithAmulet();
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(fieldId);
		if (jewel != null && jewel.jManager != null) {
			jewel.jManager.StealByBooster();
		}
		Destroy(this.gameObject);
	}
#endregion Tutorial10
#region Tutorial11
	/// <summary>
	/// Single horizontal swap on fields 30 and 31, with both drags ending the tutorial at once.
	/// </summary>
	public IEnumerator StartTutorial11() {
		UDebug.Log("StartTutorial11");
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		OnClickAction = "none";
		int field = 29; //29
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localPosition = tutPos1;
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		// Box placed from field 29 and rotated, reporting field 30 as the one to drag right.
		tutorial3Boxes.targetField = field + 1;
		tutorial3Boxes.actionStep = "Tutorial11Step2a";
		
		field = 31; //31
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial11Step2";
		pos1.x += GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl11");
	}
		
	private void Tutorial11Step2(int targetField, Vector2 delta) { //31 move left
		if (delta.x >= -5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(- GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}

	private void Tutorial11Step2a(int targetField, Vector2 delta) { //30 move right
		if (delta.x <= 5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}
#endregion Tutorial11
#region Tutorial13
	/// <summary>
	/// Booster lesson on button index 4. Its second click, on the locked field, unlocks the jewel
	/// there and starts a reposition.
	/// </summary>
	public IEnumerator StartTutorial13() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "none";
		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters[4].gameObject.transform.position;
		tutorialCircle.transform.position = boosterPos;
		Vector3 pos1 = tutorialCircle.transform.localPosition;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1;
		tutorialCircle.transform.localScale = new Vector3(0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial13Step1Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		arrowBox.transform.localPosition = pos1 + new Vector3(0f, 120f * GameController.Instance.dialogsMulty, 0f);
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl13");
	}
	
	private void Tutorial13Step1Action() {
		OnClickAction = "none";
		iTween itw = tutorialCircle.gameObject.GetComponent<iTween>();
		if (itw != null) {
			Destroy(itw);
			tutorialCircle.transform.localScale = tutorialCircleSize;
		}
		// The target is whichever field GetFieldIdWithLock returns when this step runs.
		int fieldId = JewelsController.Instance.levelMap.GetFieldIdWithLock();
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tut1Pos = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(fieldId);
		tut1Pos.z = -10f;
		tutorialCircle.transform.localPosition = tut1Pos;
		// This scale is not multiplied by dialogsMulty, so the circle keeps the same local size on
		// every screen, unlike the booster circle before it.
		tutorialCircle.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
		tutorialCircle.actionStep = "Tutorial13Step2Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		tut1Pos.y -= 100f * GameController.Instance.dialogsMulty;
		arrowBox.transform.localPosition = tut1Pos;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 179.9f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl13_phase2");
	}

	/// <summary>
	/// The reposition is only triggered when a jewel and its manager exist. The overlay is
	/// destroyed in every case.
	/// </summary>
	private void Tutorial13Step2Action() {
		int fieldId = JewelsController.Instance.levelMap.GetFieldIdWithLock();
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(fieldId);
		if (jewel != null && jewel.jManager != null) {
			jewel.jManager.UnlockByBooster();
			// Player swaps are switched off before repositioning starts. Turning them back on is
			// left to code outside this method.
			JewelsController.Instance.allowPlayerSwap = false;
			JewelsController.Instance.WaitAndRepositionJewels();
		}
		Destroy(this.gameObject);
	}
#endregion Tutorial13
#region Tutorial15
	/// <summary>
	/// Single vertical swap between fields 30 and 42. Either drag ends the tutorial at once.
	/// </summary>
	public IEnumerator StartTutorial15() {
		UDebug.Log("StartTutorial15");
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		OnClickAction = "none";
		int field = 43; //43
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localPosition = tutPos1;
		tutorial3Boxes.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.56f, 1f) * GameController.Instance.dialogsMulty;
		// Box placed from field 43 but reporting 42. For example, field 43 gives targetField 42,
		// the one dragged up.
		tutorial3Boxes.targetField = field - 1;
		tutorial3Boxes.actionStep = "Tutorial15Step2a";
		
		field = 30; //30
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial15Step2";
		// Arrow is placed two fields above field 30 with no rotation.
		pos1.y += GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl15");
	}

	private void Tutorial15Step2(int targetField, Vector2 delta) { //30 move down
		if (delta.y >= -5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, - GameController.Instance.fieldSize));
		Destroy(this.gameObject);
	}

	private void Tutorial15Step2a(int targetField, Vector2 delta) { //42 move up
		if (delta.y <= 5.0f || Mathf.Abs(delta.y) <= Mathf.Abs(delta.x)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(0f, GameController.Instance.fieldSize));
		Destroy(this.gameObject);
	}
#endregion Tutorial15
#region Tutorial19
	/// <summary>
	/// Booster lesson on button index 0. Its second click, on fixed field 31, applies
	/// KillByBombBooster there.
	/// </summary>
	public IEnumerator StartTutorial19() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "none";
		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters[0].gameObject.transform.position;
		tutorialCircle.transform.position = boosterPos;
		Vector3 pos1 = tutorialCircle.transform.localPosition;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1;
		tutorialCircle.transform.localScale = new Vector3(0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial19Step1Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		arrowBox.transform.localPosition = pos1 + new Vector3(0f, 120f * GameController.Instance.dialogsMulty, 0f);
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl19");
	}
	
	private void Tutorial19Step1Action() {
		OnClickAction = "none";
		iTween itw = tutorialCircle.gameObject.GetComponent<iTween>();
		if (itw != null) {
			Destroy(itw);
			tutorialCircle.transform.localScale = tutorialCircleSize;
		}
		int fieldId = 31;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tut1Pos = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(fieldId);
		tut1Pos.z = -10f;
		tutorialCircle.transform.localPosition = tut1Pos;
		tutorialCircle.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
		tutorialCircle.actionStep = "Tutorial19Step2Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		tut1Pos.y -= 100f * GameController.Instance.dialogsMulty;
		arrowBox.transform.localPosition = tut1Pos;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 179.9f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl19_phase2");
	}

	/// <summary>
	/// Field 31 is hard-wired here and in Tutorial19Step1Action, so both must name the same field.
	/// </summary>
	private void Tutorial19Step2Action() {
		int fieldId = 31;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(fieldId);
		if (jewel != null && jewel.jManager != null) {
			jewel.jManager.KillByBombBooster();
		}
		Destroy(this.gameObject);
	}
#endregion Tutorial19
#region Tutorial21
	/// <summary>
	/// Single horizontal swap between fields 27 and 28. Either drag ends the tutorial at once.
	/// </summary>
	public IEnumerator StartTutorial21() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);
		OnClickAction = "none";
		int field = 27; //27
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localPosition = tutPos1;
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial3Boxes.targetField = field;
		tutorial3Boxes.actionStep = "Tutorial21Step2a";
		
		field = 28; //28
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial21Step2";
		pos1.x += GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl21");
	}

	private void Tutorial21Step2(int targetField, Vector2 delta) { //28 move left
		if (delta.x >= -5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(- GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}

	private void Tutorial21Step2a(int targetField, Vector2 delta) { //27 move right
		if (delta.x <= 5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}
#endregion Tutorial21
#region Tutorial23
	/// <summary>
	/// Booster lesson on button index 1. Its second click, on fixed field 34, applies
	/// BreakIceByBooster there.
	/// </summary>
	public IEnumerator StartTutorial23() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "none";
		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters[1].gameObject.transform.position;
		tutorialCircle.transform.position = boosterPos;
		Vector3 pos1 = tutorialCircle.transform.localPosition;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1;
		tutorialCircle.transform.localScale = new Vector3(0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial23Step1Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		arrowBox.transform.localPosition = pos1 + new Vector3(0f, 120f * GameController.Instance.dialogsMulty, 0f);
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl23");
	}
	
	private void Tutorial23Step1Action() {
		OnClickAction = "none";
		iTween itw = tutorialCircle.gameObject.GetComponent<iTween>();
		if (itw != null) {
			Destroy(itw);
			tutorialCircle.transform.localScale = tutorialCircleSize;
		}
		int fieldId = 34;
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tut1Pos = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(fieldId);
		tut1Pos.z = -10f;
		tutorialCircle.transform.localPosition = tut1Pos;
		tutorialCircle.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
		tutorialCircle.actionStep = "Tutorial23Step2Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		tut1Pos.y -= 100f * GameController.Instance.dialogsMulty;
		arrowBox.transform.localPosition = tut1Pos;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 179.9f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.1f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl23_phase2");
	}

	private void Tutorial23Step2Action() {
		int fieldId = 34;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(fieldId);
		if (jewel != null && jewel.jManager != null) {
			jewel.jManager.BreakIceByBooster();
		}
		Destroy(this.gameObject);
	}
#endregion Tutorial23
#region Tutorial26
	/// <summary>
	/// Click-to-close lesson that marks every bomb field. It does this by cloning tutorialCircle
	/// rather than moving it.
	/// </summary>
	public IEnumerator StartTutorial26() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "close";
		// If the level has no bombs the loop adds nothing, and only the speech panel is shown.
		List<int> bombs = JewelsController.Instance.levelMap.GetFieldIdsWithBomb();
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		for(int i = 0; i < bombs.Count; i++) {
			Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(bombs[i]);
			// Each clone is a child of this overlay, so destroying the overlay also removes all of
			// them. The template tutorialCircle itself is not activated here.
			GameObject circleObj = NGUITools.AddChild(gameObject, tutorialCircle.gameObject);
			circleObj.transform.localPosition = pos1;
			circleObj.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
			TutorialCircleManager circleManager = circleObj.GetComponent<TutorialCircleManager>();
			// Every clone carries step "close", so clicking any of them ends the lesson.
			circleManager.actionStep = "close";
			circleManager.targetField = -1;
			circleManager.targetType = string.Empty;
			NGUITools.SetActive(circleObj, true);
		}
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		}
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("tut_lvl26_in_game");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial26
#region Tutorial29
	/// <summary>
	/// Booster lesson on button index 3. Clicking that button starts Tutorial29Step1Action, which
	/// sets up a swap between fields 78 and 79 performed in booster swap mode.
	/// </summary>
	public IEnumerator StartTutorial29() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "none";
		Vector3 boosterPos = GameLevelController.Instance.onDemandBoosters.boosters[3].gameObject.transform.position;
		tutorialCircle.transform.position = boosterPos;
		Vector3 pos1 = tutorialCircle.transform.localPosition;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1;
		tutorialCircle.transform.localScale = new Vector3(0.85f, 0.85f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial29Step1Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		arrowBox.transform.localPosition = pos1 + new Vector3(0f, 120f * GameController.Instance.dialogsMulty, 0f);
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * - 0.05f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl29");
	}
	
	/// <summary>
	/// Runs as a coroutine from BoxClicked. It hides the circle, waits 0.1 s and then shows both
	/// drag boxes for the booster swap.
	/// </summary>
	private IEnumerator Tutorial29Step1Action() {
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "none";
		int field = 79; //79
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 tutPos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial3Boxes.transform.localPosition = tutPos1;
		// A thin, unrotated 0.55 by 0.18 strip over field 79, reported as the field to drag left.
		tutorial3Boxes.transform.localScale = new Vector3(0.55f, 0.18f, 1f) * GameController.Instance.dialogsMulty;
		tutorial3Boxes.targetField = field;
		tutorial3Boxes.actionStep = "Tutorial29Step2a";
		NGUITools.SetActive(tutorial3Boxes.gameObject, true);

		field = 78; //78
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = field;
		tutorial1Boxes.actionStep = "Tutorial29Step2";
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		// Arrow is placed two field widths left of field 78 and turned 90 degrees.
		pos1.x -= GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 90f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("tut_lvl29_phase2");
	}

	private void Tutorial29Step2(int targetField, Vector2 delta) { //78 move right
		if (delta.x <= 5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		// boosterSwapMode is set before the drag is sent, so the jewel's manager already sees the
		// mode when OnDrag arrives.
		JewelsController.Instance.boosterSwapMode = true;
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}

	private void Tutorial29Step2a(int targetField, Vector2 delta) { //79 move left
		if (delta.x >= -5.0f || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y)) {
			return;
		}
		this.tutorial1Boxes.actionStep = "none";
		UDebug.Log("do action with field " + targetField);
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(tutorial3Boxes.gameObject, false);
		NGUITools.SetActive(tutorial1Boxes.gameObject, false);
		this.background.alpha = 0.2f;
		Jewel jewel = JewelsController.Instance.levelMap.GetJewelByFieldId(targetField);
		if (jewel == null) {
			UDebug.LogError("cannot get jevel by field id = " + targetField);
			NGUITools.SetActive(this.gameObject, false);
			return;
		}
		JewelsController.Instance.boosterSwapMode = true;
		jewel.jManager.allowDrugChecking = true;
		jewel.jManager.SendMessage("OnDrag", new Vector2(- GameController.Instance.fieldSize, 0f));
		Destroy(this.gameObject);
	}
#endregion Tutorial29
#region Tutorial31
	/// <summary>
	/// Click-to-close lesson that highlights field 75. The box is wired to "close" and targetField
	/// -1, so a click on it ends the tutorial without the box-click pause.
	/// </summary>
	public IEnumerator StartTutorial31() {
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		NGUITools.SetActive(tutorial1Boxes.gameObject, true);
		OnClickAction = "close";
		int field = 75; //75
		Vector3 playAreaPosition = GameLevelController.Instance.playArea.transform.localPosition;
		Vector3 pos1 = playAreaPosition + JewelsController.Instance.levelMap.GetFieldPosition(field);
		tutorial1Boxes.transform.localPosition = pos1;
		tutorial1Boxes.transform.localScale = new Vector3(0.55f, 0.55f, 1f) * GameController.Instance.dialogsMulty;
		tutorial1Boxes.targetField = -1;
		tutorial1Boxes.actionStep = "close";
		pos1.y -= GameController.Instance.fieldSize * 2;
		arrowBox.localPosition = pos1;
		arrowBox.localRotation = Quaternion.Euler(0f, 0f, 180f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.2f, -10);
		}
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("tut_lvl31");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial31
#region Tutorial34
	/// <summary>
	/// Three-stage lesson on a button near the top-right corner. Clicks on the panel punch the
	/// circle, a click on the circle hides the overlay for 3.5 s, and then a large central circle
	/// waits for the final click.
	/// </summary>
	public IEnumerator StartTutorial34() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial34Step1Help";
		// Example: screenWidth 640, screenHeight 960 and dialogsMulty 1 give (288, 909, -10).
		// Unlike Tutorial2, the y value here is not halved.
		Vector3 pos1 = new Vector3(GameController.Instance.screenWidth / 2 - 32f * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight - 51f * GameController.Instance.dialogsMulty, -10f);
		tutorialCircle.transform.localPosition = pos1;
		tutorialCircle.transform.localScale = new Vector3(0.95f, 0.95f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial34Step1Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		arrowBoxBooster.transform.localPosition = pos1 - new Vector3(40f * GameController.Instance.dialogsMulty, 0f, 0f);
		// Speech panel goes 170 scaled units left of the circle and 10 down. On phone it moves a
		// further 50 left, for example from x 118 to 68 with dialogsMulty 1.
		Vector3 pos2 = new Vector3(pos1.x - 170f * GameController.Instance.dialogsMulty, pos1.y - 10f * GameController.Instance.dialogsMulty, -10f);
		if (this.mode == "phone") {
			pos2 -= new Vector3(50f * GameController.Instance.dialogsMulty, 0f, 0f);
		}
		girlPanel.transform.localPosition = pos2;
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T34.Step1");
	}
	
	/// <summary>
	/// Punches the circle to draw attention. Any running punch is stopped and the saved scale
	/// restored before the current scale is saved again, so repeated clicks do not save a mid-punch
	/// size and the circle does not grow.
	/// </summary>
	private void Tutorial34Step1Help() {
		iTween itw = tutorialCircle.gameObject.GetComponent<iTween>();
		if (itw != null) {
			Destroy(itw);
			tutorialCircle.transform.localScale = tutorialCircleSize;
		}
		tutorialCircleSize = tutorialCircle.transform.localScale;
		Hashtable args = new Hashtable();
		// Punch amount equals the current scale. iTween.PunchScale shakes it by that much and
		// settles back over one second.
		args.Add("amount", tutorialCircle.transform.localScale * 1f);
		args.Add("islocal", true);
		args.Add("time", 1f);
		iTween.PunchScale(tutorialCircle.gameObject, args);
	}
	
	/// <summary>
	/// Moves the circle and arrow far off-screen, hides the speech panel and disables the dim so
	/// the board is fully visible during the wait.
	/// </summary>
	private void Tutorial34Step1Action() {
		OnClickAction = "none";
		tutorialCircle.transform.localPosition = new Vector3(0f, -1000f, 0f);
		arrowBoxBooster.transform.localPosition = new Vector3(0f, -2000f, 0f);
		NGUITools.SetActive(girlPanel.gameObject, false);
		background.enabled = false;
		StartCoroutine(Tutorial34WaitForStep2());
	}
	
	/// <summary>
	/// After 3.5 s the overlay comes back with a large circle near the centre, and both a panel
	/// click and a circle click lead to Tutorial34Step2Action.
	/// </summary>
	private IEnumerator Tutorial34WaitForStep2() {
		yield return new WaitForSeconds(3.5f);
		NGUITools.SetActive(girlPanel.gameObject, true);
		background.enabled = true;
		OnClickAction = "Tutorial34Step2Action";
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		// pos1 is (1, 1, -10), so with dialogsMulty 1 the circle lands at (1, 41, -10), just above
		// the centre.
		tutorialCircle.transform.localPosition = pos1 + new Vector3(0f, 40f, 0f) * GameController.Instance.dialogsMulty;
		tutorialCircle.transform.localScale = new Vector3(1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial34Step2Action";
		tutorialCircle.targetField = -1;
		girlPanel.transform.localPosition = new Vector3(0f, 100f * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T34.Step2");
		
		// Polls every 0.5 s until Tutorial34Step2Action clears the circle's step. That method also
		// destroys the overlay, which stops this loop.
		do {
			yield return new WaitForSeconds(0.5f);
		} while (tutorialCircle.actionStep == "Tutorial34Step2Action");
	}

	/// <summary>
	/// The step is cleared before Destroy, because Destroy only takes effect at the end of the
	/// frame.
	/// </summary>
	private void Tutorial34Step2Action() {
		tutorialCircle.actionStep = "none";
		Destroy(gameObject);
	}
#endregion Tutorial34
#region Tutorial41
	/// <summary>
	/// Two-stage lesson. A box at the centre, with tutorial41Manager drawn in front of it, waits
	/// for a click, and the following Tutorial41Step2 shows closing text.
	/// </summary>
	public IEnumerator StartTutorial41() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial41Step1Help";
		int field = 77; //77
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		tutorial2Boxes.transform.localPosition = pos1;
		tutorial2Boxes.transform.localScale = new Vector3(0.55f, 0.5f, 1f) * GameController.Instance.dialogsMulty;
		NGUITools.SetActive(tutorial2Boxes.gameObject, true);
		tutorial2Boxes.targetField = field;
		tutorial2Boxes.actionStep = "Tutorial41Step2";
		// z -11 puts tutorial41Manager one unit in front of the box at -10.
		pos1.z = -11f;
		tutorial41Manager.transform.localPosition = pos1;
		tutorial41Manager.transform.localScale = new Vector3(0.55f, 0.5f, 1f) * GameController.Instance.dialogsMulty;
		// Example: screenWidth 640 and dialogsMulty 1 give x -200, so the panel sits 120 units in
		// from the left edge at 80 percent of screenHeight. On phone it moves 90 further right, to
		// -110.
		girlPanel.transform.localPosition = new Vector3(-(GameController.Instance.screenWidth / 2) + 120f * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight * 0.8f, -10);
		if (this.mode == "phone") {
			girlPanel.transform.localPosition += new Vector3(90f * GameController.Instance.dialogsMulty, 0f, 0f);
		}
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T41.Step1");
	}
	
	/// <summary>
	/// Same punch pattern as Tutorial34Step1Help, applied to tutorial2Boxes with half its scale as
	/// the punch amount.
	/// </summary>
	private void Tutorial41Step1Help() {
		iTween itw = tutorial2Boxes.gameObject.GetComponent<iTween>();
		if (itw != null) {
			Destroy(itw);
			tutorial2Boxes.transform.localScale = tutorial2BoxesSize;
		}
		tutorial2BoxesSize = tutorial2Boxes.transform.localScale;
		Hashtable args = new Hashtable();
		args.Add("amount", tutorial2Boxes.transform.localScale * 0.5f);
		args.Add("islocal", true);
		args.Add("time", 1f);
		iTween.PunchScale(tutorial2Boxes.gameObject, args);
	}

	public void Tutorial41FieldAction(int field) {
	}

	/// <summary>
	/// Started from BoxClicked when the centre box is clicked. Its field 77 is not -1, so the
	/// box-click pause also starts if the box passes type "box".
	/// </summary>
	private IEnumerator Tutorial41Step2() {
		OnClickAction = "close";
		NGUITools.SetActive(tutorial2Boxes.gameObject, false);
		background.enabled = false;
		// Both are moved out of view for 0.7 s instead of being deactivated.
		girlPanel.transform.localPosition = new Vector3(0f, -1000f, -10);
		tutorial41Manager.transform.localPosition = new Vector3(0f, -1000f, 0f);
		yield return new WaitForSeconds(0.7f);
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T41.Step2");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial41
#region Tutorial42
	/// <summary>
	/// Single-click lesson. A click on either the panel or the large centre circle destroys the
	/// overlay.
	/// </summary>
	public IEnumerator StartTutorial42() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial42Step1Action";
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1 + new Vector3(0f, 40f, 0f) * GameController.Instance.dialogsMulty;
		tutorialCircle.transform.localScale = new Vector3(1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial42Step1Action";
		tutorialCircle.targetField = -1;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		girlPanel.transform.localPosition = new Vector3(0f, 100f * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T42.Step1");
	}
	
	private void Tutorial42Step1Action() {
		Destroy(gameObject);
	}
#endregion Tutorial42

#region Tutorial46
	/// <summary>
	/// Same three-stage shape as Tutorial34, but the circle sits 135 scaled units below the top
	/// instead of 51, and it leads to a click-to-close message after 1 s.
	/// </summary>
	public IEnumerator StartTutorial46() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial46Step1Help";
		Vector3 pos1 = new Vector3(GameController.Instance.screenWidth / 2 - 32f * GameController.Instance.dialogsMulty, GameController.Instance.screenHeight - 135f * GameController.Instance.dialogsMulty, -10f);
		tutorialCircle.transform.localPosition = pos1;
		tutorialCircle.transform.localScale = new Vector3(0.95f, 0.95f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial46Step1Action";
		tutorialCircle.targetField = -1;
		tutorialCircle.targetType = string.Empty;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		arrowBoxBooster.transform.localPosition = pos1 - new Vector3(40f * GameController.Instance.dialogsMulty, 0f, 0f);
		// Speech panel goes 20 scaled units above the circle here, where Tutorial34 puts it 10
		// below.
		Vector3 pos2 = new Vector3(pos1.x - 170f * GameController.Instance.dialogsMulty, pos1.y + 20f * GameController.Instance.dialogsMulty, -10f);
		if (this.mode == "phone") {
			pos2 -= new Vector3(50f * GameController.Instance.dialogsMulty, 0f, 0f);
		}
		girlPanel.transform.localPosition = pos2;
		this.girlPanel.SetMouse(false);
		this.girlPanel.SetText("Tutorial.T46.Step1");
	}
	
	private void Tutorial46Step1Help() {
		iTween itw = tutorialCircle.gameObject.GetComponent<iTween>();
		if (itw != null) {
			Destroy(itw);
			tutorialCircle.transform.localScale = tutorialCircleSize;
		}
		tutorialCircleSize = tutorialCircle.transform.localScale;
		Hashtable args = new Hashtable();
		args.Add("amount", tutorialCircle.transform.localScale * 1f);
		args.Add("islocal", true);
		args.Add("time", 1f);
		iTween.PunchScale(tutorialCircle.gameObject, args);
	}
	
	/// <summary>
	/// Unlike Tutorial34Step1Action, the circle is deactivated rather than moved, and the panel is
	/// parked at y -2000.
	/// </summary>
	private void Tutorial46Step1Action() {
		OnClickAction = "none";
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		arrowBoxBooster.transform.localPosition = new Vector3(0f, -2000f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, -2000f, -10);
		background.enabled = false;
		StartCoroutine(Tutorial46Step2());
	}
	
	/// <summary>
	/// After 1 s the dim returns and a click anywhere closes through OnClick, with the background
	/// collider off.
	/// </summary>
	private IEnumerator Tutorial46Step2() {
		yield return new WaitForSeconds(1f);
		background.enabled = true;
		OnClickAction = "close";
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T46.Step2");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial46

#region Tutorial51
	/// <summary>
	/// Centre-circle lesson. The first click hides the overlay, and 2.5 s later a click-to-close
	/// message follows. Tutorials 61, 71, 81, 91 and 101 repeat this pattern with their own text
	/// keys and wait times.
	/// </summary>
	public IEnumerator StartTutorial51() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial51Step1Action";
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1 + new Vector3(0f, 40f, 0f) * GameController.Instance.dialogsMulty;
		tutorialCircle.transform.localScale = new Vector3(1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial51Step1Action";
		tutorialCircle.targetField = -1;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		girlPanel.transform.localPosition = new Vector3(0f, 100f * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T51.Step1");
	}
	
	/// <summary>
	/// Reached from either OnClick or BoxClicked, since both the panel and the circle carry this
	/// step name.
	/// </summary>
	private void Tutorial51Step1Action() {
		OnClickAction = "none";
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		arrowBoxBooster.transform.localPosition = new Vector3(0f, -2000f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, -2000f, -10);
		background.enabled = false;
		StartCoroutine(Tutorial51Step2());
	}
	
	/// <summary>
	/// The wait uses scaled time, so it stretches or stops if Time.timeScale is changed during it.
	/// </summary>
	private IEnumerator Tutorial51Step2() {
		yield return new WaitForSeconds(2.5f);
		background.enabled = true;
		OnClickAction = "close";
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T51.Step2");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial51
#region Tutorial61
	public IEnumerator StartTutorial61() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial61Step1Action";
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1 + new Vector3(0f, 40f, 0f) * GameController.Instance.dialogsMulty;
		tutorialCircle.transform.localScale = new Vector3(1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial61Step1Action";
		tutorialCircle.targetField = -1;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		girlPanel.transform.localPosition = new Vector3(0f, 100f * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T61.Step1");
	}
	
	private void Tutorial61Step1Action() {
		OnClickAction = "none";
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		arrowBoxBooster.transform.localPosition = new Vector3(0f, -2000f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, -2000f, -10);
		background.enabled = false;
		StartCoroutine(Tutorial61Step2());
	}
	
	/// <summary>
	/// Same 2.5 s pause as Tutorial51Step2 before the closing message.
	/// </summary>
	private IEnumerator Tutorial61Step2() {
		yield return new WaitForSeconds(2.5f);
		background.enabled = true;
		OnClickAction = "close";
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T61.Step2");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial61
#region Tutorial71
	public IEnumerator StartTutorial71() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial71Step1Action";
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1 + new Vector3(0f, 40f, 0f) * GameController.Instance.dialogsMulty;
		tutorialCircle.transform.localScale = new Vector3(1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial71Step1Action";
		tutorialCircle.targetField = -1;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		girlPanel.transform.localPosition = new Vector3(0f, 100f * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T71.Step1");
	}
	
	private void Tutorial71Step1Action() {
		OnClickAction = "none";
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		arrowBoxBooster.transform.localPosition = new Vector3(0f, -2000f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, -2000f, -10);
		background.enabled = false;
		StartCoroutine(Tutorial71Step2());
	}
	
	/// <summary>
	/// Shorter 1.5 s pause than the 51 and 61 variants.
	/// </summary>
	private IEnumerator Tutorial71Step2() {
		yield return new WaitForSeconds(1.5f);
		background.enabled = true;
		OnClickAction = "close";
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T71.Step2");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial71
#region Tutorial81
	public IEnumerator StartTutorial81() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial81Step1Action";
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1 + new Vector3(0f, 40f, 0f) * GameController.Instance.dialogsMulty;
		tutorialCircle.transform.localScale = new Vector3(1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial81Step1Action";
		tutorialCircle.targetField = -1;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		girlPanel.transform.localPosition = new Vector3(0f, 100f * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T81.Step1");
	}
	
	private void Tutorial81Step1Action() {
		OnClickAction = "none";
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		arrowBoxBooster.transform.localPosition = new Vector3(0f, -2000f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, -2000f, -10);
		background.enabled = false;
		StartCoroutine(Tutorial81Step2());
	}
	
	/// <summary>
	/// 1.8 s pause, the same length used by the 91 and 101 variants.
	/// </summary>
	private IEnumerator Tutorial81Step2() {
		yield return new WaitForSeconds(1.8f);
		background.enabled = true;
		OnClickAction = "close";
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T81.Step2");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial81
#region Tutorial91
	public IEnumerator StartTutorial91() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial91Step1Action";
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1 + new Vector3(0f, 40f, 0f) * GameController.Instance.dialogsMulty;
		tutorialCircle.transform.localScale = new Vector3(1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial91Step1Action";
		tutorialCircle.targetField = -1;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		girlPanel.transform.localPosition = new Vector3(0f, 100f * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T91.Step1");
	}
	
	private void Tutorial91Step1Action() {
		OnClickAction = "none";
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		arrowBoxBooster.transform.localPosition = new Vector3(0f, -2000f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, -2000f, -10);
		background.enabled = false;
		StartCoroutine(Tutorial91Step2());
	}
	
	/// <summary>
	/// Like the other closing steps, but one second after enabling the close click it sets
	/// Time.timeScale to 0. A close through BoxClicked restores it to 1.
	/// </summary>
	private IEnumerator Tutorial91Step2() {
		yield return new WaitForSeconds(1.8f);
		background.enabled = true;
		OnClickAction = "close";
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T91.Step2");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
		// If the overlay is destroyed during this second, the coroutine stops and the time scale
		// is left unchanged.
		yield return new WaitForSeconds(1f);
		// With scale 0, scaled-time waits and game time stop until something sets Time.timeScale
		// again.
		Time.timeScale = 0;
	}
#endregion Tutorial91
#region Tutorial101
	public IEnumerator StartTutorial101() {
		NGUITools.SetActive(arrowBox.gameObject, false);
		NGUITools.SetActive(arrowBoxBooster.gameObject, false);
		yield return new WaitForSeconds(0.1f);
		OnClickAction = "Tutorial101Step1Action";
		Vector3 pos1 = Vector3.one;
		pos1.z = -10f;
		tutorialCircle.transform.localPosition = pos1 + new Vector3(0f, 40f, 0f) * GameController.Instance.dialogsMulty;
		tutorialCircle.transform.localScale = new Vector3(1.92f, 2.32f, 1f) * GameController.Instance.dialogsMulty;
		tutorialCircle.actionStep = "Tutorial101Step1Action";
		tutorialCircle.targetField = -1;
		NGUITools.SetActive(tutorialCircle.gameObject, true);
		girlPanel.transform.localPosition = new Vector3(0f, 100f * GameController.Instance.dialogsMulty, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T101.Step1");
	}
	
	private void Tutorial101Step1Action() {
		OnClickAction = "none";
		NGUITools.SetActive(tutorialCircle.gameObject, false);
		arrowBoxBooster.transform.localPosition = new Vector3(0f, -2000f, 0f);
		girlPanel.transform.localPosition = new Vector3(0f, -2000f, -10);
		background.enabled = false;
		StartCoroutine(Tutorial101Step2());
	}
	
	/// <summary>
	/// Closing step of Tutorial101. It matches the 81 variant in its 1.8 s wait and leaves
	/// Time.timeScale unchanged.
	/// </summary>
	private IEnumerator Tutorial101Step2() {
		yield return new WaitForSeconds(1.8f);
		background.enabled = true;
		OnClickAction = "close";
		girlPanel.transform.localPosition = new Vector3(0f, GameController.Instance.screenHeight * 0.6f, -10);
		this.girlPanel.SetMouse(true);
		this.girlPanel.SetText("Tutorial.T101.Step2");
		
		GetComponent<BoxCollider>().enabled = true;
		this.background.gameObject.GetComponent<BoxCollider>().enabled = false;
		GameLevelController.Instance.ResetTutorial(base.gameObject);
	}
#endregion Tutorial101
}
