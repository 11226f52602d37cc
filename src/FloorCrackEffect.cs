/*
 * Plays a floor crack animation at a given point and can then play a fade. SetAnimName builds the
 * clip name from the effect type and the mode: Default gives "Crack" or "Fade", and Medium gives
 * "MedCrack" or "MedFade". Crack can schedule Fade through Invoke, passing the fade duration in a
 * field. Fade and Idle cancel any fade that is still pending.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class FloorCrackEffect : MonoBehaviour
{
  private Animator anim;
  private float currentFadeDuration;
  public bool useSmallVersion;
  private FloorCrackEffectType effectType;
  private float defaultCrackDuration = 0.683f;
  private float defaultFadeDuration = 0.833f;
  private string animName = string.Empty;

  private void Awake()
  {
    this.anim = this.GetComponent<Animator>();
    this.currentFadeDuration = this.defaultFadeDuration;
  }

  private void SetAnimName(bool crackMode = true)
  {
    string str = string.Empty;
    switch (this.effectType)
    {
      case FloorCrackEffectType.Medium:
        str += "Med";
        break;
      case FloorCrackEffectType.Small:
        str += "Small";
        break;
    }
    this.animName = !crackMode ? str + "Fade" : str + "Crack";
  }

  public void Crack(Vector3 position, float animDuration = -1f, float autoFadeTime = 0.75f, float fadeDuration = 0.5f, FloorCrackEffectType effectType = FloorCrackEffectType.Default)
  {
    this.gameObject.SetActive(true);
    this.transform.position = position;
    // This negates the current x scale, so the flip toggles relative to whatever state the last
    // use left.
    if ((double) Random.value > 0.5)
      this.transform.localScale = new Vector3(-this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);
    // -1 means the default of 0.683 s. 0 jumps to the end of the clip (normalized time 1) and does
    // not play it through.
    if ((double) animDuration == -1.0)
      animDuration = this.defaultCrackDuration;
    this.effectType = effectType;
    this.SetAnimName(true);
    if ((double) animDuration == 0.0)
    {
      this.anim.Play(this.animName, -1, 1f);
    }
    else
    {
      this.anim.AdjustAnimSpeed(this.animName, animDuration);
      this.anim.Play(this.animName);
    }
    // An autoFadeTime of -1 turns off the automatic fade. With the defaults, the fade starts 0.683
    // + 0.75 = 1.433 s after the crack.
    if ((double) autoFadeTime == -1.0)
      return;
    if ((double) fadeDuration != -1.0)
      this.currentFadeDuration = fadeDuration;
    else
      this.currentFadeDuration = this.defaultFadeDuration;
    this.Invoke("Fade", animDuration + autoFadeTime);
  }

  /// <summary>
  /// The target of the Invoke scheduled in Crack. It uses the duration that Crack stored.
  /// </summary>
  public void Fade()
  {
    this.Fade(this.currentFadeDuration);
  }

  public void Fade(float fadeDuration = -1f)
  {
    // -1 selects the default fade duration of 0.833 s.
    if ((double) fadeDuration == -1.0)
      fadeDuration = this.defaultFadeDuration;
    if ((double) fadeDuration == 0.0)
      this.Idle();
    this.SetAnimName(false);
    this.anim.AdjustAnimSpeed(this.animName, fadeDuration);
    this.anim.Play(this.animName);
    // This cancel lets a manual fade stop a pending automatic one.
    this.CancelInvoke("Fade");
  }

  public void Idle()
  {
    // Puts the animator back to normal speed, which the crack and fade clips may have changed.
    this.anim.speed = 1f;
    this.anim.Play("Idle");
    this.CancelInvoke("Fade");
  }

  public void Reset()
  {
    this.Idle();
    this.currentFadeDuration = this.defaultFadeDuration;
    this.anim.speed = 1f;
    this.useSmallVersion = false;
    this.transform.localEulerAngles = Vector3.zero;
  }
}
