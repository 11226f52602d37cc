/*
 * Base for items that switch on only while every assigned skill and the stock skill share the
 * item's element. Activate subscribes to the player's skill-changed event, and each change reruns
 * CheckActivate. On a change of state, CheckActivate flips the item-bar icon, calls the
 * overridable ApplyMods and swaps the outfit palette, outline colour and aura. Deactivate undoes
 * the mods, outfit and subscription and clears isActive, so a later Activate starts from the
 * inactive state.
 */
using UnityEngine;
using System.Collections.Generic;

public class SevenFlush : Item {

	protected ElementType element;
	protected string elementStr;

	protected bool isActive;
	protected bool setActive;
	protected int modPriority;
	private Player.SkillState currentSS;

	private NevesAura nevesAura;
	private NumVarStatMod outfitPaletteMod;

	private Dictionary<ElementType, Color> outlineDict = new Dictionary<ElementType, Color>()
	{
		{ ElementType.Fire, new Color(1, 0, 0, 0.25f) },
		{ ElementType.Air, new Color(0.5f, 0.8f, 0.8f, 0.25f) },
		{ ElementType.Earth, new Color(0, 0.47f, 0, 0.25f) },
		{ ElementType.Lightning, new Color(1, 0.78f, 0, 0.25f) },
		{ ElementType.Water, new Color(0.313f, 0.537f, 0.9f, 0.25f) },
	};

	// these are the palette indices for the element tunics in game's spritesheet
	private Dictionary<ElementType, int> paletteDict = new Dictionary<ElementType, int>()
	{
		{ ElementType.Fire, 27 },
		{ ElementType.Air, 28 },
		{ ElementType.Earth, 29 },
		{ ElementType.Lightning, 30 },
		{ ElementType.Water, 31 },
	};

	public SevenFlush(string givenID, ElementType givenElement)
	{
		modPriority = 5;
		ID = givenID;
		notForSale = true;
		element = givenElement;
		elementStr = givenElement.ToString();
		// The override value 27 is replaced by the element's palette index in ToggleOutfit before
		// each use.
		outfitPaletteMod = new NumVarStatMod(ID, 27.0f, 2, VarStatModType.Override);
	}

	public override void Activate()
	{
		if(!SetParentAsPlayer()) { return; }
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		CheckActivate();
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		// The aura is reset even when the parent is no longer a player.
		if(nevesAura != null) { nevesAura.Reset(); }

		if(!SetParentAsPlayer()) { return; }
		RemoveFromItemBar();
		ApplyMods(false);
		ToggleOutfit(false);
		SetEventHandlers(false);
		isActive = false;
	}

	private void SetEventHandlers(bool givenStatus)
	{
		parentPlayer.skillChangedEventHandlers -= OnSkillChanged;
		if(givenStatus) { parentPlayer.skillChangedEventHandlers += OnSkillChanged; }
	}

	private void OnSkillChanged(Player.SkillState ss) { CheckActivate(); }

	private void CheckActivate()
	{
		if(parentPlayer == null) { return; }

		setActive = true;
		// Any null or other-element slot in assignedSkills stops the loop and leaves the item
		// inactive. With an empty array, only the stock skill decides.
		for(int i = 0; i < parentPlayer.assignedSkills.Length; i++)
		{
			currentSS = parentPlayer.assignedSkills[i];
			if(currentSS == null || currentSS.element != element)
			{
				setActive = false;
				break;
			}
		}

		if(setActive)
		{
			if(parentPlayer.stockSkill == null || parentPlayer.stockSkill.element != element) { setActive = false; }
		}

		// Work runs only on a transition, so repeated skill changes with the same outcome never
		// apply the mods twice.
		if(isActive == setActive) { return; }

		isActive = setActive;

		if(isActive)
		{
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		}
		else
		{
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}
		ApplyMods(isActive);
		ToggleOutfit(isActive);
	}

	private Color GetOutfitColor(ElementType element)
	{
		return (parentPlayer != null && outlineDict.ContainsKey(element)) ? outlineDict[element] : Globals.transparentColor;
	}

	private int GetPaletteIndex(ElementType element)
	{
		if(parentPlayer == null) { return 0; }
		// Elements missing from the tables, or a missing parent player, yield index 0.
		return outlineDict.ContainsKey(element) ? paletteDict[element] : 0;
	}

	private void ToggleOutfit(bool givenStatus)
	{
		outfitPaletteMod.modValue = GetPaletteIndex(element);
		parentPlayer.SetPlayerOutfitColor(outfitPaletteMod, givenStatus);
		parentPlayer.OutlineColorDisabled = givenStatus ? GetOutfitColor(element) : Player.OutlineColorDisabledDefault;
		if(parentPlayer.spriteRenderer != null)
		{
			// The outline colour is always stored on the player, but it is written to the material
			// only while overdrive is not ready.
			if(!parentPlayer.overdriveReady) { parentPlayer.spriteRenderer.material.SetColor("_OutlineColor", parentPlayer.OutlineColorDisabled); }
			// The aura is created once, on the first activation with a sprite renderer, and
			// afterwards only toggled.
			if(givenStatus && nevesAura == null) { nevesAura = NevesAura.Create(parentPlayer, parentPlayer.spriteRenderer.transform, element); }
		}
		if(nevesAura != null) { nevesAura.SetStatus(givenStatus); }
	}

	/// <summary>
	/// Hook for subclasses. CheckActivate calls it with true on activation and false on
	/// deactivation, and Deactivate calls it with false.
	/// </summary>
	public virtual void ApplyMods(bool givenStatus)
	{
		return;
	}

	/// <summary>
	/// Filter for stat-data updates. It passes data that IgnoreStatusConditional accepts and whose
	/// element string equals this item's element name.
	/// </summary>
	public bool ElementAndStatusConditional(StatData givenSD)
	{
		return (IgnoreStatusConditional(givenSD) && (givenSD.GetValue<string>(StatData.eleStr) == elementStr));
	}
}
