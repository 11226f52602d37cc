/*
 * Serializable records for settings, key bindings and the player's loadout. Each constructor calls
 * Reset, so a new instance starts at defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameSettings
{
	public GameSettings()
	{
		this.Reset();
	}

	public void Reset()
	{
		// fullScreen copies the window's current mode rather than a fixed value, and a fresh
		// InputSettings replaces any rebinding.
		this.fullScreen = Screen.fullScreen;
		this.brightness = 0.5f;
		this.bgmVolume = 0.5f;
		this.sfxVolume = 0.5f;
		this.cameraShakeIntensity = 0.5f;
		this.miniMapSize = 0.5f;
		this.numbers = true;
		this.gamepadType = 0;
		this.lockControllerAim = false;
		this.lockControllerInput = false;
		this.vSync = false;
		this.systemCursor = false;
		this.inputSettings = new InputSettings();
		this.chaosLang = ChaosLang.English;
	}

	public bool fullScreen;

	public float brightness;

	public float bgmVolume;

	public float sfxVolume;

	public float cameraShakeIntensity;

	public float miniMapSize;

	public int gamepadType;

	public bool lockControllerAim;

	public bool lockControllerInput;

	public bool vSync;

	public bool systemCursor;

	public bool numbers = true;

	public InputSettings inputSettings;

	public ChaosLang chaosLang;
}

[Serializable]
public class InputSettings
{
	public InputSettings()
	{
		this.Reset();
	}

	/// <summary>
	/// Replaces the whole binding dictionary with the defaults and returns the same instance so the
	/// call can be chained.
	/// </summary>
	public InputSettings Reset()
	{
		this.inputKeyDict = new Dictionary<string, KeyCode>
		{
			{
				"MoveUp",
				KeyCode.W
			},
			{
				"MoveDown",
				KeyCode.S
			},
			{
				"MoveLeft",
				KeyCode.A
			},
			{
				"MoveRight",
				KeyCode.D
			},
			{
				"Skill0",
				KeyCode.Mouse0
			},
			{
				"Skill1",
				KeyCode.Space
			},
			{
				"Skill2",
				KeyCode.Mouse1
			},
			{
				"Skill3",
				KeyCode.Q
			},
			{
				"Skill4",
				KeyCode.E
			},
			{
				"Skill5",
				KeyCode.R
			},
			{
				"Interact",
				KeyCode.F
			},
			{
				"LeftTrigger",
				KeyCode.Tab
			},
			{
				"Map",
				KeyCode.M
			}
		};
		this.useMouseAim = true;
		this.useMouseDash = false;
		return this;
	}

	public string GetKeyStr(string givenKey)
	{
		// Returns the KeyCode's enum name, such as "Mouse0" for Skill0 by default, or an empty
		// string for an action not in the dictionary.
		return (!this.inputKeyDict.ContainsKey(givenKey)) ? string.Empty : this.inputKeyDict[givenKey].ToString();
	}

	public Dictionary<string, KeyCode> inputKeyDict;

	public bool useMouseAim;

	public bool useMouseDash;
}

[Serializable]
public class PlayerData
{
	public PlayerData()
	{
		this.Reset();
	}

	public void Reset()
	{
		this.name = "Wizard";
		this.ResetSkills();
		this.outfitName = "default";
		this.designatedItemName = "default";
	}

	public void ResetSkills()
	{
		// A new array is made each time, so references held to the old array keep the old skills.
		// Slots 4 and 5 stay empty, and signatureSkillIndex 3 points at the ShootFireball slot.
		this.skills = new string[6];
		for (int i = 0; i < this.skills.Length; i++)
		{
			this.skills[i] = string.Empty;
		}
		this.skills[0] = Player.WindSlashBasic.staticID;
		this.skills[1] = Player.DashState.staticID;
		this.skills[2] = Player.ShootFireArc.staticID;
		this.skills[3] = Player.ShootFireball.staticID;
		this.signatureSkillIndex = 3;
	}

	public string name;

	public string[] skills;

	public int signatureSkillIndex;

	public string outfitName = "default";

	public string designatedItemName = "default";
}
