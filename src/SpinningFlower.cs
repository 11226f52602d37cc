/*
 * Shows one of three sprites and destroys itself five seconds after Start, or earlier through
 * Despawn. EndSpin detaches the object from its parent and plays a Despawn animation.
 * destroyQueued stops Update and repeated Despawn calls from destroying the object twice.
 */
using UnityEngine;

public class SpinningFlower : MonoBehaviour {

	public Animator anim;
	public SpriteRenderer spriteRenderer;
	public Sprite altSprite1, altSprite2;
	public int spriteIndex;
	int destroyStopwatchID;
	bool destroyQueued;

	void Start(){
		destroyStopwatchID = ChaosStopwatch.Begin(5f);
		// Index 1 or 2 swaps the sprite; any other value keeps the renderer's current sprite.
		if(spriteIndex==1){
			spriteRenderer.sprite = altSprite1;
		}else if(spriteIndex==2){
			spriteRenderer.sprite = altSprite2;
		}
	}

	void Update(){
		if(destroyQueued) return;
		if(ChaosStopwatch.Check(destroyStopwatchID)){
			Despawn();
		}
	}

	public void EndSpin(){
		transform.SetParent(null);
		anim.Play("Despawn", -1, 0f);
	}

	public void Despawn(){
		if(destroyQueued) return;
		destroyQueued = true;
		Destroy(gameObject);
	}
}
