/*
 * Adds 15 overdrive progress to the holding player whenever one of the player's skills negates or
 * reflects a projectile, or wins or ties a projectile-against-projectile collision. Ownership is
 * decided by comparing skill category strings to the parent's category. The argument to
 * AddSignatureCharge is ignored, so every trigger grants the same amount.
 */
using UnityEngine;

public class BuffOnProjectileNegate : Item
{
	private bool currentCheck;
	private bool otherCheck;
	
	public static string staticID = "BuffOnProjectileNegate";
	
	public BuffOnProjectileNegate()
	{
		ID = staticID;
		category = Item.Category.Misc;
	}
	
	public override void Activate()
	{
		SetEventHandlers( true );
	}
	
	public override void Deactivate()
	{
		SetEventHandlers( false );
	}

	private void SetEventHandlers( bool givenStatus )
	{
		if( !SetParentAsPlayer() )
			return;

		NegateProjectiles.globalNegateEventHandlers -= OnNegate;
		NegateProjectiles.globalReflectEventHandlers -= OnReflect;
		Projectile.globalProjectileCollisionEvents -= OnCollision;

		if( givenStatus )
		{
			NegateProjectiles.globalNegateEventHandlers += OnNegate;
			NegateProjectiles.globalReflectEventHandlers += OnReflect;
			Projectile.globalProjectileCollisionEvents += OnCollision;
		}
	}

	private bool IsParentsSkill( string givenCategory )
	{
		return givenCategory == parentSkillCategory;
	}

	private void OnNegate( NegateProjectiles givenNeg, Collider2D givenCol, Projectile givenProj, string negateSkillCategory )
	{
		if( IsParentsSkill( negateSkillCategory ) )
			AddSignatureCharge( 0 );
	}
	
	public void OnReflect( NegateProjectiles givenNeg, Collider2D givenCol, Projectile givenProj, string negateSkillCategory )
	{
		if( IsParentsSkill( negateSkillCategory ) )
			AddSignatureCharge( 1 );
	}

	public void OnCollision( Projectile proj, Projectile otherProj )
	{
		if( proj == null || otherProj == null )
			return;

		currentCheck = IsParentsSkill( proj.attackBox.atkInfo.skillCategory );
		otherCheck = IsParentsSkill( otherProj.attackBox.atkInfo.skillCategory );

		if( currentCheck )
		{
			// The parent's projectile counts as winning when its damage is at least the other's or
			// within 10 of it; for example, 40 against 48 passes on the margin. Returning here
			// keeps the charge from being added twice when both projectiles belong to the parent.
			if( proj.calculatedDamage >= otherProj.calculatedDamage || Mathf.Abs( proj.calculatedDamage - otherProj.calculatedDamage ) <= 10 )
			{
				AddSignatureCharge( 2 );
				return;
			}
		}

		if( otherCheck )
		{
			if( proj.calculatedDamage <= otherProj.calculatedDamage || Mathf.Abs( proj.calculatedDamage - otherProj.calculatedDamage ) <= 10 )
				AddSignatureCharge( 2 );
		}
	}

	private void AddSignatureCharge( int givenVal )
	{
		if( parentPlayer != null )
			parentPlayer.OverdriveProgress += 15.0f;
	}
}
