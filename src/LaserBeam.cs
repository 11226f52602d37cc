/*
 * Warning-then-fire beam: Start tints the sprite warningColor and plays a windup sound, and Update
 * keeps the beam on parentTrans and fires it once an AutoBlast delay has passed. Blast plays
 * Shoot, whitens the sprite, shakes the camera and destroys the object 0.25 s later; Reset
 * destroys it at once without firing. Only the first of Blast or Reset to be called does anything,
 * because both check and set blastCalled.
 */
using System;
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
	private static GameObject prefab;

	public Animator anim;

	public SpriteRenderer sprite;

	public Attack attack;

	public Color warningColor = new Color(0.8f, 0f, 0f, 1f);

	public Transform parentTrans;

	private bool autoBlast;

	private bool blastCalled;

	private int autoStopwatchID = -1;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LaserBeam.prefab"));

	private void Start()
	{
		sprite.color = warningColor;
		SoundManager.PlayWithDistAndSPR("LaserOrbWindup", base.transform.position, 1f);
	}

	private void Update()
	{
		if (parentTrans != null)
		{
			base.transform.position = parentTrans.position;
		}
		if (!blastCalled && autoBlast && ChaosStopwatch.Check(autoStopwatchID))
		{
			Blast();
		}
	}

	public void AutoBlast(float givenTime = 0.25f)
	{
		autoBlast = true;
		// Calling again starts a new countdown whose ID replaces the old one.
		autoStopwatchID = ChaosStopwatch.Begin(givenTime);
	}

	public void Blast()
	{
		if (!blastCalled)
		{
			blastCalled = true;
			anim.Play("Shoot", -1, 0f);
			sprite.color = Color.white;
			sprite.sortingLayerName = "Effect";
			SoundManager.PlayWithDistAndSPR("LaserOrbShoot", base.transform.position, 1f);
			CameraController.ShakeCamera(0.25f, false);
			// The actual destroy is delayed 0.25 s.
			if (base.gameObject != null)
			{
				UnityEngine.Object.Destroy(base.gameObject, 0.25f);
			}
		}
	}

	public void Reset()
	{
		if (!blastCalled)
		{
			blastCalled = true;
			if (base.gameObject != null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}
}
