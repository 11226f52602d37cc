/*
 * Holds the whirlwind skill's tunables, per-instance state and shared particle overrides. The
 * constructor flags it as a movement and melee skill, sets its animation times, and builds a move
 * speed override mod with value 12 and a quick stopwatch with 0.15. Three static properties each
 * lazily build one ParticleSystemOverride on the Trail sorting layer.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{

    public partial class UseWhirlwind : SkillState
    {
        private float duration = 1f;
        private int maxHitCount = 8;
        private float hitDelay = 1f;
        private int hitStopwatchID = -1;
        private float intervalThreshold = 0.25f;

        private bool intervalThresholdHit;

        /// <summary>
        /// Static backing fields: one override of each kind is shared by every instance and built
        /// on first property access.
        /// </summary>
        static private ParticleSystemOverride _vortexOverride;
        static private ParticleSystemOverride _vortexOverrideBG;
        static private ParticleSystemOverride _vortexOverrideBGWorld;

        private NumVarStatMod moveSpeedMod;
        private bool movementDone;
        private bool onExitCalled;

        private GameObject currentAtkObj;
        private Attack currentAtk;

        private ParticleEffect vortexEffect0;
        private ParticleEffect vortexEffect1;
        private ParticleEffect vortexEffect2;
        private ParticleEffect twirlEffect0;
        private ParticleEffect twirlEffect1;
        private AudioSource spinAudio;

        private AirBossVortex curVortex;
        private Tornado curTornado;
        private ChaosQuickStopwatch ultStopwatch;
        private bool ultStarted;

        public UseWhirlwind(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            hasSignatureVariant = true;
            isMovementSkill = true;
            isMeleeSkill = true; // Gives melee attack boost
            applyStopElementStatus = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.8f, 1f);
            // The speed mod and stopwatch are built once per state instance and reused by every
            // cast.
            moveSpeedMod = new NumVarStatMod(skillID, 12f, 10, VarStatModType.Override);
            ultStopwatch = new ChaosQuickStopwatch(0.15f);
        }

        /// <summary>
        /// First access creates and caches the override; later calls return that same instance, so
        /// changes a caller makes to it are seen by all users.
        /// </summary>
        static public ParticleSystemOverride VortexOverride
        {
            get
            {
                if (_vortexOverride == null)
                {
                    _vortexOverride = new ParticleSystemOverride()
                    {
                        sortingLayer = "Trail",
                        startLifetime = 0.66f,
                        startColor = new Color(1f, 1f, 1f, odPauseValue)
                    };
                }
                return _vortexOverride;
            }
        }

        /// <summary>
        /// Background variant: alpha 0.25 and lifetime odPauseValue.
        /// </summary>
        static public ParticleSystemOverride VortexOverrideBG
        {
            get
            {
                if (_vortexOverrideBG == null)
                {
                    _vortexOverrideBG = new ParticleSystemOverride()
                    {
                        sortingLayer = "Trail",
                        startLifetime = odPauseValue,
                        startColor = new Color(1f, 1f, 1f, 0.25f),
                    };
                }
                return _vortexOverrideBG;
            }
        }

        /// <summary>
        /// Like the background variant but dimmer (alpha 0.15) and in world simulation space, where
        /// Unity leaves emitted particles in place as the emitter moves.
        /// </summary>
        static public ParticleSystemOverride VortexOverrideBGWorld
        {
            get
            {
                if (_vortexOverrideBGWorld == null)
                {
                    _vortexOverrideBGWorld = new ParticleSystemOverride()
                    {
                        sortingLayer = "Trail",
                        startLifetime = odPauseValue,
                        startColor = new Color(1f, 1f, 1f, 0.15f),
                        simulationSpace = ParticleSystemSimulationSpace.World
                    };
                }
                return _vortexOverrideBGWorld;
            }
        }
    }
}
