/*
 * Runs the jewel board of a match-three level. It builds the map from a layout string, creates the
 * field and jewel views, and applies bombs, star bombs, colorboxes and weapon volleys. Effects
 * empty fields by setting their jewel id to -1, and then ask WaitAndRepositionJewels for a refill.
 * That request waits while the lockers list holds tokens or a reposition is running.
 * RepositionJewelsIE then drops jewels row by row from the bottom and runs again while sanitizing
 * or match checks report work. Once settled, it hands swaps back to the player and re-arms the
 * hint timer. Update uses that timer for hints and reshuffles, and makes amulets glow every 15
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class JewelsController : MonoBehaviour
{
	/// <summary>
	/// Backing field for Instance. Only the Instance getter assigns it.
	/// </summary>
	private static JewelsController instance;
	/// <summary>
	/// Replaced by a new LevelMap on each Init. Every board lookup in this class goes through it.
	/// </summary>
	public LevelMap levelMap;
	/// <summary>
	/// Gate for player swaps. WeaponKillJewels polls it, and weapon volleys and DoReshuffle clear
	/// it. A settled reposition and the end of ShowLevelMap set it true.
	/// </summary>
	[HideInInspector]
	public bool allowPlayerSwap;
	
	[HideInInspector]
	public bool boosterBombMode;
	[HideInInspector]
	public bool boosterStealMode;
	[HideInInspector]
	public bool boosterBreakMode;
	[HideInInspector]
	public bool boosterUnlockMode;
	[HideInInspector]
	public bool boosterSwapMode;
	
	/// <summary>
	/// Source of ids for jewels created during play. AddNewJewel adds one before use, so a value of
	/// 40 gives the next jewel id 41. Init does not reset it.
	/// </summary>
	[HideInInspector]
	public int lastIdAdded = 0;
	
	/// <summary>
	/// String tokens that hold off refills. While any token is present, WaitAndRepositionJewels
	/// retries every 0.05 s. "weapon" is added once per projectile and List.Remove drops only one
	/// copy, so every Add needs its own Remove.
	/// </summary>
	[HideInInspector]
	public List<string> lockers;
	
	/// <summary>Weapons charged that still wait for the board.</summary>
	[HideInInspector]
	public int weaponsWaiting;
	
	/// <summary>
	/// Fields that CheckMapForHints returned. Null means no search result yet. It is reset to null
	/// after each settled reposition, so Update searches again.
	/// </summary>
	[HideInInspector]
	public List<Field> hintJewelIds  = null;
	
	#region actions hint h reshuffle table implementation
	
	/// <summary>
	/// Start of the idle period for the hint. A hint shows once hintDeltaTime has passed since this
	/// time.
	/// </summary>
	[HideInInspector]
	public float lastActionTime = 0f;
	/// <summary>
	/// Update searches for hints once one second has passed after this time. A reshuffle pushes it
	/// 100 s ahead, so no search runs until a reposition resets it.
	/// </summary>
	[HideInInspector]
	public float lastActionCheckTime = 0f;
	/// <summary>
	/// Allows the hint to show once. Showing the hint clears it.
	/// </summary>
	[HideInInspector]
	public bool hintAllowed = false;
	/// <summary>
	/// Idle seconds before hinted jewels start their animation.
	/// </summary>
	private float hintDeltaTime = 6.0f;
	/// <summary>
	/// Row that RepositionJewelsIE last processed. The sentinel 99999 forces a frame wait before
	/// the first row.
	/// </summary>
	private int lastLineMoved = 0;
	/// <summary>
	/// True while RepositionJewelsIE runs. New refill requests wait while it is set, and Update
	/// skips hint searches.
	/// </summary>
	public bool inReposition = false;
	
	#endregion
	
	//  amulets
	[HideInInspector]
	public float amuletsGlowLastTime = 0f;
	/// <summary>
	/// Seconds between amulet key animations in Update.
	/// </summary>
	private float amuletsGlowDelta = 15f;
	
	/// <summary>
	/// Lazy singleton. If no instance exists, including one Unity reports as destroyed, it creates
	/// a new GameObject with this component and registers it on GameController.
	/// </summary>
	public static JewelsController Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject container = new GameObject();
				instance = container.AddComponent<JewelsController>();
				container.name = "JewelsController";
				GameController.Instance.jewelsController = container;
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Reset hint and amulet timers, clear lockers, build a new map, and apply the tutorial layout
	/// if one is given. The map is sanitized before ShowLevelMap starts building views.
	/// </summary>
	public void Init(string levelLayout, string levelLayoutTutor = "")
	{
		amuletsGlowLastTime = Time.realtimeSinceStartup;
		
		lockers = new List<string>();
		hintJewelIds = null;
		
		lastActionTime = Time.realtimeSinceStartup;
		lastActionCheckTime = Time.realtimeSinceStartup;
		hintAllowed = false;
		
		this.levelMap = new LevelMap();
		
		this.levelMap.Init(levelLayout);
		
		if (!string.IsNullOrEmpty(levelLayoutTutor))
		{
			this.levelMap.InitTutor(levelLayoutTutor);
		}
		
		// The left operand runs first, so SanitizeMapForMatches is called even on the pass where i
		// reaches 10. It stops at the first false result or after 11 calls. For example, three
		// true results followed by one false make four calls.
		for(int i=0;Instance.levelMap.SanitizeMapForMatches() && (i < 10);i++)  
		{}
		
		// The tutorial layout is applied again after sanitizing, so what it sets is written last.
		if (!string.IsNullOrEmpty(levelLayoutTutor))
		{
			this.levelMap.InitTutor(levelLayoutTutor);
		}
		
		StartCoroutine(ShowLevelMap());
	}
	
	#region собственно Джевелы
	
	// смогу я перетягивать джевел?
	public bool IsJewelDraggable(Jewel jewel)
	{
		// Starts true. Any lock, ice or block makes it false. A null jewel is logged and refused.
		bool answer = true;
		if (jewel == null)
		{
			UDebug.LogError("jewel is null");
			return false; // считаем что нельзя, тк джева нет
		}
		
		if (jewel.locks > 0)
			answer = false;
		
		if (jewel.frozen)
			answer = false;
		
		if (jewel.blocked)
			answer = false;
		
		return answer;
	}
	
	/// <summary>
	/// Only animates the jewel view to the target field in 0.2 s. Map ids are untouched. If either
	/// lookup fails, it logs and does nothing.
	/// </summary>
	public void SwapJewelWithAnim(int jewelId, int toFieldId)
	{
		Jewel jewel = levelMap.GetJewelById(jewelId);
		Field field = levelMap.GetFieldById(toFieldId);
		if ((jewel != null) && (field != null))
		{
			jewel.jManager.AnimateTo(field.fManager.tr.localPosition, 0.2f);
		}
		else
		{
			UDebug.LogError("Error! j = [" + jewel + "] | f = [" + field + "]");
		}
	}
	
	/// <summary>
	/// Swaps two jewels in map data only, with no animation. Both old ids are read before any
	/// write. For example, with jewel 5 on field 10 and jewel 7 on field 11, ApplyJewelDrop(5, 11)
	/// gives field 11 jewel 5 and field 10 jewel 7, and both fieldIds follow.
	/// </summary>
	public void ApplyJewelDrop(int jewelId, int toFieldId)
	{
		Jewel jewel = levelMap.GetJewelById(jewelId);
		Field toField = levelMap.GetFieldById(toFieldId);
		
		int oldToJewelId = toField.JewelId();
		int oldFromFieldId = jewel.fieldId;
		
		toField.SetJewelId(jewelId);
		jewel.fieldId = toFieldId;
		
		Jewel oldToJewel = levelMap.GetJewelById(oldToJewelId);
		Field oldFromField = levelMap.GetFieldById(oldFromFieldId);
		
		oldToJewel.fieldId = oldFromFieldId;
		oldFromField.SetJewelId(oldToJewelId);
	}
	
	/// <summary>
	/// Writes the target field's current id back to it and writes jewelId into the field that the
	/// jewel's fieldId names. No Jewel.fieldId is changed and nothing is animated.
	/// </summary>
	public void ResetJewelDrop(int jewelId, int toFieldId)
	{
		Jewel jewel = levelMap.GetJewelById(jewelId);
		Field toField = levelMap.GetFieldById(toFieldId);
		
		int oldJewelId = toField.JewelId();
		int oldFromFieldId = jewel.fieldId;
		
		// smart swap fields :) 
		toField.SetJewelId(oldJewelId);
		
		Jewel oldToJewel = levelMap.GetJewelById(oldJewelId);
		Field oldFromField = levelMap.GetFieldById(oldFromFieldId);
		
		oldFromField.SetJewelId(jewelId);
	}
	
	/// <summary>
	/// Moves one jewel id from fromField to toField and then moves its view. The map is updated
	/// even when no jewel has that id.
	/// </summary>
	public void MoveFieldToField(Field fromField, Field toField) // двигается
	{
		int movingJewelId = fromField.JewelId();
		fromField.SetJewelId(-1);  
		toField.SetJewelId(movingJewelId);
		
		Jewel jewel = levelMap.GetJewelById(movingJewelId);
		if (jewel != null)
		{
			jewel.fieldId = toField.id;
			
			try
			{
				Vector3 pos = jewel.jManager.tr.localPosition;
				// Fields sit at y = -row * fieldSize, so adding fieldSize starts the view one row
				// above the target before the 0.2 s fall. An exception while touching the view is
				// only logged, after the map change is already made.
				pos.y = toField.fManager.tr.localPosition.y + GameLevelController.Instance.fieldSize;
				jewel.jManager.tr.localPosition = pos;
				jewel.jManager.AnimateTo(toField.fManager.tr.localPosition, 0.2f);
			}
			catch (Exception e)
			{
				UDebug.Log("Problem with accessing to jewel");
			}
		}
	}
	
	/// <summary>
	/// Removes only the dictionary entry. Any field still holding this id is left as it is.
	/// </summary>
	public void RemoveFromJewels(int id)
	{
		if( levelMap.jewels.ContainsKey(id) )
			levelMap.jewels.Remove(id);
	}
	
	/// <summary>
	/// Takes a jewel view from the pool, parents it to the play area and resets its scale to one.
	/// The caller sets position and id.
	/// </summary>
	public JewelManager CreateJewel()
	{
		JewelManager manager = ObjectPoolExtensions.Spawn(GameLevelController.Instance.playArea.jewelPrefab);
		manager.tr.parent = GameLevelController.Instance.playArea.transform;
		manager.tr.localScale = Vector3.one;
		return manager;
	}
	
	/// <summary>
	/// Creates a jewel and registers it in levelMap.jewels before the manager's Init runs. The
	/// caller must write field.id into fieldId.
	/// </summary>
	public Jewel AddNewJewel(int x, int y) 
	{
		int jewelId = lastIdAdded + 1;
		lastIdAdded = jewelId;
		
		Jewel jewel = Jewel.InitStandartJewel(); 
		jewel.isNew = true;
		
		jewel.jManager = CreateJewel();
		// Grid (x, y) maps to (x * fieldSize, -y * fieldSize). z -1 puts jewels in front of field
		// views at z 0. TopMoveJewelToField passes y = -1, which places the jewel at +fieldSize,
		// one row above row 0.
		jewel.jManager.tr.localPosition = new Vector3(x * GameLevelController.Instance.fieldSize, -y * GameLevelController.Instance.fieldSize, -1);
		jewel.jManager.jewelId = jewelId;
		jewel.jManager.gameObject.name = "Jewel" + jewelId.ToString();
		
		levelMap.jewels.Add(jewelId, jewel);
		jewel.jManager.Init();
		
		return jewel;
	}
	
	/// <summary>
	/// The three converters share one shape. An existing bomb explodes first. A fiery jewel is
	/// killed and not converted. Otherwise locks and ice are cleared before the new kind is set.
	/// Here isNew is set, which keeps bomb passes from hitting the jewel.
	/// </summary>
	public void ConvertJewelToBomb(Jewel jewel, List<Field> doNotAffectField = null)
	{
		if (jewel.bomb)
			Instance.DoBombOnJewels(jewel, doNotAffectField);
		
		if (jewel.fiery)
		{
			jewel.jManager.Kill(doNotAffectField);
			return;
		}
		
		jewel.locks = 0;
		jewel.frozen = false;
		jewel.fiery = false;
		jewel.bomb = true;
		jewel.isNew = true;
		
		jewel.jManager.UpdateView();
	}
	
	public void ConvertJewelToColorbox(Jewel jewel, List<Field> doNotAffectField = null)
	{
		if (jewel.bomb)
			Instance.DoBombOnJewels(jewel, doNotAffectField);
		
		if (jewel.fiery)
		{
			jewel.jManager.Kill(doNotAffectField);
			return;
		}
		
		jewel.locks = 0;
		jewel.frozen = false;
		jewel.bomb = false;
		// Fiery needs no reset here, because fiery jewels already returned above. This converter
		// does not set isNew.
		jewel.jewelType = JewelTypes.colorbox; 
		jewel.visualType = 1;
		
		jewel.jManager.UpdateView();
	}
	
	/// <summary>
	/// Converting a jewel that is already fiery kills it instead.
	/// </summary>
	public void ConvertJewelToFiery(Jewel jewel, List<Field> doNotAffectField = null)
	{
		if (jewel.bomb)
			Instance.DoBombOnJewels(jewel, doNotAffectField);
		
		if (jewel.fiery)
		{
			jewel.jManager.Kill(doNotAffectField);
			return;
		}
		
		jewel.locks = 0;
		jewel.frozen = false;
		jewel.bomb = false;
		jewel.fiery = true;
		
		jewel.jManager.UpdateView();
	}
	
	/// <summary>
	/// Clears the neighbours that GetAllowedNeigborsBomb returns, then clears the bomb's own field.
	/// Fields in doNotAffectField are skipped, both as neighbours and as the bomb's own field.
	/// </summary>
	public void DoBombOnJewels(Jewel jewel, List<Field> doNotAffectField = null)
	{
		Field jewelField = levelMap.GetFieldById(jewel.fieldId);
		
		if (jewelField != null)
		{
			List<int> neighbors = levelMap.GetAllowedNeigborsBomb(jewelField);
			
			if (neighbors.Count > 0)
			{
				for (int i=0;i<neighbors.Count;i++)
				{
					Field neighborField = levelMap.GetFieldById(neighbors[i]);
					if (neighborField != null && doNotAffectField != null 
						&& doNotAffectField.Contains(neighborField))
					{
						continue; // не задевать поля из списка!
					}
					
					Jewel neighbor = levelMap.GetJewelByFieldId(neighbors[i]);
					// Only plain jewels with a view that are neither new nor used are hit. If
					// JewelLayerKill returns true, the jewel keeps its field.
					if ((neighbor != null) && (neighbor.jewelType == JewelTypes.none) && (neighbor.jManager != null) && !neighbor.isNew && !neighbor.isUsed)
					{
						if (!levelMap.JewelLayerKill(neighbor))
						{
							// isNew and isUsed are checked again after JewelLayerKill has run.
							if (!neighbor.isNew && !neighbor.isUsed)
							{
								// levelMap.fields is indexed directly by field id here.
								// ShowLevelMap gives each field view its index as fieldId.
								levelMap.fields[neighbors[i]].SetJewelId(-1);
								neighbor.jManager.KillByBomb();
							}
						}
					}
				}
			}
		}
		
		if (doNotAffectField != null)
		{
			Field bombField = levelMap.GetFieldById(jewel.fieldId);
			if (bombField != null && doNotAffectField.Contains(bombField))
			{
				return; // не задевать поля из списка!
			}
		}
		
		// Only the bomb's field entry is cleared. This method does not kill the bomb's view.
		levelMap.fields[jewel.fieldId].SetJewelId(-1);
	}
	
	/// <summary>
	/// Hits every jewel on the same row and column as the centre, out to any distance. Protected
	/// fields are left out.
	/// </summary>
	public void DoStarBombOnJewels(int fieldId, List<Field> doNotAffectFields = null)
	{
		Field centerField = levelMap.GetFieldById(fieldId);
		int curX = centerField.x;
		int curY = centerField.y;
		
		List<int> allNeighborsToKill = new List<int>();
		
		int deltaCoord = 1;
		bool anyHasTile = false;
		int attemptsCount = 0;
		
		do
		{
			anyHasTile = false;
			
			// Each ray moves one step per pass. Missing or empty fields are passed over, so a ray
			// does not stop at a gap.
			Field candidate = levelMap.GetFieldByCoordinates(curX + deltaCoord, curY);
			if (candidate != null && candidate.JewelId() > -1)
			{
				if ((doNotAffectFields == null) || !doNotAffectFields.Contains(candidate)) // ингибиторы не трогаем
				{
					allNeighborsToKill.Add(candidate.id);
					anyHasTile = true;
				}
			}
			
			candidate = levelMap.GetFieldByCoordinates(curX - deltaCoord, curY);
			if (candidate != null && candidate.JewelId() > -1)
			{
				if ((doNotAffectFields == null) || !doNotAffectFields.Contains(candidate)) // ингибиторы не трогаем
				{
					allNeighborsToKill.Add(candidate.id);
					anyHasTile = true;
				}
			}
			
			candidate = levelMap.GetFieldByCoordinates(curX, curY - deltaCoord);
			if (candidate != null && candidate.JewelId() > -1)
			{
				if ((doNotAffectFields == null) || !doNotAffectFields.Contains(candidate)) // ингибиторы не трогаем
				{
					allNeighborsToKill.Add(candidate.id);
					anyHasTile = true;
				}
			}
			
			candidate = levelMap.GetFieldByCoordinates(curX, curY + deltaCoord);
			if (candidate != null && candidate.JewelId() > -1)
			{
				if ((doNotAffectFields == null) || !doNotAffectFields.Contains(candidate)) // ингибиторы не трогаем
				{
					allNeighborsToKill.Add(candidate.id);
					anyHasTile = true;
				}
			}
			
			deltaCoord++;
			
			// A pass counts toward the end only when the distance exceeds both map sides and no
			// jewel was found. Two such passes end the loop. On an 8 x 9 map, scanning distance 9
			// makes deltaCoord 10 (first count), and distance 10 makes the second count.
			if ((deltaCoord > levelMap.mapWidth) && (deltaCoord > levelMap.mapHeight) && !anyHasTile)
			{
				++attemptsCount;
			}
		}
		while (attemptsCount < 2);
		
		// The "startbomb" token holds refills until KillJewelsWithDelay has killed every target.
		if (allNeighborsToKill.Count > 0)
		{
			lockers.Add("startbomb");
			StartCoroutine(KillJewelsWithDelay(allNeighborsToKill));
		}
	}
	
	/// <summary>
	/// Works in two phases. First it detaches every target from the map: the field is cleared, the
	/// jewel is removed from jewels, its manager gets TempJewel and jewel id -1. Then it kills the
	/// views one by one.
	/// </summary>
	private IEnumerator KillJewelsWithDelay(List<int> neighbors)
	{
		// не убиваем тут — не будем заморачиваться на дубликатах имён, будем делать это с задержкой
		List<Jewel> toKill = new List<Jewel>();
		
		for (int i=0;i<neighbors.Count;i++)
		{
			Jewel jewel =  levelMap.GetJewelByFieldId(neighbors[i]);
			if ((jewel != null) && (jewel.jewelType == JewelTypes.none) && (jewel.jManager != null) && !jewel.isNew)
			{
				// опля — просто убили
				if (!levelMap.JewelLayerKill(jewel))
				{
					if (!jewel.isNew)
					{
							levelMap.fields[neighbors[i]].SetJewelId(-1);
							
							Instance.RemoveFromJewels(jewel.jManager.jewelId);
							jewel.jManager.TempJewel = jewel;
							jewel.jManager.jewelId = -1;
							
							toKill.Add(jewel);
					}
				}
			}
		}
		
		// Each branch below yields exactly once, so every entry in toKill gets one end-of-frame
		// wait. For example, eight entries take eight frames.
		int counter = 0;
		for(int k=0;k<toKill.Count;k++)
		{
			Jewel jewel = toKill[k];
			
			if ((jewel != null) && (jewel.jewelType == JewelTypes.none) && (jewel.jManager != null))
			{
				if (!jewel.isNew)
				{
					jewel.jManager.KillByBomb();
				}
			}
			
			counter++;
			
			if (counter == 1)
				yield return new WaitForEndOfFrame();
			
			if (counter == 2)
				yield return new WaitForEndOfFrame();
			
			if (counter == 3)
				yield return new WaitForEndOfFrame();
			
			if (counter >= 4)
			{
				yield return new WaitForEndOfFrame();
				counter = 0;
			}
		}
		
		// Removing the token lets a pending refill request go ahead.
		lockers.Remove("startbomb");
	}
	
	/// <summary>
	/// Kills every plain jewel whose colour matches the swap partner of a colorbox.
	/// </summary>
	public void DoColorbox(Jewel jewel, Jewel jColorBox)
	{
		// The colour comes from the first argument if it is plain, otherwise from the second. If
		// neither is plain (two colorboxes), it stays -1, and only jewels with visualType -1 would
		// match.
		int color = -1;
		
		if ((jewel != null) && (jewel.jewelType == JewelTypes.none))
		{
			color = jewel.visualType;
		}
		
		if (color == -1)
		{ // st не определился — проверим другого
			if ((jColorBox != null) && (jColorBox.jewelType == JewelTypes.none))
			{
				color = jColorBox.visualType;
			}
		}
		
		// Each colorbox involved is detached from its field and killed before the colour sweep
		// starts.
		if ((jewel != null) && (jewel.jewelType == JewelTypes.colorbox))
		{
			levelMap.fields[jewel.fieldId].SetJewelId(-1);
			jewel.jManager.TempJewel = jewel; 
			jewel.jManager.Kill();
		}
		
		if ((jColorBox != null) && (jColorBox.jewelType == JewelTypes.colorbox))
		{
			levelMap.fields[jColorBox.fieldId].SetJewelId(-1);
			jColorBox.jManager.TempJewel = jColorBox; 
			jColorBox.jManager.Kill();
		}
		
		StartCoroutine(KillByColor(color));
	}
	
	/// <summary>
	/// Waits until the player could swap, then takes that right away for the whole volley. The
	/// selection loop ends once enough distinct plain-jewel fields are found; the count is capped at
	/// the plain jewels on the board. The finishing weapon uses the remaining moves as its count.
	/// </summary>
	public IEnumerator WeaponKillJewels(bool doRepositionAfter, bool finishWeapon)
	{
		// The counter covers only the time spent waiting for the board.
		weaponsWaiting++;
		while(!Instance.allowPlayerSwap)
		{
			yield return new WaitForEndOfFrame();
		}
		weaponsWaiting--;
		
		// Swaps stay off for the whole volley.
		Instance.allowPlayerSwap = false;
		
		int totalJewelsToKill = levelMap.fieldsForWeapon;
		if (finishWeapon)
		{
			totalJewelsToKill = GameLevelController.Instance.movesLeft;
			GameLevelController.Instance.movesLeftForStats = GameLevelController.Instance.movesLeft;
		}
		
		// The cap stops the selection loop from running forever when fewer plain jewels exist than
		// requested. For example, 7 moves left with 5 plain jewels on the board gives 5.
		totalJewelsToKill = Math.Min(totalJewelsToKill, levelMap.fields.FindAll(field => field.exists && levelMap.GetJewelById(field.JewelId(), true) != null && levelMap.GetJewelById(field.JewelId(), true).jewelType == JewelTypes.none).Count);
		List<int> selectedFields = new List<int>();
		while(selectedFields.Count < totalJewelsToKill)
		{
			// Random.Range with int bounds excludes the maximum, so any index in the fields list
			// can be picked. A field that is already chosen is skipped, and the loop runs within a
			// single frame.
			Field field = levelMap.GetFieldById(UnityEngine.Random.Range(0, levelMap.fields.Count));
			if (field != null && field.exists && (field.JewelId() > -1))
			{
				Jewel jewel = levelMap.GetJewelById(field.JewelId());
				if ((jewel != null) && (jewel.jewelType == JewelTypes.none))
				{
					if (!selectedFields.Contains(field.id))
						selectedFields.Add(field.id);
				}
			}
		}
		
		yield return new WaitForEndOfFrame();
		
		// One projectile per frame. Only the last one carries the reposition request.
		for(int i=0;i<totalJewelsToKill;i++)
		{
			yield return new WaitForEndOfFrame();
			
			if (i == totalJewelsToKill - 1 && doRepositionAfter != false)
			{
				KillJewelOnFieldByWeapon(selectedFields[i], finishWeapon, true);
			}else{
				KillJewelOnFieldByWeapon(selectedFields[i], finishWeapon);
			}
			
			// Cleared again after each throw, because a reposition that settles between throws
			// sets it back to true.
			Instance.allowPlayerSwap = false;
		}
		
		if (finishWeapon)
		{
			// Waits 2 s for the finishing projectiles to land, then sets the moves counter to
			// zero.
			yield return new WaitForSeconds(0.5f + 1.5f);
			GameLevelController.Instance.movesCounter.SetCounter(0);
		}
		
		// Nothing thrown, so no projectile asks for the refill that hands the board back.
		if (totalJewelsToKill == 0)
			WaitAndRepositionJewels(0f);
	}
	
	/// <summary>
	/// Launches one projectile at a field. The refill stays held until it lands.
	/// </summary>
	private void KillJewelOnFieldByWeapon(int fieldId, bool finishWeapon, bool doRepositionAfter = false)
	{
		// выпустим эффект 
		WeaponBombManager projectile = ObjectPoolExtensions.Spawn(GameLevelController.Instance.playArea.weaponBombPrefab);
		// Configured while inactive and switched on only after its fields and the locker are set.
		NGUITools.SetActive(projectile.gameObject, false);
		projectile.transform.parent = GameLevelController.Instance.playArea.transform;
		projectile.transform.localPosition = GameLevelController.Instance.playArea.areaCenter;
		projectile.transform.localScale = Vector3.one * 0.4f;
		projectile.toFieldId = fieldId;
		
		projectile.finishWeapon = finishWeapon;
		
		projectile.doRepositionAfter = doRepositionAfter;
		// One token per projectile, so a refill waits until every projectile in the volley has
		// landed.
		lockers.Add("weapon");
		
		NGUITools.SetActive(projectile.gameObject, true);
		
		Vector3 toPos = levelMap.GetFieldById(fieldId).fManager.tr.localPosition;
		
		Hashtable args = new Hashtable();
		args.Add("position", toPos);
		args.Add("islocal", true);
		// iTween moves the projectile at a fixed speed rather than over a fixed time, so flight
		// time grows with distance from areaCenter.
		args.Add("speed", 300);
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("oncomplete", "WeaponBombAnimFinished");
		args.Add("oncompletetarget", this.gameObject);
		// On arrival, iTween calls WeaponBombAnimFinished on this controller's object and passes
		// the projectile.
		args.Add("oncompleteparams", projectile);
		
		iTween.MoveTo(projectile.gameObject, args);
	}
	
	/// <summary>
	/// Lands a projectile. It returns the projectile, drops its token and kills the jewel that is
	/// now on the target field.
	/// </summary>
	private void WeaponBombAnimFinished(WeaponBombManager projectile)
	{
		// анимация бомбы оружия закончилась
		projectile.Kill();
		lockers.Remove("weapon");
		
		int toFieldId = projectile.toFieldId;
		Jewel jewel = levelMap.GetJewelByFieldId(toFieldId);
		
		if (jewel != null && jewel.jManager != null)
		{
			// The finishing weapon removes one move from the display and kills the jewel outright,
			// without JewelLayerKill. An ordinary shot first lets JewelLayerKill take a layer.
			if (projectile.finishWeapon)
			{
				GameLevelController.Instance.movesCounter.MinusMoveVisual();
				
				jewel.jManager.KillByFinishWeapon();
				
				Field field = levelMap.GetFieldById(toFieldId);
				if (field != null)
					field.SetJewelId(-1);
			}else{
				if (!levelMap.JewelLayerKill(jewel))
				{
					jewel.jManager.KillByBomb();
					
					Field field = levelMap.GetFieldById(toFieldId);
					if (field != null)
						field.SetJewelId(-1);
				}
			}
		}
		
		// This request still passes the lockers gate, so it waits for projectiles still in flight.
		if (projectile.doRepositionAfter)
		{
			WaitAndRepositionJewels(0f);
		}
	}
	
	/// <summary>
	/// Walks the fields in list order and waits 0.08 s after each matching plain jewel, including
	/// jewels that only lost a layer. For example, six matches take about 0.48 s before the refill
	/// request.
	/// </summary>
	private IEnumerator KillByColor(int color)
	{
		for (int i=0;i<levelMap.fields.Count;i++)
		{
			if (levelMap.fields[i].JewelId() < 0)
				continue;
			
			Jewel jewel = levelMap.GetJewelById(levelMap.fields[i].JewelId());
			if ((jewel != null) && (jewel.jewelType == JewelTypes.none) && (jewel.visualType == color) && (jewel.jManager != null))
			{
				if (!levelMap.JewelLayerKill(jewel, "bycolorbox"))
				{
					jewel.jManager.KillByColorBox();
					
					levelMap.fields[jewel.fieldId].SetJewelId(-1);
				}
				yield return new WaitForSeconds(.08f);
			}
		}
		
		Instance.WaitAndRepositionJewels();
	}
	#endregion
	//
	public void WaitAndRepositionJewels() // договоримся, что все запросы на небольшой срок будут только отсюда
	{
		// Parameterless entry point for Invoke by name. Every retry comes through here, so a
		// deferred request runs with delay 0.
		WaitAndRepositionJewels(0f);
	}
	
	public void WaitAndRepositionJewels(float delay) // договоримся, что все запросы на небольшой срок будут только отсюда
	{
		// Every deferred call schedules its own retry, so several requests can wait at once. Each
		// one that gets through later starts its own pass.
		if (inReposition)
		{
			Invoke("WaitAndRepositionJewels", .05f);
			return;
		}
		
		if (lockers.Count > 0)
		{
			Invoke("WaitAndRepositionJewels", .05f);
			return;
		}
		
		// Set before the coroutine starts, so a second request in the same frame is deferred.
		inReposition = true;
		
		RepositionJewels(delay);
	}
	
	private void RepositionJewels(float delay) 
	{
		StartCoroutine(RepositionJewelsIE(delay));
	}
	
	private IEnumerator RepositionJewelsIE(float delay) // таким образом переместим одновременно кучу камней
	{ 
		// Even with no delay, it waits one frame so that effects from this frame are finished.
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}else{
			yield return new WaitForEndOfFrame();
		}
		
		// Rows are filled from the bottom up. A jewel pulled down leaves its source field empty,
		// and that field is filled when its higher row is reached.
		lastLineMoved = 99999;
		
		// двигаем снизу вверх; берем поля, проверим наличие камней, и если надо – двигаем сверху вниз.
		for(int y=levelMap.mapHeight-1;y>=0;y--)
		{
			for(int x=levelMap.mapWidth-1;x>=0;x--)
			{
				// Runs once per row, at the first column. Moving to row 1 waits 2 frames and to
				// row 0 waits 4, while every other row waits 1.
				if (lastLineMoved != y)
				{
					yield return new WaitForEndOfFrame();
					if (lastLineMoved < 3)
					{
						yield return new WaitForEndOfFrame();
					}
					if (lastLineMoved < 2)
					{
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
					}
					
					lastLineMoved = y;
				}
				
				// Only fields that exist, are empty and are not blocked are filled.
				Field fCurrent = levelMap.GetFieldByCoordinates(x, y);
				if ((fCurrent != null) && fCurrent.exists && (fCurrent.JewelId() < 0) && !fCurrent.blocked)
				{
					// пустой и не блокированный: перемещаем сверху.
					TopMoveJewelToField(fCurrent);
				}
			}
		}
		
		levelMap.ResetJewelsList(); //чтобы далее можно было спокойно проверять на наличие мэтчей
		
		// Jewel managers are copied into a separate dictionary before Sanitize runs.
		Dictionary<int, JewelManager> listOfManagers = new Dictionary<int, JewelManager>();
		foreach(KeyValuePair<int, JewelManager> pair in levelMap.jewelsManagers) // можно убирать джевелы %)
		{
			listOfManagers.Add(pair.Key, pair.Value);
		}
		
		bool sanitized = false;
		foreach(KeyValuePair<int, JewelManager> pair in listOfManagers)
		{
			if (pair.Value.Sanitize(pair.Key))
				sanitized = true;
		}
		
		// Any Sanitize reporting work starts a fresh pass at once. inReposition stays set and the
		// lockers gate is not checked.
		if (sanitized)
		{
			RepositionJewels(0f);
			yield break;
		}
		
		// Matches found means the board is still settling. After 0.15 s, the flag is cleared and
		// the request goes back through the gate.
		if (Instance.levelMap.CheckMapForMatches())
		{
			yield return new WaitForSeconds(.15f);
			
			inReposition = false;
			Instance.WaitAndRepositionJewels(0f);
			yield break;
		}
		
		// The board is stable: swaps come back, moves and boosters are rechecked, and hint timing
		// restarts.
		inReposition = false;
		Instance.allowPlayerSwap = true;
		GameLevelController.Instance.movesCounter.CheckMovesLeft();
		GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
		lastActionTime = Time.realtimeSinceStartup;
		lastActionCheckTime = Time.realtimeSinceStartup;
		hintAllowed = true;
		Instance.hintJewelIds = null;
	}
	
	// берём ближайший сверху камень и тащим его вниз, если там есть что-то; если сверху конец поля – новый камень
	private void TopMoveJewelToField(Field field)
	{
		// Searches upward from the row above the empty field.
		int x = field.x;
		int y = field.y;
		
		// The loop condition is checked before the decrement, so the last lookup is at row -1.
		// Missing fields are passed over, so jewels fall through holes.
		while (y >= 0)
		{
			--y;
			
			// A blocked field above leaves the empty field empty for this pass.
			Field currentField = levelMap.GetFieldByCoordinates(x, y);
			if ((currentField != null) && currentField.exists && currentField.blocked)
			{
				//ничего не делаем с камнем, он заблокированный и прыгать никуда не будет
				return;
			}
			
			if ((currentField != null) && currentField.exists && (currentField.JewelId() > -1))
			{ 
				Jewel currentJewel = levelMap.GetJewelById(currentField.JewelId());
				// A frozen jewel does not fall, so nothing above it can pass it either.
				if (currentJewel != null && currentJewel.frozen)
					return;
				
				// An id with no jewel or no view is cleared from its field instead of being moved.
				if ((currentJewel == null) || (currentJewel.jManager == null))
				{
					currentField.SetJewelId(-1);
					return;
				}
				
				Instance.MoveFieldToField(currentField, field);
				return;
			}
		}
		
		// если же мы ни чего не нашли, создаём камень и двигаем его сюда
		Jewel newJewel = Instance.AddNewJewel(field.x, -1);
		field.SetJewelId(newJewel.jManager.jewelId);
		newJewel.fieldId = field.id;
		
		newJewel.jManager.AnimateTo(field.fManager.tr.localPosition, .2f);
	}
	
	/// <summary>
	/// Builds the level's views in small batches. It waits for the background, then either starts
	/// play directly or first flies the preset boosters onto their jewels.
	/// </summary>
	private IEnumerator ShowLevelMap()
	{
		UDebug.Log("");
		//фиксируем позицию здесь, чтобы она была готова к анимации
		yield return new WaitForEndOfFrame();
		
		GameLevelController.Instance.playArea.FixPosition();
		
		if (GameLevelController.Instance.movesCounter != null)
		{
			GameLevelController.Instance.movesCounter.Init();
		}
		
		yield return new WaitForEndOfFrame();
		UDebug.Log("this.levelMap.fields.Count = " + levelMap.fields.Count);
		
		// Shared by both loops and not reset between them. It yields after every 21 created views.
		int counter = 0;
		for (int i = 0; i < levelMap.fields.Count; i++)
		{
			if (levelMap.fields[i].exists) // не выводим там, где поля не существует
			{ 
				// Field views are instantiated, not pooled, and only for fields that exist.
				FieldManager fManager = Instantiate(GameLevelController.Instance.playArea.fieldPrefab) as FieldManager;
				fManager.tr.parent = GameLevelController.Instance.playArea.fieldsHolder;
				fManager.tr.localScale = Vector3.one;
				fManager.tr.localPosition = new Vector3(levelMap.fields[i].x * GameLevelController.Instance.fieldSize, -levelMap.fields[i].y * GameLevelController.Instance.fieldSize, 0);
				
				fManager.fieldId = i;
				levelMap.fields[i].fManager = fManager;
				
				counter ++;
				if (counter > 20)
				{
					counter = 0;
					yield return new WaitForEndOfFrame();
				}
			}
		}
		
		yield return new WaitForEndOfFrame();
		UDebug.Log("2 this.levelMap.fields.Count = " + levelMap.fields.Count);
		
		// If no ice or no locks are found, the matching on-demand booster is turned off.
		bool iceExists = false;
		bool locksExists = false;
		for (int i = 0; i < levelMap.fields.Count; i++)
		{
			// Views are made for every field that holds a jewel id. The jewel data already exists
			// in the map.
			if (levelMap.fields[i].JewelId() >= 0)
			{
				JewelManager jManager = CreateJewel();
				
				jManager.tr.localPosition = new Vector3(levelMap.fields[i].x * GameLevelController.Instance.fieldSize, -levelMap.fields[i].y * GameLevelController.Instance.fieldSize, -1);
				jManager.jewelId = levelMap.fields[i].JewelId();
				jManager.gameObject.name = "Jewel" + jManager.jewelId.ToString();
				
				jManager.Init();
				
				Jewel jewel = Instance.levelMap.GetJewelById(levelMap.fields[i].JewelId());
				if (jewel.frozen)
					iceExists = true;
				if (jewel.locks > 0)
					locksExists = true;
				
				counter ++;
				if (counter > 20)
				{
					counter = 0;
					yield return new WaitForEndOfFrame();
				}
			}
		}
		
		UDebug.Log("3 this.levelMap.fields.Count = " + levelMap.fields.Count);
		
		if (!iceExists)
			GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.breakice, false);
		if (!locksExists)
			GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.unlock, false);
		
		yield return new WaitForEndOfFrame();
		
		// Polls every 0.1 s until the background reports it is ready.
		while(!GameLevelController.Instance.backgroundInited)
		{
			yield return new WaitForSeconds(.1f);
			UDebug.Log("wait for level background | GameLevelController.Instance.backgroundInited = " + GameLevelController.Instance.backgroundInited);
		}
		
		GameLevelController.Instance.playArea.playAreaPanel.enabled = true;
		
		GameLevelController.Instance.tutorialsManager = GameLevelController.Instance.playArea.tutorialsManager;
		
		// toBoostersList maps target jewel ids to booster kinds. With none, play starts after 1 s.
		if (levelMap.toBoostersList.Count == 0)
		{
			yield return new WaitForSeconds(1f);
			
			StartCoroutine(GameLevelController.Instance.Tutorials());
			
			GameLevelController.Instance.inited = true;
			GameLevelController.Instance.touchAllowed = true;
			Instance.allowPlayerSwap = true;
		}else{
			
			yield return new WaitForSeconds(1f);
			
			// Each entry spawns a view-only jewel with id -1 and flies it onto its target.
			foreach(KeyValuePair<int, JewelTypes> pair in levelMap.toBoostersList)
			{
				Jewel targetJewel = levelMap.GetJewelById(pair.Key);
				
				Vector3 startPosition = Vector3.zero;
				
				Jewel flyingJewel = Jewel.InitStandartJewel();
				
				if (pair.Value == JewelTypes.colorbox)
				{
					Invoke("AddBoosterSound", 1f);
					
					// Colorboxes start from the lower left and bombs from the upper left. Screen
					// sizes are converted with pixelSize.
					startPosition = new Vector3(-Screen.width * .5f * GameController.Instance.pixelSize, -Screen.height * .8f * GameController.Instance.pixelSize, 0);
					
					flyingJewel.jewelType = JewelTypes.colorbox;
				}
				
				if (pair.Value == JewelTypes.none)
				{
					startPosition = new Vector3(-Screen.width * .5f * GameController.Instance.pixelSize, Screen.height * .3f * GameController.Instance.pixelSize, 0);
					
					flyingJewel.bomb = true;
					flyingJewel.visualType = targetJewel.visualType;
				}
				
				flyingJewel.jManager = CreateJewel(); 
				flyingJewel.jManager.jewelId = -1;
				
				flyingJewel.jManager.tr.localPosition = startPosition;
				flyingJewel.jManager.Init(flyingJewel, 5000);
				
				Hashtable args = new Hashtable();
				args.Add("position", targetJewel.jManager.tr.localPosition);
				args.Add("islocal", true);
				args.Add("easetype", iTween.EaseType.linear);
				// Each flight lasts 1.1 s after a 1.8 s delay. BoosterCreationFinish is called on
				// the flying jewel's object with the target id.
				args.Add("time", 1.1f);
				args.Add("delay", 1.8f);
				args.Add("oncomplete", "BoosterCreationFinish");
				args.Add("oncompletetarget", flyingJewel.jManager.gameObject);
				args.Add("oncompleteparams", pair.Key);
				
				iTween.MoveTo(flyingJewel.jManager.gameObject, args);
			}
			
			yield return new WaitForSeconds(1f);
			
			// levelId 8 or 26 waits one more second before play starts.
			if ((GameLevelController.Instance.levelId == 8) || (GameLevelController.Instance.levelId == 26))
			{
				yield return new WaitForSeconds(1f);
			}
			
			StartCoroutine(GameLevelController.Instance.Tutorials());
			
			GameLevelController.Instance.inited = true;
			GameLevelController.Instance.touchAllowed = true;
			Instance.allowPlayerSwap = true;
			hintAllowed = true;
		}
		
		DialogsController.Instance.HideLoadingSmooth();
	}
	
	/// <summary>
	/// Scheduled by name from ShowLevelMap, one second after each colorbox flight is launched.
	/// </summary>
	public void AddBoosterSound()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_add_boosters);
	}
	
	/// <summary>
	/// Marks the jewels a booster can act on. swap animates every jewel. An amulet selection
	/// animates amulets. A plain selection animates frozen jewels for breakice, locked ones for
	/// unlock, and every plain jewel for bomb. All other jewels get DisableFromBoosterVisual.
	/// </summary>
	public void MaskTheGameField(JewelTypes selectType, Boosters booster)
	{
		foreach(KeyValuePair<int, Jewel> pair in levelMap.jewels)
		{
			if (pair.Value.jManager != null)
			{
				if (booster == Boosters.swap)
				{
					pair.Value.jManager.StartHintBoosterAnimation();
				}else{
					if (selectType == JewelTypes.amulet && pair.Value.jewelType == selectType)
					{
						pair.Value.jManager.StartHintBoosterAnimation();
					}else{
						if ((selectType == JewelTypes.none) && (pair.Value.jewelType == selectType))
						{
							if (booster == Boosters.breakice && pair.Value.frozen)
							{
								pair.Value.jManager.StartHintBoosterAnimation();
							}else{
								if (booster == Boosters.unlock && pair.Value.locks > 0)
								{
									pair.Value.jManager.StartHintBoosterAnimation();
								}else{
									if (booster == Boosters.bomb)
									{
										pair.Value.jManager.StartHintBoosterAnimation();
									}else{
										pair.Value.jManager.DisableFromBoosterVisual();
									}
								}
							}
						}else{
							pair.Value.jManager.DisableFromBoosterVisual();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Mirrors MaskTheGameField branch for branch. It must get the same arguments, so that each
	/// jewel gets the call matching the one it received.
	/// </summary>
	public void UnMaskTheGameField(JewelTypes selectType, Boosters booster)
	{
		foreach(KeyValuePair<int, Jewel> pair in levelMap.jewels)
		{
			if (pair.Value.jManager != null)
			{
				if (booster == Boosters.swap)
				{
					pair.Value.jManager.StopHintBoosterAnimation();
				}else{
					if (selectType == JewelTypes.amulet && pair.Value.jewelType == selectType)
					{
						pair.Value.jManager.StopHintBoosterAnimation();
					}else{
						if ((selectType == JewelTypes.none) && (pair.Value.jewelType == selectType))
						{
							if (booster == Boosters.breakice && pair.Value.frozen)
							{
								pair.Value.jManager.StopHintBoosterAnimation();
							}else{
								if (booster == Boosters.unlock && pair.Value.locks > 0)
								{
									pair.Value.jManager.StopHintBoosterAnimation();
								}else{
									if (booster == Boosters.bomb)
									{
										pair.Value.jManager.StopHintBoosterAnimation();
									}else{
										pair.Value.jManager.EnableFromBoosterVisual();
									}
								}
							}
						}else{
							pair.Value.jManager.EnableFromBoosterVisual();
						}
					}
				}
			}
		}
	}
	
	#region actions hint
	
	/// <summary>
	/// Rearranges plain, unlocked, unfrozen, non-fiery, non-bomb jewels when CheckMapForHints finds
	/// nothing.
	/// </summary>
	private void DoReshuffle()
	{
		// do game stopping shuffling
		Instance.allowPlayerSwap = false;
		
		// shuffle is attached to set_of_possible_to_shuffle_fields
		List<Field> fieldsToShuffle = new List<Field>();
		
		foreach(KeyValuePair<int, Jewel> pair in levelMap.jewels)
		{
			if (pair.Value.jManager != null)
			{
				if ((pair.Value.jewelType == JewelTypes.none) 
					&& (pair.Value.locks == 0) 
					&& !pair.Value.fiery 
					&& !pair.Value.frozen
					&& !pair.Value.bomb)
				{
					fieldsToShuffle.Add(levelMap.GetFieldById(pair.Value.fieldId));
				}
			}
		}
		
		// With fewer than three candidates it does not shuffle and gives swaps back.
		if (fieldsToShuffle.Count < 3)
		{
			Instance.allowPlayerSwap = true;
			return;
		}
		
		fieldsToShuffle.Shuffle();
		
		int firstFieldId = fieldsToShuffle[0].id;
		int firstJewel = fieldsToShuffle[0].JewelId();
		int lastFieldId = -1;
		
		// Rotates jewel ids through the shuffled order: each field takes the next field's jewel.
		// For example, fields A, B, C holding 1, 2, 3 end up with 2, 3 and 1.
		for (int i=0;i < fieldsToShuffle.Count - 1;i++)
		{
			Field toField = fieldsToShuffle[i];
			Field fromField = fieldsToShuffle[i+1];
			
			lastFieldId = fieldsToShuffle[i+1].id;
			
			Instance.MoveFieldToFieldReshuffle(fromField, toField);
		}
		
		// The last field gets the first field's jewel, which is read before the loop.
		Field lastField = levelMap.GetFieldById(lastFieldId);
		lastField.SetJewelId(firstJewel);
		
		Jewel jewel = levelMap.GetJewelById(firstJewel);
		if (jewel != null)
		{
			jewel.fieldId = lastField.id;
			
			try
			{
				jewel.jManager.AnimateTo(lastField.fManager.tr.localPosition, 0.5f);
			}
			catch (Exception e)
			{
				UDebug.Log("Problem with accessing to jewel");
			}
		}
		
		// Animations last up to 0.75 s. The refill request comes after 1 s and then waits 0.15 s
		// more.
		Invoke("FinishResuffle", 1f);
	}
	
	private void FinishResuffle()
	{
		Instance.WaitAndRepositionJewels(0.15f);
	}
	
	/// <summary>
	/// Same move as MoveFieldToField, but the view does not jump first.
	/// </summary>
	private void MoveFieldToFieldReshuffle(Field fromField, Field toField) // двигается
	{
		int movingJewelId = fromField.JewelId();
		fromField.SetJewelId(-1);  
		toField.SetJewelId(movingJewelId);
		
		Jewel jewel = levelMap.GetJewelById(movingJewelId);
		if (jewel != null)
		{
			jewel.fieldId = toField.id;
			
			try
			{
				// A random duration between 0.25 s and 0.75 s makes the shuffled jewels land at
				// different times.
				jewel.jManager.AnimateTo(toField.fManager.tr.localPosition, UnityEngine.Random.Range(0.25f, 0.75f));
			}
			catch (Exception e)
			{
				UDebug.Log("Problem with accessing to jewel");
			}
		}
	}
	
	/// <summary>
	/// Each frame it handles amulet glow and the hint search, and shows the hint.
	/// </summary>
	private void Update () 
	{
		// 1) do hint if can
		// 2) if can't — reshuffle and reset timer
		
		if ((amuletsGlowLastTime + amuletsGlowDelta) <= Time.realtimeSinceStartup)
		{
			// Every 15 s, amulet ids still present as amulets with a view start their key
			// animation.
			amuletsGlowLastTime = Time.realtimeSinceStartup;
			
			if (levelMap.amulets.Count > 0)
			{
				for (int i=0;i<levelMap.amulets.Count;i++)
				{
					if (levelMap.jewels.ContainsKey(levelMap.amulets[i]))
					{
						if (	(levelMap.jewels[levelMap.amulets[i]].jewelType == JewelTypes.amulet) 
						    && (levelMap.jewels[levelMap.amulets[i]].jManager != null)
						    )
						{
							levelMap.jewels[levelMap.amulets[i]].jManager.StartKeyAnimation();
						}
					}
				}
			}
		}
		
		
		
		if (Instance.levelMap == null)
		{
			return;
		}
		
		// A search is skipped during a reposition, and after a search until hintJewelIds is reset.
		if (!inReposition)
		{
			if (hintJewelIds == null)
			{
				// After a settled reposition, the search runs one second later.
				if (lastActionCheckTime + 1f <= Time.realtimeSinceStartup)
				{
					hintJewelIds = Instance.levelMap.CheckMapForHints(); // шляпа, т.к. планируем хинты не дожидаясь окончательного положения камней —  о_О
					
					if (hintJewelIds == null)
					{
						// No possible move: the next search is pushed 100 s ahead, and the
						// reposition after the reshuffle resets it. If DoReshuffle returns early,
						// no search runs during that time.
						lastActionCheckTime = Time.realtimeSinceStartup + 100f;
						lastActionTime = Time.realtimeSinceStartup;
						hintAllowed = false;
						UDebug.LogWarning("DO RESHUFFLE!!!!!!!!!!!!!!!!!!!!!");
						
						// делаем перемешивание при невозможности сделать ход
						DoReshuffle();
					}else{
						// вероятно, начали делать ход — перезаряжаем время до подсказки
						hintAllowed = true;
						// Restarts the 6 s idle period from the moment hints are found.
						lastActionTime = Time.realtimeSinceStartup;
					}
				}
			}
		}
		
		if (hintAllowed && (hintJewelIds != null))
		{
			// Shown once per search. For example, a board settled at t = 10 s is searched at t =
			// 11 s and its hint shows at t = 17 s.
			if (lastActionTime + hintDeltaTime <= Time.realtimeSinceStartup) // 6 секунд — подсказка
			{
				lastActionTime = Time.realtimeSinceStartup;
				hintAllowed = false;
				
				for (int i=0;i<hintJewelIds.Count;i++)
				{
					// Looks up whichever jewel is now on each hinted field, since jewels may have
					// moved after the search.
					Jewel hinted = levelMap.GetJewelById(hintJewelIds[i].JewelId(), true);
					if (hinted != null && hinted.jManager != null)
						hinted.jManager.StartHintAnimation();
				}
			}
		}
	}
	
	#endregion
}
