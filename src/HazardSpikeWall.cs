/*
 * Spike wall that moves to the Actor sorting layer and plays its Activated clip when active, and
 * stays on Trail otherwise. Its switch and spike sounds are skipped while loading.
 */
using UnityEngine;

public class HazardSpikeWall : Hazard
{
	public Animator anim;

	public SpriteRenderer spriteRenderer;

	public override void OnWindup()
	{
		spriteRenderer.sortingLayerName = "Trail";
		// Starting at a random point keeps walls that share a timer from winding up in lockstep.
		anim.Play("Windup", -1, Random.value);
		if (!LoadingScreen.loading)
		{
			string name = "Switch";
			Vector2? position = base.transform.position;
			SoundManager.PlayAudioWithDistance(name, position, null, 12f, -1f, 1f, false);
		}
	}

	public override void OnActivated()
	{
		spriteRenderer.sortingLayerName = "Actor";
		anim.Play("Activated", -1, 0f);
		if (!LoadingScreen.loading)
		{
			string name = "FloorSpike";
			Vector2? position = base.transform.position;
			SoundManager.PlayAudioWithDistance(name, position, null, 12f, -1f, 1f, false);
		}
	}

	public override void OnDeactivated()
	{
		spriteRenderer.sortingLayerName = "Trail";
		anim.Play("Deactivated", -1, 0f);
	}
}
