/*
 * Drives one player's on-screen health, overdrive and item display, and lets players claim and
 * release the persistent bar objects. A static claim step picks the bar stored in
 * `GameController.playerStatusBars`, binds the player and records that bar's item window by player
 * ID. Each frame `Update` either hides an unclaimed bar through `Release` or refreshes the health
 * and overdrive visuals from the bound player. Child images and text are looked up by name in
 * `Awake`, so every claim and update depends on that child layout being present.
 */
using System;using System.Collections;using System.Collections.Generic;using UnityEngine;using UnityEngine.UI;
public class PlayerStatusBar:MonoBehaviour{
/// <summary>
/// The object survives scene loads, so a claimed bar keeps its player and on-screen state across
/// level changes.
/// </summary>
void Awake(){DontDestroyOnLoad(gameObject);canvas=GetComponent<Canvas>();Transform h=transform.Find("HealthBar");statusBarBG=h.Find("StatusBarBG").GetComponent<Image>();HPText=h.Find("HPText").GetComponent<Text>();HPBarHurtFill=h.Find("HPBarHurtFill").GetComponent<Image>();HPBarFill=HPBarHurtFill.transform.Find("HPBarFill").GetComponent<Image>();playerPortrait=h.Find("PlayerPortrait").GetComponent<Image>();overdriveBarFill=h.Find("OverdriveBarFill").GetComponent<Image>();itemStatusBar=transform.Find("ItemBar").GetComponent<ItemStatusBar>();}
/// <summary>
/// Player ID 0 gets the first bar and every other ID shares the second. Only player 1's item window
/// is initialized here. `ClaimWithoutInit` rebinds the bar and registers no item window, and it
/// does nothing if the player or the bar is missing.
/// </summary>
public static PlayerStatusBar ClaimPlayerStatusBar(Player newPlayer){PlayerStatusBar statusBar=GameController.playerStatusBars[newPlayer.playerID==0?0:1];statusBar.Claim(newPlayer);ItemWindows[newPlayer.playerID]=statusBar.itemStatusBar.itemWindow;statusBar.itemStatusBar.playerID=newPlayer.playerID;statusBar.itemStatusBar.itemWindow.playerID=newPlayer.playerID;if(newPlayer.playerID==1)statusBar.itemStatusBar.itemWindow.Initialize(statusBar.itemStatusBar.transform,statusBar.itemStatusBar);return statusBar;}public static void ClaimWithoutInit(Player newPlayer){if(newPlayer==null)return;int i=newPlayer.playerID==0?0:1;if(GameController.playerStatusBars[i]!=null&&GameController.playerStatusBars[i].gameObject!=null)GameController.playerStatusBars[i].Claim(newPlayer);}
/// <summary>
/// Created lazily with one slot per possible player, indexed by player ID.
/// </summary>
public static ItemStatusBar.ItemWindow[] ItemWindows{get{if(_itemWindows==null)_itemWindows=new ItemStatusBar.ItemWindow[GameController.maxPlayerCount];return _itemWindows;}}
/// <summary>
/// The portrait material is copied before its palette index is set, so recolouring one bar does not
/// change other users of the shared material. The first time a player with an ID above 0 claims the
/// bar, every child is shifted right: `ItemBar` by 264 and all others by 366. `initialized` stops
/// later claims from shifting them again.
/// </summary>
void Claim(Player p){Reset();player=p;if(playerPortrait!=null){Material m=Instantiate(playerPortrait.material);m.SetFloat("_PaletteIndex",player.outfitColorIndex);playerPortrait.material=m;}if(!initialized&&player.playerID>0){foreach(Transform c in transform){RectTransform r=c.GetComponent<RectTransform>();if(r.gameObject.name=="ItemBar")r.anchoredPosition=new Vector2(r.anchoredPosition.x+264,r.anchoredPosition.y);else r.anchoredPosition=new Vector2(r.anchoredPosition.x+366,r.anchoredPosition.y);}initialized=true;}if(canvas!=null)canvas.enabled=true;if(gameObject!=null)gameObject.SetActive(true);}
void Release(){Reset();canvas.enabled=false;gameObject.SetActive(false);}void Reset(){player=null;isHealthChanging=false;changingHealth=0;currentHealth=0;prevHealth=0;if(itemStatusBar!=null)itemStatusBar.playerID=-1;}
/// <summary>
/// A bar whose player has been cleared hides itself once and then skips all health and overdrive
/// work.
/// </summary>
void Update(){if(player==null){if(gameObject.activeSelf)Release();return;}HandleHealth();HandleOverdrive();}
/// <summary>
/// On a health drop, if the previous delay stopwatch reports done, the hurt bar restarts from the
/// old value. It then drains at 25 per second while above current health. For example, a drop from
/// 80 to 60 drains in about 0.8 s. Blinking runs only at or below the threshold and above zero.
/// Speed is max(0.3 minus fill, 0.1) times 22, so a fill of 0.25 gives 2.2 and 0.05 gives 5.5. The
/// warning sound plays once per entry into low health and is skipped while loading.
/// </summary>
void HandleHealth(){currentHealth=player.health.healthStat.CurrentValue;if(currentHealth<prevHealth){if(ChaosStopwatch.Check(healthDelayStopwatchID))changingHealth=prevHealth;healthDelayStopwatchID=ChaosStopwatch.Begin(healthUpdateDelayTime);}changingHealth-=changingHealth>currentHealth?Time.deltaTime*25:0;prevHealth=currentHealth;HPBarFill.fillAmount=player.health.HealthPercentage;HPBarHurtFill.fillAmount=changingHealth/player.health.healthStat.ModifiedValue;HPText.text=((int)currentHealth)+"/"+((int)player.health.healthStat.ModifiedValue);if(HPBarFill.fillAmount<=healthBlinkThreshold&&HPBarFill.fillAmount!=0){blinkSpeed=Mathf.Max(healthBlinkThreshold-HPBarFill.fillAmount,.1f)*22;if(healthColorLerpValue>=1)healthLerpDown=true;if(healthColorLerpValue<=0)healthLerpDown=false;healthColorLerpValue+=blinkSpeed*Time.deltaTime*(healthLerpDown?-1:1);statusBarBG.color=Color.Lerp(Color.white,Color.red,healthColorLerpValue);playerPortrait.color=statusBarBG.color;if(!healthLowAudioPlayed&&!LoadingScreen.loading){healthLowAudioPlayed=true;SoundManager.PlayAudio("HealthLow",1);}}else{statusBarBG.color=Color.white;playerPortrait.color=Color.white;healthLowAudioPlayed=false;}}
/// <summary>
/// While overdrive is ready, the alpha pings between 0.4 and 1 at 2.5 per second. The colour is
/// applied before the alpha step, so the bar shows the previous frame's alpha. Leaving the ready
/// state resets the alpha to 1, so the next pulse starts opaque.
/// </summary>
void HandleOverdrive(){float p=player.OverdrivePercentage;overdriveBarFill.fillAmount=p;if(player.overdriveReady){overdriveBarFill.color=overdriveFadeColor;if(overdriveFadeColor.a>=1)overdriveFadeOut=true;else if(overdriveFadeColor.a<=.4f)overdriveFadeOut=false;overdriveFadeColor.a+=Time.deltaTime*2.5f*(overdriveFadeOut?-1:1);}else{overdriveFadeColor.a=1;overdriveBarFill.color=Color.white;}}
/// <summary>
/// Static, so one fraction of maximum health sets the low-health blink for every bar.
/// </summary>
public static float healthBlinkThreshold=.3f;
/// <summary>
/// -1 means no delay stopwatch has been started yet.
/// </summary>
float healthUpdateDelayTime=1.5f;int healthDelayStopwatchID=-1;Player player;Image statusBarBG;Image playerPortrait;bool initialized;
Image HPBarFill,HPBarHurtFill;Text HPText;float currentHealth,prevHealth,changingHealth;bool isHealthChanging;bool healthLowAudioPlayed;
float blinkSpeed,healthColorLerpValue;bool healthLerpDown;
Canvas canvas;Image overdriveBarFill;Color overdriveFadeColor=Color.white;
bool overdriveFadeOut;
public ItemStatusBar itemStatusBar;public ItemStatusBar.ItemWindow ItemWindow;
/// <summary>
/// Backing store for `ItemWindows`; it stays null until that property is first read.
/// </summary>
public static ItemStatusBar.ItemWindow[] _itemWindows;
}
