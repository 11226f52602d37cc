/*
 * Saves and loads settings, progress data and game variables as BinaryFormatter files under the
 * persistent data path plus steamIDStr, and keeps them in static fields. LoadInitial sets the
 * order: settings come first because the language is read from them, then progress, then
 * variables. Progress is kept in two files, a primary and a chaos copy, and LoadChaosData keeps
 * whichever holds at least as many unlocks. Each load falls back to a new object when a file is
 * missing or unreadable.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class GameDataManager
{
	private static string SavePathStr
	{
		get
		{
			// The file name is appended straight after steamIDStr with no separator, so with
			// steamIDStr empty this equals BasePathStr.
			return GameDataManager.BasePathStr + GameDataManager.steamIDStr;
		}
	}

	private static string BasePathStr
	{
		get
		{
			if (GameDataManager.basePathStr == string.Empty)
			{
				GameDataManager.basePathStr = Application.persistentDataPath + "/";
			}
			return GameDataManager.basePathStr;
		}
	}

	public static bool GameCleared
	{
		get
		{
			// True once the stats record at least one "FinalBoss" defeat, and false while any part
			// of the chain is null.
			return GameDataManager.gameData != null && GameDataManager.gameData.gameStats != null && GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("FinalBoss") > 0;
		}
	}

	private static T LoadFromFile<T>(string targetFileName)
	{
		if (!Directory.Exists(GameDataManager.SavePathStr))
		{
			Directory.CreateDirectory(GameDataManager.SavePathStr);
		}
		T result = default(T);
		bool flag = false;
		// Looks in the player-specific path first, then the shared base path. A missing file or a
		// failed deserialize is logged and yields default(T), which is null for these classes.
		if (File.Exists(GameDataManager.SavePathStr + targetFileName))
		{
			targetFileName = GameDataManager.SavePathStr + targetFileName;
		}
		else if (File.Exists(GameDataManager.BasePathStr + targetFileName))
		{
			targetFileName = GameDataManager.BasePathStr + targetFileName;
		}
		else
		{
			flag = true;
			Debug.Log("File not found: " + targetFileName);
			return default(T);
		}
		GameDataManager.fileStream = File.Open(targetFileName, FileMode.Open);
		try
		{
			result = (T)GameDataManager.formatter.Deserialize(GameDataManager.fileStream);
		}
		catch (Exception)
		{
			flag = true;
			Debug.Log("File not readable: " + targetFileName);
		}
		GameDataManager.fileStream.Close();
		return (!flag) ? result : default(T);
	}

	private static void SaveToFile<T>(T givenObj, string targetFileName)
	{
		if (!Directory.Exists(GameDataManager.SavePathStr))
		{
			Directory.CreateDirectory(GameDataManager.SavePathStr);
		}
		targetFileName = GameDataManager.SavePathStr + targetFileName;
		// A null object writes nothing, although the directory has already been created. An
		// existing file is overwritten by File.Create.
		if (givenObj == null)
		{
			return;
		}
		GameDataManager.fileStream = File.Create(targetFileName);
		GameDataManager.formatter.Serialize(GameDataManager.fileStream, givenObj);
		GameDataManager.fileStream.Close();
	}

	public static void SaveSettings()
	{
		GameDataManager.SaveToFile<GameSettings>(GameDataManager.gameSettings, GameDataManager.settingFileStr);
	}

	public static void LoadSettings()
	{
		GameDataManager.gameSettings = GameDataManager.LoadFromFile<GameSettings>(GameDataManager.settingFileStr);
		if (GameDataManager.gameSettings == null)
		{
			GameDataManager.gameSettings = new GameSettings();
		}
	}

	public static void ResetGameSettings()
	{
		if (GameDataManager.gameSettings == null)
		{
			GameDataManager.gameSettings = new GameSettings();
		}
		else
		{
			GameDataManager.gameSettings.Reset();
		}
	}

	public static void Save(bool updateCurrentData = true, bool updatePlayerData = false)
	{
		if (GameDataManager.gameData == null)
		{
			return;
		}
		if (updateCurrentData)
		{
			// UpdateData runs before serializing so the file holds the refreshed state.
			// updatePlayerData also calls SavePlayerData first.
			GameDataManager.gameData.UpdateData();
		}
		if (updatePlayerData)
		{
			GameDataManager.gameData.SavePlayerData();
		}
		GameDataManager.SaveToFile<GameData>(GameDataManager.gameData, GameDataManager.dataFileStr);
	}

	public static void LoadChaosData()
	{
		GameData gameData = GameDataManager.LoadFromFile<GameData>(GameDataManager.dataFileStr);
		// The primary file wins only if it is valid and not behind the chaos copy, and it is then
		// copied over the chaos file. Otherwise a valid chaos copy restores the primary, and if
		// neither is valid a new GameData is written to both files.
		if (GameDataManager.CheckData(gameData))
		{
			if (GameDataManager.CheckAgainstChaos(gameData))
			{
				GameDataManager.gameData = gameData;
				GameDataManager.SaveToFile<GameData>(GameDataManager.gameData, GameDataManager.chaosFileStr);
				return;
			}
		}
		gameData = GameDataManager.LoadFromFile<GameData>(GameDataManager.chaosFileStr);
		if (GameDataManager.CheckData(gameData))
		{
			GameDataManager.gameData = gameData;
			GameDataManager.SaveToFile<GameData>(GameDataManager.gameData, GameDataManager.dataFileStr);
		}
		else
		{
			GameDataManager.gameData = new GameData();
			GameDataManager.SaveToFile<GameData>(GameDataManager.gameData, GameDataManager.dataFileStr);
			GameDataManager.SaveToFile<GameData>(GameDataManager.gameData, GameDataManager.chaosFileStr);
		}
	}

	public static void Load()
	{
		GameDataManager.gameData = GameDataManager.LoadFromFile<GameData>(GameDataManager.dataFileStr);
		// Unlike LoadChaosData, only the primary file is read, and a replacement GameData is not
		// written back.
		if (!GameDataManager.CheckData(GameDataManager.gameData))
		{
			GameDataManager.gameData = new GameData();
		}
	}

	private static bool CheckData(GameData givenData)
	{
		return givenData != null && givenData.IsValid();
	}

	private static bool CheckAgainstChaos(GameData givenData)
	{
		if (givenData == null)
		{
			return false;
		}
		GameData gameData = GameDataManager.LoadFromFile<GameData>(GameDataManager.chaosFileStr);
		// Accepts when the chaos copy is invalid, or when every count (skills, items, outfits) is
		// at least its chaos counterpart. For example, 5 skills against 6 in the chaos copy
		// rejects the primary even if it has more items.
		return !GameDataManager.CheckData(gameData) || (givenData.GetUnlockedSkillCount(false) >= gameData.GetUnlockedSkillCount(false) && givenData.GetUnlockedItemCount() >= gameData.GetUnlockedItemCount() && givenData.GetUnlockedOutfitCount() >= gameData.GetUnlockedOutfitCount());
	}

	public static void ResetAllData()
	{
		Debug.Log("GAME DATA CLEARED!");
		if (GameDataManager.gameData != null)
		{
			GameDataManager.gameData.ResetData();
		}
		GameDataManager.ResetGameVars();
		// The chaos copy is written before Save, which then runs UpdateData and writes the
		// primary. GameVars are reset in memory but not saved here, and with gameData null neither
		// file is written.
		GameDataManager.SaveToFile<GameData>(GameDataManager.gameData, GameDataManager.chaosFileStr);
		GameDataManager.Save(true, false);
	}

	public static void SaveGameVars()
	{
		GameDataManager.SaveToFile<GameVars>(GameDataManager.gameVars, GameDataManager.varsFileStr);
	}

	public static void LoadGameVars()
	{
		GameDataManager.gameVars = GameDataManager.LoadFromFile<GameVars>(GameDataManager.varsFileStr);
		if (GameDataManager.gameVars == null)
		{
			GameDataManager.gameVars = new GameVars();
		}
	}

	public static void ResetGameVars()
	{
		if (GameDataManager.gameVars == null)
		{
			GameDataManager.gameVars = new GameVars();
		}
		else
		{
			GameDataManager.gameVars.Reset();
		}
	}

	public static void LoadInitial(bool mainInit = false)
	{
		GameDataManager.LoadSettings();
		if (mainInit)
		{
			GameDataManager.LoadChaosData();
		}
		else
		{
			GameDataManager.Load();
		}
		// gameSettings is never null here, because LoadSettings replaces a failed load with
		// defaults.
		TextManager.SetLanguage(GameDataManager.gameSettings.chaosLang);
		if (GameDataManager.gameData != null)
		{
			GameDataManager.gameData.UnlockStartingSkillsAndItems();
		}
		GameDataManager.LoadGameVars();
	}

	public static string steamIDStr = string.Empty;

	private static string basePathStr = string.Empty;

	private static string settingFileStr = "GameSettings.gs";

	private static string dataFileStr = "GameData.gd";

	private static string chaosFileStr = "GameDataChaos.gd";

	private static string varsFileStr = "GameVars.gv";

	private static BinaryFormatter formatter = new BinaryFormatter();

	private static FileStream fileStream;

	public static GameSettings gameSettings;

	public static GameData gameData;

	public static GameVars gameVars;
}
