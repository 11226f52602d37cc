/*
 * A beam skill with two modes. The normal cast creates one beam firing as many shots as the
 * cooldown's charge count. The ultimate creates five beams fanned around the target vector, firing
 * 15 shots at 0.08 s spacing. StartAttack builds the beams once. UpdateBeamVector re-aims them
 * each call, blending their directions toward the target as the 4 s ult stopwatch advances. OnExit
 * stops the current beam and every stored ultimate beam.
 */
using UnityEngine;

public partial class Player
{
    public class UseAquaBeam : UseBaseBeam
    {
        public static string staticID = "UseAquaBeam";

        /// <summary>
        /// ultHalfCount centres the ultBeamCount beams on index 0, giving offsets -2 to 2. The
        /// arrays below are sized 5 to match ultBeamCount.
        /// </summary>
        static int ultShotCount = 15;
        static int ultBeamCount = 5;
        static int ultHalfCount = 2;

        int ultIndex;

        float ultLerpValue;

        Beam[] ultBeamArray = new Beam[5];
        Vector2[] ultVecArray = new Vector2[5];

        /// <summary>
        /// Its TimePercentage drives how fast the ultimate beams converge over 4 s.
        /// </summary>
        ChaosQuickStopwatch ultStopwatch = new ChaosQuickStopwatch(4f);

        public UseAquaBeam(FSM parentFSM, Player parentEntity) :
            base(
                staticID,
                parentFSM,
                parentEntity)
        {
            hasSignatureVariant = true;
            beamPrefab = AquaBeam.Prefab;
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            beamThickness = IsEmpowered ? 1.5f : 1f;
        }

        #region StateMethods
        public override void OnEnter()
        {
            base.OnEnter();

            // The ultimate fires faster, 0.08 s between shots versus 0.125 s.
            shotDelay = isUltimate ? 0.08f : 0.125f;

            ultLerpValue = 0f;
        }

        public override bool StartAttack()
        {
            // Later calls return at once, so beams are created only once per attack.
            if (attackStarted)
            {
                return true;
            }

            // attackStarted is checked again because BaseStartAttack may leave it false, and then
            // no beam is made.
            BaseStartAttack();

            if (attackStarted)
            {
                currentPosition = parent.attackOriginTrans.position;
                CameraController.ShakeCamera(0.25f);

                if (isUltimate)
                {
                    for (int i = 0; i < ultBeamCount; ++i)
                    {
                        // Array slot i maps to offset i - 2, so slot 0 is -2 and slot 2 is the
                        // centre beam.
                        ultIndex = i - ultHalfCount;

                        ultVecArray[i] = Globals.GetRotatedCircleVector(10, ultIndex,
                                           targetVector);

                        // Each ultimate beam starts with its vector scaled by 1.25 and fires
                        // ultShotCount shots.
                        ultBeamArray[i] = CreateBeam(
                            currentPosition, ultVecArray[i] * 1.25f, ultShotCount);
                        // Only the centre beam gets knockback overwrite; the side beams get their
                        // knockback vectors in UpdateBeamVector.
                        ultBeamArray[i].setKnockbackOverwrite = ultIndex == 0;
                    }

                    ultStopwatch.IsRunning = true;
                    // Shots are timed by the stopwatch: 15 intervals of shotDelay.
                    shotStopwatchID = ChaosStopwatch.Begin(
                        0f, true, shotDelay, ultShotCount);
                }
                else
                {
                    CreateBeam(currentPosition, targetVector, cooldownRef.chargeCount);
                }
            }

            return attackStarted;
        }

        public override void UpdateBeamVector()
        {
            if (isUltimate)
            {
                currentPosition = parent.attackOriginTrans.position;

                // Each call blends the stored vector from its own previous value, so progress
                // compounds. At 50 % each call closes half the remaining gap, and at 100 % the
                // vector snaps onto targetVector.
                ultLerpValue = ultStopwatch.TimePercentage;
                for (int i = 0; i < ultBeamCount; ++i)
                {
                    currentBeam = ultBeamArray[i];
                    // Slots can be null when the ultimate has not been created in this state, so
                    // those are skipped.
                    if (currentBeam == null)
                    {
                        continue;
                    }

                    ultIndex = i - ultHalfCount;

                    ultVecArray[i] = Vector2.Lerp(
                        ultVecArray[i],
                        targetVector,
                        ultLerpValue);

                    // The beam origin is re-offset from the current targetVector on every call,
                    // while its direction uses the blended vector.
                    PointBeam(currentBeam,
                              currentPosition +
                              Globals.GetRotatedCircleVector(10, ultIndex, targetVector),
                              ultVecArray[i]);

                    // The centre beam knocks straight along the target. Side beams start knocking
                    // sideways, with the side set by the sign of the offset, and blend toward the
                    // target by the same lerp value.
                    if (ultIndex == 0) {
                        currentBeam.attack.knockbackOverwriteVector = targetVector;
                    }
                    else
                    {
                        currentBeam.attack.knockbackOverwriteVector = Vector2.Lerp(
                            Globals.GetPerpendicular(ultVecArray[i], ultIndex < 0),
                            targetVector,
                            ultLerpValue);
                    }
                    
                }

                // Left null so that OnExit's single-beam stop does not act on the last ultimate
                // beam; those are stopped by the array loop.
                currentBeam = null;
            }
            else
            {
                base.UpdateBeamVector();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (currentBeam != null)
            {
                currentBeam.StopBeam();
            }
            
            for (int i = 0; i < ultBeamCount; ++i)
            {
                if (ultBeamArray[i] != null)
                {
                    ultBeamArray[i].StopBeam();
                }
            }
        }
        #endregion
    }
}
