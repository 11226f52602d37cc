/*
 * Keeps a record of skills marked as new, keyed by skill ID, plus running counts of them per
 * element and per equip type, so counts can be read without a scan. Add and Remove keep the
 * counters and records in step. Add undoes an earlier record's counts before counting the new one.
 * Remove can drop only the base or signature half of a record that has both.
 * NewSpellRecord.IsSkillType decides which equip type a record counts under, and the
 * per-type-and-element count uses it after checking both counters for zero. Reset zeroes every
 * counter and clears the records.
 */
using System.Collections.Generic;

/// <summary>
/// Everything to do with the New Arcana Icon, displayed in the pause spellbook
/// </summary>
public class NewSpellRecord {
    public string skillID;
    public ElementType element;
    public bool baseUnlocked;
    public bool sigUnlocked;
    public SpellBookUI.SkillEquipType skillType;

    public NewSpellRecord(string skillID, ElementType element, bool baseUnlocked, bool sigUnlocked, SpellBookUI.SkillEquipType skillEquipType) {
        this.skillID = skillID;
        this.element = element;
        this.baseUnlocked = baseUnlocked;
        this.sigUnlocked = sigUnlocked;
        this.skillType = skillEquipType;
    }

    /// <summary>
    /// Basic and Dash compare the stored type, while Signature and Optional read the unlock flags
    /// instead, so a record with both flags set matches both types whatever its skillType is; any
    /// other type gives false.
    /// </summary>
    public bool IsSkillType(SpellBookUI.SkillEquipType testSkillType) {
        if (testSkillType == SpellBookUI.SkillEquipType.Dash) {
            return this.skillType == SpellBookUI.SkillEquipType.Dash;
        }
        else if (testSkillType == SpellBookUI.SkillEquipType.Basic) {
            return this.skillType == SpellBookUI.SkillEquipType.Basic;
        }
        else if (testSkillType == SpellBookUI.SkillEquipType.Signature) {
            return this.sigUnlocked;
        }
        else if (testSkillType == SpellBookUI.SkillEquipType.Optional) {
            return this.baseUnlocked;
        }
        return false;
    }
}

public class NewSpellHandler {

    public Dictionary<ElementType, int> elementUnlockCount;
    public Dictionary<SpellBookUI.SkillEquipType, int> skillTypeUnlockCount;
    public Dictionary<string, NewSpellRecord> newSpells;

    public NewSpellHandler() {
        // Every element and equip type starts at zero so the indexer lookups in GetUnlockCount and
        // Add find their key; a key not seeded here would throw.
        this.elementUnlockCount = new Dictionary<ElementType, int>() { { ElementType.Chaos, 0 }, { ElementType.Earth, 0 }, { ElementType.Fire, 0 }, { ElementType.Air, 0 }, { ElementType.Water, 0 }, { ElementType.Lightning, 0 } };
        this.skillTypeUnlockCount = new Dictionary<SpellBookUI.SkillEquipType, int>() { { SpellBookUI.SkillEquipType.Basic, 0 }, { SpellBookUI.SkillEquipType.Dash, 0 }, { SpellBookUI.SkillEquipType.Optional, 0 }, { SpellBookUI.SkillEquipType.Signature, 0 } };
        this.newSpells = new Dictionary<string, NewSpellRecord>();
    }

    public bool HasRecord(string skillID) {
        if (!this.newSpells.ContainsKey(skillID)) {
            return false;
        }
        return true;
    }
    public NewSpellRecord GetRecord(string skillID) {
        if (!this.newSpells.ContainsKey(skillID)) {
            return null;
        }
        return this.newSpells[skillID];
    }
    /// <summary>
    /// Example: a record with baseUnlocked and sigUnlocked both true gives true for Optional and
    /// for Signature.
    /// </summary>
    public bool HasRecord(string skillID, SpellBookUI.SkillEquipType skillType) {
        if (!this.newSpells.ContainsKey(skillID)) {
            return false;
        }
        return this.newSpells[skillID].IsSkillType(skillType);
    }

    public int GetUnlockCount(ElementType element) {
        return this.elementUnlockCount[element];
    }

    public int GetUnlockCount(SpellBookUI.SkillEquipType skillType) {
        return this.skillTypeUnlockCount[skillType];
    }

    public int GetUnlockCount(SpellBookUI.SkillEquipType skillType, ElementType element) {
        // The two counters act as a quick exit: if either is zero the scan is skipped. Example:
        // with one Fire record holding base and signature and one Fire Dash record with both flags
        // false, asking for Signature and Fire counts 1, and asking for Dash and Fire also counts
        // 1.
        if (this.skillTypeUnlockCount[skillType] == 0 || this.elementUnlockCount[element] == 0) {
            return 0;
        }

        var retval = 0;
        foreach (var spell in this.newSpells.Values) {
            if (spell.element == element &&
                spell.IsSkillType(skillType)) {
                retval++;
            }
        }

        return retval;
    }

