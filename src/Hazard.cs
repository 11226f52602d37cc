/*
 * Drives a hazard through a repeating Deactivated, Windup, Activated cycle and lets subclasses
 * react through OnDeactivated, OnWindup and OnActivated. Initialize picks the behaviour from
 * activationType. Always keeps the attack collider pulsing. Timer follows either its own stopwatch
 * or one of three shared static cycles advanced by HandleGlobalTime. Trigger waits for a floor
 * contact and then runs one local cycle. HandleTimer only sets currentState and raises
 * queueStateChange; the next FixedUpdate passes that state to HandleStateChange, which toggles the
 * attack collider, starts the next local stopwatch and calls the hooks.
 */
using UnityEngine;

public class Hazard : MonoBehaviour
{
	public enum ActivationType
	{
		Always,
		Timer,
		Trigger,
		Disabled
	}

	public enum ActivationState
	{
		Deactivated,
		Windup,
		Activated
	}

	public enum TimerType
	{
		Local,
		Global,
		GlobalAlt,
		GRapidAlt
	}

	/// <summary>
	/// Shared state for TimerType.Global; every Global hazard copies it, and it only changes inside
	/// HandleGlobalTime.
	/// </summary>
	private static Hazard.ActivationState globalState;

	private static int globalStopwatchID;

	public const float globalDeactivatedTime = 2f;

	public const float globalWindupTime = 1f;

	public const float globalActivatedTime = 2f;

	/// <summary>
	/// Phase index 0 to 3 of the GlobalAlt cycle, in which primary and secondary hazards take turns
	/// winding up and firing.
	/// </summary>
	private static int globalAltCounter;

	private static Hazard.ActivationState globalAltPri;

	private static Hazard.ActivationState globalAltSec;

	private static int globalAltStopwatchID;

	public const float globalAltOpen = 0.75f;

	public const float globalAltClosed = 2f;

	/// <summary>
	/// Phase index 0 or 1 of the GRapidAlt cycle; the two groups swap Windup and Activated and
	/// never rest in Deactivated.
	/// </summary>
	private static int gRapidAltCounter;

	private static Hazard.ActivationState gRapidAltPri;

	private static Hazard.ActivationState gRapidAltSec;

	public static int gRapidAltStopwatchID;

	public const float gRapidTime = 0.75f;

	public Hazard.ActivationType activationType = Hazard.ActivationType.Disabled;

	public string skillID;

	public float windupTime = 1f;

	public float activatedTime = 2f;

	public float deactivatedTime = 2f;

	protected Hazard.ActivationState currentState;

	protected Hazard.ActivationState tempState;

	/// <summary>
	/// Set once a shared-timer hazard has seen its cycle reach a starting phase, which is
	/// Deactivated, or Windup for GRapidAlt. Until then HandleTimer ignores the shared state, so
	/// the hazard never joins partway through an attack.
	/// </summary>
	protected bool stateCleared;

	public Hazard.TimerType timerType;

	public bool isGlobalAltPrimary;

	protected int instStopwatchID;

	protected Transform atkTrans;

	protected Attack attack;

	protected Collider2D atkCollider;

	protected bool atkTimerStarted;

	protected ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(1f);

	protected Collider2D activationCollider;

	protected bool hazardTriggered;

	/// <summary>
	/// Raised when currentState has changed; FixedUpdate consumes it on the following step and runs
	/// HandleStateChange instead of polling the timer that step.
	/// </summary>
	protected bool queueStateChange;

	protected static string hazardSkillCategory = "EnemyFFA";

