/*
 * On each basic melee attack that the base class routes here, spawns a Twister projectile one
 * attack vector ahead of the attack point. The projectile moves along that vector with half its
 * usual fly time, and the item adds a wind-twirl particle and a ring of dust.
 */
using UnityEngine;

public class OnBasicAirTwisterItem : OnBasicUseItem
{
	#region Constructor
	public OnBasicAirTwisterItem() : base(staticID, 0.45f)
	{
	}
	#endregion

	public static string staticID = "OnBasicAirTwisterItem";

	private Twister currentTW;

	public override void CreateItemEffect(Player.MeleeAttackState givenState)
	{
		base.CreateItemEffect(givenState);

		currentTW = Projectile.CreateProjectile(parentPlayer, Twister.Prefab, 
			currentAtkPosition + currentVector, Globals.GetRotationQuaternion(currentVector)) as Twister;

		// The hit is credited to the Twister skill's ID, not to this item's ID.
		currentTW.attackBox.SetAttackInfo(parentPlayer.skillCategory, Player.UseTwister.staticID, 1);
		currentTW.moveVector = currentVector;
		currentTW.flyTime *= 0.5f;

		// The twirl gets a random tilt of -30 to 30 degrees, plus 180 degrees half the time, so it
		// can face either way.
		PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").
			Emit(1, currentAtkPosition, ParticleEffectOverrides.FlipX, 
			new Vector3(0f, 0f, Random.Range(-30f, 30f) + (Globals.RandBool ? 0f : 180f)));

		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.05f, -1f, -1f, currentPosition);
	}
}
