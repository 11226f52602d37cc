/*
 * Summoned stone wall that moves toward targetVector and registers its hurt-box region children as
 * allies while it stands. It removes itself when its health reaches zero or its deactivation time
 * runs out. The first time MoveToTarget reports arrival, movement ends and the attack box turns
 * off, so the wall only hits while moving. Disable takes the regions off the ally list before
 * destroying the object.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 1591

public class StoneWall : MonoBehaviour
{
    public  Health              health;
    public  Attack              attack;
    
    private Movement            movement;
    private Transform           hurtBoxTransform;
    private List<GameObject>    hurtRegions;
    private int                 deactivationStopwatchID;
    private bool                stopMovement;
    
    public Vector3                    targetVector = Vector3.zero;
    /// <summary>
    /// Read in Start, so the spawner must set it before the first frame.
    /// </summary>
    [HideInInspector] public float    deactivationTime;
    
    private void Awake()
    {
        hurtBoxTransform  = transform.Find("DestructibleHurtBox");
        health            = hurtBoxTransform.GetComponent<Health>();
        attack            = transform.Find("AttackBox").GetComponent<Attack>();
        movement          = GetComponent<Movement>();
        hurtRegions       = new List<GameObject>();
        stopMovement      = false;
    }

    private void Start()
    {
        foreach (Transform child in hurtBoxTransform)
        {
            // Only children whose name contains "Region" are registered and later removed.
            if (child.gameObject.name.Contains("Region"))
            {
                GameController.allies.Add(child.gameObject);
                hurtRegions.Add(child.gameObject);
            }
        }
        
        SoundManager.PlayAudio("Rumble");
        deactivationStopwatchID = ChaosStopwatch.Begin(deactivationTime);
    }
    
    private void Update()
    {
        // stopMovement stops MoveToTarget from being called after arrival.
        if (!stopMovement && movement.MoveToTarget(targetVector, 0.2f, 0f, false, true))
        {
            stopMovement = true;
            movement.EndMovement();
            attack.gameObject.SetActive(false);
        }
        
        // Both exits go through Disable, so the ally entries are removed whichever comes first.
        if (health.healthStat.CurrentValue <= 0)
        {
            Disable();
        }
        else if (ChaosStopwatch.Check(deactivationStopwatchID))
        {
            Disable();
        }
    }

    private void Disable()
    {
        foreach (var gO in hurtRegions) { GameController.allies.Remove(gO); }
        SoundManager.PlayAudio("Rumble");
        Destroy(gameObject);
    }
}
