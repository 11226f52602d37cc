using UnityEngine;
using System;

    /// <summary>
    /// A wave whose pooled segments form a wall with a single reflecting box placed along its
    /// length. It plays a Reflect animation whenever a segment attack lands or a projectile is
    /// negated.
    /// </summary>
    public class WaterWall : Wave
    {
        private static GameObject prefab;
        public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WaterWall.prefab"));

        private NegateProjectiles negateScript;

        // Angle for the wall, since it always faces the player
        public Vector2 givenNormalVector;

        public override void Start()
        {
            base.Start();

            stopLayerMask = ChaosCollisions.layerAllWall;

            // Sprite changing stuff, width is the length of the Wall.
            Transform reflectObj = transform.Find("ReflectWall");
            BoxCollider2D wallBox = reflectObj.GetComponent<BoxCollider2D>();
            // The box covers the whole wall: with maxWaveCount 5 and spacing 0.8, size.y is 4 and
            // offset.y is 2, so it starts at the pivot and runs along the local Y axis.
            wallBox.size = new Vector2(1, maxWaveCount * spacing);
            wallBox.offset = new Vector2(0, (maxWaveCount * spacing) * 0.5f);

            // Negate script.
            negateScript = reflectObj.GetComponent<NegateProjectiles>();
            negateScript.parentObject = parentObject;
            negateScript.skillCategory = waveSkillCategory;
            negateScript.givenNormal = givenNormalVector;
            negateScript.reflectEventHandlers += OnReflectAnim;

            // Repositions it for the Reflect part.
            reflectObj.localPosition = (Vector3)(-moveVector * spacing * 0.5f);
            
            // Rotates to whatever direction the Wall is pointing.
            reflectObj.localEulerAngles = Globals.GetRotationVector(moveVector);

            // Enable It
            wallBox.enabled = true;

            // Play a reflect animation when one of its Attacks hits.
            for (int i = 0; i < wavePoolSize; i ++)
            {
                // The handlers are added in Start and never removed. Subscribing up to
                // wavePoolSize here while the other loops go up to maxWaveCount assumes the pools
                // hold at least that many entries.
                wavePoolAttacks[i].attackCollisionEventHandlers += OnSlowAnim;
            }
        }

        public override void DestroyWave()
        {
            if (setToDestroy) { return; }
            // The reflector is turned off first, so no projectile gets negated while the Break
            // animation plays during the one-second delay.
            negateScript.gameObject.SetActive(false);

            for (int i = 0; i < maxWaveCount; i++)
            {
                // The small random start offset keeps the segments from breaking in exact
                // lockstep.
                if (wavePoolAnims[i] != null) { wavePoolAnims[i].Play("Break", -1, UnityEngine.Random.Range(0f, 0.1f)); }
                if (wavePoolColDetectors[i] != null) { wavePoolColDetectors[i].SetActive(false); }
                if (wavePoolAttacks[i] != null) { wavePoolAttacks[i].gameObject.SetActive(false); }
            }

            Destroy(gameObject, 1f);
            setToDestroy = true;
        }

        // Used to make a reflect animation if one of it's Attacks Hit an enemy.
        void OnSlowAnim(Collider2D col)
        {
            PlayReflectAnim();
        }
        // Used to make a reflect animation when it's negated an enemy projectile.
        void OnReflectAnim(NegateProjectiles negate, Collider2D other)
        {
            PlayReflectAnim();
        }
        // Plays a Reflect Animation on all chidren.
        void PlayReflectAnim()
        {
            for (int i = 0; i < maxWaveCount; i++)
            {
                if (wavePoolAnims[i] != null) { wavePoolAnims[i].Play("Reflect", -1, UnityEngine.Random.Range(0f, 0.25f)); }
            }
        }
    }
