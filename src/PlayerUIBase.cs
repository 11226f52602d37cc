/*
 * Slides a UI panel between its starting position and an offscreen position, either instantly or
 * animated over `timeToHide` seconds. Panels that share a non-empty `transitionGroupID` take turns
 * through a static lock table. An animated slide waits until its group is unlocked, holds the lock
 * while moving, then releases it and raises the end event. Subclasses can hook the moments around
 * an animated slide through the virtual Pre and Post methods.
 */
using UnityEngine;using UnityEngine.UI;using System.Collections;using System.Collections.Generic;
public class PlayerUIBase:MonoBehaviour{
/// <summary>
/// Raised only when an animated slide finishes, never after an instant toggle.
/// </summary>
public PlayerUIBase.ToggleEndEventHandler toggleEndEventHandlers;
public delegate void ToggleEndEventHandler();
/// <summary>
/// One table shared by all panels, keyed by group ID.
/// </summary>
public static Dictionary<string,bool>TransitionLocks{get{if(_transitionLocks==null)_transitionLocks=new Dictionary<string,bool>();return _transitionLocks;}}
[HideInInspector]public RectTransform parentTrans;[HideInInspector]public RectTransform rectTransform;
public Vector3 initialPos,horHidePos,vertHidePos;public bool rightAligned;protected bool hidden;public bool enterFromTop;
/// <summary>
/// A positive `timeToHide` makes toggles animate. The offscreen distances are fixed offsets from
/// the starting position.
/// </summary>
public float timeToHide;ChaosQuickStopwatch hideStopwatch;float horOffscreenDist=300,vertOffscreenDist=600;
public string transitionGroupID=string.Empty;public bool hideHorizontal=true;
/// <summary>
/// `toggleRoutine` is non-null while a slide is pending. `targetHidden` is where that slide is
/// heading. `holdsLock` becomes true only once this panel has taken its group lock.
/// </summary>
Coroutine toggleRoutine;bool holdsLock;bool targetHidden;
/// <summary>
/// Releases the group lock only if this panel took it, so a lock held by another panel in the group
/// is left alone.
/// </summary>
void ReleaseLock(){if(holdsLock){holdsLock=false;SetLock(transitionGroupID,false);}}
/// <summary>
/// Without this, a panel disabled mid-slide would leave its group locked, and other panels' slides
/// would wait forever.
/// </summary>
void OnDisable(){toggleRoutine=null;ReleaseLock();}
public virtual void Awake(){rectTransform=(RectTransform)transform;parentTrans=transform.parent as RectTransform;}
/// <summary>
/// Example: a start position of (100,50) gives a horizontal hide position of (-200,50), or (400,50)
/// when the parent's minimum x anchor is above 0. The vertical hide position is (100,-550), or
/// (100,650) with `enterFromTop`. The panel then starts instantly hidden and inactive.
/// </summary>
public virtual void Start(){initialPos=rectTransform.anchoredPosition;horHidePos=initialPos-Vector3.right*horOffscreenDist;vertHidePos=initialPos-Vector3.up*vertOffscreenDist*(enterFromTop?-1:1);if(parentTrans.anchorMin.x>0){rightAligned=true;horHidePos=initialPos+Vector3.right*horOffscreenDist;}Toggle(false,true);}
/// <summary>
/// Repeat requests for the current or pending state are ignored. A running slide is stopped, its
/// PostToggleOverTime run and its group lock released before the new request is applied.
/// </summary>
public void Toggle(bool show=true,bool forceInstant=false){bool isHidden=toggleRoutine!=null?targetHidden:hidden;if(show==true&&isHidden==false||show==false&&isHidden){return;}StopCoroutine("ToggleOverTime");if(toggleRoutine!=null){StopCoroutine(toggleRoutine);toggleRoutine=null;if(holdsLock){PostToggleOverTime();}}ReleaseLock();if(timeToHide>0&&!forceInstant){gameObject.SetActive(true);targetHidden=!show;toggleRoutine=StartCoroutine(ToggleOverTime(show));}else{gameObject.SetActive(show);if(show){rectTransform.anchoredPosition=initialPos;}else{if(hideHorizontal){rectTransform.anchoredPosition=horHidePos;}else{rectTransform.anchoredPosition=vertHidePos;}}hidden=!show;}}
/// <summary>
/// Pre runs after the group lock is taken and before moving. Post runs at the end of the slide, or
/// when `Toggle` interrupts a slide that holds the lock.
/// </summary>
public virtual void PreToggleOverTime(){}public virtual void PostToggleOverTime(){}
/// <summary>
/// The slide starts from the current position, so an interrupted slide reverses smoothly. The
/// position is snapped to the target afterwards because the last frame's percentage may fall short
/// of 1. The lock is released before the end handlers run.
/// </summary>
public IEnumerator ToggleOverTime(bool show=true){while(TransitionLocks.ContainsKey(transitionGroupID)&&TransitionLocks[transitionGroupID]){yield return null;}SetLock(transitionGroupID,true);holdsLock=true;PreToggleOverTime();hideStopwatch=new ChaosQuickStopwatch(1);hideStopwatch.SetDelay(timeToHide,false,false);hideStopwatch.IsRunning=true;Vector3 startPos=rectTransform.anchoredPosition;Vector3 targetPos=initialPos;if(hideHorizontal){if(!show){targetPos=horHidePos;}}else{if(!show){targetPos=vertHidePos;}}while(hideStopwatch.IsRunning){rectTransform.anchoredPosition=Vector3.Lerp(startPos,targetPos,hideStopwatch.TimePercentage);yield return null;}rectTransform.anchoredPosition=targetPos;hidden=!show;toggleRoutine=null;if(hidden){gameObject.SetActive(false);}PostToggleOverTime();holdsLock=false;SetLock(transitionGroupID,false);if(toggleEndEventHandlers!=null){toggleEndEventHandlers();}}
/// <summary>
/// An empty group ID is never stored, so ungrouped panels never wait on each other.
/// </summary>
public static void SetLock(string transitionGroupID,bool setLock=true){if(transitionGroupID!=string.Empty){TransitionLocks[transitionGroupID]=setLock;}}
/// <summary>
/// A group that has never been locked reads as unlocked.
/// </summary>
public static bool GetLock(string givenID){if(TransitionLocks.ContainsKey(givenID)){return TransitionLocks[givenID];}else{return false;}}static Dictionary<string,bool> _transitionLocks;
}
