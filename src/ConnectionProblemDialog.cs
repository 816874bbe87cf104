/*
 * Shows a localized connection error and, when confirmed, restarts the game from StartScene. The
 * caller must set title and message, which are localization keys, before InitDialog copies them
 * into the labels.
 */
using UnityEngine;

public class ConnectionProblemDialog : DialogsParent
{	
	public UILocalize titleLoc;
	public UILocalize descriptionLoc;
	
	[HideInInspector]
	public string title;
	
	[HideInInspector]
	public string message;

	public override void InitDialog()
	{
		base.InitDialog();
		
		titleLoc.key = title;
		descriptionLoc.key = message;
	}
	
	public override void DialogOpened()
	{
		base.DialogOpened();
		Vector3 position = gameObject.transform.localPosition;
		// Places the dialog at z -90 so it is drawn in front of other dialogs.
		position.z = -90f;
		gameObject.transform.localPosition = position;
	}
	
	public override void DoAction(string actionType = "")
	{
		if(!dialogClickAllowed) {
			Debug.Log ("[Dialog] click NOT allowed");
			return;
		}
		
		// Need Reset Some Variable
		GameController.Instance.levelFinishedStatus = string.Empty;
		GameController.Instance.controllerInited = false;
		
		// Outside StartScene, the "Controllers" object is destroyed before the scene reloads.
		// Inside StartScene, the game controller is initialized again instead.
		if(Application.loadedLevelName != "StartScene"){
			GameObject controllersGO = GameObject.Find("Controllers");
			if(controllersGO != null){
				Destroy(controllersGO);
			}
			Application.LoadLevel("StartScene");
		} else {
			GameController.Instance.InitC();
		}
		
		DialogsController.Instance.Close(gameObject, true);
	}
}
