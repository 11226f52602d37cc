/*
 * Provides a debug menu that stays alive across scene loads as a single shared instance. Awake
 * keeps the first instance, collects its child Text components as the option list and hides the
 * menu. Toggle either pauses the game and shows the menu or reverses that. While paused, Update
 * polls input every frame. HandleNavigation moves the highlight, Confirm runs the option chosen by
 * its GameObject name and then closes the menu, and Cancel only closes it. The command methods act
 * directly on static state held by GameController, GameDataManager and related types.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class DebugMenu: MonoBehaviour
{
  /// <summary>
  /// Only instance kept across loads; Awake destroys any later copy's GameObject.
  /// </summary>
  private static DebugMenu instance = null;

  /// <summary>
  /// Selected options draw fully opaque, unselected ones at 0.6 alpha.
  /// </summary>
  private Color selectedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
  private Color notSelectedColor = new Color(1.0f, 1.0f, 1.0f, 0.6f);

  /// <summary>
  /// Order comes from GetComponentsInChildren and sets navigation order; each option's GameObject
  /// name selects its action in ConfirmOption.
  /// </summary>
  private Text[] menuOptions;

  /// <summary>
  /// previousIndex is the option SelectOption dims before highlighting the new one.
  /// </summary>
  private int currentIndex;
  private int previousIndex;

  /// <summary>
  /// Latch that stays true while a direction is held, so holding moves the highlight only one step
  /// until released.
  /// </summary>
  private bool inputReceived;
  private int inputVal;

  /// <summary>
  /// Signed step for one move, either ±1 or ±5.
  /// </summary>
  private int inputOffsetVal;
  private int optionsCount;
  public bool paused;

  private bool noClipOn;
  /// <summary>
  /// Static flag flipped by GodMode; it lives on the type rather than the menu instance.
  /// </summary>
  public static bool godModeOn;
  private bool maxDiff;

  public static DebugMenu Instance
  {
    get { return instance; }
  }

  /// <summary>
  /// A duplicate is destroyed and returns before touching any state. Deactivating the GameObject at
  /// the end stops Update until Toggle shows the menu.
  /// </summary>
  private void Awake()
  {
    if (instance != null && instance != this)
    {
      Destroy(this.gameObject);
      return;
    }

    instance = this;
    DontDestroyOnLoad(gameObject);
    menuOptions = GetComponentsInChildren<Text>();
    currentIndex = 0;
    previousIndex = 0;
    paused = false;
    optionsCount = menuOptions.Length;
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Every option is dimmed first, then currentIndex is re-highlighted silently, so reopening shows
  /// the last selection. The paused flag decides the direction: pausing enables blur, pauses time,
  /// disables each active Player and shows the menu, and unpausing undoes each step.
  /// </summary>
  public void Toggle()
  {
    foreach (Text option in menuOptions)
      option.color = notSelectedColor;

    SelectOption(currentIndex, false);

    if (!paused)
    {
      GameController.cameraController.blur.enabled = true;
      TimeScaleController.Pause(true);
      foreach (Player player in GameController.activePlayers)
        player.enabled = false;
      gameObject.SetActive(true);
      paused = true;
    }
    else
    {
      GameController.cameraController.blur.enabled = false;
      TimeScaleController.Pause(false);
      foreach (Player player in GameController.activePlayers)
        player.enabled = true;
      gameObject.SetActive(false);
      paused = false;
    }
  }

  private void Update()
  {
    if (paused)
    {
      HandleNavigation();

      // A confirmed option runs first, then Toggle closes the menu and restores time and players.
      if (InputController.GetAnyDeviceButtonDown("Confirm") != null)
      {
        ConfirmOption(currentIndex);
        Toggle();
      }

      if (InputController.GetAnyDeviceButtonDown("Cancel") != null)
      {
        Toggle();
      }
    }
  }

  /// <summary>
  /// Down gives +1 and Up gives -1, with Down winning if both are pressed. Out-of-range results
  /// jump to the opposite end rather than wrapping by remainder. With 10 options, index 7 plus a
  /// shifted step of 5 gives 12, which becomes 0, not 2. Index 2 minus 5 gives -3, which becomes 9.
  /// </summary>
  private void HandleNavigation()
  {
    inputVal = InputController.GetAnyDeviceDirection(InputDirection.Down, true)
      ? 1 : (InputController.GetAnyDeviceDirection(InputDirection.Up, true)
      ? -1 : 0);

    if (inputVal == 0)
    {
      inputReceived = false;
    }
    else if (inputReceived == false)
    {
      inputReceived = true;

      // The step becomes five when the Skill5 button was pressed this frame or left Shift is held.
      inputOffsetVal = inputVal *
        ((InputController.GetAnyDeviceButtonDown("Skill5") != null || Input.GetKey(KeyCode.LeftShift)) ? 5 : 1);

      previousIndex = currentIndex;
      currentIndex += inputOffsetVal;

      if (currentIndex < 0)
        currentIndex = optionsCount - 1;
      else if (currentIndex >= optionsCount)
        currentIndex = 0;

      SelectOption(currentIndex, true);
    }
  }

  /// <summary>
  /// Both indexes are set to index so the next call dims this option. index must lie within
  /// menuOptions.
  /// </summary>
  public void SelectOption(int index, bool playSound = true)
  {
    menuOptions[previousIndex].color = notSelectedColor;
    previousIndex = index;
    currentIndex = index;
    menuOptions[index].color = selectedColor;
    if (playSound)
      SoundManager.PlayAudio("MenuMove", 1.0f);
  }

  public void ConfirmOption(int index)
  {
    // Names not listed here do nothing.
    switch (menuOptions[index].gameObject.name)
    {
      case "ReloadScene":
        ReloadScene();
        break;

      case "SkipStage":
        SkipStage();
        break;

      case "GodMode":
        GodMode();
        break;

      case "MaxDiff":
        MaxDiff();
        break;

      case "NoClip":
        NoClip();
        break;

      case "Money":
        Money();
        break;

      case "HideUI":
        HideUI();
        break;

      case "ForceCoop":
        ForceCoop();
        break;

      case "SpawnSkillMerchant":
        SpawnSkillMerchant();
        break;

      case "SpawnAlly":
        SpawnAlly();
        break;

      case "WrathOfTheDeveloper":
        WrathOfTheDeveloper();
        break;

      case "UnlockEverything":
        UnlockEverything();
        break;

      case "PrintGameData":
        PrintGameData();
        break;

      case "ClearSettings":
        ClearSettings();
        break;

      case "ClearGameData":
        ClearGameData();
        break;

      case "ToggleCameraLock":
        ToggleCameraLock();
        break;

      case "DevHub":
        DevHub();
        break;

      case "GotoSpellStore":
        GotoSpellStore();
        break;

      case "GotoItemStore":
        GotoItemStore();
        break;

      case "SpawnWardrobe":
        SpawnWardrobe();
        break;
    }
  }

  /// <summary>
  /// Allies and enemies are copied into one temporary list. Null entries and objects without an
  /// Entity or health are skipped, and each remaining one takes 9999 damage with a null second
  /// argument.
  /// </summary>
  public void WrathOfTheDeveloper()
  {
    var info = new AttackInfo();
    info.skillID = "WrathOfDeveloper";
    info.damage  = 9999;

    var entities = new List<GameObject>();

    entities.AddRange(GameController.allies);
    entities.AddRange(GameController.enemies);

    Entity entityScript;
    foreach (var entity in entities)
    {
      if (entity == null)
        continue;

      entityScript = entity.GetComponent<Entity>();
      if (entityScript == null || entityScript.health == null)
        continue;

      entityScript.health.TakeDamage(info, null, false);
    }
    entities.Clear();
  }

  public void ReloadScene()
  {
    // Loads the currently loaded level again by name through GameController.
    GameController.LoadLevel(Application.loadedLevelName);
  }

  /// <summary>
  /// Only acts in a tier scene, moving every active player 3 units below Level.exitPosition.
  /// </summary>
  public void SkipStage()
  {
    if (!NextLevelLoader.InTierScene(""))
      return;

    foreach (Player player in GameController.activePlayers)
      player.transform.position = Level.exitPosition + (Vector2.down * 3.0f);
  }

  /// <summary>
  /// Needs a GameObject named SkillMerchant and a tier scene; all active players are moved onto the
  /// same point.
  /// </summary>
  public void GotoSpellStore()
  {
    var skillMerchant = GameObject.Find("SkillMerchant");

    if (skillMerchant == null || !NextLevelLoader.InTierScene(""))
      return;

    foreach (Player player in GameController.activePlayers)
      player.transform.position = skillMerchant.transform.position;
  }

  /// <summary>
  /// Same as GotoSpellStore, using the object named ItemMerchant.
  /// </summary>
  public void GotoItemStore()
  {
    var itemMerchant = GameObject.Find("ItemMerchant");

    if (itemMerchant == null || !NextLevelLoader.InTierScene(""))
      return;

    foreach (Player player in GameController.activePlayers)
      player.transform.position = itemMerchant.transform.position;
  }

  /// <summary>
  /// noClipOn holds the state before the call and is written into floorContact and fall, then
  /// flipped. Starting from false, the first call deactivates floor contact and disables falling;
  /// the second call restores both.
  /// </summary>
  public void NoClip()
  {
    foreach (Player player in GameController.activePlayers)
    {
      var contactObj = player.floorContact;
      var fallComp = player.fall;

      contactObj.SetActive(noClipOn);
      fallComp.enabled = noClipOn;
    }

    noClipOn = !noClipOn;
  }

  /// <summary>
  /// Enabling sets each player invulnerable, refills health to its ModifiedValue, detaches cooldown
  /// statData with a 0.1 MaxTime, and empowers and marks every skill ultimate. Disabling clears
  /// invulnerability and restores statData from skillData, but leaves health as it is. The notice
  /// is broadcast once per active player.
  /// </summary>
  public void GodMode()
  {
    if (!godModeOn)
    {
      foreach (Player player in GameController.activePlayers)
      {
        GameUI.BroadcastNoticeMessage(
          "<color=red>God Mode</color> " + "Enabled!", 3.0f);

        player.health.invulnerable = true;
        player.health.healthStat.CurrentValue = player.health.healthStat.ModifiedValue;

        foreach (var skillState in player.skillsDict.Values)
        {
          skillState.cooldownRef.statData = null;
          skillState.cooldownRef.MaxTime = 0.1f;
          skillState.SetEmpowered(true, EmpowerStatMods.DebugEmpowerMod);
          skillState.isUltimate = true;
        }
      }
      godModeOn = true;
    }
    else
    {
      foreach (Player player in GameController.activePlayers)
      {
        GameUI.BroadcastNoticeMessage(
          "<color=red>God Mode</color> " + "Disabled!", 3.0f);

        player.health.invulnerable = false;

        foreach (var skillState in player.skillsDict.Values)
        {
          skillState.cooldownRef.statData = skillState.skillData;
          skillState.SetEmpowered(
            false, EmpowerStatMods.DebugEmpowerMod);
          skillState.isUltimate = false;
        }
      }
      godModeOn = false;
    }
  }

  /// <summary>
  /// Sets startingDifficulty to 3 when on and 0 when off, alongside the useDiffScaling flag.
  /// </summary>
  public void MaxDiff()
  {
    maxDiff = !maxDiff;
    EnemyGlobalStatManager.useDiffScaling = maxDiff;
    GameUI.BroadcastNoticeMessage("Max Difficulty: " + maxDiff, 3.0f);
    GameController.startingDifficulty = maxDiff ? 3 : 0;
  }

  public void Money()
  {
    GameUI.BroadcastNoticeMessage("Make it rain!", 3.0f);

    // Each wallet is skipped when null; gold gets 9999 and platWallet gets 999.
    if (Player.goldWallet != null)
      Player.goldWallet.Deposit(9999);

    if (Player.platWallet != null)
      Player.platWallet.Deposit(999);
  }

  /// <summary>
  /// After flipping coopOn, every active player's marker is activated regardless of the new value.
  /// </summary>
  public void ForceCoop()
  {
    GameController.coopOn = !GameController.coopOn;
    Debug.Log("Coop status: " + GameController.coopOn);

    foreach (Player player in GameController.activePlayers)
      player.playerMarker.Activate();
  }

  /// <summary>
  /// hideUI flips, but images and texts are only disabled, except those named DialogBox or parented
  /// directly to one. Status bar canvases toggle. Player markers, stock-skill map elements and boss
  /// health bars are turned off.
  /// </summary>
  public void HideUI()
  {
    GameController.hideUI = !GameController.hideUI;
    var gameUIImages = GameController.gameUI.GetComponentsInChildren<Image>();
    var gameUIText = GameController.gameUI.GetComponentsInChildren<Text>();

    foreach (Image child in gameUIImages)
    {
      if (child.gameObject.name == "DialogBox" ||
        (child.transform.parent != null &&
        child.transform.parent.gameObject.name == "DialogBox"))
      {
        continue;
      }

      child.enabled = false;
    }

    foreach (Text child in gameUIText)
    {
      if (child.gameObject.name == "DialogBox" ||
        (child.transform.parent != null &&
        child.transform.parent.gameObject.name == "DialogBox"))
      {
        continue;
      }

      child.enabled = false;
    }

    foreach (var statusBar in GameController.playerStatusBars)
    {
      var canvas = statusBar.GetComponent<Canvas>();
      canvas.enabled = !canvas.enabled;
    }

    foreach (Player player in GameController.activePlayers)
    {
      player.playerMarker.gameObject.SetActive(false);
      player.lowerHUD.cooldownUI.stockSkill.mapBG.enabled = false;
      player.lowerHUD.cooldownUI.stockSkill.mapBGOverlay.enabled = false;
      player.lowerHUD.cooldownUI.stockSkill.mapButtonImage.enabled = false;
      player.lowerHUD.cooldownUI.stockSkill.mapPrompt.enabled = false;
    }

    foreach (var boss in GameController.bosses)
      boss.GetComponent<Boss>().healthBar.gameObject.SetActive(false);
  }

  public void SpawnSkillMerchant()
  {

  }

  public void SpawnAlly()
  {
  }

  /// <summary>
  /// Skill flags are pushed with PushSkillData and outfits with PushOutfitData. signatureUnlocked
  /// copies hasSignatureVariant, so skills without a signature variant stay locked there. Item
  /// flags are set without a push call in this method.
  /// </summary>
  public void UnlockEverything()
  {
    foreach (Player player in GameController.activePlayers)
    {
      foreach (var skillState in player.skillsDict.Values)
      {
        skillState.isUnlocked = true;
        skillState.signatureUnlocked = skillState.hasSignatureVariant;
      }
    }
    GameDataManager.gameData.PushSkillData();

    foreach (var outfit in Outfit.OutfitDict.Values)
      Outfit.UnlockOutfit(outfit.outfitID, false);
    GameDataManager.gameData.PushOutfitData();

    foreach (var item in GameDataManager.gameData.ItemDataDict.Values)
      item.isUnlocked = true;
  }

  public void PrintGameData()
  {
    GameDataManager.gameData.PrintData();
  }

  public void ClearSettings()
  {
    Debug.Log("Settings cleared.");

    // Settings are reset in memory, then saved.
    GameDataManager.gameSettings.Reset();
    GameDataManager.SaveSettings();
  }

  public void ClearGameData()
  {
    Debug.Log("All Data cleared.");
    GameDataManager.ResetAllData();
  }

  /// <summary>
  /// Both camera flags flip together. spawnPos is overwritten with the camera's current position on
  /// every call, so the lock point is wherever the camera is when the lock turns on.
  /// </summary>
  public void ToggleCameraLock()
  {
    GameController.cameraController.disablePlayerTracking =
      !GameController.cameraController.disablePlayerTracking;
    GameController.cameraController.lockToSpawnPos =
      !GameController.cameraController.lockToSpawnPos;

    GameController.cameraController.spawnPos =
      GameController.cameraController.transform.position;
  }

  public void DevHub()
  {
    GameController.LoadLevel("DevHub");
  }

  /// <summary>
  /// Static helper that shows a pooled enemy-colored portal at pos and instantiates the prefab
  /// stored under enemyName there.
  /// </summary>
  public static void SpawnEnemy(string enemyName, Vector3 pos)
  {
    var portal = PoolManager.GetPoolItem<SpawnPortal>();
    portal.Spawn(pos, SpawnPortal.enemyColor, 1.0f, true);

    GameObject.Instantiate(Enemy.EnemyPrefabObjects[enemyName], pos, Quaternion.identity);
  }

  /// <summary>
  /// Returns when no player is active; otherwise spawns the wardrobe prefab at the first player's
  /// position.
  /// </summary>
  public void SpawnWardrobe()
  {
    if (GameController.activePlayers.Length == 0)
      return;

    GameObject.Instantiate(
      ChaosBundle.Get("Assets/Prefabs/Allies/WardrobeNpc.prefab"),
      GameController.activePlayers[0].transform.position,
      Quaternion.identity);
  }
}
