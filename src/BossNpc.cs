/*
 * Boss NPC behaviour layered on Npc: on the first dialog entry it plays a pose chosen by its
 * ending dialog ID, returns to Idle when the dialog exits, and can play an icicle-shatter burst
 * with sound at its position.
 */
using UnityEngine;

public class BossNpc : Npc
{
	public BossNpc()
	{
	}

	public override void Start()
	{
		base.Start();
		// Set after base.Start so this height is the value in effect once start-up finishes.
		this.overheadPromptHeight = 3f;
	}

	public override bool HandleConditionalInteraction()
	{
		// Poses are only chosen on the first dialog entry; any later index returns false without
		// touching the animator.
		if (this.CurrentDialogIndex != 0)
		{
			return false;
		}
		string myDialogID = this.myDialogID;
		if (myDialogID != null)
		{
			// Each known ending ID maps to exactly one clip; a null or unlisted ID plays nothing,
			// and every path still returns false.
			if (!(myDialogID == "FireBoss-Ending"))
			{
				if (!(myDialogID == "EarthBoss-Ending"))
				{
					if (!(myDialogID == "IceBoss-Ending"))
					{
						if (!(myDialogID == "FinalBoss-Ending"))
						{
							if (!(myDialogID == "AirBoss-Ending"))
							{
								if (!(myDialogID == "LightningBossA-Ending"))
								{
									if (myDialogID == "LightningBossB-Ending")
									{
										this.anim.Play("CrossArms");
									}
								}
								else
								{
									this.anim.Play("FistPump");
								}
							}
							else
							{
								this.anim.Play("TauntEnd");
							}
						}
						else
						{
							this.anim.Play("IdleArmsCrossed");
						}
					}
					else
					{
						this.anim.Play("Laugh");
					}
				}
				else
				{
					this.anim.Play("FlexDown");
				}
			}
			else
			{
				this.anim.Play("PointDown");
			}
		}
		return false;
	}

	public override void Exiting()
	{
		// Idle is played before base.Exiting so the ending pose does not stay on after the
		// conversation closes.
		this.anim.Play("Idle");
		base.Exiting();
	}

	public void Unfortify()
	{
		// Three bursts are stacked at 0, 2 and 3.5 units above the boss with 20, 15 and 12
		// particles, thinning toward the top, all using IceBoss.unfortifyEffectOverrides.
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(new int?(20), new Vector3?(this.transform.position), IceBoss.unfortifyEffectOverrides, null, 0f, null, null);
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(new int?(15), new Vector3?(this.transform.position + Vector3.up * 2f), IceBoss.unfortifyEffectOverrides, null, 0f, null, null);
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(new int?(12), new Vector3?(this.transform.position + Vector3.up * 3.5f), IceBoss.unfortifyEffectOverrides, null, 0f, null, null);
		SoundManager.PlayAudioWithDistance("Shatter", this.transform.position, null, 24f, 0.5f, 1f, false);
	}

	public void FortifyStatus(int status)
	{
	}
}
