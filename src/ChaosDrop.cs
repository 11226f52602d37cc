/*
 * Plays warble and ball sounds when the drop appears. EndAttack creates a ChaoticBurst at its
 * position from the attack's info, sized by atkSize, and emits four geiser particles.
 */
using UnityEngine;

public class ChaosDrop : MonoBehaviour {
    static GameObject prefab;
    public static GameObject Prefab => 
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosDrop.prefab"));

    #region Attributes
    public Animator anim;
    public Attack attack;
    /// <summary>
    /// Burst size passed to ChaoticBurst in EndAttack; spawners can override it.
    /// </summary>
    public float atkSize = 2f;
    #endregion

    void Start() {
        SoundManager.PlayWithDistAndSPR(
            "ChaosWarble", transform.position
        );
        SoundManager.PlayAudioWithDistance(
            "ChaosBall", transform.position,
            null, 24f, 0.25f
        );
    }

    public void EndAttack() {
        ChaoticBurst.CreateBurst(transform.position, attack.atkInfo, atkSize);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosGeiser").Emit(
            4, transform.position
        );
    }
}
