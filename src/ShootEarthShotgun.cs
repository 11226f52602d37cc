/*
 * An earth shotgun state. Entry locks repeats, fixes the attack vector from input and plays the
 * next-hand animation. Update skips the entry frame, fires the shotgun once on the next frame, and
 * afterwards opens self transitions past 0.2 of the animation while trying to exit. The fields set
 * 3 charges with a 0.2 s delay and 8 pellets at speed 30 flying for 0.2 s.
 */
using UnityEngine;

// <summary> Chaos Wizard's earth shotgun, a spread of pellets. </summary>
public partial class Player {
    public partial class ShootEarthShotgun : ProjectileAttackState {
        int shotCount = 3;
        float shotRange = 7f;
        float shotSpread = 2f;
        float shotDelay = 0.2f;
        float pelletSpeed = 30f;
        float pelletFlyTime = 0.2f;
        int pelletCount = 8;
        GameObject prefab;
        bool firstFrame;
        float selfCancelThreshold;
        Vector2 attackVector;
        bool shotGunFired;
        Vector2 pelletOffset;
        Projectile pellet;


        public ShootEarthShotgun(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            cancelThreshold = 0.3f;

            // Although set here, OnEnter resets this to false on every entry, so re-entering
            // itself only becomes possible after selfCancelThreshold.
            allowSelfTransition = true;
            selfCancelThreshold = 0.2f;
            prefab = GetPrefabResource("EarthPellet");
            // Sets up 3 charges with a 0.2 s delay.
            InitChargeSkillSettings(shotCount, shotDelay, skillData, this);
        }

        public override void OnEnter() {
            base.OnEnter();
            allowSelfTransition = false;
            SetRepeatLock(true);
            attackVector = GetInputVector(true, true, true);
            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animStartTime);
            firstFrame = true;
            shotGunFired = false;
        }

        public override void Update() {
            // The first Update after entry does nothing, so the shot fires on the second frame.
            if (firstFrame) {
                firstFrame = false;
                return;
            }
            UpdateRepeatLock();
            if (!shotGunFired) {
                shotGunFired = true;
                ShootShotgun();
            } else {
                // Self transitions open once the animation passes 0.2, earlier than the 0.3 cancel
                // threshold.
                if (!allowSelfTransition && parent.anim.AnimPlayed(selfCancelThreshold)) { allowSelfTransition = true; }
                ExitToSkillOrRunOrIdle();
            }
        }
    }
}
