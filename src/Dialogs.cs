/*
 * Holds the scene references for the dialog system and hands itself to DialogsController when the
 * scene starts.
 */
using System;
using UnityEngine;

public class Dialogs : MonoBehaviour
{
	public GameObject[] dialogsWindows;
	public GameObject dialogsBackground;
	
	public GameObject root;
	public AudioListener audioListener;
	
	/// <summary>
	/// NonSerialized fields are not kept by the inspector, so these start null and must be assigned
	/// in code.
	/// </summary>
	[NonSerialized]
	public GameObject anchorLeft;
	[NonSerialized]
	public GameObject anchorTop;
	[NonSerialized]
	public GameObject background;
	public GameObject backgroundPanel;
	
	public GameObject firstLoader;
	public GameObject loader;
	
	public PreLevelTutorialPanelManager prelevelTutorial;
	public FinishLevelAnimationManager finishLevelAnimationManager;
		
#region Init	
	private void Start()
	{			
		// Registration happens in Start, so DialogsController cannot use these references until
		// this object's first frame.
		DialogsController.Instance.RegisterDialogs(this);
	}
#endregion	
}
