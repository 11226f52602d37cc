/*
 * Shows five spinning stars over a stunned object and hides them one by one as the stun runs out,
 * timing everything with a ChaosStopwatch. Play resets all the stars, starts a new stopwatch for
 * duration when Check is true for the given ID, and attaches to a parent with a sound. Update
 * turns the remaining time into a 0..1 fraction and hides the next star each time that fraction
 * passes the next fifth. Readjust sets the stars straight for a new remaining time. Stop clears
 * the state, audio and following, then deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class StunEffect : MonoBehaviour {
	const int maxStarCount = 5;
	const float starUnitRatio = .2f;
	/// <summary>
	/// Filled from children StarSprite0 to StarSprite4, so all five must exist.
	/// </summary>
	SpriteRenderer[] sprites = new SpriteRenderer[5];
	private Animator anim;
	private FollowTransform followTransform;
	public float duration = 1f;
	public bool playOnStart;
	bool playing;
	public int stopwatchID;
	public float fullStunOverride;
	public bool useDurationAsFullStun;
	/// <summary>
	/// disabledStarCount is also the index of the next star to hide.
	/// </summary>
	int disabledStarCount = 5, activeStarCount;
	private float timeRemaining, timePercentage, starRemoveThreshold;
	private AudioSource stunAudio;

	void Awake(){
		anim = GetComponent<Animator>();
		followTransform = GetComponent<FollowTransform>();
		for(int i=0; i<maxStarCount; ++i){
			sprites[i] = transform.Find("StarSprite"+i).GetComponent<SpriteRenderer>();
		}
	}

	void Start () {
		if(playOnStart){
			Play();
		}else{
			Stop();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!playing) return;
		timeRemaining = ChaosStopwatch.GetRemainingTime(stopwatchID);
		// Stop deactivates the object, but the rest of this frame's update still runs.
		if(timeRemaining == 0f){
			Stop();
		}
		// There are three ways to get the fraction: the stopwatch's own percentage over the whole
		// stun, the last fullStunOverride seconds only, or the last 1.25 seconds only. Before the
		// chosen window nothing changes.
		if(useDurationAsFullStun){
			timePercentage = ChaosStopwatch.GetTimePercentage(stopwatchID);
		}else if(fullStunOverride > 0f){
			if(timeRemaining > fullStunOverride) return;
			timePercentage = 1f - (timeRemaining/fullStunOverride);
		}else{
			if(timeRemaining > 1.25f) return;
			timePercentage = 1f - (timeRemaining/1.25f);
		}
		// With the 1.25 s window and 0.5 s left, the fraction is 0.6 and the thresholds are 0.2,
		// 0.4 and 0.6, so the third star goes once two are hidden. At most one star is hidden per
		// frame.
		starRemoveThreshold = (disabledStarCount+1)*starUnitRatio;
		if(activeStarCount > 0 && timePercentage >= starRemoveThreshold){
			sprites[disabledStarCount].enabled = false;
			++disabledStarCount;
			--activeStarCount;
		}
	}

	public void Readjust(float timeRemaining = -1f, int givenStopwatchID = -1){
		if(givenStopwatchID > -1) stopwatchID = givenStopwatchID;
		// -1 reads the remaining time from the current stopwatch; any other value restarts the
		// stopwatch with that time.
		if(timeRemaining == -1f) timeRemaining = ChaosStopwatch.GetRemainingTime(stopwatchID);
		else{
			ChaosStopwatch.Stop(stopwatchID);
			stopwatchID = ChaosStopwatch.Begin(timeRemaining);
		}
		if(useDurationAsFullStun){
			timePercentage = ChaosStopwatch.GetTimePercentage(stopwatchID);
		}else if(fullStunOverride > 0f){
			timePercentage = 1f - Mathf.Clamp(timeRemaining/fullStunOverride, 0f, 1f);
		}else{
			timePercentage = 1f - Mathf.Clamp(timeRemaining/1.25f, 0f, 1f);
		}
		for(int i=0; i<maxStarCount; ++i){
			// Star i stays visible while the fraction is below (i+1)/5. A fraction of 0.5 hides
			// stars 0 and 1 and keeps stars 2 to 4.
			sprites[i].enabled = timePercentage < (i+1)*starUnitRatio;
		}
	}

	public void Play(int externalStopwatchID = -1, Transform parentTransform = null, Vector3 followOffset = new Vector3()){
		gameObject.SetActive(true);
		playing = true;
		activeStarCount = 5;
		disabledStarCount = 0;
		anim.Play("SpinAll");
		for(int i=0; i<maxStarCount; ++i){
			sprites[i].enabled = true;
		}
		stopwatchID = externalStopwatchID;
		if(ChaosStopwatch.Check(stopwatchID)){
			stopwatchID = ChaosStopwatch.Begin(duration);
		}
		if(parentTransform != null){
			followTransform.followTransform = parentTransform;
			followTransform.followOffset = followOffset;
			stunAudio = SoundManager.PlayAudioWithDistance("StunEffect", parentTransform.position);
		}
	}

	public void Stop(bool playRecoveryFX = false){
		playing = false;
		activeStarCount = 0;
		disabledStarCount = 5;
		// Both full-stun settings are cleared, so the next Play uses the 1.25 s window unless they
		// are set again.
		fullStunOverride = 0f;
		useDurationAsFullStun = false;
		anim.Play("Idle");
		for(int i=0; i<maxStarCount; ++i){
			sprites[i].enabled = false;
		}
		ChaosStopwatch.Stop(stopwatchID);
		followTransform.followTransform = null;
		followTransform.followOffset = Vector3.zero;
		if(stunAudio != null){
			stunAudio.Stop();
			stunAudio = null;
		}
		if(playRecoveryFX){
			SoundManager.PlayAudioWithDistance("StunRecover", transform.position);
			PoolManager.GetPoolItem<ParticleEffect>("StunRecoverEmote").Emit(1, transform.position);
		}
		gameObject.SetActive(false);
	}
}
