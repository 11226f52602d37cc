/*
 * Creates a neutral elemental burst that adds eight metal debris particles on Start. Both
 * CreateBurst overloads pass this prefab to the base factory and cast its result, one from
 * separate skill fields and one from an AttackInfo.
 */
using UnityEngine;
public class NeutralBurst : ElementalBurst
{
	static GameObject prefab;
	public static GameObject Prefab { get { return prefab != null ? prefab : prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/NeutralBurst.prefab"); } }
	public override void Start () { base.Start();         PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(8, transform.position); }
	public static NeutralBurst CreateBurst (Vector3 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = 2)
	{ return (NeutralBurst)ElementalBurst.CreateBurst(Prefab, givenPosition, skillCategory, skillID, skillLevel, givenScale); }
	public static NeutralBurst CreateBurst (Vector3 givenPosition, AttackInfo givenAtkInfo, float givenScale = 2)
	{ return (NeutralBurst)ElementalBurst.CreateBurst(Prefab, givenPosition, givenAtkInfo, givenScale); }
}
