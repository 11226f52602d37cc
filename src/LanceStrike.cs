/*
 * Ground-slam lance effect: Awake finds the AttackBox child's Attack and circle collider, Start
 * plays Strike and sizes that collider to attackRadius, and OnImpact adds camera shake, a dust
 * ring and a slam sound at the strike's position.
 */
using UnityEngine;

public class LanceStrike : MonoBehaviour
{
	private static GameObject prefab;

	private Animator anim;

	public Attack attack;

	public CircleCollider2D attackCol;

	public SpriteRenderer lanceSprite;

	public float attackRadius = 1.5f;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LanceStrike.prefab"));

	private void Awake()
	{
		anim = GetComponent<Animator>();
		// Awake overwrites whatever attack and attackCol were assigned in the inspector, so both
		// always come from the AttackBox child.
		attack = base.transform.Find("AttackBox").GetComponent<Attack>();
		attackCol = attack.GetComponent<CircleCollider2D>();
	}

	private void Start()
	{
		anim.Play("Strike", -1, 0f);
		attackCol.radius = attackRadius;
	}

	public void OnImpact()
	{
		CameraController.ShakeCamera(0.125f, false);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.25f, -1f, -1f, base.transform.position);
		SoundManager.PlayAudioWithDistance("GroundSlam", base.transform.position, null, 24f, -1f, Random.Range(1.15f, 1.25f));
	}

	/// <summary>
	/// LanceWave calls this on each pooled strike when its own paletteIndex is nonzero.
	/// </summary>
	public void SetPaletteIndex(int paletteIndex)
	{
		lanceSprite.material.SetFloat("_PaletteIndex", paletteIndex);
	}
}
