/*
 * Holds a match-three board built from a text layout: a list of fields reached by index or by grid
 * coordinate, plus a dictionary of jewels keyed by id that the fields point into. Init parses the
 * layout, links each field to its jewel, works out borders and bottom fields, and places any
 * pending boosts. InitTutor can then overwrite colours from a second layout of the same shape.
 * Matching runs in three stages: a flood fill gathers connected jewels of one colour, straight
 * runs and L or T shapes are taken from that group, and the largest shape is then removed, turned
 * into a special jewel, or recoloured when sanitising. Hint search and backup restore work on the
 * same field and jewel state, so Init must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelMap
{
	/// <summary>
	/// Counts matching passes that found something. It starts at 1, rises by one after each
	/// successful CheckMapForMatches call, and picks which of six match sounds plays; nothing in
	/// this class resets it.
	/// </summary>
	public int currentMatchesStep = 1;

	/// <summary>
	/// Maps a grid coordinate [x, y] to an index into fields. It is allocated once, sized from the
	/// first usable layout row.
	/// </summary>
	public int[,] fieldsIds;

	/// <summary>
	/// Each entry's index equals its field.id, because Init assigns ids in parse order, so every
	/// fields[id] lookup relies on that order staying fixed.
	/// </summary>
	public List<Field> fields;

	/// <summary>
	/// Jewels keyed by jewel id; fields store that id, and each jewel stores the id of the field it
	/// sits on.
	/// </summary>
	public Dictionary<int, Jewel> jewels;

	/// <summary>
	/// Jewel ids chosen by Init for pending boosts, with the type recorded for each.
	/// </summary>
	public Dictionary<int, JewelTypes> toBoostersList;

	/// <summary>
	/// Copies made by SaveStateToBackup; ResetStateFromBackup clones them again and then empties
	/// them.
	/// </summary>
	private List<Field> fieldsBackup;

	private Dictionary<int, Jewel> jewelsBackup;

	public Dictionary<int, JewelManager> jewelsManagers;

	public int mapWidth;

	public int mapHeight;

	/// <summary>
	/// Number of fields that held a jewel when the layout was parsed.
	/// </summary>
	public int activeFields;

	/// <summary>
	/// Ten percent of activeFields, rounded by Init.
	/// </summary>
	public int fieldsForWeapon;

	/// <summary>
	/// Ids of the amulet jewels found while parsing.
	/// </summary>
	public List<int> amulets;

	public LevelMap()
	{
	}

	public void Init(string map)
	{
		this.fields = new List<Field>();
		this.jewels = new Dictionary<int, Jewel>();
		this.jewelsManagers = new Dictionary<int, JewelManager>();
		this.amulets = new List<int>();
		// Rows are separated by commas and cells within a row by spaces. A row's position gives y
		// and a cell's position gives x, so the first row is y = 0.
		string[] mapLines = map.Split(new char[]
		{
			','
		});
		if (mapLines == null || mapLines.Length < 1)
		{
			UDebug.LogError("map layout format error! map = " + map);
			return;
		}
		for (int i = 0; i < mapLines.Length; i++)
		{
			string[] symbols = mapLines[i].Trim().Split(new char[]
			{
				' '
			});
			if (symbols == null || symbols.Length < 1)
			{
				UDebug.LogError(string.Concat(new object[]
				{
					"map layout format error! mapLines[",
					i,
					"] = ",
					mapLines[i]
				}));
			}
			else
			{
				// Width comes from the first row only, so no later row may have more cells than
				// the first, or the array write goes out of range.
				if (this.fieldsIds == null)
				{
					this.mapWidth = symbols.Length;
					this.mapHeight = mapLines.Length;
					this.fieldsIds = new int[this.mapWidth, this.mapHeight];
				}
				for (int j = 0; j < symbols.Length; j++)
				{
					// Fields are appended in parse order, so a field's id is its position in
					// fields. For example, in a 3-wide layout the cell at x = 1, y = 1 gets id 4
					// when every earlier cell parsed.
					Field field = Field.InitField(symbols[j]);
					if (field != null)
					{
						this.fields.Add(field);
						this.fieldsIds[j, i] = this.fields.Count - 1;
						field.id = this.fieldsIds[j, i];
						field.x = j;
						field.y = i;
						// The jewel must already be in jewels under the id the field reports,
						// because the dictionary indexer throws otherwise. Storing fieldId on the
						// jewel lets jewel-to-field lookups avoid a scan.
						if (field.JewelId() >= 0)
						{
							this.jewels[field.JewelId()].fieldId = field.id;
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
							symbols[j]
						}));
					}
				}
			}
		}
		// Borders and bottom flags are computed only after every cell is parsed, because both look
		// up other fields by coordinate.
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
		this.toBoostersList = new Dictionary<int, JewelTypes>();
		// The boost flag is cleared before placing, so the boost applies to one Init only. The
		// loop draws ids 1 to jewels.Count (the int Range excludes its upper bound) and repeats
		// until it draws a standard jewel with no lock, ice, fire, block or bomb that is not
		// already chosen.
		if (GameController.Instance.colorBoxBoost)
		{
			GameController.Instance.colorBoxBoost = false;
			bool placed = false;
			do
			{
				int jewelId = UnityEngine.Random.Range(1, this.jewels.Count + 1);
				// On one level id the random draw is replaced by a fixed jewel id.
				if (GameLevelController.Instance.levelId == 8)
				{
					jewelId = 60;
				}
				Jewel jewel = this.jewels[jewelId];
				if (jewel.jewelType == JewelTypes.standart && jewel.locks < 1 && !jewel.frozen && !jewel.fiery && !jewel.blocked && !jewel.bomb && !this.toBoostersList.ContainsKey(jewelId))
				{
					this.toBoostersList.Add(jewelId, JewelTypes.colorbox);
					placed = true;
				}
			}
			while (!placed);
		}
		// Marks three distinct qualifying jewels. The int Range draws 0 to jewels.Count - 2, and
		// an id missing from the dictionary logs an error and leads to another draw.
		if (GameController.Instance.starBombBoost)
		{
			GameController.Instance.starBombBoost = false;
			int placedCount = 0;
			do
			{
				int jewelId = UnityEngine.Random.Range(0, this.jewels.Count - 1);
				// On one level id the draw starts at 30 instead of 0.
				if (GameLevelController.Instance.levelId == 26)
				{
					jewelId = UnityEngine.Random.Range(30, this.jewels.Count - 1);
				}
				Jewel jewel = this.GetJewelById(jewelId, false);
				if (jewel != null && jewel.jewelType == JewelTypes.standart && jewel.locks < 1 && !jewel.frozen && !jewel.fiery && !jewel.blocked && !jewel.bomb && !this.toBoostersList.ContainsKey(jewelId))
				{
					this.toBoostersList.Add(jewelId, JewelTypes.standart);
					placedCount++;
				}
			}
			while (placedCount < 3);
		}
		// Example: 63 active fields gives 6.3, which rounds to 6.
		this.fieldsForWeapon = Mathf.RoundToInt(this.activeFields / 100f * 10f);
	}

	/// <summary>
	/// Applies colours from a second layout whose rows and cells line up with the one given to
	/// Init. It reads fields and jewels, so Init must run first. A cell that is not an integer from
	/// 1 to 6 leaves that jewel's colour unchanged.
	/// </summary>
	public void InitTutor(string map)
	{
		string[] mapLines = map.Split(new char[]
		{
			','
		});
		if (mapLines == null || mapLines.Length < 1)
		{
			UDebug.LogError("map layout format error! map = " + map);
			return;
		}
		for (int i = 0; i < mapLines.Length; i++)
		{
			string[] symbols = mapLines[i].Trim().Split(new char[]
			{
				' '
			});
			if (symbols == null || symbols.Length < 1)
			{
				UDebug.LogError(string.Concat(new object[]
				{
					"map layout format error! mapLines[",
					i,
					"] = ",
					mapLines[i]
				}));
			}
			else
			{
				for (int j = 0; j < symbols.Length; j++)
				{
					Field field = this.GetFieldByCoordinates(j, i);
					if (field != null && field.JewelId() > -1)
					{
						Jewel jewel = this.GetJewelById(field.JewelId(), false);
						int visualType = -1;
						if (int.TryParse(symbols[j], out visualType) && visualType > 0 && visualType < 7)
						{
							jewel.visualType = visualType;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns null outside the grid and for cells whose field does not exist, so callers need only
	/// one null check for both cases.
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
		int fieldId = this.fieldsIds[x, y];
		if (!this.fields[fieldId].exists)
		{
			return null;
		}
		return this.fields[fieldId];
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

	/// <summary>
	/// Gives the local position of the field's transform, or Vector3.zero with an error log when
	/// the id is out of range.
	/// </summary>
	public Vector3 GetFieldPosition(int fieldId)
	{
		if (fieldId < 0 || fieldId >= this.fields.Count)
		{
			UDebug.LogError("Error. fieldId [" + fieldId + "] is not found");
			return Vector3.zero;
		}
		return this.fields[fieldId].fManager.tr.localPosition;
	}

	/// <summary>
	/// hideWarning only silences the log; a missing id always yields null.
	/// </summary>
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
	/// fieldId is used as an index directly, so it must be a valid index into fields.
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
		Jewel jewel = this.GetJewelById(jewelId, false);
		if (jewel == null)
		{
			return null;
		}
		return this.GetFieldById(jewel.fieldId);
	}

	/// <summary>
	/// Returns the first hit in the dictionary's enumeration order, or -1 when there is none; the
	/// two scans below work the same way.
	/// </summary>
	public int GetFieldIdWithAmulet()
	{
		foreach (KeyValuePair<int, Jewel> pair in this.jewels)
		{
			if (pair.Value != null && pair.Value.jewelType == JewelTypes.amulet)
			{
				return pair.Value.fieldId;
			}
		}
		return -1;
	}

	public int GetFieldIdWithColorBox()
	{
		foreach (KeyValuePair<int, Jewel> pair in this.jewels)
		{
			if (pair.Value != null && pair.Value.jewelType == JewelTypes.colorbox)
			{
				return pair.Value.fieldId;
			}
		}
		return -1;
	}

	public int GetFieldIdWithLock()
	{
		foreach (KeyValuePair<int, Jewel> pair in this.jewels)
		{
			if (pair.Value != null && pair.Value.jewelType == JewelTypes.standart && pair.Value.locks > 0)
			{
				return pair.Value.fieldId;
			}
		}
		return -1;
	}

	/// <summary>
	/// Collects every standard jewel carrying a bomb; the list may be empty.
	/// </summary>
	public List<int> GetFieldIdsWithBomb()
	{
		List<int> fieldIds = new List<int>();
		foreach (KeyValuePair<int, Jewel> pair in this.jewels)
		{
			if (pair.Value != null && pair.Value.jewelType == JewelTypes.standart && pair.Value.bomb)
			{
				fieldIds.Add(pair.Value.fieldId);
			}
		}
		return fieldIds;
	}

	/// <summary>
	/// Finds a move hint. Each field's connected group of one colour gives its longest straight run
	/// of two or more, and those runs become candidate pairs. Pairs can repeat, because every field
	/// in a group produces one. Returns the pair plus a third field, or null when no pair can be
	/// completed.
	/// </summary>
	public List<Field> CheckMapForHints()
	{
		List<List<Field>> pairs = new List<List<Field>>();
		for (int i = 0; i < this.fields.Count; i++)
		{
			if (this.fields[i].JewelId() != -1)
			{
				List<Field> group = this.GetFieldsByJewelAffected(this.fields[i].id);
				if (group != null)
				{
					if (group.Count >= 2)
					{
						List<Field> matchPair = this.GetMatchPair(group);
						if (matchPair != null)
						{
							if (matchPair.Count >= 2)
							{
								pairs.Add(matchPair);
							}
						}
					}
				}
			}
		}
		UDebug.Log("pairs.Count = " + pairs.Count);
		if (pairs.Count == 0)
		{
			return null;
		}
		// The Shuffle extension is applied before the scan, and the first pair that
		// CheckPairForMatch can complete is returned.
		pairs.Shuffle<List<Field>>();
		for (int j = 0; j < pairs.Count; j++)
		{
			UDebug.Log("Shuffled i = " + j);
			List<Field> hint = this.CheckPairForMatch(pairs[j]);
			if (hint != null)
			{
				return hint;
			}
		}
		return null;
	}

	/// <summary>
	/// Runs one matching pass over the whole board. current and neighbor are the two swapped
	/// fields, and they only decide where the bomb from a four-match lands. Matches are removed
	/// inside the loop, so later fields see the board after earlier removals. Returns true if
	/// anything matched or an amulet was collected.
	/// </summary>
	public bool CheckMapForMatches(Field current = null, Field neighbor = null)
	{
		bool result = false;
		bool hasFrozen = false;
		bool hasLocked = false;
		List<Jewel> amuletsToCollect = new List<Jewel>();
		for (int i = 0; i < this.fields.Count; i++)
		{
			if (this.fields[i].JewelId() != -1)
			{
				// A field pointing at a jewel id that is no longer in jewels is reset to empty
				// before any other check.
				if (this.GetJewelById(this.fields[i].JewelId(), false) == null)
				{
					this.fields[i].SetJewelId(-1);
				}
				else
				{
					// Amulets on bottom fields are only gathered here. They are collected after
					// the scan, and only when this pass matched or the controller is repositioning
					// or in booster swap mode.
					if (this.fields[i].finisher)
					{
						Jewel piece = this.GetJewelById(this.fields[i].JewelId(), false);
						if (piece.jewelType == JewelTypes.amulet)
						{
							amuletsToCollect.Add(piece);
						}
					}
					Jewel jewel = this.GetJewelById(this.fields[i].JewelId(), false);
					if (jewel != null)
					{
						if (jewel != null)
						{
							if (jewel.frozen)
							{
								hasFrozen = true;
							}
						}
						if (jewel != null)
						{
							if (jewel.locks > 0)
							{
								hasLocked = true;
							}
						}
					}
					List<Field> group = this.GetFieldsByJewelAffected(this.fields[i].id);
					if (group != null)
					{
						if (group.Count >= 3)
						{
							List<Field> match = this.GetMatchValue(group);
							if (match != null)
							{
								if (match.Count >= 3)
								{
									// Steps 1 to 5 map directly to a sound, and 6 and above all
									// play the sixth, so a seventh pass in a row plays p6.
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
									this.KillJewelsOnFields(match, current, neighbor);
									result = true;
								}
							}
						}
					}
				}
			}
		}
		// Booster availability is switched off when no frozen or locked jewel was seen; it is
		// never switched on here.
		if (!hasFrozen)
		{
			GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.breakice, false);
		}
		if (!hasLocked)
		{
			GameLevelController.Instance.onDemandBoosters.SetAvaiableValue(Boosters.unlock, false);
		}
		UDebug.LogWarning("JewelsController.Instance.inReposition = " + JewelsController.Instance.inReposition);
		if (result || JewelsController.Instance.inReposition || JewelsController.Instance.boosterSwapMode)
		{
			if (amuletsToCollect.Count > 0)
			{
				result = true;
				JewelsController.Instance.hintJewelIds = null;
				JewelsController.Instance.lastActionTime = Time.realtimeSinceStartup;
				JewelsController.Instance.lastActionCheckTime = Time.realtimeSinceStartup;
				for (int j = 0; j < amuletsToCollect.Count; j++)
				{
					Jewel jewel = amuletsToCollect[j];
					Field field = this.GetFieldById(jewel.fieldId);
					// Once the collected count reaches keyParts, touch input is turned off.
					GameLevelController.Instance.keyPartsCollected++;
					this.FreeAmulet(field, jewel);
					this.AddScores(field.fManager.tr.localPosition, Config.amulet_piece_getting_score);
					if (GameLevelController.Instance.keyPartsCollected == GameLevelController.Instance.keyParts)
					{
						GameLevelController.Instance.touchAllowed = false;
					}
				}
			}
		}
		// Only successful passes advance the step, so a pass with no match leaves the sound level
		// where it was.
		if (result)
		{
			this.currentMatchesStep++;
		}
		return result;
	}

	/// <summary>
	/// Runs the same scan as CheckMapForMatches but recolours matches instead of removing them.
	/// Recolouring can form a new match elsewhere, so a true result means another pass may find
	/// more.
	/// </summary>
	public bool SanitizeMapForMatches()
	{
		bool result = false;
		for (int i = 0; i < this.fields.Count; i++)
		{
			if (this.fields[i].JewelId() != -1)
			{
				List<Field> group = this.GetFieldsByJewelAffected(this.fields[i].id);
				if (group != null)
				{
					if (group.Count >= 3)
					{
						List<Field> match = this.GetMatchValue(group);
						if (match != null)
						{
							if (match.Count >= 3)
							{
								this.FixJewelsOnFields(match);
								result = true;
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Clears the isNew and isUsed flags, which otherwise keep jewels out of match groups.
	/// </summary>
	public void ResetJewelsList()
	{
		foreach (KeyValuePair<int, Jewel> pair in this.jewels)
		{
			Jewel jewel = pair.Value;
			jewel.isNew = false;
			jewel.isUsed = false;
		}
	}

	/// <summary>
	/// Plays the flight sound and animates from the field's world position, then kills the jewel
	/// and clears the field.
	/// </summary>
	public void FreeAmulet(Field f, Jewel j)
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_flying_amulet_part);
		GameLevelController.Instance.playArea.amuletManager.AnimateAmulet(j.visualType, this.fields[f.id].fManager.tr.position);
		j.jManager.Kill(null);
		this.fields[f.id].SetJewelId(-1);
	}

	/// <summary>
	/// Each field and jewel is stored as a Clone, and jewels keep their dictionary keys.
	/// </summary>
	public void SaveStateToBackup()
	{
		this.fieldsBackup = new List<Field>();
		foreach (Field field in this.fields)
		{
			this.fieldsBackup.Add(field.Clone());
		}
		this.jewelsBackup = new Dictionary<int, Jewel>();
		foreach (KeyValuePair<int, Jewel> pair in this.jewels)
		{
			this.jewelsBackup.Add(pair.Key, pair.Value.Clone());
		}
	}

	/// <summary>
	/// Restores clones of the backup rather than the backup objects, then replaces both backups
	/// with empty collections. A second restore without a new save therefore leaves fields and
	/// jewels empty. fieldsIds, amulets and the other members are not touched.
	/// </summary>
	public void ResetStateFromBackup()
	{
		this.fields = new List<Field>();
		foreach (Field field in this.fieldsBackup)
		{
			this.fields.Add(field.Clone());
		}
		this.jewels = new Dictionary<int, Jewel>();
		foreach (KeyValuePair<int, Jewel> pair in this.jewelsBackup)
		{
			this.jewels.Add(pair.Key, pair.Value.Clone());
		}
		this.fieldsBackup = new List<Field>();
		this.jewelsBackup = new Dictionary<int, Jewel>();
	}

	/// <summary>
	/// A field is a finisher when no existing field lies below it in its column. Example: in a
	/// column with fields at y = 3 and y = 5, only y = 5 is marked when nothing exists below it.
	/// The loop reaches y = mapHeight, where GetFieldByCoordinates returns null.
	/// </summary>
	private bool IsFieldFinisher(int id)
	{
		int x = this.fields[id].x;
		int y = this.fields[id].y;
		for (int i = y + 1; i <= this.mapHeight; i++)
		{
			Field below = this.GetFieldByCoordinates(x, i);
			if (below != null)
			{
				if (below.exists)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// For a horizontal or vertical pair, it looks at the cell just past each end. If that cell
	/// holds a draggable jewel, a same-coloured draggable standard jewel in one of its three other
	/// neighbours could be swapped in to make three. On success it returns the pair plus that
	/// jewel. The pair passed in is extended in place.
	/// </summary>
	private List<Field> CheckPairForMatch(List<Field> pair)
	{
		// The colour to match, taken from the pair's first jewel.
		Jewel pairJewel = this.GetJewelById(pair[0].JewelId(), false);
		List<Field> candidates = new List<Field>();
		Field pastEnd;
		// The order of pair[0] and pair[1] depends on which end the run walk started from, and
		// each of the four branches handles one direction. Example: the pair (3,2),(2,2) checks
		// the cell past one end, (4,2), with candidates (4,1), (4,3) and (5,2), and the cell past
		// the other end, (1,2), with candidates (1,1), (1,3) and (0,2).
		if (pair[0].x > pair[1].x)
		{
			pastEnd = this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y);
			if (pastEnd != null)
			{
				if (pastEnd.exists)
				{
					if (pastEnd.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(pastEnd.JewelId(), false)))
						{
							// A candidate is null when it lies off the grid, and the final loop
							// skips it.
							candidates.Add(this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y - 1));
							candidates.Add(this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y + 1));
							candidates.Add(this.GetFieldByCoordinates(pair[0].x + 2, pair[0].y));
						}
					}
				}
			}
			pastEnd = this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y);
			if (pastEnd != null)
			{
				if (pastEnd.exists)
				{
					if (pastEnd.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(pastEnd.JewelId(), false)))
						{
							candidates.Add(this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y - 1));
							candidates.Add(this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y + 1));
							candidates.Add(this.GetFieldByCoordinates(pair[1].x - 2, pair[1].y));
						}
					}
				}
			}
		}
		if (pair[0].x < pair[1].x)
		{
			pastEnd = this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y);
			if (pastEnd != null)
			{
				if (pastEnd.exists)
				{
					if (pastEnd.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(pastEnd.JewelId(), false)))
						{
							candidates.Add(this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y - 1));
							candidates.Add(this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y + 1));
							candidates.Add(this.GetFieldByCoordinates(pair[1].x + 2, pair[1].y));
						}
					}
				}
			}
			pastEnd = this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y);
			if (pastEnd != null)
			{
				if (pastEnd.exists)
				{
					if (pastEnd.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(pastEnd.JewelId(), false)))
						{
							candidates.Add(this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y - 1));
							candidates.Add(this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y + 1));
							candidates.Add(this.GetFieldByCoordinates(pair[0].x - 2, pair[0].y));
						}
					}
				}
			}
		}
		// Vertical pairs follow the same scheme, with y growing downward.
		if (pair[0].y > pair[1].y)
		{
			pastEnd = this.GetFieldByCoordinates(pair[0].x, pair[0].y + 1);
			if (pastEnd != null)
			{
				if (pastEnd.exists)
				{
					if (pastEnd.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(pastEnd.JewelId(), false)))
						{
							candidates.Add(this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y + 1));
							candidates.Add(this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y + 1));
							candidates.Add(this.GetFieldByCoordinates(pair[0].x, pair[0].y + 2));
						}
					}
				}
			}
			pastEnd = this.GetFieldByCoordinates(pair[1].x, pair[1].y - 1);
			if (pastEnd != null)
			{
				if (pastEnd.exists)
				{
					if (pastEnd.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(pastEnd.JewelId(), false)))
						{
							candidates.Add(this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y - 1));
							candidates.Add(this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y - 1));
							candidates.Add(this.GetFieldByCoordinates(pair[1].x, pair[1].y - 2));
						}
					}
				}
			}
		}
		if (pair[0].y < pair[1].y)
		{
			pastEnd = this.GetFieldByCoordinates(pair[1].x, pair[1].y + 1);
			if (pastEnd != null)
			{
				if (pastEnd.exists)
				{
					if (pastEnd.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(pastEnd.JewelId(), false)))
						{
							candidates.Add(this.GetFieldByCoordinates(pair[1].x + 1, pair[1].y + 1));
							candidates.Add(this.GetFieldByCoordinates(pair[1].x - 1, pair[1].y + 1));
							candidates.Add(this.GetFieldByCoordinates(pair[1].x, pair[1].y + 2));
						}
					}
				}
			}
			pastEnd = this.GetFieldByCoordinates(pair[0].x, pair[0].y - 1);
			if (pastEnd != null)
			{
				if (pastEnd.exists)
				{
					if (pastEnd.JewelId() != -1)
					{
						if (JewelsController.Instance.IsJewelDraggable(this.GetJewelById(pastEnd.JewelId(), false)))
						{
							candidates.Add(this.GetFieldByCoordinates(pair[0].x + 1, pair[0].y - 1));
							candidates.Add(this.GetFieldByCoordinates(pair[0].x - 1, pair[0].y - 1));
							candidates.Add(this.GetFieldByCoordinates(pair[0].x, pair[0].y - 2));
						}
					}
				}
			}
		}
		// The first candidate in insertion order that has a manager and is a draggable standard
		// jewel of the pair's colour wins. The pair list itself is extended and returned.
		for (int i = 0; i < candidates.Count; i++)
		{
			if (candidates[i] != null)
			{
				if (candidates[i].JewelId() > -1)
				{
					Jewel jewel = this.GetJewelById(candidates[i].JewelId(), false);
					if (jewel != null)
					{
						if (jewel.jManager != null)
						{
							if (jewel.jewelType == JewelTypes.standart)
							{
								if (jewel.visualType == pairJewel.visualType)
								{
									if (JewelsController.Instance.IsJewelDraggable(jewel))
									{
										pair.Add(candidates[i]);
										return pair;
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
	/// Walks a straight run from each field toward each neighbour in the same group and keeps runs
	/// of two or more. It returns the longest, the first one found on ties because the comparison
	/// is strict, or null if there is none. Example: the group (0,0), (1,0), (0,1) gives two runs
	/// of length 2, and the first is returned.
	/// </summary>
	private List<Field> GetMatchPair(List<Field> matchFields)
	{
		List<List<Field>> runs = new List<List<Field>>();
		for (int i = 0; i < matchFields.Count; i++)
		{
			Field currentField = matchFields[i];
			List<Field> matchNeighbors = this.GetMatchNeighbors(currentField, matchFields);
			for (int j = 0; j < matchNeighbors.Count; j++)
			{
				List<Field> run = this.CheckMatchedInDirection(currentField, matchNeighbors[j], matchFields);
				if (run.Count >= 2)
				{
					runs.Add(run);
				}
			}
		}
		if (runs.Count == 0)
		{
			return null;
		}
		int longest = 0;
		int index = -1;
		for (int k = 0; k < runs.Count; k++)
		{
			if (runs[k].Count > longest)
			{
				longest = runs[k].Count;
				index = k;
			}
		}
		return runs[index];
	}

	/// <summary>
	/// Builds match shapes from a group of one colour. Each straight run of three or more is first
	/// tested for a perpendicular run of three starting at its third cell, which gives a five-cell
	/// L. The crossing cell sits at index 2 in both L and T shapes, which KillJewelsOnFields relies
	/// on. Arms longer than two cells are cut off at five entries, and the longest shape wins, the
	/// first found on ties.
	/// </summary>
	private List<Field> GetMatchValue(List<Field> matchFields)
	{
		List<List<Field>> shapes = new List<List<Field>>();
		for (int i = 0; i < matchFields.Count; i++)
		{
			Field currentField = matchFields[i];
			List<Field> matchNeighbors = this.GetMatchNeighbors(currentField, matchFields);
			bool crossed = false;
			for (int j = 0; j < matchNeighbors.Count; j++)
			{
				List<Field> run = this.CheckMatchedInDirection(currentField, matchNeighbors[j], matchFields);
				if (run.Count >= 3)
				{
					// crossRun starts at crossField, so its entries 1 and 2 are the two cells
					// beyond the crossing.
					Field crossField = run[2];
					List<Field> crossNeighbors = this.GetMatchNeighbors(crossField, matchFields);
					for (int k = 0; k < crossNeighbors.Count; k++)
					{
						// Neighbours already in the run are skipped, so only the perpendicular
						// direction is followed.
						if (!run.Contains(crossNeighbors[k]))
						{
							List<Field> crossRun = this.CheckMatchedInDirection(crossField, crossNeighbors[k], matchFields);
							if (crossRun.Count >= 3)
							{
								List<Field> shape = new List<Field>();
								shape.Add(run[0]);
								shape.Add(run[1]);
								shape.Add(run[2]);
								shape.Add(crossRun[1]);
								shape.Add(crossRun[2]);
								shapes.Add(shape);
								crossed = true;
							}
						}
					}
					if (!crossed)
					{
						// Otherwise it tries a crossing at the middle cell, which gives a T shape.
						// The entries are reordered so the crossing cell, run[1], still lands at
						// index 2.
						crossField = run[1];
						crossNeighbors = this.GetMatchNeighbors(crossField, matchFields);
						for (int l = 0; l < crossNeighbors.Count; l++)
						{
							if (!run.Contains(crossNeighbors[l]))
							{
								List<Field> crossRun = this.CheckMatchedInDirection(crossField, crossNeighbors[l], matchFields);
								if (crossRun.Count >= 3)
								{
									List<Field> shape = new List<Field>();
									shape.Add(run[0]);
									shape.Add(run[2]);
									shape.Add(run[1]);
									shape.Add(crossRun[1]);
									shape.Add(crossRun[2]);
									shapes.Add(shape);
									crossed = true;
								}
							}
						}
					}
					// With no crossing, the plain run of three or more is kept; a run of four, for
					// example, becomes a four-entry shape.
					if (!crossed)
					{
						shapes.Add(run);
					}
				}
			}
		}
		if (shapes.Count == 0)
		{
			return null;
		}
		int longest = 0;
		int index = -1;
		for (int m = 0; m < shapes.Count; m++)
		{
			if (shapes[m].Count > longest)
			{
				longest = shapes[m].Count;
				index = m;
			}
		}
		return shapes[index];
	}

	/// <summary>
	/// Starts with the two given cells and keeps stepping by their offset while matchFields holds
	/// the next cell. Example: from (2,5),(3,5) it checks (4,5), then (5,5), and so on. The result
	/// always has at least two entries.
	/// </summary>
	private List<Field> CheckMatchedInDirection(Field currentField, Field nextField, List<Field> matchFields)
	{
		List<Field> run = new List<Field>();
		run.Add(currentField);
		run.Add(nextField);
		int dx = nextField.x - currentField.x;
		int dy = nextField.y - currentField.y;
		bool found = false;
		do
		{
			found = false;
			for (int i = 0; i < matchFields.Count; i++)
			{
				if (matchFields[i].x == nextField.x + dx && matchFields[i].y == nextField.y + dy)
				{
					found = true;
					nextField = matchFields[i];
					break;
				}
			}
			if (found)
			{
				run.Add(nextField);
			}
		}
		while (found);
		return run;
	}

	/// <summary>
	/// Returns the fields in matchFields that are orthogonally adjacent to currentField, found by
	/// comparing coordinates.
	/// </summary>
	private List<Field> GetMatchNeighbors(Field currentField, List<Field> matchFields)
	{
		List<Field> neighbors = new List<Field>();
		for (int i = 0; i < matchFields.Count; i++)
		{
			if (matchFields[i].x + 1 == currentField.x && matchFields[i].y == currentField.y)
			{
				neighbors.Add(matchFields[i]);
			}
			else if (matchFields[i].x - 1 == currentField.x && matchFields[i].y == currentField.y)
			{
				neighbors.Add(matchFields[i]);
			}
			else if (matchFields[i].x == currentField.x && matchFields[i].y + 1 == currentField.y)
			{
				neighbors.Add(matchFields[i]);
			}
			else if (matchFields[i].x == currentField.x)
			{
				if (matchFields[i].y - 1 == currentField.y)
				{
					neighbors.Add(matchFields[i]);
				}
			}
		}
		return neighbors;
	}

	/// <summary>
	/// Adds to the level total, shows a popup at the given position and refreshes the counter.
	/// </summary>
	public void AddScores(Vector3 position, int scores)
	{
		GameLevelController.Instance.levelScores += scores;
		GameLevelController.Instance.playArea.ShowScores(position, scores);
		GameLevelController.Instance.pointsCounter.SetCounter(GameLevelController.Instance.levelScores);
	}

	/// <summary>
	/// Removes one match shape according to its size. Three jewels are removed plainly and four
	/// make a bomb. Five or more make a star when the first and last entries differ in both axes
	/// (an L or T), and a colour box when they share a row or column.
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
		// Four in a line: the bomb goes on current, on neighbor when current is not in the match
		// but neighbor is, or on matchFields[2] when current is null. Its colour is read from the
		// jewel there before anything is removed.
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
			Jewel original = this.GetJewelByFieldId(field.id);
			int visualType = original.visualType;
			for (int i = 0; i < matchFields.Count; i++)
			{
				UDebug.Log("field id = " + matchFields[i].id);
				Jewel jewel = this.GetJewelByFieldId(matchFields[i].id);
				if (jewel != null && jewel.jManager != null)
				{
					// The jewel on the bomb field is converted. Every other jewel either loses a
					// layer through JewelLayerKill or, when nothing was peeled and it is not new,
					// is removed from the controller, sent to MoveToBomb toward the bomb field,
					// and its field emptied.
					if (jewel.fieldId == field.id)
					{
						UDebug.Log("JewelsController.Instance.ConvertJewelToBomb - " + jewel.jManager.gameObject.name);
						JewelsController.Instance.ConvertJewelToBomb(jewel, matchFields);
					}
					else if (!this.JewelLayerKill(jewel, string.Empty, matchFields))
					{
						if (!jewel.isNew)
						{
							UDebug.Log("move to bomb");
							JewelsController.Instance.RemoveFromJewels(jewel.jManager.jewelId);
							jewel.jManager.MoveToBomb(field);
							this.fields[matchFields[i].id].SetJewelId(-1);
						}
					}
					else
					{
						UDebug.Log(string.Concat(new object[]
						{
							"field ",
							jewel.fieldId,
							" - one layer removed | locks = ",
							jewel.locks
						}));
					}
				}
				else
				{
					UDebug.LogError("bomb creation | j OR j.jManager is NULL (field id = " + matchFields[i].id + ")");
					this.fields[matchFields[i].id].SetJewelId(-1);
				}
			}
			// If the chosen field was emptied during the loop, a new jewel with the saved colour
			// is created there and converted, so a bomb always results.
			Jewel bomb = this.GetJewelByFieldId(field.id);
			if (bomb == null)
			{
				UDebug.LogWarning("bomb is killed. Have to create new jewel");
				bomb = JewelsController.Instance.AddNewJewel(field.x, field.y);
				bomb.visualType = visualType;
				bomb.fieldId = field.id;
				this.fields[field.id].SetJewelId(bomb.jManager.jewelId);
				JewelsController.Instance.ConvertJewelToBomb(bomb, null);
			}
			GameLevelController.Instance.playArea.weaponManager.Charge(field);
			this.AddScores(field.fManager.tr.localPosition, Config.score_powerGem);
		}
		else if (matchFields.Count >= 5)
		{
			// GetMatchValue puts the run's starting cell first and the end of the cross arm last.
			// So in an L or T these two differ in both x and y, while in a straight run they share
			// one.
			int index = matchFields.Count - 1;
			if (matchFields[0].x != matchFields[index].x && matchFields[0].y != matchFields[index].y)
			{
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_create_star_bomb);
				// Index 2 is the crossing cell of the L or T, where the star is made.
				Field starField = this.GetFieldById(matchFields[2].id);
				Jewel original = this.GetJewelByFieldId(starField.id);
				int visualType = original.visualType;
				for (int j = 0; j < matchFields.Count; j++)
				{
					Jewel jewel = this.GetJewelByFieldId(matchFields[j].id);
					if (jewel != null && jewel.jManager != null)
					{
						if (jewel.fieldId == starField.id)
						{
							JewelsController.Instance.ConvertJewelToFiery(jewel, matchFields);
						}
						else if (!this.JewelLayerKill(jewel, string.Empty, matchFields))
						{
							if (!jewel.isNew)
							{
								jewel.jManager.Kill(null);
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
				Jewel star = this.GetJewelByFieldId(starField.id);
				if (star == null)
				{
					star = JewelsController.Instance.AddNewJewel(starField.x, starField.y);
					star.visualType = visualType;
					star.fieldId = starField.id;
					this.fields[starField.id].SetJewelId(star.jManager.jewelId);
					JewelsController.Instance.ConvertJewelToFiery(star, null);
				}
				this.AddScores(starField.fManager.tr.localPosition, Config.score_starGem);
				GameLevelController.Instance.playArea.weaponManager.Charge(starField);
			}
			else
			{
				SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_create_hypercube);
				// For a straight run of five or more, index 2 is the third cell from the start.
				Field boxField = this.GetFieldById(matchFields[2].id);
				for (int k = 0; k < matchFields.Count; k++)
				{
					Jewel jewel = this.GetJewelByFieldId(matchFields[k].id);
					if (jewel != null && jewel.jManager != null)
					{
						if (jewel.fieldId == boxField.id)
						{
							JewelsController.Instance.ConvertJewelToColorbox(jewel, matchFields);
						}
						else if (!this.JewelLayerKill(jewel, string.Empty, matchFields))
						{
							if (!jewel.isNew)
							{
								jewel.jManager.Kill(null);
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
				this.AddScores(boxField.fManager.tr.localPosition, Config.score_hiperGem);
				// A replacement colour box gets no colour copied, unlike the bomb and star paths.
				Jewel box = this.GetJewelByFieldId(boxField.id);
				if (box == null)
				{
					box = JewelsController.Instance.AddNewJewel(boxField.x, boxField.y);
					box.fieldId = boxField.id;
					this.fields[boxField.id].SetJewelId(box.jManager.jewelId);
					JewelsController.Instance.ConvertJewelToColorbox(box, null);
				}
				GameLevelController.Instance.playArea.weaponManager.Charge(boxField);
			}
		}
		else
		{
			// The score popup appears at the middle cell. Each jewel loses its lock first, else
			// its ice, else it is killed unless new; bomb and fiery jewels here get the ordinary
			// kill, not JewelLayerKill.
			this.AddScores(matchFields[1].fManager.tr.localPosition, Config.score_threeGems);
			for (int l = 0; l < matchFields.Count; l++)
			{
				Jewel jewel = this.GetJewelByFieldId(matchFields[l].id);
				if (jewel != null && jewel.jManager != null)
				{
					if (jewel.locks > 0)
					{
						jewel.jManager.Unlock();
					}
					else if (jewel.frozen)
					{
						jewel.jManager.Unfroze();
					}
					else if (!jewel.isNew)
					{
						jewel.jManager.Kill(null);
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
	/// Handles jewels that need more than a plain removal and returns true when it dealt with one.
	/// A locked jewel is unlocked, otherwise a frozen one is thawed. A bomb or fiery jewel that is
	/// not new is killed with doNotAffectFields passed on, and its field is cleared. False tells
	/// the caller to remove the jewel itself.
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
	/// Only the "bycolorbox" effect does anything; any other string, null or empty leaves the jewel
	/// untouched.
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
	/// Breaks a match by recolouring entries 1 and 2, each to a colour different from its own. Each
	/// draw repeats until Jewel.GetColor returns a different colour. Example: in a run of three red
	/// jewels, only the first stays red.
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
		Jewel jewel = this.GetJewelByFieldId(matchFields[1].id);
		int oldType = jewel.visualType;
		int newType = -1;
		do
		{
			newType = Jewel.GetColor(GameLevelController.Instance.gems);
		}
		while (newType == oldType);
		jewel.visualType = newType;
		jewel = this.GetJewelByFieldId(matchFields[2].id);
		oldType = jewel.visualType;
		newType = -1;
		do
		{
			newType = Jewel.GetColor(GameLevelController.Instance.gems);
		}
		while (newType == oldType);
		jewel.visualType = newType;
	}

	/// <summary>
	/// Gives the group a match may start from. It returns null when the field has no jewel, or
	/// holds an amulet, a colour box, a new or used jewel, any non-standard type, or a fiery jewel.
	/// Bomb jewels can still start groups.
	/// </summary>
	private List<Field> GetFieldsByJewelAffected(int fieldId)
	{
		Jewel jewel = this.GetJewelByFieldId(fieldId);
		if (jewel == null)
		{
			return null;
		}
		if (jewel.jewelType == JewelTypes.amulet)
		{
			return null;
		}
		if (jewel.jewelType == JewelTypes.colorbox)
		{
			return null;
		}
		if (jewel.isNew)
		{
			return null;
		}
		if (jewel.isUsed)
		{
			return null;
		}
		List<Field> result = null;
		if (jewel.jewelType == JewelTypes.standart)
		{
			if (!jewel.fiery)
			{
				result = this.FindNeigborsByType(fieldId, jewel.visualType);
			}
		}
		return result;
	}

	/// <summary>
	/// Breadth-first search over orthogonal neighbours that collects standard jewels of the given
	/// colour which are neither new nor used. Jewels of another colour are marked visited but not
	/// expanded, so the search stops at them. Example: red at (0,0), (1,0) and (1,1) with blue at
	/// (2,0) returns the three reds.
	/// </summary>
	private List<Field> FindNeigborsByType(int fieldId, int visualType)
	{
		List<Field> group = new List<Field>();
		Queue<int> queue = new Queue<int>();
		List<int> visited = new List<int>();
		queue.Enqueue(fieldId);
		do
		{
			int currentId = queue.Dequeue();
			if (!visited.Contains(currentId))
			{
				Jewel jewel = this.GetJewelByFieldId(currentId);
				if (jewel != null)
				{
					if (!jewel.isUsed)
					{
						if (!jewel.isNew)
						{
							if (jewel.jewelType == JewelTypes.standart)
							{
								if (jewel.visualType == visualType)
								{
									Field field = this.fields[currentId];
									group.Add(field);
									List<int> neighbors = this.GetAllowedNeigbors(field);
									if (neighbors.Count > 0)
									{
										for (int i = 0; i < neighbors.Count; i++)
										{
											queue.Enqueue(neighbors[i]);
										}
									}
								}
							}
							// visited is a list, so each membership test scans it.
							visited.Add(currentId);
						}
					}
				}
			}
		}
		while (queue.Count > 0);
		return group;
	}

	/// <summary>
	/// Checks up, down, left, then right. A neighbour counts when it exists and either holds a
	/// jewel or is blocked, so blocked cells still shape borders and are queued during the flood
	/// fill.
	/// </summary>
	public List<int> GetAllowedNeigbors(Field field)
	{
		List<int> ids = new List<int>();
		int x = field.x;
		int y = field.y;
		Field neighbor = this.GetFieldByCoordinates(x, y - 1);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0 || neighbor.blocked)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x, y + 1);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0 || neighbor.blocked)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x - 1, y);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0 || neighbor.blocked)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x + 1, y);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0 || neighbor.blocked)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		return ids;
	}

	/// <summary>
	/// Checks all eight surrounding cells (the row above, the row below, then left and right) and
	/// counts only those holding a jewel. Blocked empty cells are left out, unlike in
	/// GetAllowedNeigbors.
	/// </summary>
	public List<int> GetAllowedNeigborsBomb(Field field)
	{
		List<int> ids = new List<int>();
		int x = field.x;
		int y = field.y;
		Field neighbor = this.GetFieldByCoordinates(x, y - 1);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x + 1, y - 1);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x - 1, y - 1);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x, y + 1);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x + 1, y + 1);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x - 1, y + 1);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x - 1, y);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		neighbor = this.GetFieldByCoordinates(x + 1, y);
		if (neighbor != null)
		{
			if (neighbor.exists)
			{
				if (neighbor.JewelId() >= 0)
				{
					ids.Add(neighbor.id);
				}
			}
		}
		return ids;
	}

	/// <summary>
	/// Sets the open flag on each side that has an allowed neighbour, with smaller y being the top.
	/// Example: neighbours at (x + 1, y) and (x, y - 1) set openRight and openTop. A field with no
	/// such neighbour only logs an error and keeps its flags.
	/// </summary>
	private void InitFieldBorders(int fieldId)
	{
		List<int> neighbors = this.GetAllowedNeigbors(this.fields[fieldId]);
		if (neighbors != null)
		{
			if (neighbors.Count >= 1)
			{
				if (neighbors.Count == 4)
				{
					this.fields[fieldId].openTop = true;
					this.fields[fieldId].openBottom = true;
					this.fields[fieldId].openLeft = true;
					this.fields[fieldId].openRight = true;
				}
				else
				{
					for (int i = 0; i < neighbors.Count; i++)
					{
						if (this.fields[neighbors[i]].x > this.fields[fieldId].x)
						{
							this.fields[fieldId].openRight = true;
						}
						if (this.fields[neighbors[i]].x < this.fields[fieldId].x)
						{
							this.fields[fieldId].openLeft = true;
						}
						if (this.fields[neighbors[i]].y > this.fields[fieldId].y)
						{
							this.fields[fieldId].openBottom = true;
						}
						if (this.fields[neighbors[i]].y < this.fields[fieldId].y)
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