	/// <summary>
	/// Advances the three shared cycles; Global and alternating hazards only see a new state when
	/// this runs. For Global, each expired phase starts the next phase's length: leaving
	/// Deactivated starts 1 s of Windup, then 2 s Activated, then 2 s Deactivated, a 5 s loop.
	/// </summary>
	public static void HandleGlobalTime()
	{
		if (ChaosStopwatch.Check(globalStopwatchID))
		{
			switch (globalState)
			{
			case Hazard.ActivationState.Deactivated:
				globalStopwatchID = ChaosStopwatch.Begin(1f);
				globalState = Hazard.ActivationState.Windup;
				break;
			case Hazard.ActivationState.Windup:
				globalStopwatchID = ChaosStopwatch.Begin(2f);
				globalState = Hazard.ActivationState.Activated;
				break;
			case Hazard.ActivationState.Activated:
				globalStopwatchID = ChaosStopwatch.Begin(2f);
				globalState = Hazard.ActivationState.Deactivated;
				break;
			}
		}
		if (ChaosStopwatch.Check(globalAltStopwatchID))
		{
			switch (globalAltCounter)
			{
			case 0:
				globalAltPri = Hazard.ActivationState.Windup;
				globalAltSec = Hazard.ActivationState.Deactivated;
				break;
			case 1:
				globalAltPri = Hazard.ActivationState.Activated;
				globalAltSec = Hazard.ActivationState.Deactivated;
				break;
			case 2:
				globalAltPri = Hazard.ActivationState.Deactivated;
				globalAltSec = Hazard.ActivationState.Windup;
				break;
			case 3:
				globalAltPri = Hazard.ActivationState.Deactivated;
				globalAltSec = Hazard.ActivationState.Activated;
				break;
			}
			// The length is chosen from the counter before it increments: even phases (windups)
			// last 0.75 s and odd phases (activations) last 2 s, so the four-phase loop takes 5.5
			// s.
			globalAltStopwatchID = ChaosStopwatch.Begin((globalAltCounter % 2 == 0) ? 0.75f : 2f);
			globalAltCounter = (globalAltCounter + 1) % 4;
		}
		if (ChaosStopwatch.Check(gRapidAltStopwatchID))
		{
			switch (gRapidAltCounter)
			{
			case 0:
				gRapidAltPri = Hazard.ActivationState.Windup;
				gRapidAltSec = Hazard.ActivationState.Activated;
				break;
			case 1:
				gRapidAltPri = Hazard.ActivationState.Activated;
				gRapidAltSec = Hazard.ActivationState.Windup;
				break;
			}
			// Each GRapidAlt phase lasts 0.75 s, so each group fires every 1.5 s.
			gRapidAltStopwatchID = ChaosStopwatch.Begin(0.75f);
			gRapidAltCounter = (gRapidAltCounter + 1) % 2;
		}
	}

	protected bool AtkColEnabled
	{
		set
		{
			if (atkCollider != null)
			{
				atkCollider.enabled = value;
			}
		}
	}

	protected bool ActivationColEnabled
	{
		set
		{
			if (activationCollider != null)
			{
				activationCollider.enabled = value;
			}
		}
	}

	public virtual void Awake()
	{
		// The hazard's own collider serves as the trigger area, while the damaging collider and
		// Attack sit on a child named Attack; either may be absent, and the collider setters then
		// do nothing.
		activationCollider = GetComponent<Collider2D>();
		atkTrans = base.transform.Find("Attack");
		if (atkTrans != null)
		{
			attack = atkTrans.GetComponent<Attack>();
			atkCollider = atkTrans.GetComponent<Collider2D>();
		}
	}

	public virtual void Start()
	{
		Initialize();
	}

	public virtual void Initialize()
	{
		if (attack != null)
		{
			attack.SetAttackInfo(hazardSkillCategory, skillID);
		}
		switch (activationType)
		{
		case Hazard.ActivationType.Always:
			ActivationColEnabled = false;
			AtkColEnabled = true;
			currentState = Hazard.ActivationState.Activated;
			OnActivated();
			break;
		case Hazard.ActivationType.Timer:
			// Shared-timer hazards keep their current state here and pick up the shared cycle
			// through HandleTimer.
			if (timerType == Hazard.TimerType.Local)
			{
				currentState = Hazard.ActivationState.Deactivated;
				instStopwatchID = ChaosStopwatch.Begin(deactivatedTime);
			}
			OnDeactivated();
			break;
		case Hazard.ActivationType.Trigger:
			// Trigger hazards always run on a local stopwatch, whatever timerType was set.
			timerType = Hazard.TimerType.Local;
			hazardTriggered = false;
			ActivationColEnabled = true;
			AtkColEnabled = false;
			OnDeactivated();
			break;
		case Hazard.ActivationType.Disabled:
			Disable();
			break;
		}
	}

	public virtual void Disable()
	{
		currentState = Hazard.ActivationState.Deactivated;
		activationType = Hazard.ActivationType.Disabled;
		ActivationColEnabled = false;
		AtkColEnabled = false;
		OnDeactivated();
	}

