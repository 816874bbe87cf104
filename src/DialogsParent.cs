using UnityEngine;

/// <summary>
/// Base of every dialog. DialogsController calls InitDialog before showing it, DialogOpened once it
/// is up (clicks are allowed from then on) and ResetDialog when it closes.
/// </summary>
public class DialogsParent : MonoBehaviour
{
	protected bool dialogClickAllowed = false;

	private bool sizeInited = false;

	public virtual void InitDialog()
	{
		dialogClickAllowed = false;
		if (!sizeInited)
		{
			DialogsController.Instance.InitDialogToScreen(gameObject);
			sizeInited = true;
		}
		InitSpecialElements();
	}

	public virtual void DialogOpened()
	{
		dialogClickAllowed = true;
	}

	public virtual void DoAction(string actionType = "")
	{
		if (!dialogClickAllowed)
			return;
		DialogsController.Instance.Close(gameObject, true);
	}

	protected virtual void ResetDialog()
	{
	}

	protected virtual void InitSpecialElements()
	{
	}

	internal void Closed()
	{
		dialogClickAllowed = false;
		ResetDialog();
	}
}