    public void Add(string skillID, ElementType element, bool baseUnlocked, bool sigUnlocked, SpellBookUI.SkillEquipType skillEquipType, Player player) {
        // The skill must be in player.skillsDict or this lookup throws; the element counters use
        // this skill state's element, while the stored record takes the element argument.
        var skillState = player.skillsDict[skillID];
        if (this.newSpells.TryGetValue(skillID, out var oldRecord)) {
            // An existing record's increments are taken back first, so adding the same ID twice
            // leaves each counter counting it once.
            this.elementUnlockCount[skillState.element]--;
            // Basic and Dash records were counted under their own type; any other record under
            // Optional and/or Signature according to its flags.
            if (oldRecord.skillType == SpellBookUI.SkillEquipType.Basic || oldRecord.skillType == SpellBookUI.SkillEquipType.Dash) {
                this.skillTypeUnlockCount[oldRecord.skillType]--;
            }
            else {
                if (oldRecord.baseUnlocked) {
                    this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Optional]--;
                }
                if (oldRecord.sigUnlocked) {
                    this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Signature]--;
                }
            }
        }
        this.elementUnlockCount[skillState.element]++;
        // The equip type comes from the skill state's isBasic and isDash flags, checked in that
        // order; only otherwise do the unlock flags decide.
        var spellType = SpellBookUI.SkillEquipType.Optional;
        if (skillState.isBasic) {
            spellType = SpellBookUI.SkillEquipType.Basic;
            this.skillTypeUnlockCount[spellType]++;
        }
        else if (skillState.isDash) {
            spellType = SpellBookUI.SkillEquipType.Dash;
            this.skillTypeUnlockCount[spellType]++;
        }
        else {
            if (baseUnlocked) {
                spellType = SpellBookUI.SkillEquipType.Optional;
                this.skillTypeUnlockCount[spellType]++;
            }
            // With both flags set, both counters go up and the record's type ends as Signature;
            // with neither set, only the element counter goes up and the type stays Optional.
            if (sigUnlocked) {
                spellType = SpellBookUI.SkillEquipType.Signature;
                this.skillTypeUnlockCount[spellType]++;
            }
        }

        // Re-adding an existing ID overwrites the record; its earlier increments were undone above.
        this.newSpells[skillID] = new NewSpellRecord(skillID, element, baseUnlocked, sigUnlocked, spellType);
    }

    /// <summary>
    /// sig picks which half to remove: true for the signature, false for the base.
    /// </summary>
    public void Remove(string skillID, bool sig) {
        //they record didn't exist, return
        if (!this.newSpells.ContainsKey(skillID)) {
            return;
        }
        var record = this.newSpells[skillID];

        //If we have the skill base and sig unlocked, then reduce the unlock counter by 1 instead of removing it
        if (record.sigUnlocked && record.baseUnlocked) {
            // The element counter and the record stay, and skillType switches to the half that
            // remains, so a later Remove of that half takes the full path below. Example: with
            // base and signature set, Remove(id, true) lowers Signature by 1 and leaves an
            // Optional record holding only the base.
            if (sig) {
                record.sigUnlocked = false;
                this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Signature] -= 1;
                record.skillType = SpellBookUI.SkillEquipType.Optional;
            }
            else {
                record.baseUnlocked = false;
                this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Optional] -= 1;
                record.skillType = SpellBookUI.SkillEquipType.Signature;
            }
            return;
        }

        //if we are trying to remove something sig and the record is missing the sig, do nothing
        if (sig && !record.sigUnlocked) {
            return;
        }
        //if we are trying to remove something base and the record is missing the base, do nothing
        if (!sig && !record.baseUnlocked) {
            return;
        }

        // Only one type counter goes down, picked by the stored type; then the element counter
        // goes down and the record is deleted.
        if (record.skillType == SpellBookUI.SkillEquipType.Basic) {
            this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Basic]--;
        }
        else if (record.skillType == SpellBookUI.SkillEquipType.Dash) {
            this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Dash]--;
        }
        else if (record.skillType == SpellBookUI.SkillEquipType.Signature) {
            this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Signature]--;
        }
        else if (record.baseUnlocked) {
            this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Optional]--;
        }
        this.elementUnlockCount[record.element]--;
        this.newSpells.Remove(skillID);
    }

    /// <summary>
    /// Counters are zeroed in place rather than replaced, so every seeded key stays and later
    /// lookups still find it.
    /// </summary>
    public void Reset() {
        if (this.elementUnlockCount != null) {
            this.elementUnlockCount[ElementType.Chaos] = 0;
            this.elementUnlockCount[ElementType.Earth] = 0;
            this.elementUnlockCount[ElementType.Fire] = 0;
            this.elementUnlockCount[ElementType.Air] = 0;
            this.elementUnlockCount[ElementType.Water] = 0;
            this.elementUnlockCount[ElementType.Lightning] = 0;
        }

        if (this.skillTypeUnlockCount != null) {
            this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Basic] = 0;
            this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Dash] = 0;
            this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Optional] = 0;
            this.skillTypeUnlockCount[SpellBookUI.SkillEquipType.Signature] = 0;
        }

        this.newSpells.Clear();
    }
}
