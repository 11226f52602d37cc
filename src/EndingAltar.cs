/*
 * Replaces the portal's teleport with a scripted ending. Close pauses every player and starts
 * GoHome, a coroutine that runs the whole sequence on timed yields and ends by loading the Credits
 * level. The win item rises above the first active player with sparkles and a camera override,
 * then fires bursts of light beams before a white fill centred on the item turns to black. Close
 * does not call the base version, so the inherited Update never sees a teleport start and never
 * calls LoadNextLevel.
 */
using UnityEngine;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;

public class EndingAltar : ExitPortal
{
    public Transform playerWinItemTrans;
    public Animator playerWinItemAnim;
    public Transform playerWinItemSpriteTrans;
    public SpriteRenderer playerWinItemSprite;
    /// <summary>
    /// Set when the sprite moves to the Overlay layer, so the switch happens once per instance;
    /// nothing resets it.
    /// </summary>
    bool playerWinItemLayerChanged;
    
    public override void Close()
    {
        GameController.PauseAllPlayers(true);

        StartCoroutine(GoHome());
    }

    public IEnumerator GoHome()
    {
        SoundManager.PlayBGM(string.Empty);
        EndingRoomEventHandler.playCrowdAudio = false;

        yield return new WaitForSeconds(0.5f);

        // Reads index 0 of activePlayers, so at least one active player must exist. The item
        // starts 2 units above that player and the camera aims 5 units above the item.
        playerWinItemTrans.position = GameController.activePlayers[0].transform.position + (Vector3.up * 2);
        playerWinItemAnim.Play("SpawnHigh", -1, 0f);
        SoundManager.PlayAudio("CrestSpinUp", 1.0f);
        GameController.cameraController.disablePlayerTracking = true;
        GameController.cameraController.OverrideAndMoveCameraToLocation(null, playerWinItemTrans.position + (Vector3.up * 5), 18);

        yield return null;

        ParticleEffect spawnParticle = PoolManager.GetPoolItem<ParticleEffect>("SparkleEffect");
        playerWinItemSprite.sortingLayerName = "Effect";
        spawnParticle.followTransform = playerWinItemSpriteTrans;
        spawnParticle.Play(3f);

        // Waits frame by frame until the spawn animation passes the 0.9 check. Past the 0.5 check,
        // the sprite leaves the Effect layer for Overlay.
        while (!playerWinItemAnim.AnimPlayed(0.9f)) {
            if (!playerWinItemLayerChanged && playerWinItemAnim.AnimPlayed(0.5f)) {
                playerWinItemSprite.sortingLayerName = "Overlay";
                playerWinItemLayerChanged = true;
            }
            
            yield return null;
        }
        
        SoundManager.StopAudio("CrestSpinUp");

        playerWinItemTrans.position = playerWinItemTrans.position + (Vector3.up * 7);
        playerWinItemAnim.Play("Flash", -1, 0f);

        yield return new WaitForSeconds(0.25f);

        CameraController.ShakeCamera(0.5f);
        
        yield return new WaitForSeconds(0.2f);

        CameraController.ShakeCamera(0.75f);
        SoundManager.PlayAudio("LightBeamWindup");

        int lightBeamLeft = 3;
        int lightBeamPerBurst = 3;
        bool lightBeamFirstBurst = true;
        float lightBeamBaseRotation;

        // Three bursts run 0.08 to 0.15 seconds apart, and the first fires 3 beams. Beam i aims at
        // base + 360/n * i with up to 45 degrees of spread, so a base of 30 gives beams near 30,
        // 150 and 270.
        while (lightBeamLeft > 0) {
            if (!lightBeamFirstBurst) {
                lightBeamPerBurst = UnityEngine.Random.Range(2, 3);
            }
            else {
                lightBeamFirstBurst = false;
            }
            
            lightBeamBaseRotation = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < lightBeamPerBurst; i++) {
                AnimEffect effect = PoolManager.GetPoolItem<AnimEffect>("LightBeam");
                float rotationBefore = (lightBeamBaseRotation + 360f / lightBeamPerBurst * i);
                float rotationAfter = rotationBefore;
                
                effect.Play(playerWinItemTrans.position, 
                            string.Empty, 
                            UnityEngine.Random.Range(0, 0.15f), 
                            default, 
                            UnityEngine.Random.Range(0.5f, 1.25f), 
                            1.0f, 
                            new Vector3(0, 0, UnityEngine.Random.Range((rotationBefore - 45), (rotationAfter + 45))));
            }
            
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.08f, 0.15f));
            
            lightBeamLeft--;
        }

        yield return new WaitForSeconds(0.15f);

        CameraController.ShakeCamera(1f);

        SoundManager.PlayAudio("LightFillScreen");

        // The item's viewport position (0 to 1 per axis) becomes the overlay's pivot, and a zero
        // anchored position puts that pivot on the anchor, which centres the fill on the item. The
        // loop below repeats this every frame as the camera moves.
        GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(playerWinItemTrans.position);
        GameController.overlayEffects.imageTrans.anchoredPosition = Vector3.zero;

        GameController.overlayEffects.anim.Play("HoriWhiteFill");

        yield return null;

        while (!GameController.overlayEffects.anim.AnimPlayed(1.25f)) {
            GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(playerWinItemTrans.position);
            
            yield return null;
        }
        
        GameController.overlayEffects.anim.Play("WhiteToBlack");

        yield return new WaitForSeconds(1f);

        Credits.transitionToTitle = false;
        GameController.LoadLevel("Credits");
    }
}
