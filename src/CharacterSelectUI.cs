/*
 * Holds the two per-player join panels and, every frame while active, opens the panel of any
 * player who hasn't joined yet. This only happens in scenes whose name contains one of the listed
 * words, and player 2's panel opens only with co-op on. The object persists across scenes as a
 * single instance, starts inactive and only runs Update after Activate.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSelectUI : MonoBehaviour 
{
	private static CharacterSelectUI instance = null;
	public static CharacterSelectUI Instance
	{
		get
		{
			return instance;
		}
	}
	
	public static PlayerCharacterSelectUI P1CharacterSelectUI;
	public static PlayerCharacterSelectUI P2CharacterSelectUI;
	
	private string levelName;
	
	private Canvas canvas;
	
	private bool sceneIsAvailable = false;
	private List<string> availableSceneList = new List<string>()
	{
		"PlayerRoom",
		"Tutorial",
		"Design",
		"Test",
		"Boss",
		"Hub",
		"Dev",
		"SSS",
		"PvP",
		"Ending",
		"Epilogue"
	};
	
	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
	
		
		
		instance = this;
		
		P1CharacterSelectUI = transform.Find("P1CharacterSelect").GetComponent<PlayerCharacterSelectUI>();
		P2CharacterSelectUI = transform.Find("P2CharacterSelect").GetComponent<PlayerCharacterSelectUI>();
		
		gameObject.SetActive(false);
		
		DontDestroyOnLoad(gameObject);
		
		canvas = GetComponent<Canvas>();
	}
	
	public void Update() 
	{
		levelName = Application.loadedLevelName;
		
		sceneIsAvailable = false;
		
		// Matching is by substring, so a scene named "HubNorth" counts because it contains "Hub".
		for (int i = 0; i < availableSceneList.Count; i++)
		{
			if (levelName.Contains(availableSceneList[i]))
			{
				sceneIsAvailable = true;
				break;
			}
		}
		
		// Once both panels are active there is nothing left to open.
		if (!sceneIsAvailable || LoadingScreen.loading || (P1CharacterSelectUI.activated && P2CharacterSelectUI.activated))
			return;
		
		if (!P1CharacterSelectUI.activated && !GameController.p1Joined)
		{
			P1CharacterSelectUI.Activate();
		}
		
		if (GameController.coopOn && !P2CharacterSelectUI.activated && !GameController.p2Joined)
		{
			P2CharacterSelectUI.Activate();
		}
	}
	
	public void Activate()
	{
		gameObject.SetActive(true);
		canvas.enabled = true;
	}
	
	public void Disable()
	{
		// The panels are closed without releasing their input devices.
		P1CharacterSelectUI.Disable();
		P2CharacterSelectUI.Disable();
		
		
		gameObject.SetActive(false);
		canvas.enabled = false;
	}
	
}
