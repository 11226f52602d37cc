/*
 * Plays a lance strike after a delay: Start applies an optional palette to both sprites, starts a
 * one-shot stopwatch of attackDelay seconds and plays a windup sound. FixedUpdate then polls that
 * stopwatch and starts the Strike animation.
 */
using UnityEngine;

public class LanceStab : MonoBehaviour
{
	public int paletteIndex;

	public SpriteRenderer lanceSprite;

	public SpriteRenderer attackSprite;

	private static GameObject prefab;

	public Animator anim;

	public Attack attack;

	public float attackDelay = 1f;

	private int attackStopwatchID;

	private bool attackCompleted;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LanceStab.prefab"));

	private void Start()
	{
		// Index 0 leaves both materials untouched; any other value is written to each shader.
		if (paletteIndex != 0)
		{
			lanceSprite.material.SetFloat("_PaletteIndex", paletteIndex);
			attackSprite.material.SetFloat("_PaletteIndex", paletteIndex);
		}
		attackStopwatchID = ChaosStopwatch.Begin(attackDelay);
		SoundManager.PlayAudioWithDistance("LancerAttackWindup", base.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
	}

	private void FixedUpdate()
	{
		if (!attackCompleted && ChaosStopwatch.Check(attackStopwatchID))
		{
			// Set before playing so later ticks skip the check and the strike starts only once.
			attackCompleted = true;
			anim.Play("Strike", -1, 0f);
			SoundManager.PlayAudioWithDistance("KnightAttack", base.transform.position, null, 24f, -1f, 1f, true);
		}
	}
}
