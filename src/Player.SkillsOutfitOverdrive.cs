/*
 * Runs the overdrive meter each frame, looks up the player's skills, equips outfits and their
 * palette colors, and handles skills being picked up, dropped, removed and unlocked.
 * HandleOverdrive moves between charging and ready: it fills to overdriveMaxValue, fires the
 * signature skill or a substitute effect on button press, and expires at overdriveMinValue. Most
 * skill lookups scan assignedSkills up to maxSkillCount and return the first match, and some also
 * check stockSkill. PickUpSkill, HandleSkillDrop, RemoveSkill and AssignSkillSlot all change
 * assignedSkills, stockSkill and the entries of skillsDict, then fire their event handlers and
 * AnnounceSkillChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Chaos.ListExtensions;

public partial class Player : Entity
{
    #region Overdrive
    /// <summary>
    /// Ends overdrive at once, with the same resets as the expiry branch of HandleOverdrive. The
    /// announcement always reports not timed out, because overdriveTimedOut is cleared just before
    /// it. The sound plays even during loading or slow time.
    /// </summary>
    public void ForceOverdriveExpire()
    {
        // With progress at the minimum, the next HandleOverdrive call starts in the charging
        // branch and must refill to overdriveMaxValue.
        OverdriveProgress = overdriveMinValue;
        overdriveTimedOut = false;

        overdriveReady = false;
        AnnounceOverdriveEvent(false, overdriveTimedOut);

        ToggleOverdriveEffects(false);
        spriteMaterial.SetColor("_OutlineColor", OutlineColorDisabled);
        spriteMaterial.SetColor("_OutlineColor2", OutlineColor2Disabled);
        curOverdriveDecayRate = overdriveBuildDecayRate;
        // Set after the announcement so later expiries read true until a triggered use clears the
        // flag again.
        overdriveTimedOut = true;

        SoundManager.PlayAudio("PlayerOverdriveExpire");
    }
    /// <summary>
    /// Called once per frame. It has three stages: tracking the running signature cast, switching
    /// the ready state, then decaying the meter. Early returns skip the decay for that frame.
    /// </summary>
    public void HandleOverdrive()
    {
        // Check on Signature Skill State
        if (overdriveSkillRef != null)
        {
            // The signature cast has ended once the state machine leaves its state. The ultimate
            // flag is then dropped and the card fades out. While the cast continues, the card
            // follows the player 2.125 units above.
            if (fsm.currentStateName != overdriveSkillRef.skillID)
            {
                overdriveSkillRef.isUltimate = false;
                overdriveSkillRef = null;
                if (overdriveCard != null) { overdriveCard.ForceFadeOut(); }
            }
            else if (overdriveCard != null)
            {
                overdriveCard.transform.position = transform.position + new Vector3(0, 2.125f, 0);
            }
        }
        // Check OD State
        if (!overdriveReady)
        {
            // The meter has just filled. Effects, the outline colors and the faster active decay
            // rate are switched on.
            if (OverdriveProgress >= overdriveMaxValue)
            {
                overdriveReady = true;
                AnnounceOverdriveEvent(true, false);

                ToggleOverdriveEffects(true);
                overdriveEffects.Burst(10, true, false, true);
                spriteMaterial.SetColor("_OutlineColor", OutlineColor);
                spriteMaterial.SetColor("_OutlineColor2", OutlineColor2);
                curOverdriveDecayRate = overdriveActiveDecayRate;

                overdriveSkillRef = GetSignatureSkill();
                if (overdriveSkillRef != null)
                {
                    // Filling the meter resets the signature skill's cooldown so it can be used
                    // right away. The reference is cleared afterwards so the top block does not
                    // treat it as a running cast.
                    overdriveSkillRef.cooldownRef.Reset();
                }
                overdriveSkillRef = null;
                overdriveDoubleUsed = false;
                return;
            }
        }
        else
        {
            // Force OD to expire
            if (OverdriveProgress <= overdriveMinValue)
            {
                overdriveReady = false;
                AnnounceOverdriveEvent(false, overdriveTimedOut);

                ToggleOverdriveEffects(false);
                spriteMaterial.SetColor("_OutlineColor", OutlineColorDisabled);
                spriteMaterial.SetColor("_OutlineColor2", OutlineColor2Disabled);
                curOverdriveDecayRate = overdriveBuildDecayRate;
                overdriveTimedOut = true;
                // The expiry sound is left out during loading screens and whenever time runs below
                // normal speed, for example during the freeze that a trigger starts.
                if (!LoadingScreen.loading && Time.timeScale >= 1f)
                { SoundManager.PlayAudio("PlayerOverdriveExpire"); }
                return;
            }
            else
            {
                // Fetched every ready frame. If a cast is queued below, this reference is what the
                // top block watches on later frames.
                overdriveSkillRef = GetSignatureSkill();
                // Default/Special OD Triggers
                if (!airborneStat.CurrentValue && overdriveSkillRef != null && overdriveSkillRef.IsOverdriveReady()
                    && inputDevice.GetButton("Skill" + overdriveSkillRef.skillSlot)
                    && fsm.currentStateName != overdriveSkillRef.skillID
                    && fsm.currentStateName != "Dead" && fsm.currentStateName != "Fall" && fsm.currentStateName != "Frozen"
                    && fsm.currentStateName != "Paused" && fsm.currentStateName != "TeleToLoc" && health.CurrentHealthValue > 0)
                {
                    // This upgrade refreshes every cooldown and pings the HUD before either
                    // trigger branch runs.
                    if (overdriveResetsCD.CurrentValue)
                    {
                        cooldownManager.ResetCooldowns();
                        hud.MiscPing("HourglassUI");
                    }

                    // The substitute branch never casts the signature skill. The first use under
                    // the double stat only pauses decay and keeps the meter. Any other use expires
                    // overdrive at once.
                    if (overdriveForceInstead.CurrentValue)
                    {
                        if (overdriveDoubleStat.CurrentValue && !overdriveDoubleUsed)
                        {
                            overdriveDoubleUsed = true;
                            odPauseStopwatch.IsRunning = true;
                        }
                        else
                        {
                            ForceOverdriveExpire();
                        }

                        // Healing is an optional extra of the substitute branch. It restores
                        // overdriveHealValue and spawns the health powerup effect on the player.
                        if (overdriveHealsInstead.CurrentValue)
                        {
                            health.RestoreHealth(overdriveHealValue, true, true, false, true);
                            SoundManager.PlayAudio("Powerup");
                            Instantiate(HealthPowerup.EffectPrefab, transform.position, Quaternion.identity, transform);
                        }
                        return;
                    }
                    else
                    {
                        // Freezes time and grants invulnerability for the cast. The state change
                        // is only queued, so the top block sees the skill state on a later frame.
                        TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
                        health.SetInvulnerabilityDuration(overdriveInvincibleTime);
                        overdriveEffects.Burst(40, false, true, true);
                        dustEmitter.EmitCircle(80, 1.5f, 22f, -1f);

                        // Force use of Signature Skill
                        overdriveSkillRef.isUltimate = true;
                        fsm.QueueChangeState(overdriveSkillRef.skillID);
                        CameraController.ShakeCamera();

                        // Decides whether the meter survives the cast. The first use under the
                        // double stat keeps it. Under the multi stat, a raffle succeeds when the
                        // value beats Random.value, which lies in 0 to 1, so 0.25 keeps it about a
                        // quarter of the time. Both keep-paths start odPauseStopwatch.
                        if (overdriveDoubleStat.CurrentValue && !overdriveDoubleUsed)
                        {
                            overdriveDoubleUsed = true;
                            odPauseStopwatch.IsRunning = true;
                        }
                        else if (overdriveMultiStat.CurrentValue && overdriveRaffleStat.CurrentValue > UnityEngine.Random.value)
                        {
                            odPauseStopwatch.IsRunning = true;
                        }
                        else
                        {
                            // Draining to the minimum with the flag cleared makes the next frame's
                            // expiry branch announce this as a non-timeout end.
                            OverdriveProgress = overdriveMinValue;
                            overdriveTimedOut = false;
                        }
                    }
                }
            }
        }

        // We check if the odPauseStopwatch is running
        if (!odPauseStopwatch.IsRunning)
        {
            // Decay OD progress
            if (OverdriveProgress > overdriveMinValue)
            {
                // Linear drain by frame time. While charging the build decay rate is used, and
                // while ready the active rate is used; for example, a rate of 10 at 0.016 s per
                // frame removes 0.16 per frame.
                OverdriveProgress -= Time.deltaTime * curOverdriveDecayRate.CurrentValue;
            }
        }
    }
    #endregion

    #region Get Skill
    /// <summary>
    /// Returns the index of the first empty slot. It returns -1 when every slot is full or the
    /// array does not exist yet, and PickUpSkill treats -1 as "use the stock skill".
    /// </summary>
    public int GetEmptySkillSlot()
    {
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                { return i; }
            }
        }
        return -1;
    }
    /// <summary>
    /// Check whether all players have a given skill.
    /// </summary>
    /// <param name="skillID">ID of the skill to check for ownership.</param>
    public static bool AllPlayersHaveSkill(string skillID)
    {
        // Null entries are skipped and count as having the skill. An empty player list returns
        // true.
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null && !player.HasSkill(skillID))
            { return false; }
        }
        return true;
    }
    /// <summary>
    /// Check whether all players have the a given skill in their skillState dictionary; regardless of ownership.
    /// </summary>
    /// <param name="skillID">ID of the skill to check for existence for.</param>
    public static bool SkillStateExists(string skillID)
    {
        // Checks only the skillsDict keys, so a skill counts even if it is unassigned or locked.
        // An empty player list returns true.
        foreach (Player player in GameController.activePlayers)
        {
            if (!player.skillsDict.ContainsKey(skillID))
            { return false; }
        }
        return true;
    }
    /// <summary>
    /// Check whether the player has a given skill in either their assigned or stock skill slot.
    /// </summary>
    /// <param name="ID">ID of the skill to check for ownership.</param>
    public bool HasSkill(string ID)
    {
        // The assigned slots are checked first, then the single stock skill.
        return GetAssignedSkill(ID) != null || (stockSkill != null && stockSkill.skillID == ID);
    }
    /// <summary>
    /// Gets player's SkillState of the given ID whether it is assigned or not.
    /// </summary>
    /// <param name="ID">ID of the skill state to search for.</param>
    public SkillState GetSkill(string ID)
    {
        // Covers every skill state the player holds, including unassigned ones; returns null for
        // an unknown ID.
        return skillsDict.ContainsKey(ID) ? skillsDict[ID] : null;
    }
    /// <summary>
    /// Gets player's SkillState assigned as Basic.
    /// </summary>
    public SkillState GetBasicSkill()
    {
        // Returns the first slot flagged basic. The dash and signature lookups below use the same
        // scan, so with duplicate flags the lowest slot index wins.
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                { continue; }
                if (assignedSkills[i].isBasic) { return assignedSkills[i]; }
            }
        }
        return null;
    }
    /// <summary>
    /// Gets player's SkillState assigned as Dash.
    /// </summary>
    public SkillState GetDashSkill()
    {
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                { continue; }
                if (assignedSkills[i].isDash) { return assignedSkills[i]; }
            }
        }
        return null;
    }
    /// <summary>
    /// Gets player's SkillState assigned as Signature.
    /// </summary>
    public SkillState GetSignatureSkill()
    {
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                { continue; }
                if (assignedSkills[i].isSignature) { return assignedSkills[i]; }
            }
        }
        return null;
    }
    /// <summary>
    /// Gets player's SkillState assigned to be a non-Basic, non-Dash, and non-Signature skill.
    /// </summary>
    public SkillState GetAnyStandardSkill()
    {
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                { continue; }
                // A standard skill is one with none of the three special flags. Only the
                // lowest-indexed match is returned.
                if (!assignedSkills[i].isBasic && !assignedSkills[i].isDash && !assignedSkills[i].isSignature)
                { return assignedSkills[i]; }
            }
        }
        return null;
    }
    /// <summary>
    /// Gets a random one of the player's non-Basic, non-Dash, and non-Signature skills, including the stock skill.
    /// </summary>
    public SkillState GetRandomStandardSkill(bool allowEmp = true, bool allowStd = true)
    {
        // Collects standard skills from the slots and the stock skill, filtered by empowerment.
        // Passing false for both flags always yields null.
        SkillState temp;
        List<SkillState> uniqueSkillRefs = new List<SkillState>();
        for (int i = 0; i < maxSkillCount; i++)
        {
            temp = assignedSkills[i];
            if (temp == null)
            { continue; }
            if (!temp.isBasic && !temp.isDash && !temp.isSignature)
            {
                if ((allowEmp && temp.IsEmpowered) || (allowStd && !temp.IsEmpowered)) { uniqueSkillRefs.Add(temp); }
            }
        }
        if (stockSkill != null) { temp = stockSkill; if ((allowEmp && temp.IsEmpowered) || (allowStd && !temp.IsEmpowered)) { uniqueSkillRefs.Add(temp); } }

        // Random.Range with integers excludes the upper bound, so with three candidates the index
        // is 0, 1 or 2.
        if (uniqueSkillRefs.Count == 0) { return null; }
        return uniqueSkillRefs[UnityEngine.Random.Range(0, uniqueSkillRefs.Count)];
    }
    /// <summary>
    /// Gets player's assigned SkillState of the given ID.
    /// </summary>
    /// <param name="ID">ID of the skill state to search for.</param>
    public SkillState GetAssignedSkill(string ID)
    {
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                // Empty slots are skipped, and the first ID match is returned.
                if (assignedSkills[i] != null && assignedSkills[i].skillID == ID) { return assignedSkills[i]; }
            }
        }
        return null;
    }
    /// <summary>
    /// Checks whether the player has an assigned skill of the given element.
    /// </summary>
    public bool HasElementalSkill(ElementType givenElement)
    {
        if (assignedSkills != null)
        {
            for (int i = 0; i < maxSkillCount; i++)
            {
                if (assignedSkills[i] == null)
                { continue; }
                // Compares each non-empty slot's element. The stock skill is not checked.
                if (assignedSkills[i].element == givenElement) { return true; }
            }
        }
        return false;
    }
    #endregion

    #region Outfit
    /// <summary>
    /// This handles the Player instance's outfit-related functionality, including modifications to its sprite color appearance.
    /// </summary>
    /// <param name="newOutfitID">ID of the Outfit to be equipped.</param>
    public bool EquipOutfit(string newOutfitID)
    {
        // The dialog speaker entry is rebuilt with the current color index before any checks, so
        // it is updated even when the method returns false.
        DialogManager.speakerDict[skillCategory] = new DialogSpeakerInfo(skillCategory, playerData.name, "#FFFFFF", null, "Player", string.Empty, null, "GrayPanelUnfilled", string.Empty, null, outfitColorIndex);

        // Unknown IDs and "default" fall back to "Hope" for player 0 and to "Patience" for any
        // other player. An outfit that another player is using swaps to whichever of the two is
        // free. If both are taken, the requested ID stays.
        if (!Outfit.OutfitExists(newOutfitID) || newOutfitID == "default")
        { newOutfitID = playerID == 0 ? "Hope" : "Patience"; }
        else if (Outfit.OutfitIsInUse(newOutfitID, playerID))
        {
            if (!Outfit.OutfitIsInUse("Hope", playerID))
            { newOutfitID = "Hope"; }
            else if (!Outfit.OutfitIsInUse("Patience", playerID))
            { newOutfitID = "Patience"; }
        }
        // Returns false with no equip change when the chosen outfit is unavailable.
        if (!Outfit.OutfitIsAvailable(newOutfitID))
        { return false; }

        // Before outfitID is overwritten...
        if (outfitEquipEventHandlers != null) { outfitEquipEventHandlers(this, outfitID); }
        if (newOutfitID == Outfit.normalID) { Outfit.HandleNOutfit(outfitID); }
        // The outgoing outfit is unequipped only if it resolves to an available outfit.
        if (Outfit.GetAvailableOutfit(outfitID) != null)
        { Outfit.GetAvailableOutfit(outfitID).SetEquipStatus(this, false); }

        Outfit.GetAvailableOutfit(newOutfitID).SetEquipStatus(this, true);
        equippedOutfit = Outfit.GetAvailableOutfit(newOutfitID);
        outfitID = newOutfitID;
        // The outfit's color index becomes the modifier's value. SetPlayerOutfitColor then applies
        // it to the stat that outfitColorIndex is read from.
        outfitColorMod.modValue = Outfit.GetAvailableOutfit(newOutfitID).outfitColorIndex;
        SetPlayerOutfitColor(outfitColorMod); // outfitColorIndex handled in SetPlayerOutfitColor

        // After outfitID is overwritten...
        if (outfitEquipActualEventHandlers != null) { outfitEquipActualEventHandlers(this, outfitID); }

        return true;
    }
    /// <summary>
    /// This is the direct setter for Player's outfitColorIndex.
    /// </summary>
    /// <param name="givenMod">Modifier applied to the outfit color stat, from which outfitColorIndex is derived.</param>
    /// <param name="givenStatus">Whether the modifier is applied or removed.</param>
    public void SetPlayerOutfitColor(NumVarStatMod givenMod = null, bool givenStatus = true)
    {
        // Without a modifier, the color is only re-read from the current stat value. The float is
        // truncated to an int index.
        if (givenMod != null) { outfitColorStat.Modify(givenMod, givenStatus); }
        outfitColorIndex = (int)outfitColorStat.CurrentValue;
        DialogManager.speakerDict[skillCategory] = new DialogSpeakerInfo(skillCategory, playerData.name, "#FFFFFF", null, "Player", string.Empty, null, "GrayPanelUnfilled", string.Empty, null, outfitColorIndex);

        // Set player color
        spriteMaterial = spriteRenderer.material;
        // The shader picks the palette row from this index. The speaker entry above is refreshed
        // with the same index.
        spriteMaterial.SetFloat("_PaletteIndex", outfitColorIndex);
        // Minimap Color
        capeColor = ((Texture2D)spriteMaterial.GetTexture("_Palette")).GetPixel(Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").width * 4.5f / 8.0f),
            Mathf.CeilToInt((float)spriteMaterial.GetTexture("_Palette").height * outfitColorIndex / spriteMaterial.GetFloat("_PaletteCount"))
        );
        // The marker uses the cape's RGB with odPauseValue as alpha. The minimap portrait uses the
        // full cape color.
        playerMarker.Initialize(this, new Color(capeColor.r, capeColor.g, capeColor.b, odPauseValue));
        playerMarker.Activate();
        playerMinimapPortrait.Initialize(transform, capeColor);

        PlayerStatusBar.ClaimWithoutInit(this);
    }
    #endregion

    public void GiveDesignatedItem(string givenID = "")
    {
        // An empty argument loads the item name saved for this player.
        if (givenID == string.Empty) { designatedItemID = GameDataManager.gameData.GetPlayerData(playerID).designatedItemName; }
        else { designatedItemID = givenID; }

        // Null, empty, "default", unknown or cursed IDs fall back to the global starting item.
        if (designatedItemID == null || designatedItemID == string.Empty || designatedItemID == "default"
            || !LootManager.completeItemDict.ContainsKey(designatedItemID) || LootManager.completeItemDict[designatedItemID].isCursed)
        { designatedItemID = Globals.startingItemID; }
        inventory.AddItem(designatedItemID, false, false);
    }
    #region Player Creation Methods
    /// <summary>
    /// Requires skillsDict, playerData and maxSkillCount to be set already. Every known skill is
    /// reset to level 1 and made non-ultimate before slots are filled.
    /// </summary>
    public void InitSkills()
    {
        // Load Skills
        skillIDs = new string[skillsDict.Keys.Count];
        skillStates = new SkillState[skillsDict.Values.Count];
        // Dictionary keys and values enumerate in the same order, so skillIDs[i] names
        // skillStates[i].
        skillsDict.Keys.CopyTo(skillIDs, 0);
        skillsDict.Values.CopyTo(skillStates, 0);
        foreach (SkillState skillState in skillsDict.Values)
        {
            skillState.SetSkillLevel(1);
            skillState.isUltimate = false;
        }

        // Assign Skills
        assignedSkills = new SkillState[maxSkillCount];
        // Validation runs before any assignment. The first unknown ID, or a signature slot whose
        // skill has no signature variant, resets the saved skills once and ends the loop.
        for (int i = 0; i < assignedSkills.Length; i++)
        {
            string s = playerData.skills[i];
            if (s != null && s != string.Empty)
            {
                if (!skillsDict.ContainsKey(s) || (i == playerData.signatureSkillIndex && !skillsDict[s].hasSignatureVariant))
                {
                    playerData.ResetSkills();
                    break;
                }
            }
        }
        if (!Globals.IsMuseum)
        {
            // Museum mode leaves every slot empty. Otherwise each slot is assigned with
            // setSignature true only at the signature index, so only that slot is made signature
            // and empowered.
            for (int i = 0; i < assignedSkills.Length; i++)
            { AssignSkillSlot(i, playerData.skills[i] ?? string.Empty, playerData.signatureSkillIndex == i, true); }
        }

        if (lowerHUD != null) { if (lowerHUD.cooldownUI != null) { lowerHUD.cooldownUI.RefreshEntries(); } }
    }
    public void InitData()
    {
        // The category string doubles as the object name and as the dialog speaker key used by the
        // outfit code.
        skillCategory = "Player" + playerID;
        name = skillCategory;
        StatManager.LoadPlayerSkills(playerID.ToString());
    }
    #endregion

    #region Player Skill Changes
    /// <summary>
    /// An empty or unknown ID stores null, which clears the slot. The event handlers and the change
    /// announcement still fire with null in that case.
    /// </summary>
    public void AssignSkillSlot(int skillSlotNum, string skillID, bool setSignature = false, bool signatureStatus = false)
    {
        SkillState temp = null;
        if (skillID != string.Empty && skillsDict.ContainsKey(skillID)) { temp = skillsDict[skillID]; }
        assignedSkills[skillSlotNum] = temp;
        if (temp != null)
        {
            // The signature flag and empowerment change only when setSignature is true.
            // signatureStatus then sets both together.
            if(setSignature)
            {
                temp.isSignature = signatureStatus;
                temp.SetEmpowered(signatureStatus, EmpowerStatMods.DefaultEmpowerMod);
            }
            
            assignedSkills[skillSlotNum].skillSlot = skillSlotNum;
        }
        if (assignSkillSlotEventHandlers != null) { assignSkillSlotEventHandlers(temp, skillSlotNum); }
        AnnounceSkillChanged(temp);
        if (skillSlotNum == -1 || temp == null) { return; }
        // A newly assigned skill is removed from the new-spell list, tracked separately for its
        // signature form.
        NewSpellManager.Remove(temp.skillID, temp.isSignature);
    }

    /// <summary>
    /// slotNum stays -1 unless a slot is found. It also picks the key sprite shown in the pickup
    /// notice.
    /// </summary>
    public void PickUpSkill(string givenID, bool isSignature = false, bool isEmpowered = false)
    {
        int slotNum = -1;

        // Signature pickups are always empowered and first unlock the skill and its signature
        // variant.
        if (isSignature)
        {
            isEmpowered = true;
            HandleSkillUnlock(givenID, true); // detect starter skills
        }

        // If the skill is already owned, an empowered pickup keeps the existing slot. A plain
        // pickup drops the owned copy as loot and leaves the slot number at -1.
        if (HasSkill(givenID))
        {
            if (!isEmpowered) { HandleSkillDrop(GetSkill(givenID)); }
            else { slotNum = GetSkill(givenID).skillSlot; }
        }
        else
        {
            // Check for a basic skill or a dash, which are the primary ways we'll know whether a given slot is available
            if (skillsDict[givenID].isBasic) { slotNum = HandleSkillDrop(GetBasicSkill()); }
            else if (skillsDict[givenID].isDash) { slotNum = HandleSkillDrop(GetDashSkill()); }
            else { slotNum = GetEmptySkillSlot(); }

            // A basic or dash pickup takes over the slot of the one it drops. Other skills need a
            // free slot. With no slot, the current stock skill is dropped and the new skill
            // becomes the stock skill.
            if (slotNum > -1) { AssignSkillSlot(slotNum, givenID); } // If slot assignment successful, assign it to that slot
            else // Otherwise, send it to secondary slot, dropping what's currently in it
            { HandleSkillDrop(stockSkill); stockSkill = skillsDict[givenID]; }
        }

        // Empowerment is applied after placement, so it also reaches a skill that moved into the
        // stock skill.
        skillsDict[givenID].SetEmpowered(isEmpowered, EmpowerStatMods.DefaultEmpowerMod);
        lowerHUD.cooldownUI.RefreshEntries();
        newItemNoticeUI.Display(TextManager.GetSkillName(givenID),
                                IconManager.GetSkillIcon(givenID),
                                CooldownUI.GetKeySpriteFromSkillSlot(slotNum, inputDevice),
                                true, isSignature, isEmpowered, true);
        if (isEmpowered) { SoundManager.PlayAudio("BuyEmpoweredArcana"); } else { SoundManager.PlayAudio("Powerup"); }

        if (skillPickUpEventHandlers != null) { skillPickUpEventHandlers(skillsDict[givenID]); }
        AnnounceSkillChanged(skillsDict[givenID]);
    }
    /// <summary>
    /// Drops the given skill without clearing its slot.
    /// </summary>
    private int HandleSkillDrop(SkillState givenSkill)
    {
        // A null skill returns -1, so a player without a basic or dash skill routes that pickup to
        // the stock skill.
        if (givenSkill == null)
        { return -1; }
        if (skillDropEventHandlers != null)
        { skillDropEventHandlers(givenSkill); }
        AnnounceSkillChanged(givenSkill);
        // The drop keeps the skill's empowered state and is marked as PvP when the loaded scene
        // name contains "PvP". The empowerment is cleared only after the drop is created.
        LootManager.DropSkill(transform.position, 1, givenSkill.skillID, 0f, 0f, null, UnityEngine.Application.loadedLevelName.Contains("PvP"), givenSkill.IsEmpowered);
        givenSkill.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
        // The slot number returned here is what PickUpSkill assigns the incoming skill to. The
        // slot entry itself is not cleared.
        return givenSkill.SetSkillSlot();
    }
    public void RemoveSkill(SkillState givenSkillState)
    {
        if (givenSkillState == null) { return; }
        string givenID = givenSkillState.skillID;

        // A negative slot means the skill is not in an assigned slot, so it is removed only if it
        // is the stock skill. Otherwise its slot is emptied through AssignSkillSlot, which fires
        // that method's events too.
        int skillSlot = givenSkillState.SetSkillSlot();
        if (skillSlot < 0)
        {
            if (stockSkill.skillID == givenID) { stockSkill = null; }
        }
        else
        {
            AssignSkillSlot(skillSlot, string.Empty);
        }

        givenSkillState.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
        lowerHUD.cooldownUI.RefreshEntries();
        // The removal notice has no key sprite, and because empowerment was cleared above, it
        // shows the skill as not empowered.
        newItemNoticeUI.Display(TextManager.GetSkillName(givenID),
                                IconManager.GetSkillIcon(givenID),
                                null,
                                true, givenSkillState.isSignature, givenSkillState.IsEmpowered, false);

        SoundManager.PlayAudio("Powerup");

        if (skillRemoveEventHandlers != null) { skillRemoveEventHandlers(givenSkillState); }
        AnnounceSkillChanged(givenSkillState);
    }
    public void RemoveSkill(string givenID)
    {
        // The stock skill is checked first. An ID owned nowhere passes null, which the other
        // overload ignores.
        if (stockSkill != null && stockSkill.skillID == givenID)
        { RemoveSkill(stockSkill); }
        else { RemoveSkill(GetAssignedSkill(givenID)); }
    }
    #endregion

    #region Skill Unlock Handling
    public void HandleSkillUnlock(string givenID, bool isSignature)
    {
        // Unknown IDs are ignored.
        if (skillsDict.ContainsKey(givenID)) { HandleSkillUnlock(skillsDict[givenID], isSignature); }
    }

    public void HandleSkillUnlock(SkillState givenSkill, bool isSignature)
    {
        if (givenSkill == null)
        { return; }

        bool skillState = false;
        bool signatureState = false;

        // Each unlock is applied at most once. The two flags record whether the base skill or its
        // signature variant was newly unlocked in this call.
        if (!givenSkill.isUnlocked)
        {
            givenSkill.isUnlocked = true;
            skillState = true;
        }
        // A signature unlock needs a signature request and a skill that has a signature variant.
        if (isSignature && givenSkill.hasSignatureVariant && !givenSkill.signatureUnlocked)
        {
            givenSkill.signatureUnlocked = true;
            signatureState = true;
        }

        // Nothing is saved or announced unless something new was unlocked. The notice type follows
        // the isSignature argument even when only the base skill was new.
        if (signatureState || skillState)
        {
            GameController.unlockNotifier.Notify(givenSkill.skillID, isSignature ? UnlockNotifier.NoticeType.Signature : UnlockNotifier.NoticeType.Spell);
            GameDataManager.Save(true, false);
            GameDataManager.gameData.PullSkillData();

            // Both arcana achievements are requested on every new unlock.
            AchievementManager.UnlockAchievement(Achievement.UnlockHalfArcana);
            AchievementManager.UnlockAchievement(Achievement.UnlockAllArcana);

            // The equip type is chosen in this order: basic, then dash, then signature request,
            // then optional.
            SpellBookUI.SkillEquipType skillEquipType = givenSkill.isBasic ? SpellBookUI.SkillEquipType.Basic :
                givenSkill.isDash ? SpellBookUI.SkillEquipType.Dash : isSignature ? SpellBookUI.SkillEquipType.Signature : SpellBookUI.SkillEquipType.Optional;
            NewSpellManager.Add(givenSkill.skillID, givenSkill.element, skillState, signatureState, skillEquipType, this);
        }
    }
    #endregion

    /// <summary>
    /// Every skill change in this class ends here, so listeners see one event per change, sometimes
    /// with a null skill.
    /// </summary>
    public void AnnounceSkillChanged(SkillState givenSkill) { if (skillChangedEventHandlers != null) { skillChangedEventHandlers(givenSkill); } }

    /// <summary>
    /// Clears out summon entries that have become null.
    /// </summary>
    public void CleanUpPlayerSummonsList() { playerSummonsList.RemoveNullValues(); }
}
