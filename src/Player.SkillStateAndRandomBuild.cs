/*
 * Holds a Player partial and its nested SkillState. TeleportToNearestFloor scans eight directions
 * from the last tile for the closest free floor tile and teleports there. RandomizeRelic and
 * RandomizeBuild rebuild the outfit, relic and skill candidate pools, then pick one of each at
 * random. The parry helpers keep CheckForParry subscribed to incoming damage while the parry stat
 * is on. SkillState registers a skill with the player and its cooldown manager when it is
 * constructed, then moves each entry through start, optional hold, execute and conclude phases,
 * timed by normalized animation thresholds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chaos;
using Chaos.AnimatorExtensions;
using Chaos.ListExtensions;
using Chaos.TransformExtensions;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public partial class Player : Entity {
	// for base states
	public void TeleportToNearestFloor() {
		// Direction index a runs clockwise from 0 (row minus, column same) through 7 (row minus,
		// column minus); floorDistances keeps the step count found for each direction, and -1
		// means none was found.
		floorPosFound = false;
		for (int a = 0; a < floorDistances.Length; a++) floorDistances[a] = -1;

		for (int a = 0; a < floorDistances.Length; a++) {
			dirFloorPosFound = false;
			// Steps b run from 0 to 11, and b = 0 is the last tile itself, so if that tile is free
			// floor every direction records 0. Within one direction the first hit ends the search,
			// so only the nearest tile in that direction is kept.
			for (int b = 0; b < 12; b++) {
				if (dirFloorPosFound) break;
				switch (a) {
					case 0:
						if (floorDistances[a] == -1 && worldTileGrid.IsValidTile(lastTileRow - b, lastTileCol) &&
						    worldTileGrid[lastTileRow - b, lastTileCol].terrain == Tile.TerrainType.Floor &&
						    !worldTileGrid[lastTileRow - b, lastTileCol].obstacle) {
							floorDistances[a] = b;
							floorPosFound = true;
							dirFloorPosFound = true;
						}

						break;
					case 1:
						if (floorDistances[a] == -1 && worldTileGrid.IsValidTile(lastTileRow - b, lastTileCol + b) &&
						    worldTileGrid[lastTileRow - b, lastTileCol + b].terrain == Tile.TerrainType.Floor &&
						    !worldTileGrid[lastTileRow - b, lastTileCol + b].obstacle) {
							floorDistances[a] = b;
							floorPosFound = true;
							dirFloorPosFound = true;
						}

						break;
					case 2:
						if (floorDistances[a] == -1 && worldTileGrid.IsValidTile(lastTileRow, lastTileCol + b) &&
						    worldTileGrid[lastTileRow, lastTileCol + b].terrain == Tile.TerrainType.Floor &&
						    !worldTileGrid[lastTileRow, lastTileCol + b].obstacle) {
							floorDistances[a] = b;
							floorPosFound = true;
							dirFloorPosFound = true;
						}

						break;
					case 3:
						if (floorDistances[a] == -1 && worldTileGrid.IsValidTile(lastTileRow + b, lastTileCol + b) &&
						    worldTileGrid[lastTileRow + b, lastTileCol + b].terrain == Tile.TerrainType.Floor &&
						    !worldTileGrid[lastTileRow + b, lastTileCol + b].obstacle) {
							floorDistances[a] = b;
							floorPosFound = true;
							dirFloorPosFound = true;
						}

						break;
					case 4:
						if (floorDistances[a] == -1 && worldTileGrid.IsValidTile(lastTileRow + b, lastTileCol) &&
						    worldTileGrid[lastTileRow + b, lastTileCol].terrain == Tile.TerrainType.Floor &&
						    !worldTileGrid[lastTileRow + b, lastTileCol].obstacle) {
							floorDistances[a] = b;
							floorPosFound = true;
							dirFloorPosFound = true;
						}

						break;
					case 5:
						if (floorDistances[a] == -1 && worldTileGrid.IsValidTile(lastTileRow + b, lastTileCol - b) &&
						    worldTileGrid[lastTileRow + b, lastTileCol - b].terrain == Tile.TerrainType.Floor &&
						    !worldTileGrid[lastTileRow + b, lastTileCol - b].obstacle) {
							floorDistances[a] = b;
							floorPosFound = true;
							dirFloorPosFound = true;
						}

						break;
					case 6:
						if (floorDistances[a] == -1 && worldTileGrid.IsValidTile(lastTileRow, lastTileCol - b) &&
						    worldTileGrid[lastTileRow, lastTileCol - b].terrain == Tile.TerrainType.Floor &&
						    !worldTileGrid[lastTileRow, lastTileCol - b].obstacle) {
							floorDistances[a] = b;
							floorPosFound = true;
							dirFloorPosFound = true;
						}

						break;
					case 7:
						if (floorDistances[a] == -1 && worldTileGrid.IsValidTile(lastTileRow - b, lastTileCol - b) &&
						    worldTileGrid[lastTileRow - b, lastTileCol - b].terrain == Tile.TerrainType.Floor &&
						    !worldTileGrid[lastTileRow - b, lastTileCol - b].obstacle) {
							floorDistances[a] = b;
							floorPosFound = true;
							dirFloorPosFound = true;
						}

						break;
				}
			}
		}

		// Diagonal directions (odd a) are weighted by 1.414 per step. For example, a diagonal hit
		// at 3 steps scores 4.242, so a straight hit at 4 steps wins over it.
		for (int a = 0; a < floorFloatDistances.Length; a++) {
			if (floorDistances[a] == -1) floorFloatDistances[a] = -1;
			else if (a % 2 == 0) floorFloatDistances[a] = floorDistances[a];
			else floorFloatDistances[a] = floorDistances[a] + floorDistances[a] * 0.414f;
		}

		if (floorPosFound) {
			int closestDir = 0;
			float closestDirDist = 99999;
			int closestDirDist2 = 99999;
			// The test is a strict greater-than, so on a tie the lower direction index wins.
			for (int a = 0; a < floorFloatDistances.Length; a++) {
				if (floorFloatDistances[a] < 0) continue;
				if (closestDirDist > floorFloatDistances[a]) {
					closestDirDist = floorFloatDistances[a];
					closestDirDist2 = floorDistances[a];
					closestDir = a;
				}
			}

			// For diagonals closestDirDist is the weighted value, not the step count, so it is
			// replaced by the raw steps in closestDirDist2 and the offset here is b.
			closestDirDist = closestDirDist2;
			float moveTowardsRow = 0, moveTowardsCol = 0;
			switch (closestDir) {
				case 0:
					moveTowardsRow = lastTileRow - closestDirDist;
					moveTowardsCol = lastTileCol;
					break;
				case 1:
					moveTowardsRow = lastTileRow - closestDirDist;
					moveTowardsCol = lastTileCol + closestDirDist;
					break;
				case 2:
					moveTowardsRow = lastTileRow;
					moveTowardsCol = lastTileCol + closestDirDist;
					break;
				case 3:
					moveTowardsRow = lastTileRow + closestDirDist;
					moveTowardsCol = lastTileCol + closestDirDist;
					break;
				case 4:
					moveTowardsRow = lastTileRow + closestDirDist;
					moveTowardsCol = lastTileCol;
					break;
				case 5:
					moveTowardsRow = lastTileRow + closestDirDist;
					moveTowardsCol = lastTileCol - closestDirDist;
					break;
				case 6:
					moveTowardsRow = lastTileRow;
					moveTowardsCol = lastTileCol - closestDirDist;
					break;
				case 7:
					moveTowardsRow = lastTileRow - closestDirDist;
					moveTowardsCol = lastTileCol - closestDirDist;
					break;
			}

			// This turns tile indices into world coordinates. Rows grow downward, so the row is
			// negated, and the +0.5/-0.5 aims at the tile centre. For example, row 5, column 5
			// with no world offset gives (5.5, -5.5).
			if (worldTransform != null) {
				moveTowardsRow -= worldTransform.position.y;
				moveTowardsCol += worldTransform.position.x;
			}

			TeleportToArea(new Vector2(moveTowardsCol + 0.5f, -moveTowardsRow - 0.5f));
		}
	}
	/// <summary>
	/// Empties the whole inventory, rebuilds the non-cursed relic pool, and adds one relic picked
	/// uniformly from the first randRelicCount entries (the int Range upper bound is exclusive).
	/// </summary>
	public string RandomizeRelic() {
		string newID = null;
		inventory.ClearInventory();
		UpdateRandRelicIDs(true);
		newID = randRelicIDs[UnityEngine.Random.Range(0, randRelicCount)];
		inventory.AddItem(newID);
		return newID;
	}
	/// <summary>
	/// Steps run in a fixed order: outfit, then relic, then skills. The skill step reads the relic
	/// ID that this call just picked, so with randRelic false newRelicID stays null and the element
	/// stays Neutral.
	/// </summary>
	public void RandomizeBuild(bool randOutfit = true, bool randRelic = true, bool randArcana = true) {
		string newRelicID = null;
		if (randOutfit) {
			UpdateRandOutfitIDs();
			EquipOutfit(randOutfitIDs[UnityEngine.Random.Range(0, randOutfitCount)]);
		}

		if (randRelic) newRelicID = RandomizeRelic();

		// A SevenFlush relic forces every skill pool to its element.
		if (randArcana) {
			bool addedSkills = false;
			ElementType newElement = ElementType.Neutral;
			switch (newRelicID) {
				case "SevenFlushAir":
					newElement = ElementType.Air;
					break;
				case "SevenFlushEarth":
					newElement = ElementType.Earth;
					break;
				case "SevenFlushWater":
					newElement = ElementType.Water;
					break;
				case "SevenFlushFire":
					newElement = ElementType.Fire;
					break;
				case "SevenFlushLightning":
					newElement = ElementType.Lightning;
					break;
			}

			addedSkills = UpdateRandSkillsDict(newElement);
			// If the forced element cannot fill all four pools, the relic is rerolled up to 10
			// times while it is still a SevenFlush relic, and then the pools are rebuilt with no
			// element filter.
			if (newElement != ElementType.Neutral && !addedSkills) {
				for (int a = 0; newRelicID.Contains("SevenFlush") && a < 10; newRelicID = RandomizeRelic(), a++) { }

				UpdateRandSkillsDict();
			}

			string randSkillID = null;
			string randSigSkillID = null;
			string randOptSkillID = null;
			int sigSlotNo = 0;
			int optSlotNo = 0;
			SkillState randSkillState = null;

			randSkillState = GetBasicSkill();
			randSkillID = randSkillsDict[SpellBookUI.SkillEquipType.Basic].GetRandomValue();
			AssignSkillSlot(randSkillState.skillSlot, randSkillID);

			randSkillState = GetDashSkill();
			randSkillID = randSkillsDict[SpellBookUI.SkillEquipType.Dash].GetRandomValue();
			AssignSkillSlot(randSkillState.skillSlot, randSkillID);

			// The optional slot number is read here, before the signature slot is cleared and
			// reassigned.
			randSkillState = GetAnyStandardSkill();
			optSlotNo = randSkillState.skillSlot;

			// The current signature skill loses its signature flag and empowerment before its slot
			// is emptied, so it does not keep signature status once it is replaced.
			randSkillState = GetSignatureSkill();
			randSkillState.isSignature = false;
			randSkillState.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
			sigSlotNo = randSkillState.skillSlot;
			AssignSkillSlot(sigSlotNo, String.Empty);

			// The optional slot is emptied before the new signature is assigned, so the signature
			// pick is placed while the optional slot is empty.
			AssignSkillSlot(optSlotNo, String.Empty);
			randSigSkillID = randSkillsDict[SpellBookUI.SkillEquipType.Signature].GetRandomValue();
			AssignSkillSlot(sigSlotNo, randSigSkillID, true, true);

			randOptSkillID = randSkillsDict[SpellBookUI.SkillEquipType.Optional].GetRandomValue();
			// This loops until the picks differ. If the only optional skill is also the signature
			// pick, the optional slot is left empty.
			while (randOptSkillID == randSigSkillID &&
			       randSkillsDict[SpellBookUI.SkillEquipType.Optional].Any(id => id != randSigSkillID)) {
				randOptSkillID = randSkillsDict[SpellBookUI.SkillEquipType.Optional].GetRandomValue();
			}
			if (randOptSkillID == randSigSkillID) randOptSkillID = String.Empty;

			AssignSkillSlot(optSlotNo, randOptSkillID);
			// The cooldown display is refreshed once, after every slot assignment has finished.
			lowerHUD.cooldownUI.RefreshEntries();
		}
	}
	/// <summary>
	/// Rebuilds the four skill pools from the unlocked skills. Basic and dash skills go only to
	/// their own pool. Every other skill goes to Optional, and also to Signature when its signature
	/// variant is unlocked.
	/// </summary>
	public bool UpdateRandSkillsDict(ElementType forceElement = ElementType.Neutral) {
		if (randSkillsDict == null) randSkillsDict = new Dictionary<SpellBookUI.SkillEquipType, List<string>>();
		randSkillsDict.Clear();
		randSkillsDict[SpellBookUI.SkillEquipType.Basic] = new List<string>();
		randSkillsDict[SpellBookUI.SkillEquipType.Dash] = new List<string>();
		randSkillsDict[SpellBookUI.SkillEquipType.Optional] = new List<string>();
		randSkillsDict[SpellBookUI.SkillEquipType.Signature] = new List<string>();

		foreach (SkillState skill in skillsDict.Values) {
			if (!skill.isUnlocked) continue;
			if (forceElement != ElementType.Neutral && skill.element != forceElement) continue;
			if (skill.isBasic) randSkillsDict[SpellBookUI.SkillEquipType.Basic].Add(skill.skillID);
			else if (skill.isDash) randSkillsDict[SpellBookUI.SkillEquipType.Dash].Add(skill.skillID);
			else {
				randSkillsDict[SpellBookUI.SkillEquipType.Optional].Add(skill.skillID);
				if (skill.hasSignatureVariant && skill.signatureUnlocked)
					randSkillsDict[SpellBookUI.SkillEquipType.Signature].Add(skill.skillID);
			}
		}

		// With a forced element the result is false when any pool is empty. With Neutral the
		// result is true even if pools are empty.
		if (forceElement != ElementType.Neutral) {
			if (randSkillsDict[SpellBookUI.SkillEquipType.Basic].Count == 0 ||
			    randSkillsDict[SpellBookUI.SkillEquipType.Dash].Count == 0 ||
			    randSkillsDict[SpellBookUI.SkillEquipType.Optional].Count == 0 ||
			    randSkillsDict[SpellBookUI.SkillEquipType.Signature].Count == 0)
				return false;
		}

		return true;
	}
	/// <summary>
	/// The array is allocated only on the first call, sized to the outfit dictionary, and cleared
	/// on each call. randOutfitCount is the length of the filled prefix, and the "Pride" outfit is
	/// never added.
	/// </summary>
	public void UpdateRandOutfitIDs() {
		if (randOutfitIDs == null) randOutfitIDs = new string[Outfit.OutfitDict.Values.Count];
		for (int a = 0; a < randOutfitIDs.Length; a++) randOutfitIDs[a] = null;
		randOutfitCount = 0;

		foreach (Outfit outfit in Outfit.OutfitDict.Values.ToList()) {
			if (outfit.unlocked && outfit.outfitID != "Pride") {
				randOutfitIDs[randOutfitCount] = outfit.outfitID;
				randOutfitCount++;
			}
		}
	}
	/// <summary>
	/// Works the same way as UpdateRandOutfitIDs. Relics that are locked, combine-only, the two
	/// listed static IDs, or cursed when excludeCursed is set are skipped.
	/// </summary>
	public void UpdateRandRelicIDs(bool excludeCursed = true) {
		if (randRelicIDs == null) randRelicIDs = new string[LootManager.completeItemDict.Values.Count];
		for (int a = 0; a < randRelicIDs.Length; a++) randRelicIDs[a] = null;
		randRelicCount = 0;
		foreach (Item lootData in LootManager.completeItemDict.Values) {
			if (!Item.IsUnlocked(lootData.ID) || (excludeCursed && lootData.isCursed) || lootData.combineOnly ||
			    lootData.ID == BuffWithFriendship.staticID || lootData.ID == PlayerStartItem.staticID) continue;
			randRelicIDs[randRelicCount] = lootData.ID;
			randRelicCount++;
		}
	}
	/// <summary>
	/// A null mod leaves everything unchanged. The handler is always removed before it may be added
	/// back, so at most one subscription from this method exists, and it exists only while the
	/// stat's current value is true.
	/// </summary>
	public void SetParryCheckStatus(BoolVarStatMod givenMod, bool givenStatus) {
		if (givenMod == null) return;
		parryAvailStat.Modify(givenMod, givenStatus);
		health.takeDamageEnterHandlers -= CheckForParry;
		if (parryAvailStat.CurrentValue) health.takeDamageEnterHandlers += CheckForParry;
	}
	/// <summary>
	/// Runs when damage starts to be taken. Status-effect hits, null attacks, or a guard that is
	/// already set are ignored.
	/// </summary>
	void CheckForParry(AttackInfo givenAtkInfo, Entity givenEnt) {
		if (givenAtkInfo == null || givenAtkInfo.isStatusEffect || health.GuardNextAtk) return;
		// A parry is possible only in a dash-derived state, Slide, Parry, Idle, or Run while
		// parryActive is set.
		if (fsm.currentState is BaseDashState || currentStateName == SlideState.staticID ||
		    currentStateName == ParryState.staticID || currentStateName == "Idle" ||
		    (parryActive && currentStateName == "Run")) {
			parryInputVec = GetInputVector(false, false, false);
			// The raw input must be within 50 degrees of the reversed attack vector, so the player
			// must push toward the attacker. For example, an attack vector (1,0) gives a target of
			// (-1,0), and input (-1,0.5) is about 26.6 degrees off, so it parries. Vector2.Angle
			// returns 0 when either vector is zero, so with no input held this test passes.
			if (Vector2.Angle(parryInputVec, -givenAtkInfo.attackingVector) > 50f)
				return;

			health.GuardNextAtk = true;
			PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, givenAtkInfo.attackerPosition,
				givenAtkInfo.targetPosition);
			CameraController.ShakeCamera();
			TimeScaleController.SetTimeScaleDelayOverRealTime(0.0625f, 0.01f);
			// The parry dash runs opposite to the held input.
			movement.dashVector = -parryInputVec;
			fsm.ChangeState(ParryState.staticID, true);
			if (parryEventHandlers != null) parryEventHandlers(givenAtkInfo, parryInputVec);
		}
	}
	static List<string> animStrList = new List<string> { forehandAnimStr, backhandAnimStr, pbaoeAnimStr, kickAnimStr, chargeAnimStr, dashAnimStr, slideAnimStr, parryAnimStr, hurtAnimStr, gslamAnimStr, jumpAnimStr, fallAnimStr };
	/// <summary>
	/// Tests the predicate against each of the first maxSkillCount slots. Empty slots are passed in
	/// as null, so the condition must accept null.
	/// </summary>
	public bool HasSkillType(SkillApplyCondition givenCondition) {
		for (int a = 0; a < maxSkillCount; a++) {
			if (givenCondition(assignedSkills[a])) return true;
		}

		return false;
	}
	/// <summary>
	/// The button name is "Skill" plus the slot, for example "Skill2". checkButtonHeld chooses
	/// between held and pressed-this-frame. An empty slot or a refused Transition gives false.
	/// </summary>
	public bool TransitionToSkill(int skillNo, bool checkButtonHeld = false) {
		if (checkButtonHeld ? inputDevice.GetButton("Skill" + skillNo) : inputDevice.GetButtonDown("Skill" + skillNo))
			return assignedSkills[skillNo] != null && assignedSkills[skillNo].Transition();
		return false;
	}

	/// <summary>
	/// Slots are tried in ascending order and the first successful transition stops the loop, so
	/// when several buttons are active the lower slot wins. ignoreStr is compared against the state
	/// name.
	/// </summary>
	public bool HandleSkills(bool allowButtonHeld = false, string ignoreStr = "") {
		for (int a = 0; a < maxSkillCount; a++) {
			if (assignedSkills[a] == null || assignedSkills[a].name == ignoreStr)
				continue;
			if (TransitionToSkill(a, allowButtonHeld)) return true;
		}

		return false;
	}

	public static readonly Color OutlineColorDisabledDefault = Globals.transparentColor;
	static float diagonalInputDiffRange = 0.35f;
	public static string deadStateName = "Dead";
	/// <summary>
	/// Only the six listed elements have keys. SetSkillData adds each skill ID to its element's
	/// list at most once.
	/// </summary>
	public static Dictionary<ElementType, List<string>> elementSkillDict = new Dictionary<ElementType, List<string>>
		{ { ElementType.Chaos, new List<string>() }, { ElementType.Earth, new List<string>() }, { ElementType.Fire, new List<string>() }, { ElementType.Air, new List<string>() }, { ElementType.Water, new List<string>() }, { ElementType.Lightning, new List<string>() } };
	public static Dictionary<Item.Category, List<string>> newItems = new Dictionary<Item.Category, List<string>>
		{ { Item.Category.Offense, new List<string>() }, { Item.Category.Defense, new List<string>() }, { Item.Category.Misc, new List<string>() } };
	/// <summary>
	/// Each emote type maps to one or more string IDs.
	/// </summary>
	static Tuple<EmoteType, List<string>>[] emoteTupleArray = new Tuple<EmoteType, List<string>>[] {
		new Tuple<EmoteType, List<string>>(EmoteType.Reward, new List<string> {
			"Correct"
		}), new Tuple<EmoteType, List<string>>(EmoteType.MenuError, new List<string> {
			"MenuError"
		}), new Tuple<EmoteType, List<string>>(EmoteType.Charm, new List<string> {
			"CharmShort"
		}), new Tuple<EmoteType, List<string>>(EmoteType.Idle, new List<string> {
			"BossRush0",
			"Banker0",
			"Looper0"
		}), new Tuple<EmoteType, List<string>>(EmoteType.Happy, new List<string> {
			"Collector0",
			"Jeweler0"
		}), new Tuple<EmoteType, List<string>>(EmoteType.Sad, new List<string> {
			"AirBossHurt0",
			"EarthBossHurt1",
			"FinalBossHurt3",
			"FireBossHurt0",
			"IceBossHurt1"
		}), new Tuple<EmoteType, List<string>>(EmoteType.Idea, new List<string> {
			"Artisan0",
			"Banker1",
			"CursedMerchant0",
			"IceBossLaugh"
		}), new Tuple<EmoteType, List<string>>(EmoteType.Story, new List<string> {
			"Doctor0",
			"Doctor1",
			"OldWizard0",
			"OldWizard1"
		}), new Tuple<EmoteType, List<string>>(EmoteType.Scientific, new List<string> {
			"Tailor0",
			"Virtuoso0"
		}), new Tuple<EmoteType, List<string>>(EmoteType.Warning, new List<string> {
			"HealthLow"
		})
	};

	public partial class SkillState : State<Player> {
		// ------------------------------------------------
		// The name string that will be the sprite sheet ID
		// ------------------------------------------------
		public string skillID = "UnnamedSkill";
		/// <summary>
		/// These thresholds, like the anim times below, are normalized animation times. They are
		/// compared through AnimPlayed and passed as normalizedTime to PlayDirectional.
		/// </summary>
		public float cancelThreshold = 1f;
		public float runThreshold = 1f;
		public float exitThreshold = 1f;
		public StatData skillData;
		public ElementType element;
		public bool isUnlocked = false;
		public bool hasSignatureVariant = false;
		public bool signatureUnlocked = false;
		public bool isSignature = false;
		public int currentLevel = 0;
		public bool isUltimate = false;
		public BoolVarStat empoweredStat;
		/// <summary>
		/// Holds the index of this skill in parent.assignedSkills, or -1 when it is not assigned.
		/// SetSkillSlot refreshes it.
		/// </summary>
		public int skillSlot = -1;
		public bool isBasic = false;
		public bool isDash = false;
		public bool isMovementSkill = false;
		public bool isJumpSkill = false;
		public bool isMeleeSkill = false;
		public bool isProjectileSkill = false;
		public bool isBuffSkill = false;
		public bool isSummonSkill = false;
		public float currentAnimTime = 0;
		public float animStartTime = 0;
		public float animHoldTime;
		public float animExecTime;
		public Vector2 inputVector;
		public bool isChargeSkill = false;
		public bool applyStopElementStatus = false;
		// by default, the pretransition state is an OnEnter state for most uses, so start cooldown is true by default.
		// charge delay is the default delay for a charge state.
		// dashes use pre transition state for an Update because they need to run in both the pretransition state AND their own state, so start cooldown happens after that.
		public bool startCooldownOnEnter = true;
		public bool disableStartCooldown = false;
		public Cooldown cooldownRef;
		public bool useSmartCD = false;
		public bool cdStarted = false;
		public bool allowSelfTransition = false;
		public bool allowRepeating = false;
		/// <summary>
		/// When set, IsReady refuses a self-transitioning, non-repeating skill. BaseOnEnter sets
		/// the lock, and UpdateRepeatLock clears it on button release, so repeating needs a fresh
		/// press.
		/// </summary>
		public bool repeatLock = false;
		public bool updateHoldAnim = true;
		public bool isHoldSkill = false;
		public bool holdStarted = false;
		public bool holdReleased = false;
		public bool skillExecuted = false;
		public SkillState prevSkillState = null;
		/// <summary>
		/// The order matters: skillID must be set before SetSkillData looks it up, and
		/// RegisterSkill reads the cooldown from skillData, so it must come after SetSkillData.
		/// </summary>
		public SkillState(string newName, FSM newFSM, Player newEnt) : base(newName, newFSM, newEnt) {
			InitializeSkill();
			skillID = newName;
			SetSkillData();
			RegisterSkill();
		}
		/// <summary>
		/// Reads the empoweredStat built in InitializeSkill, which the constructor calls before
		/// anything else.
		/// </summary>
		public virtual bool IsEmpowered => empoweredStat.CurrentValue;
		public virtual string OnEnterAnimStr {
			get { return parent.NextHandAnimStr; }
		}
		public virtual string OnHoldAnimStr {
			get { return parent.LastHandAnimStr; }
		}
		public void InitializeSkill() {
			currentLevel = 0;
			isUltimate = false;
			isUnlocked = false;
			signatureUnlocked = false;
			empoweredStat = new BoolVarStat(false);
		}
		/// <summary>
		/// With the defaults, the animation starts at 0, a hold begins at 0.2, execution happens at
		/// 0.3, and CancelToSkills may cancel from 0.6.
		/// </summary>
		public virtual void SetAnimTimes(float newStart = 0f, float newHold = 0.2f, float newExecute = 0.3f, float newCancel = 0.6f, float newRun = 0.8f, float newExit = 1f) {
			animStartTime = newStart;
			animHoldTime = newHold;
			animExecTime = newExecute;
			cancelThreshold = newCancel;
			runThreshold = newRun;
			exitThreshold = newExit;
		}
		/// <summary>
		/// Writes to cooldownRef, so it must run after RegisterSkill. The skill starts with all
		/// maxCharges available, and both stopwatch IDs are reset to -1.
		/// </summary>
		public void InitChargeSkillSettings(int maxCharges, float delayBetweenCharges, StatData statData, SkillState skillState) {
			isChargeSkill = true;
			cooldownRef.isChargeSkill = true;
			cooldownRef.chargeCount = maxCharges;
			cooldownRef.MaxChargeCount = maxCharges;
			cooldownRef.chargeDelayTime = delayBetweenCharges;
			cooldownRef.statData = statData;
			cooldownRef.skillState = skillState;
			cooldownRef.remainingTimeStopwatchID = -1;
			cooldownRef.delayStopwatchID = -1;
		}

		/// <summary>
		/// The empower event fires on every call, even when the stat's value does not change.
		/// </summary>
		public virtual void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
			empoweredStat.Modify(givenMod, givenStatus);
			if (parent.skillEmpowerEventHandlers != null) parent.skillEmpowerEventHandlers(this);
		}

		/// <summary>
		/// If no data is found, the skill's element keeps its default. Enum.Parse throws when the
		/// stored elementType string names no ElementType.
		/// </summary>
		public void SetSkillData() {
			skillData = StatManager.GetSkillData(parent.skillCategory, skillID);

			if (skillData == null) {
				Debug.Log($"No skillData found in StatManager for skillID: {skillID} in category: {parent.skillCategory}");
				return;
			}
			element = (ElementType)Enum.Parse(typeof(ElementType), skillData.GetValue<string>("elementType"));
			if (!elementSkillDict[element].Contains(skillID)) elementSkillDict[element].Add(skillID);
		}
		/// <summary>
		/// A later skill with the same ID replaces the earlier entry in skillsDict. The cooldown is
		/// registered at currentLevel, which InitializeSkill has set to 0.
		/// </summary>
		public void RegisterSkill() {
			parent.skillsDict[skillID] = this;
			parent.cooldownManager.Add(skillID, skillData.GetValue<float>("cooldown", currentLevel), skillData, this);
			cooldownRef = parent.cooldownManager.cooldowns[skillID];
		}
		/// <summary>
		/// Movement skills are blocked while movement is disabled. Ultimates are gated by
		/// IsOverdriveReady instead of the cooldown, and all other skills by cooldownRef.Ready.
		/// </summary>
		public virtual bool IsReady() {
			if ((isMovementSkill && !parent.MovementEnabled) || (isUltimate && !IsOverdriveReady()) ||
			    (!isUltimate && !cooldownRef.Ready))
				return false;
			if (allowSelfTransition && !allowRepeating && repeatLock) return false;
			return true;
		}

		public virtual bool IsOverdriveReady() {
			return true;
		}

		/// <summary>
		/// Entering the state this FSM is already in is refused unless allowSelfTransition is set.
		/// </summary>
		public bool Transition() {
			if (!IsReady() || (!allowSelfTransition && fsm.currentStateName == skillID)) return false;
			fsm.ChangeState(skillID, true);
			return true;
		}
		/// <summary>
		/// Uses the first slot whose skill ID matches, or -1 when no slot does.
		/// </summary>
		public int SetSkillSlot() {
			for (int a = 0; a < parent.assignedSkills.Length; a++) {
				if (parent.assignedSkills[a] == null) continue;
				if (parent.assignedSkills[a].skillID == skillID) {
					skillSlot = a;
					return skillSlot;
				}
			}

			skillSlot = -1;
			return skillSlot;
		}
		public void SetRepeatLock(bool setLock = true) {
			repeatLock = setLock;
		}
		/// <summary>
		/// With no skill slot nothing happens. Otherwise the default button is "Skill" plus the
		/// slot, and releasing it clears the repeat lock.
		/// </summary>
		public void UpdateRepeatLock(string buttonName = "") {
			if (skillSlot == -1) return;
			if (buttonName == String.Empty) buttonName = $"Skill{skillSlot}";
			if (parent.inputDevice.GetButtonUp(buttonName)) SetRepeatLock(false);
		}
		/// <summary>
		/// With useSmartCD the timer starts at most once per entry, because BaseOnEnter resets
		/// cdStarted.
		/// </summary>
		public virtual void StartCooldownTimer(float overrideValue = -1, bool expendCharge = true) {
			if (useSmartCD) {
				if (cdStarted) return;
				cdStarted = true;
			}

			// && binds before ||, so this returns when the base cooldown is 0 with no override, or
			// when the parent is missing or inactive.
			if (skillData.GetValue<float>("cooldown") == 0 && overrideValue == -1 || parent == null ||
			    parent.gameObject == null || !parent.gameObject.activeSelf)
				return;

			// For charge skills overrideValue is used as the number of charges to spend. For
			// example, 3 charges with override 2 leave 1, and with override -1 one charge is
			// spent, leaving 2. The count never drops below 0.
			if (isChargeSkill) {
				if (expendCharge && cooldownRef.chargeCount > 0) {
					cooldownRef.chargeCount = Mathf.Max(0,
						cooldownRef.chargeCount - (overrideValue > 0 ? (int)overrideValue : 1));
				}

				parent.StartCoroutine(parent.cooldownManager.StartChargeCounter(skillID));
			}
			else parent.cooldownManager.StartCooldownTimer(skillID, overrideValue);
		}
		public void ApplyStopElement() {
			if (parent.dotManager != null) {
				parent.dotManager.ApplyStopElement(element);
			}
		}
		/// <summary>
		/// This is shared entry work: lock repeats, refresh the slot, raise the enter event, then
		/// raise the cancel events from the previous skill state.
		/// </summary>
		public void BaseOnEnter() {
			SetRepeatLock(true);
			SetSkillSlot();
			if (parent.skillEnterEventHandlers != null) parent.skillEnterEventHandlers(this);
			if (fsm.previousState is SkillState) {
				prevSkillState = fsm.previousState as SkillState;
				// Because this is an else-if chain, entering a dash from a basic skill raises
				// cancelFromBasic and not cancelToDash.
				if (isBasic) {
					if (!prevSkillState.isBasic && parent.cancelToBasicEventHandlers != null)
						parent.cancelToBasicEventHandlers(this, prevSkillState);
				}
				else if (prevSkillState.isBasic && parent.cancelFromBasicEventHandlers != null)
					parent.cancelFromBasicEventHandlers(this, prevSkillState);
				else if (isDash) {
					if (parent.cancelToDashEventHandlers != null) parent.cancelToDashEventHandlers(this, prevSkillState);
				}
			}
			// cdStarted is reset before the cooldown may start, so smart cooldowns can fire once
			// for this entry.
			cdStarted = false;
			if (!disableStartCooldown && startCooldownOnEnter) StartCooldownTimer();
			if (applyStopElementStatus) ApplyStopElement();
		}
		/// <summary>
		/// The hold and execute flags are reset after BaseOnEnter, and the input vector is captured
		/// once at entry.
		/// </summary>
		public override void OnEnter() {
			BaseOnEnter();
			inputVector = parent.GetInputVector();
			parent.anim.PlayDirectional(OnEnterAnimStr, normalizedTime: animStartTime);
			holdStarted = false;
			holdReleased = false;
			skillExecuted = false;
		}
		/// <summary>
		/// Phases: after execution, ConcludeSkill runs on the next Update. A hold skill waits for
		/// animHoldTime, then polls the button each frame until it is released, then executes.
		/// Other skills execute once animExecTime has played.
		/// </summary>
		public override void Update() {
			UpdateRepeatLock();
			if (skillExecuted) ConcludeSkill();
			else if (isHoldSkill) {
				if (holdReleased) ExecuteSkill();
				else if (holdStarted) HandleHoldButton();
				else holdStarted = parent.anim.AnimPlayed(animHoldTime);
			}
			else if (parent.anim.AnimPlayed(animExecTime)) ExecuteSkill();
		}
		/// <summary>
		/// While holding, the input vector is refreshed and the hold pose is replayed at
		/// animHoldTime every frame. Release is read from the "Skill" button of the current slot.
		/// </summary>
		public virtual void HandleHoldButton() {
			inputVector = GetInputVector();
			if (updateHoldAnim) parent.anim.PlayDirectional(OnHoldAnimStr, normalizedTime: animHoldTime);
			holdReleased = !parent.inputDevice.GetButton($"Skill{skillSlot}");
		}
		// no start cooldown command in here because too many behaviours use this as the main Update state.
		public virtual void ExecuteSkill() {
			skillExecuted = true;
			AnnounceSkillExecuteEvent();
		}
		public virtual void AnnounceSkillExecuteEvent() {
			if (parent.skillExecEventHandlers != null) parent.skillExecEventHandlers(this);
		}
		public virtual void ConcludeSkill() {
			ExitToSkillOrRunOrIdle();
		}
		/// <summary>
		/// A non-repeating self-transition skill unlocks when it leaves for a different state type.
		/// Skills that do not start their cooldown on enter start it here.
		/// </summary>
		public override void OnExit() {
			if (allowSelfTransition && !allowRepeating && GetType() != fsm.nextState.GetType())
				SetRepeatLock(false);
			if (!disableStartCooldown && !startCooldownOnEnter) StartCooldownTimer();
			if (parent.skillExitEventHandlers != null) parent.skillExitEventHandlers(this);
		}
		/// <summary>
		/// Keeps skillData's level in step with the skill, so values looked up by level follow it.
		/// </summary>
		public void SetSkillLevel(int skillLevel) {
			currentLevel = skillLevel;
			skillData.currentLevel = skillLevel;
		}
		public Vector2 GetInputVector(bool faceInputVector = true, bool useAimVector = true, bool ignoreZero = true) {
			return parent.GetInputVector(faceInputVector, useAimVector, ignoreZero);
		}
		SkillState cancelToDashSkill;
		/// <summary>
		/// Looks up the dash skill, refreshes its slot, and transitions through that slot's button.
		/// </summary>
		public bool CancelToDash(bool enableButtonHeld = false) {
			cancelToDashSkill = parent.GetDashSkill();
			if (cancelToDashSkill == null) return false;
			return parent.TransitionToSkill(cancelToDashSkill.SetSkillSlot(), enableButtonHeld);
		}
		/// <summary>
		/// Cancelling is allowed once cancelThreshold has played (0.6 by default) or when forced,
		/// and then any assigned skill may fire from a held button.
		/// </summary>
		public bool CancelToSkills(bool overrideThresholdReq = false) {
			return (overrideThresholdReq || parent.anim.AnimPlayed(cancelThreshold)) && parent.HandleSkills(true);
		}
	}
}
