/*
 * Plays a fog animation after a random start delay of 0 to 1.5 s. When the animation has played,
 * the fog stops, picks a new random size and becomes ready to start again.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class Fog : MonoBehaviour
{
  private Animator anim;
  private int offsetStopwatchID;
  private bool playing;
  private Vector3 originalScale;

  private void Awake()
  {
    this.anim = this.GetComponent<Animator>();
    // The original scale is kept so that each new size is drawn from the base, not stacked.
    // Without it, two 1.5 draws in a row would give 2.25.
    this.originalScale = this.transform.localScale;
    this.transform.localScale *= Random.Range(0.8f, 1.5f);
    this.anim.StopPlayback();
    this.offsetStopwatchID = ChaosStopwatch.Begin(Random.Range(0.0f, 1.5f));
  }

  private void Update()
  {
    if (!this.playing && ChaosStopwatch.Check(this.offsetStopwatchID))
    {
      this.playing = true;
      this.anim.Play(0);
    }
    // Once AnimPlayed(1f) reports true, playback stops and playing is cleared, which lets the
    // start check above run again.
    if (!this.anim.AnimPlayed(1f))
      return;
    this.anim.StopPlayback();
    this.transform.localScale = this.originalScale;
    this.transform.localScale *= Random.Range(0.8f, 1.5f);
    this.playing = false;
  }
}
