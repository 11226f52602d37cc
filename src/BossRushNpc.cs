/*
 * NPC that sells the RushRunMod run modifier for a fee from Player.platWallet. Buying it adds the
 * mod, moves the dialog to entry 4 and swaps the disabled teleporter for the active one. Both
 * Start and the dialog handler check whether the mod is already present, so a run that owns it
 * sees the teleporter enabled and skips the sales dialog.
 */
using UnityEngine;

public class BossRushNpc : Npc
{
	public GameObject bossRushTP;
	public GameObject bossRushTPDisabled;
	/// <summary>
	/// The purchase needs balance &gt;= cost: with the default 10, a balance of 10 buys and leaves
	/// 0, while 9 buys nothing.
	/// </summary>
	private int cost = 10;

	public BossRushNpc()
	{
	}

	public override void Start()
	{
		base.Start();
		if (GameController.runModifier.HasMod("RushRunMod"))
		{
			this.EnableTeleporter();
		}
	}

	public override bool HandleConditionalInteraction()
	{
		// With the mod already owned, entries 0 to 2 are skipped straight to entry 4 so it cannot
		// be bought twice.
		if (GameController.runModifier.HasMod("RushRunMod") && this.CurrentDialogIndex < 3)
		{
			this.CurrentDialogIndex = 4;
			return false;
		}
		int currentDialogIndex = this.CurrentDialogIndex;
		// Entry 3 is the purchase step; if the balance is short nothing changes and the method
		// returns false with the index still 3.
		if (currentDialogIndex != 3)
		{
			if (currentDialogIndex == 4)
			{
				// Entry 4 is the only path that returns true, after flagging the player as leaving
				// the dialog.
				this.playerLeavingDialog = true;
				return true;
			}
		}
		else if (Player.platWallet.balance >= this.cost)
		{
			Player.platWallet.Withdraw(this.cost);
			SoundManager.PlayAudio("MenuBuy", 1f, false, -1f, -1f);
			SoundManager.PlayAudio("BossRush0", 1f, false, -1f, -1f);
			GameController.runModifier.AddMod(new RushRunMod());
			this.CurrentDialogIndex = 4;
			this.EnableTeleporter();
			// Four sparkle bursts mark the teleporter: at its centre, 2 units above, and 1.5 units
			// to each side.
			PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(new int?(7), new Vector3?(this.bossRushTP.transform.position), null, null, 0f, null, null);
			PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(new int?(4), new Vector3?(this.bossRushTP.transform.position + Vector3.up * 2f), null, null, 0f, null, null);
			PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(new int?(3), new Vector3?(this.bossRushTP.transform.position + Vector3.left * 1.5f), null, null, 0f, null, null);
			PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(new int?(3), new Vector3?(this.bossRushTP.transform.position + Vector3.right * 1.5f), null, null, 0f, null, null);
		}
		return false;
	}

	/// <summary>
	/// Both teleporter objects must be assigned, since each is dereferenced without a check.
	/// </summary>
	public void EnableTeleporter()
	{
		this.bossRushTP.SetActive(true);
		this.bossRushTPDisabled.SetActive(false);
	}
}
