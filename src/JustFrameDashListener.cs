/*
 * Rewards re-pressing the dash button within a short window during the slide after a dash. The
 * player's skill enter and exit events drive flags that Update reads: a dash sets dashing, and
 * leaving it sets sliding and starts the wait timer. Once the wait ends, the just-frame timer
 * opens the window. A press inside the window chains another dash with effects and cooldown cuts
 * that grow with dashCounter; an early press, leaving the slide or the window closing breaks the
 * chain.
 */
using Chaos;
using UnityEngine;

public class JustFrameDashListener : MonoBehaviour
{
	private void Awake()
	{
		this.justFrameTimer = new ChaosQuickStopwatch(this.justFrameTime);
		this.justFrameWaitTimer = new ChaosQuickStopwatch(this.justFrameWaitTime);
	}

	private void Start()
	{
		// Subscribing waits until Start because JustFrameDash assigns player only after
		// instantiation, when Awake has already run.
		this.Initialize();
	}

	private void Initialize()
	{
		if (this.player == null)
		{
			return;
		}
		this.player.skillEnterEventHandlers += this.OnSkillEnter;
		this.player.skillExitEventHandlers += this.OnSkillExit;
		this.active = true;
	}

	private void Reset(bool success = false)
	{
		this.dashing = false;
		this.sliding = false;
		this.dashFrameSkipped = false;
		this.waitOver = false;
		this.justFrameSkip = false;
		this.justFrameTimer.IsRunning = false;
		this.justFrameWaitTimer.IsRunning = false;
		// A successful chain keeps dashCounter, so effects keep scaling across consecutive
		// just-frame dashes.
		if (!success)
		{
			this.dashCounter = 0;
		}
	}

	private void Update()
	{
		if (this.active)
		{
			if (this.player == null)
        {
				this.Disable();
			}
			if (this.dashing)
			{
				// The dash's first frame is skipped so the press that started the dash is not read
				// as an early re-press.
				if (!this.dashFrameSkipped)
				{
					this.dashFrameSkipped = true;
					return;
				}
				else if (this.player.inputDevice.GetButtonDown(this.dashSkillSlotStr))
				{
					this.Reset(false);
					return;
				}
			}
			else if (this.sliding)
			{
				if (!this.player.fsm.currentStateName.Contains("Slide"))
				{
					this.Reset(false);
					return;
				}
				if (!this.waitOver)
				{
					if (!this.justFrameWaitTimer.IsRunning)
					{
						this.waitOver = true;
						this.justFrameTimer.IsRunning = true;
					}
					else if (this.player.inputDevice.GetButtonDown(this.dashSkillSlotStr))
					{
						this.Reset(false);
					}
				}
				else if (this.justFrameTimer.IsRunning)
				{
					if (this.player.inputDevice.GetButtonDown(this.dashSkillSlotStr))
					{
						this.dashCounter++;
						PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(new int?(6), new Vector3?(this.player.hurtBoxTransform.position), null, null, 0f, null, null);
						// The audio argument rises 0.2 per chain and caps at 2.4 from the seventh;
						// the cooldown cut is 0.1 + 0.05 × dashCounter, e.g. 0.15 on the first
						// chain and 0.3 on the fourth.
						SoundManager.PlayAudio("ItemActivate", Mathf.Min(1f + dashCounter * 0.2f, 2.4f), false, 0.2f, -1f);
						this.player.cooldownManager.LowerAllCoolDownTimers(0.1f + dashCounter * 0.05f, this.player, true, true);
						this.Reset(true);
						this.player.fsm.ChangeState(this.dashSkillID, false);
						return;
					}
				}
				else
				{
					this.Reset(false);
					return;
				}
			}
		}
	}

	private void OnSkillEnter(Player.SkillState givenSkill)
	{
		if (!(givenSkill is Player.BaseDashState))
		{
			// Any other skill breaks an ongoing chain.
			if (this.dashCounter != 0)
			{
				this.Reset(false);
			}
			return;
		}
		this.dashing = true;
		this.dashSkillID = this.player.GetDashSkill().skillID;
		this.dashSkillSlotStr = "Skill" + this.player.GetDashSkill().skillSlot;
	}

	private void OnSkillExit(Player.SkillState givenSkill)
	{
		if (!(givenSkill is Player.BaseDashState))
		{
			return;
		}
		this.dashing = false;
		this.sliding = true;
		this.justFrameWaitTimer.IsRunning = true;
	}

	private void Disable()
	{
		if (this.player != null)
		{
			this.player.skillEnterEventHandlers -= this.OnSkillEnter;
			this.player.skillExitEventHandlers -= this.OnSkillExit;
		}
		this.active = false;
	}

	private void OnDestroy()
	{
		this.Disable();
	}

	private bool active;
	private bool dashing;
	private bool sliding;
	private bool waitOver;
	private int dashCounter;
	private bool dashFrameSkipped;
	private string dashSkillSlotStr;
	private string dashSkillID;
	private bool justFrameSkip;
	public Player player;
	private float justFrameTime = 0.0667f;
	private float justFrameWaitTime = 0.0667f;
	private ChaosQuickStopwatch justFrameTimer;
	private ChaosQuickStopwatch justFrameWaitTimer;
}
