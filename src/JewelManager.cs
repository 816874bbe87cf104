/*
 * Draws and drives one board piece. Its sprite is named from the jewel's type, colour and layers,
 * and NGUI press, click and drag events turn into booster uses or swaps. The jewel is looked up in
 * the level map by jewelId, with TempJewel as the fallback once the map no longer has it. Kills
 * hand off to an added KillJewelManager, and boosters end in FinishBooster, which resets every
 * booster mode and calls JewelsController's reposition. Swaps finish in a coroutine that keeps the
 * move or swaps back, and because views are reused, ResetView returns each one to its base state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// View and touch handler of one jewel (pooled). A drag swaps it with its neighbour, a tap applies
/// the booster in use.
/// </summary>
public class JewelManager : MonoBehaviour
{
	public UISprite sprite;
	public Transform overHolder;
	public UISprite spriteOver;
	public UISpriteAnimation spriteOverAnim;
	public UISprite spriteOver2;
	public UISpriteAnimation spriteOverAnim2;

	/// <summary>
	/// Map id of the shown jewel, -1 for none; ResetView does not change it.
	/// </summary>
	[HideInInspector]
	public int jewelId = -1;
	[HideInInspector]
	public Jewel TempJewel;
	/// <summary>
	/// True from a press until one drag has been judged, so a press yields at most one swap
	/// attempt.
	/// </summary>
	[HideInInspector]
	public bool allowDrugChecking;

	private Vector2 dragSum;
	private bool dying;
	private bool boosterHint;
	/// <summary>
	/// The prefab's sprite depth, captured on the first reset so a reused view gets it back after
	/// Init with an explicit depth.
	/// </summary>
	private int baseDepth = -1;

	public Transform tr
	{
		get { return transform; }
	}

	public Jewel Jewel
	{
		get
		{
			Jewel j = null;
			if (jewelId >= 0 && JewelsController.Instance.levelMap != null)
				j = JewelsController.Instance.levelMap.GetJewelById(jewelId, true);
			// Falls back to TempJewel when the id is unset or the map has dropped that jewel, e.g.
			// after StartKill snapshotted it.
			return j ?? TempJewel;
		}
	}

	#region init and view

	public void Init()
	{
		ResetView();
		LevelMap levelMap = JewelsController.Instance.levelMap;
		Jewel j = levelMap.GetJewelById(jewelId, true);
		TempJewel = j;
		if (j != null)
		{
			j.jManager = this;
			// Registering both ways lets the map find this view and the jewel find its manager.
			levelMap.jewelsManagers[jewelId] = this;
		}
		UpdateView();
	}

	public void Init(Jewel j, int depth)
	{
		ResetView();
		// Makes no map registration; the view shows j unless jewelId still names a jewel in the
		// map.
		TempJewel = j;
		sprite.depth = depth;
		UpdateView();
	}

	private void ResetView()
	{
		if (baseDepth < 0)
			baseDepth = sprite.depth;
		dying = false;
		boosterHint = false;
		allowDrugChecking = false;
		sprite.alpha = 1f;
		sprite.depth = baseDepth;
		overHolder.localScale = Vector3.one;
		spriteOver.enabled = false;
		spriteOverAnim.enabled = false;
		spriteOver2.enabled = false;
		spriteOverAnim2.enabled = false;
		spriteOver2.transform.localPosition = Vector3.zero;
	}

	public void UpdateView()
	{
		Jewel j = Jewel;
		if (j == null)
			return;
		string name;
		if (j.jewelType == JewelTypes.colorbox)
			name = "colorbox";
		else if (j.jewelType == JewelTypes.amulet)
			name = "key" + GameLevelController.Instance.keyType + "_p" + j.visualType;
		else
		{
			// E.g. colour 3 with a bomb, two locks and ice gives "jewel3_bomb_lock2_ice"; amulet
			// part 2 of key type "1" gives "key1_p2".
			name = "jewel" + j.visualType;
			if (j.bomb)
				name += "_bomb";
			if (j.fiery)
				name += "_star";
			if (j.locks > 0)
				name += "_lock" + j.locks;
			if (j.frozen)
				name += "_ice";
		}
		sprite.spriteName = name;
	}

	public void AnimateTo(Vector3 position, float time)
	{
		Hashtable args = new Hashtable();
		// Keeps the current z, so only x and y move.
		args.Add("position", new Vector3(position.x, position.y, tr.localPosition.z));
		args.Add("islocal", true);
		args.Add("time", time);
		args.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, args);
	}

	#endregion

	#region kill and layers

	public void Kill(List<Field> doNotAffectFields = null)
	{
		StartKill(string.Empty, doNotAffectFields);
	}

	public void KillByBomb()
	{
		StartKill("bybomb", null);
	}

	public void KillByColorBox()
	{
		StartKill("bycolorbox", null);
	}

	public void KillByFinishWeapon()
	{
		StartKill("byfinishweapon", null);
	}

	private void StartKill(string killType, List<Field> doNotAffectFields)
	{
		// A second kill request for the same view is ignored, so only one KillJewelManager is
		// added.
		if (dying)
			return;
		dying = true;
		// Snapshots the jewel so that Jewel still resolves after the map removes it.
		TempJewel = Jewel;
		KillJewelManager k = gameObject.AddComponent<KillJewelManager>();
		k.jewelManager = this;
		k.killType = killType;
		k.DoStart(doNotAffectFields);
	}

	public void ColorBoxEffect()
	{
		// Does not set dying, so the effect can play without blocking a later kill.
		KillJewelManager k = gameObject.AddComponent<KillJewelManager>();
		k.jewelManager = this;
		k.killType = "bycolorbox";
		k.DoEffectOnly();
	}

	public void MoveToBomb(Field field)
	{
		// Marked dying, so no kill starts while the piece flies into the bomb.
		dying = true;
		AnimateTo(field.fManager.tr.localPosition, 0.2f);
		StartCoroutine(MoveToBombFinish());
	}

	private IEnumerator MoveToBombFinish()
	{
		yield return new WaitForSeconds(0.2f);
		LevelMap levelMap = JewelsController.Instance.levelMap;
		JewelManager registered;
		// Removes the registration only if it still points at this view, since the id can by then
		// map to another view.
		if (levelMap.jewelsManagers.TryGetValue(jewelId, out registered) && registered == this)
			levelMap.jewelsManagers.Remove(jewelId);
		this.Recycle();
	}

	public void Unlock()
	{
		// Takes off one lock per call, and the sprite name follows the count, e.g. _lock2 becomes
		// _lock1.
		Jewel.locks--;
		UpdateView();
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_unlock);
	}

	public void Unfroze()
	{
		Jewel.frozen = false;
		UpdateView();
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_break_ice);
	}

	/// <summary>
	/// Drops a jewelsManagers entry left behind by a kill (key no longer this manager's jewel) and
	/// recycles a jewel that lost its field; true when the board itself had to be fixed.
	/// </summary>
	public bool Sanitize(int key)
	{
		LevelMap levelMap = JewelsController.Instance.levelMap;
		Jewel j = levelMap.GetJewelById(key, true);
		// A stale entry: the id names no jewel, names one owned by another view, or is not this
		// view's id; only the entry is removed.
		if (jewelId != key || j == null || j.jManager != this)
		{
			levelMap.jewelsManagers.Remove(key);
			return false;
		}
		// The jewel still sits on its field, so nothing needs fixing.
		if (j.fieldId >= 0 && j.fieldId < levelMap.fields.Count && levelMap.fields[j.fieldId].JewelId() == key)
			return false;
		levelMap.jewels.Remove(key);
		levelMap.jewelsManagers.Remove(key);
		this.Recycle();
		return true;
	}

	#endregion

	#region animations

	public void StartHintAnimation()
	{
		// The hint punch grows the scale by 0.3 over 1 second; the key punch below uses 0.2 over
		// 1.5 seconds.
		Punch(new Vector3(0.3f, 0.3f, 0f), 1f);
	}

	public void StartKeyAnimation()
	{
		Punch(new Vector3(0.2f, 0.2f, 0f), 1.5f);
	}

	private void Punch(Vector3 amount, float time)
	{
		Hashtable args = new Hashtable();
		args.Add("amount", amount);
		args.Add("time", time);
		iTween.PunchScale(gameObject, args);
	}

	public void StartHintBoosterAnimation()
	{
		boosterHint = true;
	}

	public void StopHintBoosterAnimation()
	{
		boosterHint = false;
		sprite.alpha = 1f;
	}

	public void DisableFromBoosterVisual()
	{
		sprite.alpha = 0.4f;
	}

	public void EnableFromBoosterVisual()
	{
		sprite.alpha = 1f;
	}

	private void Update()
	{
		// Alpha swings between 0.5 and 1.0 with a period of about 1.05 seconds (2π / 6).
		if (boosterHint)
			sprite.alpha = 0.75f + 0.25f * Mathf.Sin(Time.time * 6f);
	}

	#endregion

	#region boosters

	public void BoosterCreationFinish(int targetJewelId)
	{
		Jewel target = JewelsController.Instance.levelMap.GetJewelById(targetJewelId, true);
		// Converts the target only if it is still a plain jewel with a view; this helper view is
		// pooled either way.
		if (target != null && target.jManager != null && target.jewelType == JewelTypes.standart)
		{
			if (TempJewel.jewelType == JewelTypes.colorbox)
				JewelsController.Instance.ConvertJewelToColorbox(target);
			else
				JewelsController.Instance.ConvertJewelToBomb(target);
		}
		this.Recycle();
	}

	public void KillByBombBooster()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_hummer_booster_bomb);
		Jewel j = Jewel;
		// When JewelLayerKill returns false, the field is emptied and the jewel killed; otherwise
		// the jewel stays on its field.
		if (!JewelsController.Instance.levelMap.JewelLayerKill(j))
		{
			JewelsController.Instance.levelMap.fields[j.fieldId].SetJewelId(-1);
			Kill();
		}
		FinishBooster(JewelTypes.standart, Boosters.bomb);
	}

	public void StealByBooster()
	{
		LevelMap levelMap = JewelsController.Instance.levelMap;
		Jewel j = Jewel;
		Field f = levelMap.GetFieldById(j.fieldId);
		GameLevelController.Instance.keyPartsCollected++;
		levelMap.FreeAmulet(f, j);
		levelMap.AddScores(f.fManager.tr.localPosition, Config.amulet_piece_getting_score);
		// Collecting the last key part blocks further touches.
		if (GameLevelController.Instance.keyPartsCollected == GameLevelController.Instance.keyParts)
			GameLevelController.Instance.touchAllowed = false;
		FinishBooster(JewelTypes.amulet, Boosters.steal);
	}

	public void BreakIceByBooster()
	{
		Unfroze();
		StopHintBoosterAnimation();
		FinishBooster(JewelTypes.standart, Boosters.breakice);
	}

	public void UnlockByBooster()
	{
		Jewel.locks = 0;
		UpdateView();
		StopHintBoosterAnimation();
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_unlock);
		FinishBooster(JewelTypes.standart, Boosters.unlock);
	}

	private void FinishBooster(JewelTypes type, Boosters booster)
	{
		JewelsController jc = JewelsController.Instance;
		// Every booster mode is cleared, not just the one used, and swaps are switched off before
		// WaitAndRepositionJewels takes over.
		jc.boosterBombMode = jc.boosterStealMode = jc.boosterBreakMode = jc.boosterUnlockMode = jc.boosterSwapMode = false;
		jc.UnMaskTheGameField(type, booster);
		GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
		jc.hintJewelIds = null;
		jc.lastActionTime = Time.realtimeSinceStartup;
		jc.allowPlayerSwap = false;
		jc.WaitAndRepositionJewels();
	}

	#endregion

	#region touch

	private bool InputOpen()
	{
		JewelsController jc = JewelsController.Instance;
		// Input needs swaps allowed, touch allowed, no repositioning in progress and no dialog
		// open.
		return jc.allowPlayerSwap && GameLevelController.Instance.touchAllowed && !jc.inReposition
			&& DialogsController.Instance.OpenedDialogs < 1;
	}

	private void OnPress(bool isDown)
	{
		allowDrugChecking = isDown;
		dragSum = Vector2.zero;
	}

	private void OnClick()
	{
		JewelsController jc = JewelsController.Instance;
		Jewel j = Jewel;
		if (j == null || !InputOpen())
			return;
		GameController.Instance.UserActive();
		if (jc.boosterBombMode && j.jewelType == JewelTypes.standart)
			KillByBombBooster();
		else if (jc.boosterStealMode && j.jewelType == JewelTypes.amulet)
			StealByBooster();
		else if (jc.boosterBreakMode && j.frozen)
			BreakIceByBooster();
		else if (jc.boosterUnlockMode && j.locks > 0)
			UnlockByBooster();
	}

	private void OnDrag(Vector2 delta)
	{
		if (!allowDrugChecking || !InputOpen())
			return;
		JewelsController jc = JewelsController.Instance;
		// While a tap booster is active, drags do nothing.
		if (jc.boosterBombMode || jc.boosterStealMode || jc.boosterBreakMode || jc.boosterUnlockMode)
			return;
		dragSum += delta;
		// Drag deltas accumulate until one axis exceeds 5 units; the larger axis then picks the
		// neighbour.
		if (Mathf.Abs(dragSum.x) <= 5f && Mathf.Abs(dragSum.y) <= 5f)
			return;
		allowDrugChecking = false;

		LevelMap levelMap = jc.levelMap;
		Jewel j = Jewel;
		if (j == null)
			return;
		Field from = levelMap.GetFieldById(j.fieldId);
		Field to;
		// A positive drag y maps to row y - 1, so a total of (2, -8) picks the cell at y + 1 and
		// (7, 3) picks the one at x + 1.
		if (Mathf.Abs(dragSum.x) > Mathf.Abs(dragSum.y))
			to = levelMap.GetFieldByCoordinates(from.x + (dragSum.x > 0 ? 1 : -1), from.y);
		else
			to = levelMap.GetFieldByCoordinates(from.x, from.y + (dragSum.y > 0 ? -1 : 1));
		// An empty or missing neighbour, or a piece that cannot be dragged, ends the drag without
		// a swap.
		if (to == null || to.JewelId() < 0)
			return;
		Jewel other = levelMap.GetJewelById(to.JewelId(), true);
		if (other == null || other.jManager == null || !jc.IsJewelDraggable(j) || !jc.IsJewelDraggable(other))
			return;

		GameController.Instance.UserActive();
		jc.allowPlayerSwap = false;
		jc.hintJewelIds = null;
		jc.hintAllowed = false;
		jc.lastActionTime = Time.realtimeSinceStartup;
		jc.lastActionCheckTime = Time.realtimeSinceStartup;
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_swap);
		// Both views animate at once, and FinishSwap waits the same 0.2 seconds before judging the
		// move.
		jc.SwapJewelWithAnim(jewelId, to.id);
		jc.SwapJewelWithAnim(to.JewelId(), from.id);
		jc.ApplyJewelDrop(jewelId, to.id);
		// Runs on JewelsController, so the coroutine keeps going even if this view's object is
		// deactivated before it ends.
		jc.StartCoroutine(FinishSwap(j, other, from, to));
	}

	private static IEnumerator FinishSwap(Jewel j, Jewel other, Field from, Field to)
	{
		yield return new WaitForSeconds(0.2f);
		JewelsController jc = JewelsController.Instance;
		LevelMap levelMap = jc.levelMap;
		if (jc.boosterSwapMode)
		{
			// A swap-booster move is checked for matches but costs no move and never swaps back.
			levelMap.currentMatchesStep = 1;
			levelMap.CheckMapForMatches(to, from);
			jc.boosterSwapMode = false;
			jc.UnMaskTheGameField(JewelTypes.standart, Boosters.swap);
			GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
			jc.WaitAndRepositionJewels();
		}
		else if (j.jewelType == JewelTypes.colorbox || other.jewelType == JewelTypes.colorbox)
		{
			GameLevelController.Instance.movesCounter.MinusMove();
			jc.DoColorbox(j, other);
		}
		else
		{
			// A swap that makes a match costs a move; one that does not plays the no-match sound,
			// swaps back and reopens swapping after another 0.2 seconds.
			levelMap.currentMatchesStep = 1;
			if (levelMap.CheckMapForMatches(to, from))
			{
				GameLevelController.Instance.movesCounter.MinusMove();
				jc.WaitAndRepositionJewels();
			}
			else
			{
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_no_match);
				jc.SwapJewelWithAnim(j.jManager.jewelId, from.id);
				jc.SwapJewelWithAnim(other.jManager.jewelId, to.id);
				jc.ApplyJewelDrop(j.jManager.jewelId, from.id);
				yield return new WaitForSeconds(0.2f);
				jc.allowPlayerSwap = true;
			}
		}
	}

	#endregion
}
