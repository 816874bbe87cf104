using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelMap
{
	public int currentMatchesStep = 1;

	public int[,] fieldsIds;

	public List<Field> fields;

	public Dictionary<int, Jewel> jewels;

	public Dictionary<int, JewelTypes> toBoostersList;

	private List<Field> fieldsBackup;

	private Dictionary<int, Jewel> jewelsBackup;

	public Dictionary<int, JewelManager> jewelsManagers;

	public int mapWidth;

	public int mapHeight;

	public int activeFields;

	public int fieldsForWeapon;

	public List<int> amulets;

	public LevelMap()
	{
	}

	/// <summary>
	/// Parses the layout text: rows are separated by commas and cells within a row by spaces. Each
	/// parsed cell gets a Field whose id equals its index in fields, and fieldsIds[x, y] maps grid
	/// coordinates back to that id.
	/// </summary>
	public void Init(string map)
	{
		this.fields = new List<Field>();
		this.jewels = new Dictionary<int, Jewel>();
		this.jewelsManagers = new Dictionary<int, JewelManager>();
		this.amulets = new List<int>();
		string[] array = map.Split(new char[]
		{
			','
		});
		if (array == null || array.Length < 1)
		{
			UDebug.LogError("map layout format error! map = " + map);
			return;
		}
		for (int i = 0; i < array.Length; i++)
		{
			string[] array2 = array[i].Trim().Split(new char[]
			{
				' '
			});
			if (array2 == null || array2.Length < 1)
			{
				UDebug.LogError(string.Concat(new object[]
				{
					"map layout format error! mapLines[",
					i,
					"] = ",
					array[i]
				}));
			}
			else
			{
				// The grid size comes from the first row that splits. Every later row must have no
				// more cells than that one, or fieldsIds[j, i] throws IndexOutOfRangeException.
				if (this.fieldsIds == null)
				{
					this.mapWidth = array2.Length;
					this.mapHeight = array.Length;
					this.fieldsIds = new int[this.mapWidth, this.mapHeight];
				}
				for (int j = 0; j < array2.Length; j++)
				{
					Field field = Field.InitField(array2[j]);
					if (field != null)
					{
						this.fields.Add(field);
						// Setting the id from fields.Count - 1 keeps field.id equal to the list
						// index, which GetFieldById and the fields[...] lookups throughout this
						// class rely on.
						this.fieldsIds[j, i] = this.fields.Count - 1;
						field.id = this.fieldsIds[j, i];
						field.x = j;
						field.y = i;
						if (field.JewelId() >= 0)
						{
							// The jewel id returned by the field must already be a key in jewels
							// at this point, or the indexer throws KeyNotFoundException.
							this.jewels[field.JewelId()].fieldId = field.id;
							// activeFields counts only cells that start with a jewel, and
							// fieldsForWeapon below is derived from it.
							this.activeFields++;
							if (this.jewels[field.JewelId()].jewelType == JewelTypes.amulet)
							{
								this.amulets.Add(field.JewelId());
							}
						}
					}
					else
					{
						UDebug.LogError(string.Concat(new object[]
						{
							"map layout format error! symbols[",
							j,
							"] = ",
							array2[j]
						}));
					}
				}
			}
		}
		// Borders and finisher flags are set only after every row is parsed, because both look at
		// cells below and beside the current one.
		for (int k = 0; k < this.fields.Count; k++)
		{
			if (this.fields[k].exists)
			{
				this.InitFieldBorders(k);
				if (this.IsFieldFinisher(k))
				{
					this.fields[k].finisher = true;
				}
			}
		}
		// The booster list is rebuilt on every Init, so picks from an earlier level never carry
		// over.
		this.toBoostersList = new Dictionary<int, JewelTypes>();
		if (GameController.Instance.colorBoxBoost)
		{
			// The flag is cleared before picking so the boost is used up once, even if Init runs
			// again.
			GameController.Instance.colorBoxBoost = false;
			bool flag = false;
			// This repeats until it finds a plain standard jewel with no lock, ice, fire, block or
			// bomb. The board must hold at least one such jewel, or the loop never ends.
			do
			{
				int num = UnityEngine.Random.Range(1, this.jewels.Count + 1);
				if (GameLevelController.Instance.levelId == 8)
				{
					// On this level the pick is pinned to one fixed jewel id instead of a random
					// one.
					num = 60;
				}
				Jewel jewel = this.jewels[num];
				if (jewel.jewelType == JewelTypes.standart && jewel.locks < 1 && !jewel.frozen && !jewel.fiery && !jewel.blocked && !jewel.bomb && !this.toBoostersList.ContainsKey(num))
				{
					this.toBoostersList.Add(num, JewelTypes.colorbox);
					flag = true;
				}
			}
			while (!flag);
		}
		if (GameController.Instance.starBombBoost)
		{
			GameController.Instance.starBombBoost = false;
			int num2 = 0;
			// This counts up to three distinct jewels. The ContainsKey check stops the same jewel
			// from being counted twice, so the board needs at least three eligible jewels.
			do
			{
				int num3 = UnityEngine.Random.Range(0, this.jewels.Count - 1);
				if (GameLevelController.Instance.levelId == 26)
				{
					// On this level the random pick starts from a fixed lower bound instead of
					// zero.
					num3 = UnityEngine.Random.Range(30, this.jewels.Count - 1);
				}
				Jewel jewelById = this.GetJewelById(num3, false);
				if (jewelById != null && jewelById.jewelType == JewelTypes.standart && jewelById.locks < 1 && !jewelById.frozen && !jewelById.fiery && !jewelById.blocked && !jewelById.bomb && !this.toBoostersList.ContainsKey(num3))
				{
					this.toBoostersList.Add(num3, JewelTypes.standart);
					num2++;
				}
			}
			while (num2 < 3);
		}
		// This is ten percent of the active cells, rounded. For example, 57 cells gives 5.7, which
		// rounds to 6. Mathf.RoundToInt rounds halves to even, so 45 cells gives 4.5, which rounds
		// to 4.
		this.fieldsForWeapon = Mathf.RoundToInt((float)this.activeFields / 100f * 10f);
	}

	/// <summary>
	/// This overrides jewel colours from a second layout of the same shape. Only the integers 1 to
	/// 6 are applied; any other symbol leaves that jewel's colour as it is.
	/// </summary>
	public void InitTutor(string map)
	{
		string[] array = map.Split(new char[]
		{
			','
		});
		if (array == null || array.Length < 1)
		{
			UDebug.LogError("map layout format error! map = " + map);
			return;
		}
		for (int i = 0; i < array.Length; i++)
		{
			string[] array2 = array[i].Trim().Split(new char[]
			{
				' '
			});
			if (array2 == null || array2.Length < 1)
			{
				UDebug.LogError(string.Concat(new object[]
				{
					"map layout format error! mapLines[",
					i,
					"] = ",
					array[i]
				}));
			}
			else
			{
				for (int j = 0; j < array2.Length; j++)
				{
					Field fieldByCoordinates = this.GetFieldByCoordinates(j, i);
					if (fieldByCoordinates != null && fieldByCoordinates.JewelId() > -1)
					{
						Jewel jewelById = this.GetJewelById(fieldByCoordinates.JewelId(), false);
						int visualType = -1;
						if (int.TryParse(array2[j], out visualType) && visualType > 0 && visualType < 7)
						{
							jewelById.visualType = visualType;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns null for coordinates off the grid and for holes where exists is false, so callers
	/// can probe neighbours without their own bounds checks.
	/// </summary>
	public Field GetFieldByCoordinates(int x, int y)
	{
		if (x < 0 || y < 0)
		{
			return null;
		}
		if (x > this.mapWidth - 1 || y > this.mapHeight - 1)
		{
			return null;
		}
		int num = this.fieldsIds[x, y];
		if (!this.fields[num].exists)
		{
			return null;
		}
		return this.fields[num];
	}

	public Field GetFieldById(int fieldId)
	{
		if (fieldId < 0 || fieldId >= this.fields.Count)
		{
			UDebug.LogError("Error. fieldId [" + fieldId + "] is not found");
			return null;
		}
		return this.fields[fieldId];
	}

	public Vector3 GetFieldPosition(int fieldId)
	{
		if (fieldId < 0 || fieldId >= this.fields.Count)
		{
			UDebug.LogError("Error. fieldId [" + fieldId + "] is not found");
			return Vector3.zero;
		}
		return this.fields[fieldId].fManager.tr.localPosition;
	}

	public Jewel GetJewelById(int jewelId, bool hideWarning = false)
	{
		if (!this.jewels.ContainsKey(jewelId))
		{
			if (!hideWarning)
			{
				UDebug.LogError("Error. jewelId [" + jewelId + "] is not found");
			}
			return null;
		}
		return this.jewels[jewelId];
	}

	/// <summary>
	/// Takes a field id with no bounds check, unlike GetFieldById. Callers must pass a valid index.
	/// </summary>
	public Jewel GetJewelByFieldId(int fieldId)
	{
		if (this.fields[fieldId].JewelId() < 0)
		{
			return null;
		}
		return this.GetJewelById(this.fields[fieldId].JewelId(), false);
	}

	public Field GetFieldByJewelId(int jewelId)
	{
		Jewel jewelById = this.GetJewelById(jewelId, false);
		if (jewelById == null)
		{
			return null;
		}
		return this.GetFieldById(jewelById.fieldId);
	}

	public int GetFieldIdWithAmulet()
	{
		foreach (KeyValuePair<int, Jewel> keyValuePair in this.jewels)
		{
			if (keyValuePair.Value != null && keyValuePair.Value.jewelType == JewelTypes.amulet)
			{
				return keyValuePair.Value.fieldId;
			}
		}
		return -1;
	}

	public int GetFieldIdWithColorBox()
	{
		foreach (KeyValuePair<int, Jewel> keyValuePair in this.jewels)
		{
			if (keyValuePair.Value != null && keyValuePair.Value.jewelType == JewelTypes.colorbox)
			{
				return keyValuePair.Value.fieldId;
			}
		}
		return -1;
	}

	public int GetFieldIdWithLock()
	{
		foreach (KeyValuePair<int, Jewel> keyValuePair in this.jewels)
		{
			if (keyValuePair.Value != null && keyValuePair.Value.jewelType == JewelTypes.standart && keyValuePair.Value.locks > 0)
			{
				return keyValuePair.Value.fieldId;
			}
		}
		return -1;
	}

	public List<int> GetFieldIdsWithBomb()
	{
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, Jewel> keyValuePair in this.jewels)
		{
			if (keyValuePair.Value != null && keyValuePair.Value.jewelType == JewelTypes.standart && keyValuePair.Value.bomb)
			{
				list.Add(keyValuePair.Value.fieldId);
			}
		}
		return list;
	}

	/// <summary>
	/// Hint search. It collects runs of two same-coloured jewels, shuffles them so the hint varies
	/// between calls, and returns the first run that a single swap can finish. It returns null when
	/// no move exists.
	/// </summary>
	public List<Field> CheckMapForHints()
	{
		List<List<Field>> list = new List<List<Field>>();
		for (int i = 0; i < this.fields.Count; i++)
		{
			if (this.fields[i].JewelId() != -1)
			{
				List<Field> fieldsByJewelAffected = this.GetFieldsByJewelAffected(this.fields[i].id);
				if (fieldsByJewelAffected != null)
				{
					if (fieldsByJewelAffected.Count >= 2)
					{
						List<Field> matchPair = this.GetMatchPair(fieldsByJewelAffected);
						if (matchPair != null)
						{
							if (matchPair.Count >= 2)
							{
								list.Add(matchPair);
							}
						}
					}
				}
			}
		}
		UDebug.Log("pairs.Count = " + list.Count);
		if (list.Count == 0)
		{
			return null;
		}
		// Shuffle is an extension method. The order only affects which valid hint gets shown.
		list.Shuffle<List<Field>>();
		for (int j = 0; j < list.Count; j++)
		{
			UDebug.Log("Shuffled i = " + j);
			List<Field> list2 = this.CheckPairForMatch(list[j]);
			if (list2 != null)
			{
				return list2;
			}
		}
		return null;
	}

	/// <summary>
	/// Scans the whole board once. It clears every run of three or more and collects key pieces on
	/// finisher cells. It returns true if anything was cleared or collected. current and neighbor
	/// are the two swapped cells, if any, and they decide where a four-match bomb appears.
	/// </summary>
	public bool CheckMapForMatches(Field current = null, Field neighbor = null)
	{
		bool result = false;
		bool flag = false;
		bool flag2 = false;
		List<Jewel> list = new List<Jewel>();
		for (int i = 0; i < this.fields.Count; i++)
		{
			if (this.fields[i].JewelId() != -1)
			{
				// Drops field references to jewels that are no longer in the dictionary, so later
				// lookups on this field see an empty cell.
				if (this.GetJewelById(this.fields[i].JewelId(), false) == null)
				{
					this.fields[i].SetJewelId(-1);
				}
				else
				{
					// Key pieces are only collected from finisher cells, which are cells with no
					// existing cell below them in their column.
					if (this.fields[i].finisher)
					{
						Jewel jewelById = this.GetJewelById(this.fields[i].JewelId(), false);
						if (jewelById.jewelType == JewelTypes.amulet)
						{
							list.Add(jewelById);
						}
					}
					Jewel jewelById2 = this.GetJewelById(this.fields[i].JewelId(), false);
					if (jewelById2 != null)
					{
						if (jewelById2 != null)
						{
							if (jewelById2.frozen)
							{
								flag = true;
							}
						}
						if (jewelById2 != null)
						{
							if (jewelById2.locks > 0)
							{
								flag2 = true;
							}
						}
					}
					List<Field> fieldsByJewelAffected = this.GetFieldsByJewelAffected(this.fields[i].id);
					if (fieldsByJewelAffected != null)
					{
						if (fieldsByJewelAffected.Count >= 3)
						{
							List<Field> matchValue = this.GetMatchValue(fieldsByJewelAffected);
							if (matchValue != null)
							{
								if (matchValue.Count >= 3)
								{
									// currentMatchesStep counts cascade steps, and each step plays
									// a higher sound. Step 6 and every step after it reuse the
									// last sound.
									if (this.currentMatchesStep == 1)
									{
										SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p1);
									}
									else if (this.currentMatchesStep == 2)
									{
										SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p2);
									}
									else if (this.currentMatchesStep == 3)
									{
										SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p3);
									}
									else if (this.currentMatchesStep == 4)
									{
										SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p4);
									}
									else if (this.currentMatchesStep == 5)
									{
										SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p5);
									}
									else
									{
										SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_match3_p6);
									}
									this.KillJewelsOnFields(matchValue, current, neighbor);
									result = true;
								}
							}
						}
					}
				}
			}
		}
		// If no frozen or locked jewel remains, the matching on-demand boosters are turned off.
		// They are never turned back on here.
		if (!flag)
		{
			GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.breakice, false);
		}
		if (!flag2)
		{
			GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.unlock, false);
		}
		UDebug.LogWarning("JewelsController.Instance.inReposition = " + JewelsController.Instance.inReposition);
		// Key pieces are collected only after a real match, during repositioning, or in booster
		// swap mode, so a piece sitting at the bottom on the first scan waits until one of these
		// happens.
		if (result || JewelsController.Instance.inReposition || JewelsController.Instance.boosterSwapMode)
		{
			if (list.Count > 0)
			{
				result = true;
				// Collecting a key piece counts as player activity, so the hint and idle timers
				// are reset.
				JewelsController.Instance.hintJewelIds = null;
				JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
				JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
				for (int j = 0; j < list.Count; j++)
				{
					Jewel jewel = list[j];
					Field fieldById = this.GetFieldById(jewel.fieldId);
					GameLevelController.Instance.keyPartsCollected++;
					this.FreeAmulet(fieldById, jewel);
					this.AddScores(fieldById.fManager.tr.localPosition, Config.amulet_piece_getting_score);
					// Touch is disabled the moment the last required key part is collected. The
					// check uses ==, so the counter must not skip past keyParts.
					if (GameLevelController.Instance.keyPartsCollected == GameLevelController.Instance.keyParts)
					{
						GameLevelController.Instance.touchAllowed = false;
					}
				}
			}
		}
		if (result)
		{
			// The step keeps increasing while cascades continue. The caller must reset it to 1
			// between player moves.
			this.currentMatchesStep++;
		}
		return result;
	}

	/// <summary>
	/// Used while the board is being set up. It breaks every run of three by recolouring instead of
	/// clearing, and returns true if any run was changed, so the caller can repeat until it returns
	/// false.
	/// </summary>
	public bool SanitizeMapForMatches()
	{
		bool result = false;
		for (int i = 0; i < this.fields.Count; i++)
		{
			if (this.fields[i].JewelId() != -1)
			{
				List<Field> fieldsByJewelAffected = this.GetFieldsByJewelAffected(this.fields[i].id);
				if (fieldsByJewelAffected != null)
				{
					if (fieldsByJewelAffected.Count >= 3)
					{
						List<Field> matchValue = this.GetMatchValue(fieldsByJewelAffected);
						if (matchValue != null)
						{
							if (matchValue.Count >= 3)
							{
								this.FixJewelsOnFields(matchValue);
								result = true;
							}
						}
					}
				}
			}
		}
		return result;
	}

	public void ResetJewelsList()
	{
		foreach (KeyValuePair<int, Jewel> keyValuePair in this.jewels)
		{
			Jewel value = keyValuePair.Value;
			value.isNew = false;
			value.isUsed = false;
		}
	}

	/// <summary>
	/// The piece is animated at the field's world position, while scores use localPosition. The
	/// field is emptied after the kill so later scans see a free cell.
	/// </summary>
	public void FreeAmulet(Field f, Jewel j)
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_flying_amulet_part);
		GameLevelController.Instance.playArea.amuletManager.AnimateAmulet(j.visualType, this.fields[f.id].fManager.tr.position);
		j.jManager.Kill(null);
		this.fields[f.id].SetJewelId(-1);
	}

	/// <summary>
	/// Stores deep copies so that play after this point does not change the snapshot.
	/// </summary>
	public void SaveStateToBackup()
	{
		this.fieldsBackup = new List<Field>();
		foreach (Field field in this.fields)
		{
			this.fieldsBackup.Add(field.Clone());
		}
		this.jewelsBackup = new Dictionary<int, Jewel>();
		foreach (KeyValuePair<int, Jewel> keyValuePair in this.jewels)
		{
			this.jewelsBackup.Add(keyValuePair.Key, keyValuePair.Value.Clone());
		}
	}

	/// <summary>
	/// Restores copies of the snapshot and then clears it. Each save supports one restore; a second
	/// restore without a new save gives an empty board.
	/// </summary>
	public void ResetStateFromBackup()
	{
		this.fields = new List<Field>();
		foreach (Field field in this.fieldsBackup)
		{
			this.fields.Add(field.Clone());
		}
		this.jewels = new Dictionary<int, Jewel>();
		foreach (KeyValuePair<int, Jewel> keyValuePair in this.jewelsBackup)
		{
			this.jewels.Add(keyValuePair.Key, keyValuePair.Value.Clone());
		}
		this.fieldsBackup = new List<Field>();
		this.jewelsBackup = new Dictionary<int, Jewel>();
	}

	/// <summary>
	/// A field is a finisher if no existing cell lies below it in its column. The loop runs one
	/// past the last row, and GetFieldByCoordinates returns null there.
	/// </summary>
	private bool IsFieldFinisher(int id)
	{
		int x = this.fields[id].x;
		int y = this.fields[id].y;
		bool flag = true;
		for (int i = y + 1; i <= this.mapHeight; i++)
		{
			Field fieldByCoordinates = this.GetFieldByCoordinates(x, i);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					return false;
				}
			}
		}
		return flag;
	}

	/// <summary>
	/// For a horizontal or vertical pair, it looks at the cell just past each end. If that cell
	/// holds a draggable jewel, a same-coloured draggable standard jewel in one of its three other
	/// neighbours could be swapped in to make three. On success it returns the pair plus that
	/// jewel. Because list is the same object as pair, the pair passed in is extended in place.
	/// </summary>
	private List<Field> CheckPairForMatch(List<Field> pair)
	{
		List<Field> list = pair;
		Jewel jewelById = this.GetJewelById(pair[0].JewelId(), false);
		List<Field> list2 = new List<Field>();
		Field fieldByCoordinates;
		// The four blocks handle the pair's orientation in either order. For a horizontal pair
		// only the x blocks run, and for a vertical pair only the y blocks run.
		if (pair[0].x > pair[1].x)
		{
			fieldByCoordinates = this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					if (fieldByCoordinates.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(fieldByCoordinates.JewelId(), false)))
						{
							// These may be null off the grid or on holes. The loop below skips
							// nulls.
							list2.Add(this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y - 1));
							list2.Add(this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y + 1));
							list2.Add(this.GetFieldByCoordinates(pair[0].x + 2, pair[0].y));
						}
					}
				}
			}
			fieldByCoordinates = this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					if (fieldByCoordinates.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(fieldByCoordinates.JewelId(), false)))
						{
							list2.Add(this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y - 1));
							list2.Add(this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y + 1));
							list2.Add(this.GetFieldByCoordinates(pair[1].x - 2, pair[1].y));
						}
					}
				}
			}
		}
		if (pair[0].x < pair[1].x)
		{
			fieldByCoordinates = this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					if (fieldByCoordinates.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(fieldByCoordinates.JewelId(), false)))
						{
							list2.Add(this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y - 1));
							list2.Add(this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y + 1));
							list2.Add(this.GetFieldByCoordinates(pair[1].x + 2, pair[1].y));
						}
					}
				}
			}
			fieldByCoordinates = this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					if (fieldByCoordinates.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(fieldByCoordinates.JewelId(), false)))
						{
							list2.Add(this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y - 1));
							list2.Add(this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y + 1));
							list2.Add(this.GetFieldByCoordinates(pair[0].x - 2, pair[0].y));
						}
					}
				}
			}
		}
		if (pair[0].y > pair[1].y)
		{
			fieldByCoordinates = this.GetFieldByCoordinates(pair[0].x, pair[0].y + 1);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					if (fieldByCoordinates.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(fieldByCoordinates.JewelId(), false)))
						{
							list2.Add(this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y + 1));
							list2.Add(this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y + 1));
							list2.Add(this.GetFieldByCoordinates(pair[0].x, pair[0].y + 2));
						}
					}
				}
			}
			fieldByCoordinates = this.GetFieldByCoordinates(pair[1].x, pair[1].y - 1);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					if (fieldByCoordinates.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(fieldByCoordinates.JewelId(), false)))
						{
							list2.Add(this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y - 1));
							list2.Add(this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y - 1));
							list2.Add(this.GetFieldByCoordinates(pair[1].x, pair[1].y - 2));
						}
					}
				}
			}
		}
		if (pair[0].y < pair[1].y)
		{
			fieldByCoordinates = this.GetFieldByCoordinates(pair[1].x, pair[1].y + 1);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					if (fieldByCoordinates.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(fieldByCoordinates.JewelId(), false)))
						{
							list2.Add(this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y + 1));
							list2.Add(this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y + 1));
							list2.Add(this.GetFieldByCoordinates(pair[1].x, pair[1].y + 2));
						}
					}
				}
			}
			fieldByCoordinates = this.GetFieldByCoordinates(pair[0].x, pair[0].y - 1);
			if (fieldByCoordinates != null)
			{
				if (fieldByCoordinates.exists)
				{
					if (fieldByCoordinates.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(fieldByCoordinates.JewelId(), false)))
						{
							list2.Add(this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y - 1));
							list2.Add(this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y - 1));
							list2.Add(this.GetFieldByCoordinates(pair[0].x, pair[0].y - 2));
						}
					}
				}
			}
		}
		// The first candidate that fits wins, in the order the candidates were added.
		for (int i = 0; i < list2.Count; i++)
		{
			if (list2[i] != null)
			{
				if (list2[i].JewelId() > -1)
				{
					Jewel jewelById2 = this.GetJewelById(list2[i].JewelId(), false);
					if (jewelById2 != null)
					{
						if (jewelById2.jManager != null)
						{
							if (jewelById2.jewelType == JewelTypes.standart)
							{
								if (jewelById2.visualType == jewelById.visualType)
								{
									if (JewelsController.Instance.IsJewelDraggable(jewelById2))
									{
										list.Add(list2[i]);
										return list;
									}
								}
							}
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the longest straight run of length 2 or more in the group. On a tie the first run
	/// found is kept. It returns null if there is none.
	/// </summary>
	private List<Field> GetMatchPair(List<Field> matchFields)
	{
		List<List<Field>> list = new List<List<Field>>();
		for (int i = 0; i < matchFields.Count; i++)
		{
			Field currentField = matchFields[i];
			List<Field> matchNeighbors = this.GetMatchNeighbors(currentField, matchFields);
			for (int j = 0; j < matchNeighbors.Count; j++)
			{
				List<Field> list2 = this.CheckMatchedInDirection(currentField, matchNeighbors[j], matchFields);
				if (list2.Count >= 2)
				{
					list.Add(list2);
				}
			}
		}
		if (list.Count == 0)
		{
			return null;
		}
		int num2 = 0;
		int index = -1;
		for (int k = 0; k < list.Count; k++)
		{
			if (list[k].Count > num2)
			{
				num2 = list[k].Count;
				index = k;
			}
		}
		return list[index];
	}

	/// <summary>
	/// Builds the match to clear from a connected group of one colour. A straight run of three or
	/// more is extended into an L or T when a second run of three crosses it. The five-field result
	/// always puts the crossing cell at index 2, which KillJewelsOnFields uses as the special-piece
	/// spot. The longest candidate wins.
	/// </summary>
	private List<Field> GetMatchValue(List<Field> matchFields)
	{
		List<List<Field>> list = new List<List<Field>>();
		for (int i = 0; i < matchFields.Count; i++)
		{
			Field currentField = matchFields[i];
			List<Field> matchNeighbors = this.GetMatchNeighbors(currentField, matchFields);
			bool flag = false;
			for (int j = 0; j < matchNeighbors.Count; j++)
			{
				List<Field> list2 = this.CheckMatchedInDirection(currentField, matchNeighbors[j], matchFields);
				if (list2.Count >= 3)
				{
					// First it tries a crossing at the far end of the run, which gives an L shape.
					Field currentField2 = list2[2];
					List<Field> matchNeighbors2 = this.GetMatchNeighbors(currentField2, matchFields);
					for (int k = 0; k < matchNeighbors2.Count; k++)
					{
						if (!list2.Contains(matchNeighbors2[k]))
						{
							List<Field> list3 = this.CheckMatchedInDirection(currentField2, matchNeighbors2[k], matchFields);
							if (list3.Count >= 3)
							{
								List<Field> list4 = new List<Field>();
								list4.Add(list2[0]);
								list4.Add(list2[1]);
								list4.Add(list2[2]);
								// Index 0 of the second run is the shared cell, so only indexes 1
								// and 2 are added. This avoids a duplicate.
								list4.Add(list3[1]);
								list4.Add(list3[2]);
								list.Add(list4);
								flag = true;
							}
						}
					}
					if (!flag)
					{
						// Otherwise it tries a crossing at the middle cell, which gives a T shape.
						// The entries are reordered so the crossing cell, list2[1], still lands at
						// index 2.
						currentField2 = list2[1];
						matchNeighbors2 = this.GetMatchNeighbors(currentField2, matchFields);
						for (int l = 0; l < matchNeighbors2.Count; l++)
						{
							if (!list2.Contains(matchNeighbors2[l]))
							{
								List<Field> list5 = this.CheckMatchedInDirection(currentField2, matchNeighbors2[l], matchFields);
								if (list5.Count >= 3)
								{
									List<Field> list6 = new List<Field>();
									list6.Add(list2[0]);
									list6.Add(list2[2]);
									list6.Add(list2[1]);
									list6.Add(list5[1]);
									list6.Add(list5[2]);
									list.Add(list6);
									flag = true;
								}
							}
						}
					}
					if (!flag)
					{
						list.Add(list2);
					}
				}
			}
		}
		if (list.Count == 0)
		{
			return null;
		}
		int num2 = 0;
		int index = -1;
		for (int m = 0; m < list.Count; m++)
		{
			if (list[m].Count > num2)
			{
				num2 = list[m].Count;
				index = m;
			}
		}
		return list[index];
	}

	/// <summary>
	/// Walks from currentField through nextField and keeps stepping by the same offset while a
	/// group member sits there. The result always contains at least these two fields, in walking
	/// order.
	/// </summary>
	private List<Field> CheckMatchedInDirection(Field currentField, Field nextField, List<Field> matchFields)
	{
		List<Field> list = new List<Field>();
		list.Add(currentField);
		list.Add(nextField);
		int num = nextField.x - currentField.x;
		int num2 = nextField.y - currentField.y;
		bool flag = false;
		do
		{
			flag = false;
			for (int i = 0; i < matchFields.Count; i++)
			{
				if (matchFields[i].x == nextField.x + num && matchFields[i].y == nextField.y + num2)
				{
					flag = true;
					nextField = matchFields[i];
					break;
				}
			}
			if (flag)
			{
				list.Add(nextField);
			}
		}
		while (flag);
		return list;
	}

	/// <summary>
	/// Returns group members directly left, right, above or below the field. Diagonals are not
	/// included.
	/// </summary>
	private List<Field> GetMatchNeighbors(Field currentField, List<Field> matchFields)
	{
		List<Field> list = new List<Field>();
		for (int i = 0; i < matchFields.Count; i++)
		{
			if (matchFields[i].x + 1 == currentField.x && matchFields[i].y == currentField.y)
			{
				list.Add(matchFields[i]);
			}
			else if (matchFields[i].x - 1 == currentField.x && matchFields[i].y == currentField.y)
			{
				list.Add(matchFields[i]);
			}
			else if (matchFields[i].x == currentField.x && matchFields[i].y + 1 == currentField.y)
			{
				list.Add(matchFields[i]);
			}
			else if (matchFields[i].x == currentField.x)
			{
				if (matchFields[i].y - 1 == currentField.y)
				{
					list.Add(matchFields[i]);
				}
			}
		}
		return list;
	}

	public void AddScores(Vector3 position, int scores)
	{
		GameLevelController.Instance.levelScores += scores;
		GameLevelController.Instance.playArea.ShowScores(position, scores);
		GameLevelController.Instance.pointsCounter.SetCounter(GameLevelController.Instance.levelScores);
	}

	/// <summary>
	/// A run of four makes a bomb. Five or more makes a fiery piece when the first and last entries
	/// are in neither the same row nor the same column (an L or T), and makes a colorbox when the
	/// run is straight. A run of three is cleared. Inputs that are null or shorter than three are
	/// only logged.
	/// </summary>
	private void KillJewelsOnFields(List<Field> matchFields, Field current, Field neighbor)
	{
		UDebug.Log("kill jewels " + matchFields.Count);
		if (matchFields == null)
		{
			UDebug.LogError("matchFields is NULL");
			return;
		}
		if (matchFields.Count < 3)
		{
			UDebug.LogError("matchFields is less than 3");
			return;
		}
		if (matchFields.Count == 4)
		{
			if (current != null && neighbor != null)
			{
				UDebug.Log(string.Concat(new object[]
				{
					"current field = ",
					current.id,
					" | neighbor field = ",
					neighbor.id
				}));
			}
			else
			{
				if (current == null)
				{
					UDebug.LogWarning("current field is NULL");
				}
				if (neighbor == null)
				{
					UDebug.LogWarning("neighbor field is NULL");
				}
			}
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_create_bomb);
			Field field;
			// The bomb goes on the swapped cell if it is part of the match, otherwise on the other
			// swapped cell, otherwise on matchFields[2].
			if (current != null)
			{
				field = current;
				if (!matchFields.Contains(field) && neighbor != null && matchFields.Contains(neighbor))
				{
					field = neighbor;
				}
				if (field == null)
				{
					field = this.GetFieldById(matchFields[2].id);
				}
			}
			else
			{
				field = this.GetFieldById(matchFields[2].id);
			}
			Jewel jewelByFieldId = this.GetJewelByFieldId(field.id);
			int visualType = jewelByFieldId.visualType;
			for (int i = 0; i < matchFields.Count; i++)
			{
				UDebug.Log("field id = " + matchFields[i].id);
				Jewel jewelByFieldId2 = this.GetJewelByFieldId(matchFields[i].id);
				if (jewelByFieldId2 != null && jewelByFieldId2.jManager != null)
				{
					if (jewelByFieldId2.fieldId == field.id)
					{
						UDebug.Log("JewelsController.Instance.ConvertJewelToBomb - " + jewelByFieldId2.jManager.gameObject.name);
						JewelsController.Instance.ConvertJewelToBomb(jewelByFieldId2, matchFields);
					}
					else if (!this.JewelLayerKill(jewelByFieldId2, string.Empty, matchFields))
					{
						// Jewels created during this cascade are left alone so they are not
						// consumed before they settle.
						if (!jewelByFieldId2.isNew)
						{
							UDebug.Log("move to bomb");
							JewelsController.Instance.RemoveFromJewels(jewelByFieldId2.jManager.jewelId);
							jewelByFieldId2.jManager.MoveToBomb(field);
							this.fields[matchFields[i].id].SetJewelId(-1);
						}
					}
					else
					{
						UDebug.Log(string.Concat(new object[]
						{
							"field ",
							jewelByFieldId2.fieldId,
							" - one layer removed | locks = ",
							jewelByFieldId2.locks
						}));
					}
				}
				else
				{
					UDebug.LogError("bomb creation | j OR j.jManager is NULL (field id = " + matchFields[i].id + ")");
					this.fields[matchFields[i].id].SetJewelId(-1);
				}
			}
			Jewel jewelByFieldId3 = this.GetJewelByFieldId(field.id);
			// If the chosen jewel was consumed, a fresh jewel of the same colour is spawned there
			// and converted, so the special piece is always created.
			if (jewelByFieldId3 == null)
			{
				UDebug.LogWarning("bomb is killed. Have to create new jewel");
				jewelByFieldId3 = JewelsController.Instance.AddNewJewel(field.x, field.y);
				// The colour is read before the loop because the original jewel may already be
				// gone at this point.
				jewelByFieldId3.visualType = visualType;
				jewelByFieldId3.fieldId = field.id;
				this.fields[field.id].SetJewelId(jewelByFieldId3.jManager.jewelId);
				JewelsController.Instance.ConvertJewelToBomb(jewelByFieldId3, null);
			}
			GameLevelController.Instance.playArea.weaponManager.Charge(field);
			this.AddScores(field.fManager.tr.localPosition, Config.score_powerGem);
		}
		else if (matchFields.Count >= 5)
		{
			int index = matchFields.Count - 1;
			if (matchFields[0].x != matchFields[index].x && matchFields[0].y != matchFields[index].y)
			{
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_create_star_bomb);
				Field field2 = this.GetFieldById(matchFields[2].id);
				Jewel jewelByFieldId4 = this.GetJewelByFieldId(field2.id);
				int visualType2 = jewelByFieldId4.visualType;
				for (int j = 0; j < matchFields.Count; j++)
				{
					Jewel jewelByFieldId5 = this.GetJewelByFieldId(matchFields[j].id);
					if (jewelByFieldId5 != null && jewelByFieldId5.jManager != null)
					{
						if (jewelByFieldId5.fieldId == field2.id)
						{
							JewelsController.Instance.ConvertJewelToFiery(jewelByFieldId5, matchFields);
						}
						else if (!this.JewelLayerKill(jewelByFieldId5, string.Empty, matchFields))
						{
							if (!jewelByFieldId5.isNew)
							{
								jewelByFieldId5.jManager.Kill(null);
								this.fields[matchFields[j].id].SetJewelId(-1);
							}
						}
					}
					else
					{
						UDebug.LogError("fiery L | j OR j.jManager is NULL (field id = " + matchFields[j].id + ")");
						this.fields[matchFields[j].id].SetJewelId(-1);
					}
				}
				Jewel jewelByFieldId6 = this.GetJewelByFieldId(field2.id);
				if (jewelByFieldId6 == null)
				{
					jewelByFieldId6 = JewelsController.Instance.AddNewJewel(field2.x, field2.y);
					jewelByFieldId6.visualType = visualType2;
					jewelByFieldId6.fieldId = field2.id;
					this.fields[field2.id].SetJewelId(jewelByFieldId6.jManager.jewelId);
					JewelsController.Instance.ConvertJewelToFiery(jewelByFieldId6, null);
				}
				this.AddScores(field2.fManager.tr.localPosition, Config.score_starGem);
				GameLevelController.Instance.playArea.weaponManager.Charge(field2);
			}
			else
			{
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_create_hypercube);
				Field field3 = this.GetFieldById(matchFields[2].id);
				for (int k = 0; k < matchFields.Count; k++)
				{
					Jewel jewelByFieldId7 = this.GetJewelByFieldId(matchFields[k].id);
					if (jewelByFieldId7 != null && jewelByFieldId7.jManager != null)
					{
						if (jewelByFieldId7.fieldId == field3.id)
						{
							JewelsController.Instance.ConvertJewelToColorbox(jewelByFieldId7, matchFields);
						}
						else if (!this.JewelLayerKill(jewelByFieldId7, string.Empty, matchFields))
						{
							if (!jewelByFieldId7.isNew)
							{
								jewelByFieldId7.jManager.Kill(null);
								this.fields[matchFields[k].id].SetJewelId(-1);
							}
						}
					}
					else
					{
						UDebug.LogError("colorbox | j OR j.jManager is NULL (field id = " + matchFields[k].id + ")");
						this.fields[matchFields[k].id].SetJewelId(-1);
					}
				}
				this.AddScores(field3.fManager.tr.localPosition, Config.score_hiperGem);
				Jewel jewelByFieldId8 = this.GetJewelByFieldId(field3.id);
				if (jewelByFieldId8 == null)
				{
					jewelByFieldId8 = JewelsController.Instance.AddNewJewel(field3.x, field3.y);
					// No colour is copied here, so a colorbox does not take on the colour of the
					// match.
					jewelByFieldId8.fieldId = field3.id;
					this.fields[field3.id].SetJewelId(jewelByFieldId8.jManager.jewelId);
					JewelsController.Instance.ConvertJewelToColorbox(jewelByFieldId8, null);
				}
				GameLevelController.Instance.playArea.weaponManager.Charge(field3);
			}
		}
		else
		{
			this.AddScores(matchFields[1].fManager.tr.localPosition, Config.score_threeGems);
			for (int l = 0; l < matchFields.Count; l++)
			{
				Jewel jewelByFieldId9 = this.GetJewelByFieldId(matchFields[l].id);
				if (jewelByFieldId9 != null && jewelByFieldId9.jManager != null)
				{
					// For three-matches, a lock is removed first, then ice. The jewel is destroyed
					// only when it has neither.
					if (jewelByFieldId9.locks > 0)
					{
						jewelByFieldId9.jManager.Unlock();
					}
					else if (jewelByFieldId9.frozen)
					{
						jewelByFieldId9.jManager.Unfroze();
					}
					else if (!jewelByFieldId9.isNew)
					{
						jewelByFieldId9.jManager.Kill(null);
						this.fields[matchFields[l].id].SetJewelId(-1);
					}
				}
				else
				{
					UDebug.LogError("regular kill | j OR j.jManager is NULL (field id = " + matchFields[l].id + ")");
					this.fields[matchFields[l].id].SetJewelId(-1);
				}
			}
		}
	}

	/// <summary>
	/// Strips one protective layer or triggers a special piece. The order is locks, then ice, then
	/// bomb, then fiery. It returns true when it handled the jewel, so the caller must not kill it
	/// again. Bombs and fiery pieces created during this cascade are not set off. doNotAffectFields
	/// is passed on so their blast can skip the match being cleared.
	/// </summary>
	public bool JewelLayerKill(Jewel jewel, string effect = "", List<Field> doNotAffectFields = null)
	{
		UDebug.Log(string.Concat(new object[]
		{
			"field ",
			jewel.fieldId,
			" - locks = ",
			jewel.locks
		}));
		if (jewel != null)
		{
			if (jewel.jManager != null)
			{
				if (jewel.locks > 0)
				{
					this.DoKillEffectOnly(jewel, effect);
					jewel.jManager.Unlock();
					return true;
				}
				if (jewel.frozen)
				{
					this.DoKillEffectOnly(jewel, effect);
					jewel.jManager.Unfroze();
					return true;
				}
				if (jewel.bomb && !jewel.isNew)
				{
					this.DoKillEffectOnly(jewel, effect);
					jewel.jManager.Kill(doNotAffectFields);
					this.fields[jewel.fieldId].SetJewelId(-1);
					return true;
				}
				if (jewel.fiery && !jewel.isNew)
				{
					this.DoKillEffectOnly(jewel, effect);
					jewel.jManager.Kill(doNotAffectFields);
					this.fields[jewel.fieldId].SetJewelId(-1);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only the "bycolorbox" effect has a visual. Other values and empty values do nothing.
	/// </summary>
	private void DoKillEffectOnly(Jewel jewel, string effect)
	{
		if (!string.IsNullOrEmpty(effect))
		{
			if (jewel != null)
			{
				if (jewel.jManager != null)
				{
					if (effect == "bycolorbox")
					{
						jewel.jManager.ColorBoxEffect();
					}
				}
			}
		}
	}

	/// <summary>
	/// Breaks a run by giving the jewels at indexes 1 and 2 a new colour that differs from their
	/// old one. GetColor must be able to return more than one colour, or the loops never end.
	/// </summary>
	private void FixJewelsOnFields(List<Field> matchFields)
	{
		if (matchFields == null)
		{
			UDebug.LogError("matchFields is NULL");
			return;
		}
		if (matchFields.Count < 3)
		{
			UDebug.LogError("matchFields is less than 3");
			return;
		}
		Jewel jewelByFieldId = this.GetJewelByFieldId(matchFields[1].id);
		int visualType = jewelByFieldId.visualType;
		int visualType2 = -1;
		do
		{
			visualType2 = Jewel.GetColor(GameLevelController.Instance.gems);
		}
		while (visualType2 == visualType);
		jewelByFieldId.visualType = visualType2;
		jewelByFieldId = this.GetJewelByFieldId(matchFields[2].id);
		visualType = jewelByFieldId.visualType;
		visualType2 = -1;
		do
		{
			visualType2 = Jewel.GetColor(GameLevelController.Instance.gems);
		}
		while (visualType2 == visualType);
		jewelByFieldId.visualType = visualType2;
	}

	/// <summary>
	/// Returns the connected same-colour group around a plain, non-fiery standard jewel. It returns
	/// null for key pieces, colorboxes, and jewels marked new or used, so these never start a
	/// match.
	/// </summary>
	private List<Field> GetFieldsByJewelAffected(int fieldId)
	{
		Jewel jewelByFieldId = this.GetJewelByFieldId(fieldId);
		if (jewelByFieldId == null)
		{
			return null;
		}
		if (jewelByFieldId.jewelType == JewelTypes.amulet)
		{
			return null;
		}
		if (jewelByFieldId.jewelType == JewelTypes.colorbox)
		{
			return null;
		}
		if (jewelByFieldId.isNew)
		{
			return null;
		}
		if (jewelByFieldId.isUsed)
		{
			return null;
		}
		List<Field> result = null;
		if (jewelByFieldId.jewelType == JewelTypes.standart)
		{
			if (!jewelByFieldId.fiery)
			{
				result = this.FindNeigborsByType(fieldId, jewelByFieldId.visualType);
			}
		}
		return result;
	}

	/// <summary>
	/// Flood fill over the allowed neighbours. Members must be settled, unused, standard jewels of
	/// the given colour. Visited ids keep each cell from being added twice.
	/// </summary>
	private List<Field> FindNeigborsByType(int fieldId, int visualType)
	{
		List<Field> list = new List<Field>();
		Queue<int> queue = new Queue<int>();
		List<int> list2 = new List<int>();
		queue.Enqueue(fieldId);
		do
		{
			int num = queue.Dequeue();
			if (!list2.Contains(num))
			{
				Jewel jewelByFieldId = this.GetJewelByFieldId(num);
				if (jewelByFieldId != null)
				{
					if (!jewelByFieldId.isUsed)
					{
						if (!jewelByFieldId.isNew)
						{
							if (jewelByFieldId.jewelType == JewelTypes.standart)
							{
								if (jewelByFieldId.visualType == visualType)
								{
									Field item = null;
									item = this.fields[num];
									list.Add(item);
									List<int> allowedNeigbors = this.GetAllowedNeigbors(item);
									if (allowedNeigbors.Count > 0)
									{
										for (int i = 0; i < allowedNeigbors.Count; i++)
										{
											queue.Enqueue(allowedNeigbors[i]);
										}
									}
								}
							}
							// A cell is marked visited only when it holds a settled, unused jewel,
							// so an empty blocked cell can be dequeued more than once without
							// being added.
							list2.Add(num);
						}
					}
				}
			}
		}
		while (queue.Count > 0);
		return list;
	}

	/// <summary>
	/// Returns the four direct neighbours that exist and either hold a jewel or are blocked. Empty
	/// open cells are left out.
	/// </summary>
	public List<int> GetAllowedNeigbors(Field field)
	{
		List<int> list = new List<int>();
		int x = field.x;
		int y = field.y;
		Field fieldByCoordinates = this.GetFieldByCoordinates(x, y - 1);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0 || fieldByCoordinates.blocked)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x, y + 1);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0 || fieldByCoordinates.blocked)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x - 1, y);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0 || fieldByCoordinates.blocked)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x + 1, y);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0 || fieldByCoordinates.blocked)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Returns all eight surrounding cells that hold a jewel. Blocked empty cells are not included,
	/// unlike GetAllowedNeigbors.
	/// </summary>
	public List<int> GetAllowedNeigborsBomb(Field field)
	{
		List<int> list = new List<int>();
		int x = field.x;
		int y = field.y;
		Field fieldByCoordinates = this.GetFieldByCoordinates(x, y - 1);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x + 1, y - 1);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x - 1, y - 1);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x, y + 1);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x + 1, y + 1);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x - 1, y + 1);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x - 1, y);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		fieldByCoordinates = this.GetFieldByCoordinates(x + 1, y);
		if (fieldByCoordinates != null)
		{
			if (fieldByCoordinates.exists)
			{
				if (fieldByCoordinates.JewelId() >= 0)
				{
					list.Add(fieldByCoordinates.id);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Marks which sides of a cell face a neighbour holding a jewel or a blocked neighbour. A cell
	/// with no such neighbour is logged as a layout error, and all of its sides stay closed.
	/// </summary>
	private void InitFieldBorders(int fieldId)
	{
		List<int> allowedNeigbors = this.GetAllowedNeigbors(this.fields[fieldId]);
		if (allowedNeigbors != null)
		{
			if (allowedNeigbors.Count >= 1)
			{
				if (allowedNeigbors.Count == 4)
				{
					this.fields[fieldId].openTop = true;
					this.fields[fieldId].openBottom = true;
					this.fields[fieldId].openLeft = true;
					this.fields[fieldId].openRight = true;
				}
				else
				{
					for (int i = 0; i < allowedNeigbors.Count; i++)
					{
						if (this.fields[allowedNeigbors[i]].x > this.fields[fieldId].x)
						{
							this.fields[fieldId].openRight = true;
						}
						if (this.fields[allowedNeigbors[i]].x < this.fields[fieldId].x)
						{
							this.fields[fieldId].openLeft = true;
						}
						if (this.fields[allowedNeigbors[i]].y > this.fields[fieldId].y)
						{
							this.fields[fieldId].openBottom = true;
						}
						if (this.fields[allowedNeigbors[i]].y < this.fields[fieldId].y)
						{
							this.fields[fieldId].openTop = true;
						}
					}
				}
				return;
			}
		}
		UnityEngine.Debug.LogError("[LevelMap] [InitFieldBorders] Error in level map format. fieldId [" + fieldId + "] does not have allowed neighbors.");
	}
}
