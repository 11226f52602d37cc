/*
 * Raises a water wall across the aim. Entry fixes the aim, plays a forehand or backhand swing by
 * facing, and takes the aim's perpendicular. Once the swing reaches animExecTime, Update spawns
 * one WaterWall offset sideways and hands it the wave count, spacing, travel direction, facing
 * normal and lifetime.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseWaterWall : SkillState
    {
        public static string staticID = "UseWaterWall";

        private Vector2 directionalVector;
        private bool spawned;

        /// <summary>
        /// Distance out along the aim, gap between waves, wave count and the wall's destroy delay.
        /// </summary>
        private float spawnDistance = 1.75f;
        private float spacing = 0.75f;
        private int waveCount = 5;
        private float duration = 3.5f;

        public UseWaterWall(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            animStartTime = 0.15f;
            animExecTime = 0.3f;
            cancelThreshold = 0.5f;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            inputVector = GetInputVector(faceInputVector: true, useAimVector: true, ignoreZero: true);

            parent.anim.PlayDirectional(parent.isFacingRight ? parent.ForehandAnimStr : parent.BackhandAnimStr, -1, animStartTime);

            // The aim is rotated 90 degrees counterclockwise: aim (1, 0) gives (0, 1), which
            // becomes the wall's moveVector.
            directionalVector = new Vector2(-inputVector.y, inputVector.x);

            spawned = false;
        }

        // Update is called once per frame
        public override void Update()
        {
            if (!spawned && parent.anim.AnimPlayed(animExecTime))
            {
                // The spawned flag limits each cast to one wall. The wall starts 1.75 units out
                // along the aim, shifted back against moveVector by floor(5 × 0.5) × 0.75 = 1.5
                // units.
                spawned = true;

                // Waterwall spawn
                WaterWall nearWall = Instantiate(WaterWall.Prefab,
                    (Vector2)parent.attackOriginTrans.position + (inputVector * spawnDistance) - (directionalVector * Mathf.FloorToInt(waveCount * 0.5f) * spacing),
                    Quaternion.identity).GetComponent<WaterWall>();

                nearWall.parentObject = parent.gameObject;
                nearWall.SetSkillData(parent.skillCategory, skillID);

                nearWall.wavePoolSize = waveCount;
                nearWall.maxWaveCount = waveCount;
                nearWall.spacing = spacing;
                nearWall.moveVector = directionalVector;
                nearWall.givenNormalVector = inputVector;
                nearWall.destroyDelay = duration;
            }
            else
            {
                // Frames that don't spawn defer to ExitToSkillOrRunOrIdle for leaving the state.
                ExitToSkillOrRunOrIdle();
            }
        }
    }
}
