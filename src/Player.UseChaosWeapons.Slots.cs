/*
 * Sets up the chaos weapons buff skill with a fixed pool of seven weapon slots and a 0.125 second
 * loop delay. ActiveIndex scans the slots for the first weapon that is not already queued for
 * release.
 */
using UnityEngine;

public partial class Player : Entity
{
	public partial class UseChaosWeapons : UseBuffSkill
	{
		const int MaxCount = 7;
		public UseChaosWeapons(FSM parentFSM, Player parentEntity) :
			base(staticID, parentFSM, parentEntity)
		{
			empoweredStat.SetInitialBaseValue(true);
			isProjectileSkill = true;
			whileStopwatch.SetDelay(0.125f, false, false);
		}
		ChaosWeapon[] cwArray = new ChaosWeapon[MaxCount];
		ChaosWeapon currentCW;
		Vector2 curDirVec;

		public override void SetEmpowered(bool gs, BoolVarStatMod gm) { }

		int ActiveIndex
		{
			get
			{
				// The slots are scanned from lowest to highest, and -1 means every slot is empty
				// or already queued for release.
				for (int a = 0; a < MaxCount; a++)
					if (cwArray[a] != null && cwArray[a].releaseQueued == false)
						return a;
				return -1;
			}
		}
	}
}
