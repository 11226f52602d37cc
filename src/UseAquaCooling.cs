/*
 * A toggled buff. Switching it on hooks OnSkillUse into the player's skill-execute event and shows
 * a prompt for the basic skill's slot. It also creates the water aura once, then replays it. An
 * empowered switch-on also cuts cooldowns at once and sets off a damaging water burst; a normal
 * switch-on only plays a splash visual. While the buff is on, each basic melee skill executed with
 * zero hits remaining cuts 1.75 s from every assigned skill and the stock skill. Switching off
 * hides the prompt and stops and clears the aura.
 */
using UnityEngine;

public partial class Player
{
    public class UseAquaCooling : UseBuffSkill
    {
        public static string staticID = "UseAquaCooling";

        static GameObject effectPrefab;
        /// <summary>
        /// Loaded from the bundle on first use and reloaded whenever the cached reference reads
        /// null.
        /// </summary>
        public static GameObject EffectPrefab
        {
            get
            {
                if (effectPrefab == null)
                {
                    effectPrefab = ChaosBundle.Get(
                       "Assets/Prefabs/Effects/Water/WaterAuraEffect.prefab");
                }
                return effectPrefab;
            }
        }

        /// <summary>
        /// Created on the first switch-on and reused afterwards, parented under the player object.
        /// </summary>
        ParticleEffect currentEffect;

        public UseAquaCooling(FSM parentFSM, Player parentEntity) :
            base(
               staticID,
               parentFSM,
               parentEntity)
        { }

        public override string OnEnterAnimStr { get { return parent.GSlamAnimStr; } }

        public override void SetBuffStatus(bool givenStatus)
        {
            base.SetBuffStatus(givenStatus);

            // Removing first means repeated switch-ons never register the handler twice; in C#,
            // removing a handler that is not attached does nothing.
            parent.skillExecEventHandlers -= OnSkillUse;
            if (givenStatus)
            {
                parent.skillExecEventHandlers += OnSkillUse;

                SkillState basicState = parent.GetBasicSkill();
                if (basicState != null)
                {
                    // The prompt key is "Slot" followed by whatever SetSkillSlot returns for the
                    // basic skill.
                    parent.overheadPrompt.DisplayPrompt(
                        "Slot" + basicState.SetSkillSlot(), showActionButton: true);
                }

                if (currentEffect == null)
                {
                    currentEffect = Globals.ChaosInst<ParticleEffect>(
                        EffectPrefab, parent.playerObjTrans, parent.transform.position);
                }

                if (IsEmpowered)
                {
                    // Empowered aura emits 18 per unit and uses the 0.75 radius override, versus
                    // 10 with defaults.
                    currentEffect.Play(emissionRate: 18f,
                                       overrides: ParticleEffectOverrides
                                            .Radius0p75);

                    LowerEquippedCDs();
                    CreateWaterBurst(parent.transform.position);
                }
                else
                {
                    currentEffect.Play(emissionRate: 10f);

                    PlayVisual(parent.transform.position);
                }

                currentEffect.followTransform =
                    parent.spriteRenderer.transform;

                // Water drops burst in a circle around the hurtbox on both switch-on and
                // switch-off.
                WaterDropEmitter.EmitCircle(parent.hurtBoxTransform.position, 2, 18, 1f);
            }
            else
            {
                parent.overheadPrompt.HidePrompt();

                if (currentEffect != null)
                {
                    currentEffect.Stop();
                    currentEffect.ClearAll();
                    WaterDropEmitter.EmitCircle(parent.hurtBoxTransform.position, 2, 18, 1f);
                }
            }
        }

        void OnSkillUse(SkillState givenSkill)
        {
            // Fires only for a basic MeleeAttackState whose HitsRemaining is exactly 0.
            if (givenSkill != null && givenSkill.isBasic &&
                givenSkill is MeleeAttackState &&
                ((MeleeAttackState)givenSkill).HitsRemaining == 0)
            {
                LowerEquippedCDs();
            }
        }

        void LowerEquippedCDs()
        {
            // Null slots are tolerated because LowerSkillCD skips null skills.
            for (int i = parent.assignedSkills.Length - 1; i >= 0; --i)
            {
                LowerSkillCD(parent.assignedSkills[i]);
            }
            LowerSkillCD(parent.stockSkill);
            // One visual per cooldown cut, not per skill.
            PlayVisual(parent.transform.position);
        }

        void LowerSkillCD(SkillState givenSkill)
        {
            if (givenSkill != null)
            {
                givenSkill.cooldownRef.ReduceRemainingTime(
                    givenValue: 1.75f);
            }
        }

        void PlayVisual(Vector2 givenPosition)
        {
            WaterHitEffect hitEffect = PoolManager.GetPoolItem<WaterHitEffect>();
            // Two downward splashes, at one and two units above the position.
            hitEffect.EmitSingle(1,
                                 givenPosition + Vector2.up,
                                 null,
                                 Globals.GetRotationVector(Vector2.down));
            hitEffect.EmitSingle(1,
                                 givenPosition + (Vector2.up * 2f),
                                 null,
                                 Globals.GetRotationVector(Vector2.down));

            SoundManager.PlayWithDistAndSPR("WaterArcBasic", givenPosition, 0.8f);
        }

        void CreateWaterBurst(Vector2 givenPosition)
        {
            // Pooled circle attack at the position, tagged with this skill's identity at level 1.
            PoolManager.GetPoolItem<AttackGeneric>().CircleAttack(
                givenPosition,
                parent.skillCategory,
                skillID,
                1,
                false,
                2f,
                0.25f);

            // Pooled explosion effect one unit above the position, using odPauseValue as its last
            // argument.
            PoolManager.GetPoolItem<AnimEffect>("WaterBombExplosion").Play(
                givenPosition + (Vector2.up),
                string.Empty,
                0f,
                default(Vector2),
                1f,
                odPauseValue);

            SoundManager.PlayWithDistAndSPR("AquaVortex", givenPosition, 0.8f);
        }

        
    }
}
