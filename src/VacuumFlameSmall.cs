/*
 * Spins a flame sprite at a set rate, and through CleanUp stops its ring particles, hides it and
 * destroys it after a quarter second.
 */
using UnityEngine;


public class VacuumFlameSmall : MonoBehaviour{
	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VacuumFlameSmall.prefab");
			}
			return prefab;
		}
	}

	private static GameObject prefab;

	public Movement movement;
	
	public ParticleSystem ringEffectSmall;
	public ParticleSystem ringEffectBig;
	public SpriteRenderer spriteRenderer;

	public float rotationsPerSecond = 1f;

	Vector3 rotationVector;
	
	void Start(){
		// Turns per second become degrees per second about z: at 1 turn and a fixed step of 0.02
		// s, each FixedUpdate rotates 7.2 degrees.
		rotationVector = new Vector3(0f, 0f, rotationsPerSecond * 360);
		}

	void FixedUpdate(){
		spriteRenderer.transform.Rotate(rotationVector * Time.fixedDeltaTime);
		}
	
	public void CleanUp(){
		if(ringEffectSmall != null){
			ringEffectSmall.Stop();
			}
		if(ringEffectBig != null){
			ringEffectBig.Stop();
			}
		if(spriteRenderer != null){
			spriteRenderer.enabled = false;
			}
		if(gameObject != null){
			Destroy(gameObject, .25f);
			}
		}
	}
