/*
 * An NPC that switches the background music album. HandleConditionalInteraction sends dialog index
 * 1 to the branch stored in albumDialog and indexes 2 to 4 to SelectAlbum. SelectAlbum starts
 * HandleTransition, which saves the choice, restarts the room music and emits notes until the
 * player has left the trigger and the music transition has finished. trackChanged links these
 * parts: it is set on selection, blocks trigger enter and stay, and is cleared only on trigger
 * exit.
 */
using System.Collections;
using UnityEngine;

public class JukeboxNpc : Npc
{
    private static GameObject prefab;
    public SpriteRenderer albumIndicatorSprite;
    public Sprite[] albumIndicatorSprites;
    private int albumDialog = 1;
    private const int EndDialogIndex = 4;
    private bool trackChanged = false;
    private Vector2 fxPosition;
    private ParticleEffect noteEmitter;
    /// <summary>
    /// A single static WaitForSeconds is shared by every note wait of every jukebox.
    /// </summary>
    private static WaitForSeconds waitForNote = new WaitForSeconds(0.35f);

    public static GameObject Prefab
    {
        get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/JukeboxNpc.prefab"));
    }

    public override void Start()
    {
        base.Start();
        SetAlbumIndicator(SoundManager.bgmTrack);
        // The playing track's enum value plus one is taken as the dialog index for its album
        // branch.
        albumDialog = (int)SoundManager.bgmTrack + 1;
    }

    public override void Interacted()
    {
        // The interact animation plays only when the NPC is not already speaking, but the base
        // call always runs.
        if (!isSpeaking)
        {
            anim.Play("Interact", -1, 0f);
        }
        base.Interacted();
    }

    public override bool HandleConditionalInteraction()
    {
        switch (CurrentDialogIndex)
        {
            case 0:
                break;
            case 1:
                CurrentDialogIndex = albumDialog;
                break;
            case 2:
                SelectAlbum(BGMTrackType.Jazz);
                break;
            case 3:
                SelectAlbum(BGMTrackType.Piano);
                break;
            case 4:
                SelectAlbum(BGMTrackType.Original);
                break;
        }
        return false;
    }

    private void SelectAlbum(BGMTrackType givenType)
    {
        StartCoroutine(HandleTransition(givenType));
        // albumDialog cycles 1, 2, 3 and then back to 1.
        albumDialog++;
        if (albumDialog > 3)
        {
            albumDialog = 1;
        }
        PlayDefaultEmote();
        anim.Play("Dance", -1, 0f);
        SetAlbumIndicator(givenType);
        SoundManager.PlayAudio("StandardChestSpawn");
        // Any album choice moves the conversation to index 4.
        CurrentDialogIndex = 4;
        trackChanged = true;
    }

    private void SetAlbumIndicator(BGMTrackType givenType)
    {
        switch (givenType)
        {
            case BGMTrackType.Original:
                // Original hides the indicator. Jazz and Piano need albumIndicatorSprites to hold
                // at least two sprites.
                albumIndicatorSprite.enabled = false;
                break;
            case BGMTrackType.Jazz:
                albumIndicatorSprite.sprite = albumIndicatorSprites[0];
                albumIndicatorSprite.enabled = true;
                break;
            case BGMTrackType.Piano:
                albumIndicatorSprite.sprite = albumIndicatorSprites[1];
                albumIndicatorSprite.enabled = true;
                break;
        }
    }

    public override void OnTriggerEnter2D(Collider2D col)
    {
        // While trackChanged is set, entering the trigger is ignored, so the player must leave
        // before the jukebox reacts again.
        if (!trackChanged)
        {
            base.OnTriggerEnter2D(col);
        }
    }

    public override void OnTriggerStay2D(Collider2D col)
    {
        if (!trackChanged)
        {
            base.OnTriggerStay2D(col);
        }
    }

    public override void OnTriggerExit2D(Collider2D col)
    {
        base.OnTriggerExit2D(col);
        trackChanged = false;
    }

    private IEnumerator HandleTransition(BGMTrackType givenType)
    {
        // The choice is written and saved before the music changes.
        GameDataManager.gameVars.SetValue(GameVarsKey.BgmTrack, (int)givenType);
        GameDataManager.SaveGameVars();
        // Each yield null waits one frame between saving, switching the BGM and starting the
        // effects.
        yield return null;
        SoundManager.bgmTrack = givenType;
        SoundManager.PlayBGM("PlayerRoom");
        yield return null;

        fxPosition = transform.position + Vector3.up;
        for (int i = 0; i < 5; ++i)
        {
            // Five frames of sparkles, three particles each, scattered up to 0.75 units left or
            // right and 0.25 units up.
            PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(3, fxPosition + new Vector2(Random.Range(-0.75f, 0.75f), 0.25f),
                ParticleEffectOverrides.LayerOverlayDoodad);
            EmitNote();
            yield return null;
        }

        yield return waitForNote;
        // Notes keep coming every 0.35 s while the player is still in the trigger or SoundManager
        // reports a transition in progress. fxPosition stays where it was set earlier in this
        // coroutine.
        while (trackChanged || SoundManager.BGMTransitionInProgress)
        {
            EmitNote();
            yield return waitForNote;
        }

        anim.Play("Idle");
    }

    private void EmitNote()
    {
        // The note emitter is taken from the pool once and then reused.
        if (noteEmitter == null)
        {
            noteEmitter = PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter");
        }
        noteEmitter.Emit(1, fxPosition + new Vector2(Random.Range(-1.125f, 1f), Random.Range(1f, 1.5f)),
            ParticleEffectOverrides.LayerOverlayDoodad);
    }
}