	public virtual void FixedUpdate()
	{
		switch (activationType)
		{
		case Hazard.ActivationType.Always:
			// In Always mode the attack collider stays on while atkStopwatch runs and is switched
			// off on the step it stops. On the next step it is switched back on with a fresh run.
			if (atkTimerStarted)
			{
				if (!atkStopwatch.IsRunning)
				{
					atkTimerStarted = false;
					AtkColEnabled = false;
				}
			}
			else
			{
				atkTimerStarted = true;
				atkStopwatch.IsRunning = true;
				AtkColEnabled = true;
			}
			break;
		default:
			// Timer and Trigger land here; a Trigger hazard only polls its timer between being
			// triggered and returning to Deactivated.
			if (queueStateChange)
			{
				queueStateChange = false;
				HandleStateChange(currentState);
			}
			else if (activationType == Hazard.ActivationType.Timer || hazardTriggered)
			{
				HandleTimer();
			}
			break;
		case Hazard.ActivationType.Disabled:
			break;
		}
	}

	public virtual void HandleTimer()
	{
		switch (timerType)
		{
		case Hazard.TimerType.Local:
			// When the stopwatch for the current phase ends, this steps to the next phase;
			// HandleStateChange then starts a stopwatch for that phase's length.
			if (!ChaosStopwatch.Check(instStopwatchID))
			{
				break;
			}
			queueStateChange = true;
			switch (currentState)
			{
			case Hazard.ActivationState.Deactivated:
				currentState = Hazard.ActivationState.Windup;
				break;
			case Hazard.ActivationState.Windup:
				currentState = Hazard.ActivationState.Activated;
				break;
			case Hazard.ActivationState.Activated:
				currentState = Hazard.ActivationState.Deactivated;
				break;
			}
			break;
		case Hazard.TimerType.Global:
			if (!stateCleared)
			{
				if (globalState != Hazard.ActivationState.Deactivated)
				{
					break;
				}
				stateCleared = true;
			}
			if (currentState == globalState)
			{
				break;
			}
			currentState = globalState;
			queueStateChange = true;
			break;
		case Hazard.TimerType.GlobalAlt:
			tempState = (isGlobalAltPrimary ? globalAltPri : globalAltSec);
			if (!stateCleared)
			{
				if (tempState != Hazard.ActivationState.Deactivated)
				{
					break;
				}
				stateCleared = true;
			}
			if (currentState == tempState)
			{
				break;
			}
			currentState = tempState;
			queueStateChange = true;
			break;
		case Hazard.TimerType.GRapidAlt:
			tempState = (isGlobalAltPrimary ? gRapidAltPri : gRapidAltSec);
			if (!stateCleared)
			{
				if (tempState != Hazard.ActivationState.Windup)
				{
					break;
				}
				stateCleared = true;
			}
			if (currentState == tempState)
			{
				break;
			}
			currentState = tempState;
			queueStateChange = true;
			break;
		}
	}

	public virtual void HandleStateChange(Hazard.ActivationState givenState)
	{
		switch (givenState)
		{
		case Hazard.ActivationState.Deactivated:
			OnDeactivated();
			AtkColEnabled = false;
			// A Trigger hazard's Deactivated stopwatch is started but not polled, because
			// hazardTriggered is cleared just below. Re-enabling the trigger area arms the hazard
			// for the next contact.
			if (timerType == Hazard.TimerType.Local)
			{
				instStopwatchID = ChaosStopwatch.Begin(deactivatedTime);
			}
			hazardTriggered = false;
			ActivationColEnabled = activationType == Hazard.ActivationType.Trigger;
			break;
		case Hazard.ActivationState.Windup:
			OnWindup();
			AtkColEnabled = false;
			if (timerType == Hazard.TimerType.Local)
			{
				instStopwatchID = ChaosStopwatch.Begin(windupTime);
			}
			break;
		case Hazard.ActivationState.Activated:
			OnActivated();
			AtkColEnabled = true;
			if (timerType == Hazard.TimerType.Local)
			{
				instStopwatchID = ChaosStopwatch.Begin(activatedTime);
			}
			break;
		}
	}

	public virtual void OnTriggerEnter2D(Collider2D col)
	{
		// Only colliders whose name contains FloorContact start the cycle, and only once per
		// cycle.
		if (activationType != Hazard.ActivationType.Trigger || hazardTriggered || !col.name.Contains("FloorContact"))
		{
			return;
		}
		hazardTriggered = true;
		queueStateChange = true;
		currentState = Hazard.ActivationState.Windup;
		ActivationColEnabled = false;
	}

	public virtual void OnWindup()
	{
	}

	public virtual void OnActivated()
	{
	}

	public virtual void OnDeactivated()
	{
	}
}
