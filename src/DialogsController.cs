/*
 * Manages the dialog windows of the registered Dialogs holder. GetDialog clones a template window
 * once per name and caches the clone; Show activates it and runs InitDialog then DialogOpened;
 * CloseImmediately calls Closed and hides it. Open dialogs are tracked by GameObject name, and the
 * shared background stays on while any are open. A FIFO queue is drained one dialog at a time
 * whenever the open count falls to zero. ShowMapStartDialogs queues the post-level dialogs on the
 * map, and the loader methods show, hide or fade the holder's loader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens, queues and closes the dialogs of the current scene's Dialogs holder, and shows or hides
/// its loaders. A dialog is a copy of the holder's window of that name, named "Name(Clone)".
/// </summary>
public class DialogsController : MonoBehaviour
{
	private static DialogsController instance;

	public static DialogsController Instance
	{
		get
		{
			// Created on first access under the common controller holder; RegisterDialogs must
			// still be called before any dialog can be found.
			if (instance == null)
			{
				GameObject newGO = new GameObject();
				instance = newGO.AddComponent<DialogsController>();
				newGO.name = "DialogsController";
				newGO.transform.parent = Common.GetControllerHolder();
			}
			return instance;
		}
	}

	public Dialogs dialogs;
	/// <summary>
	/// Holds the GameObject names of shown dialogs, which for clones from GetDialog end in
	/// "(Clone)", so IsDialogOpened needs that full name.
	/// </summary>
	public List<string> openedDialogs = new List<string>();

	private Dictionary<string, DialogsParent> instances = new Dictionary<string, DialogsParent>();
	private List<GameObject> queue = new List<GameObject>();

	public int OpenedDialogs
	{
		get
		{
			return openedDialogs.Count;
		}
	}

	#region Dialogs

	/// <summary>
	/// Clears every cache, because the cached clones and queued objects belong to the previously
	/// registered holder.
	/// </summary>
	public void RegisterDialogs(Dialogs d)
	{
		dialogs = d;
		instances.Clear();
		openedDialogs.Clear();
		queue.Clear();
	}

	public DialogsParent GetDialog(string name)
	{
		DialogsParent dialog;
		// Unity's null check also fails for a destroyed clone, so a clone lost with its scene is
		// rebuilt instead of returned.
		if (instances.TryGetValue(name, out dialog) && dialog != null)
		{
			return dialog;
		}
		if (dialogs == null || dialogs.dialogsWindows == null)
		{
			UDebug.LogWarning("[DialogsController] no dialogs registered, cannot get " + name);
			return null;
		}
		foreach (GameObject window in dialogs.dialogsWindows)
		{
			if (window != null && window.name == name)
			{
				// The clone takes the template's parent, local position and scale, and it stays
				// inactive until Show.
				GameObject go = (GameObject)Instantiate(window);
				go.name = name + "(Clone)";
				go.transform.parent = window.transform.parent;
				go.transform.localPosition = window.transform.localPosition;
				go.transform.localScale = window.transform.localScale;
				go.SetActive(false);
				dialog = go.GetComponent<DialogsParent>();
				instances[name] = dialog;
				return dialog;
			}
		}
		UDebug.LogWarning("[DialogsController] dialog not found: " + name);
		return null;
	}

	public LevelDialog GetLevelDialog()
	{
		return GetDialogOf<LevelDialog>();
	}

	public BuyCoinsDialog GetBuyExtraDialog()
	{
		return GetDialogOf<BuyCoinsDialog>();
	}

	public BuyLivesDialog GetBuyExtraLivesDialog()
	{
		return GetDialogOf<BuyLivesDialog>();
	}

	public GiftsDialog GetGiftsDialog()
	{
		return GetDialogOf<GiftsDialog>();
	}

	public SimpleMessageDialog GetSimpleMessageDialog()
	{
		return GetDialogOf<SimpleMessageDialog>();
	}

	public SelectFriendsDialog GetSelectFriendsDialog()
	{
		return GetDialogOf<SelectFriendsDialog>();
	}

	private T GetDialogOf<T>() where T : DialogsParent
	{
		if (dialogs != null && dialogs.dialogsWindows != null)
		{
			// The first window in list order that carries a T wins, and its template name becomes
			// the cache key.
			foreach (GameObject window in dialogs.dialogsWindows)
			{
				if (window != null && window.GetComponent<T>() != null)
				{
					return GetDialog(window.name) as T;
				}
			}
		}
		UDebug.LogWarning("[DialogsController] no window carries " + typeof(T).Name);
		return null;
	}

	public void Show(GameObject dialog, bool overOther = false, bool now = false)
	{
		// A dialog that is already open is left as is; otherwise it is also dropped from the
		// queue, so ShowNext cannot open it a second time.
		if (openedDialogs.Contains(dialog.name))
		{
			return;
		}
		queue.Remove(dialog);
		if (dialogs != null && dialogs.dialogsBackground != null)
		{
			NGUITools.SetActive(dialogs.dialogsBackground, true);
		}
		NGUITools.SetActive(dialog, true);
		openedDialogs.Add(dialog.name);
		DialogsParent parent = dialog.GetComponent<DialogsParent>();
		// InitDialog runs before DialogOpened, so clicks stay blocked until set-up is done.
		parent.InitDialog();
		parent.DialogOpened();
	}

	public void ShowImmediately(GameObject dialog)
	{
		Show(dialog);
	}

	public void AddToQueue(GameObject dialog)
	{
		if (!queue.Contains(dialog))
		{
			queue.Add(dialog);
		}
		// Queued dialogs wait while any dialog is open, and CloseImmediately shows the next one
		// when the last open dialog closes. E.g. the result and daily-bonus dialogs queued on the
		// map appear one after the other.
		if (OpenedDialogs == 0)
		{
			ShowNext();
		}
	}

	public void Close(GameObject dialog, bool animate)
	{
		CloseImmediately(dialog);
	}

	public void CloseImmediately(GameObject dialog)
	{
		// Remove fails for a dialog that is not open, which makes a second close a no-op and keeps
		// Closed from running twice.
		if (!openedDialogs.Remove(dialog.name))
		{
			return;
		}
		dialog.GetComponent<DialogsParent>().Closed();
		NGUITools.SetActive(dialog, false);
		if (OpenedDialogs == 0)
		{
			if (dialogs != null && dialogs.dialogsBackground != null)
			{
				NGUITools.SetActive(dialogs.dialogsBackground, false);
			}
			ShowNext();
		}
	}

	public bool IsDialogOpened(string name)
	{
		return openedDialogs.Contains(name);
	}

	private void ShowNext()
	{
		while (queue.Count > 0)
		{
			// Entries that were destroyed compare equal to null and are skipped until one is
			// shown.
			GameObject next = queue[0];
			queue.RemoveAt(0);
			if (next != null)
			{
				Show(next);
				return;
			}
		}
	}

	public IEnumerator ShowMapStartDialogs()
	{
		yield return new WaitForSeconds(0.5f);
		GameController gc = GameController.Instance;
		if (gc.levelFinished > 0)
		{
			LevelDialog result = GetLevelDialog();
			if (result != null)
			{
				result.levelID = gc.levelFinished;
				result.mode = "result";
				AddToQueue(result.gameObject);
			}
			gc.levelFinished = 0;
		}
		if (gc.levelFinishedStatus == "firstload" && gc.dailyBonus != null && gc.dailyBonus.isBonus)
		{
			// Cleared before queuing, so the bonus dialog appears only once per first load.
			gc.dailyBonus.isBonus = false;
			DialogsParent bonus = GetDialog("DailyBonusDialog");
			if (bonus != null)
			{
				AddToQueue(bonus.gameObject);
			}
		}
		if (gc.levelFinishedAdvansed > 0)
		{
			FriendScore passed = gc.PassedFriend();
			if (passed != null)
			{
				gc.ShowPassLevelDialog(passed);
			}
			if (gc.boosters != null)
			{
				foreach (Booster b in gc.boosters.Values)
				{
					if (b.level == UserController.Instance.maxLevel)
					{
						gc.ShowUnlockPanel("booster", b.name);
					}
				}
			}
			// CampManager lights camp item k from maxLevel 10k + 1 on.
			if (UserController.Instance.maxLevel > 10 && UserController.Instance.maxLevel % 10 == 1)
			{
				// E.g. maxLevel 21 unlocks item "2" and 11 unlocks "1", while 1 is excluded by the
				// > 10 test.
				gc.ShowUnlockPanel("campitem", (UserController.Instance.maxLevel / 10).ToString());
			}
			if (UserController.Instance.maxLevel == 2)
			{
				gc.ShowTutorLevel2();
			}
			gc.levelFinishedAdvansed = 0;
		}
	}

	#endregion

	#region Loaders

	public void ShowLoader(string text = "")
	{
		if (dialogs == null || dialogs.loader == null)
		{
			return;
		}
		// Stops a running FadeLoader, which would otherwise hide the loader just shown when it
		// finishes.
		StopAllCoroutines();
		LoaderManager lm = dialogs.loader.GetComponent<LoaderManager>();
		if (lm != null && lm.backtone != null)
		{
			lm.backtone.alpha = 1f;
		}
		NGUITools.SetActive(dialogs.loader, true);
	}

	public void HideLoading()
	{
		if (dialogs != null && dialogs.loader != null)
		{
			NGUITools.SetActive(dialogs.loader, false);
		}
	}

	public void HideLoadingSmooth()
	{
		if (dialogs != null && dialogs.loader != null && dialogs.loader.activeInHierarchy)
		{
			StartCoroutine(FadeLoader(dialogs.loader));
		}
	}

	private IEnumerator FadeLoader(GameObject loader)
	{
		LoaderManager lm = loader.GetComponent<LoaderManager>();
		if (lm != null && lm.backtone != null)
		{
			// Steps alpha down by 0.2 per frame, then restores full alpha before hiding, so the
			// next show starts opaque.
			for (float a = 1f; a > 0f; a -= 0.2f)
			{
				lm.backtone.alpha = a;
				yield return null;
			}
			lm.backtone.alpha = 1f;
		}
		if (loader != null)
		{
			NGUITools.SetActive(loader, false);
		}
	}

	public void HideFirstLoading()
	{
		if (dialogs != null && dialogs.firstLoader != null)
		{
			NGUITools.SetActive(dialogs.firstLoader, false);
		}
	}

	#endregion

	public void InitDialogToScreen(GameObject go)
	{
		foreach (Transform t in go.GetComponentsInChildren<Transform>())
		{
			if (t != go.transform)
			{
				Vector3 pos = t.localPosition;
				// Each child's local offset is scaled and rounded to whole units, which also
				// scales nested offsets from the root by the same factor; e.g. x 33 with
				// dialogsMulty 1.5 gives 49.5, rounded to 50. Inactive children are not returned
				// by GetComponentsInChildren and keep their positions.
				pos.x = Mathf.Round(pos.x * GameController.Instance.dialogsMulty);
				pos.y = Mathf.Round(pos.y * GameController.Instance.dialogsMulty);
				t.localPosition = pos;
			}
		}
	}
}
