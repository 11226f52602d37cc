using UnityEngine;
using Chaos.AnimatorExtensions;

public class Credits : MonoBehaviour {

	#region Variables

	private Animator anim;

	/// <summary>
	/// Static, so the value carries across scene loads and is read only when the fade ends; true
	/// returns to the title screen, false shows the end-of-run summary.
	/// </summary>
	public static bool transitionToTitle = true;
	private bool transitionToNextScene = false;
	private bool transitionCalled = false;
	/// <summary>
	/// This slight delay exists to prevent immediately skipping the 
	/// credits sequence by accident when using mouse and keyboard,
	/// because when another scene is loaded, there is the chance that
	/// the Return/Enter key is being held down when the credits load,
	/// and this causes the status report to run immediately.
	/// </summary>
	private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(2f);

	#endregion

	#region Methods

	void Awake() {
		anim = GetComponent<Animator>();
	}

	void Start() {
		GameController.overlayEffects.anim.Play("BlackToTrans", -1, 0f);
		delayStopwatch.IsRunning = true;
	}
	
	void Update() {
		// Once set, neither the end of the credits nor a skip input can restart the fade.
		if (!transitionToNextScene) {
			if (anim.AnimPlayed(1f) || SkipRequested()) {
				transitionToNextScene = true;
				GameController.overlayEffects.anim.Play("FadeToBlack", -1, 0f);
			}
		} else {
			// transitionCalled keeps the scene load or summary from firing again on later frames,
			// since the fade stays finished once it has played.
			if (!transitionCalled && GameController.overlayEffects.anim.AnimPlayed(1f)) {
				GameController.overlayEffects.anim.Play("Hidden", -1, 0f);
				anim.Play("Hide", -1, 0f);
				if (transitionToTitle) {
					GameController.LoadLevel("TitleScreen");
				} else {
					GameUI.deathSummary.Activate(0f);
				}
				transitionCalled = true;
			}
		}
	}

	/// <summary>
	/// If true, there is a reason to prematurely skip past the credits.
	/// Skipping is not allowed while the delay stopwatch is still running;
	/// after that, pressing the Confirm or Cancel button on any device skips.
	/// </summary>
	private bool SkipRequested() {
		if (delayStopwatch.IsRunning) {
			return false;
		}

		return InputController.GetAnyDeviceButtonDown("Confirm") != null ||
			InputController.GetAnyDeviceButtonDown("Cancel") != null;
	}

	#endregion
}
