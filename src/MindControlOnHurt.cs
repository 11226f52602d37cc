/*
 * Worn as a headgear mask. When its holder takes damage, it has a 30% chance to put an 8-unit
 * mind-control cloud effect on the entity passed with that damage. The effect also plays a charm
 * sound and emits 10 heart particles at that entity. Only ordinary enemies can be affected:
 * bosses, mini-bosses and non-enemies are skipped.
 */
using UnityEngine;

public class MindControlOnHurt : HeadgearItem{
	public static string staticID = "MindControlOnHurt";
	
	private static float charmDuration = 8;
	private static float charmChance = 0.3f;
	
	protected override string ExtraInfo{
		get{
			return PercentToStr(charmChance);
		}
	}
	
	public MindControlOnHurt(){
		ID = staticID;
		category = Category.Defense;
		
		headgearPrefab = ChaosBundle.Get("Assets/Prefabs/Headgear/TeddyBearMask.prefab");
	}
	
	public override void Activate(){
		base.Activate();
		SetHandlers(true);
	}
	public override void Deactivate(){
		base.Deactivate();
		SetHandlers(false);
	}
	
	private void SetHandlers(bool givenStatus){
		// Without a health component, there is no damage event to subscribe to.
		if(parentEntity == null || parentEntity.health == null){
			return;
		}
		
		parentEntity.health.takeDamageActualHandlers -= OnTakeDamageActual;
		
		if(givenStatus){
			parentEntity.health.takeDamageActualHandlers += OnTakeDamageActual;
		}
	}
	
	private void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt){
		// The roll passes when Random.value is at or below 0.3, so a value of 0.31 returns early.
		if(Random.value > charmChance || givenEnt == null || !(givenEnt is Enemy)
			|| givenEnt is Boss || givenEnt is MiniBoss){
			return;
		}
		
		givenEnt.dotManager.AddDot(new MindControlCloudDotEffect(givenEnt, charmDuration, false));
		SoundManager.PlayAudioWithDistance("Charm", givenEnt.hurtBoxTransform.position);
		PoolManager.GetPoolItem<ParticleEffect>("HeartEffect").Emit(10, givenEnt.hurtBoxTransform.position, null, null);
	}
}
