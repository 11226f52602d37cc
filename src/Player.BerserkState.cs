using UnityEngine;

public partial class Player : Entity {
    /// <summary>
    /// Fire buff: for the buff's duration every skill of the player's category deals more damage
    /// (0.15, or 0.3 when empowered, as a multiplicative damage mod), and the berserk effect burns
    /// around the player.
    /// </summary>
    public class BerserkState : UseBuffSkill {
        public static string staticID = "BerserkState";
        private static GameObject _effectPrefab;
        private static float damageIncrease = 0.15f;
        private NumVarStatMod damageMod;
        private ParticleEffect currentEffect;

        public static GameObject EffectPrefab {
            get {
                if (_effectPrefab == null)
                    _effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/Fire/BerserkEffect.prefab");
                return _effectPrefab;
            }
        }

        public BerserkState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            damageMod = new NumVarStatMod(staticID, damageIncrease, 10, VarStatModType.Multiplicative);
        }

        public override void SetBuffStatus(bool givenStatus) {
            base.SetBuffStatus(givenStatus);
            // The mod is removed before it is added again, so repeated activations never stack.
            StatManager.ModifyAllStatData(damageMod, parent.skillCategory, StatData.damageStr, null, false);
            if (givenStatus) {
                damageMod.modValue = IsEmpowered ? damageIncrease * 2 : damageIncrease;
                StatManager.ModifyAllStatData(damageMod, parent.skillCategory, StatData.damageStr, null, true);

                currentEffect = Globals.ChaosInst<ParticleEffect>(EffectPrefab, null, parent.transform.position);
                currentEffect.followTransform = parent.transform;
                currentEffect.Emit(20);
                PoolManager.GetPoolItem<FireBurst>().EmitDouble(25, currentPosition);
                SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", currentPosition);
            }
            else if (currentEffect != null) {
                currentEffect.Stop();
                Object.Destroy(currentEffect.gameObject, 1.5f);
                currentEffect = null;
            }
        }
    }
}
