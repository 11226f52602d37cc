/*
 * Plays a charm sound when the cloud starts, and when OnActivateSkill is called it bursts a ring
 * of 120 dust particles, shakes the camera lightly and plays two sounds at the cloud's position.
 */
using UnityEngine;
public class MindControlCloud : MonoBehaviour
{
	static GameObject prefab;
	public static GameObject Prefab { get { return prefab != null ? prefab : prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MindControlCloud.prefab"); } }
	void Awake () { }
	void Start ()
	{
		SoundManager.PlayAudioWithDistance("Charm", transform.position, null);
	}
	public void OnActivateSkill ()
	{
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(120, 2f, 5f, -1f, transform.position, new Vector3(20f, 0f, 0f));
		CameraController.ShakeCamera(0.5f);
		SoundManager.PlayAudioWithDistance("PopClear", transform.position, null);
		SoundManager.PlayAudioWithDistance("WindArrowStart", transform.position, null, 24.0f, -1f, SoundManager.StandardPitchRange);
	}
}
