/*
 * Routes each emote type to one of the particle effects assigned in the inspector and forwards
 * Emit, Play and Stop calls to it. EmoteDict builds the type-to-effect map from the public fields
 * on first use and then reuses it. Emit and Play ignore EmoteType.None. A Hum emote given a
 * position also spawns a pooled music-note effect near it.
 */
using System.Collections.Generic;
using UnityEngine;

// Wrapper class
public class EmoteEmitter : MonoBehaviour
{
    static GameObject prefab;

    public ParticleEffect evilLaughEmitter;
    public ParticleEffect awwYisEmitter;
    public ParticleEffect alertEmitter;
    public ParticleEffect laughEmitter;
    public ParticleEffect hmmEmitter;
    public ParticleEffect aaahhEmitter;
    public ParticleEffect humEmitter;
    public ParticleEffect urghEmitter;
    public ParticleEffect omgEmitter;
    public ParticleEffect noEmitter;
    public ParticleEffect wooEmitter;
    public ParticleEffect heartEmitter;
    public ParticleEffect correctEmitter;
    public ParticleEffect wrongEmitter;

    /// <summary>
    /// Stays null until EmoteDict is first read. After that, reassigning an emitter field does not
    /// change the map.
    /// </summary>
    protected Dictionary<EmoteType, ParticleEffect> _emoteDict;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/UI/EmoteEmitter.prefab");
            }

            return prefab;
        }
    }

    // This is hot garbage-- I hate it. But I don't know how I would implement inspector-friendly generics.
    public Dictionary<EmoteType, ParticleEffect> EmoteDict
    {
        get
        {
            // Every listed type is filled, even from unassigned fields, so an entry can be a null
            // effect. Types not listed, such as None, have no entry, and the dictionary indexer
            // throws KeyNotFoundException for them.
            if (_emoteDict == null)
            {
                _emoteDict = new Dictionary<EmoteType, ParticleEffect>();
                _emoteDict[EmoteType.Aaahh] = aaahhEmitter;
                _emoteDict[EmoteType.Alert] = alertEmitter;
                _emoteDict[EmoteType.AwwYis] = awwYisEmitter;
                _emoteDict[EmoteType.EvilLaugh] = evilLaughEmitter;
                _emoteDict[EmoteType.Hmm] = hmmEmitter;
                _emoteDict[EmoteType.Hum] = humEmitter;
                _emoteDict[EmoteType.Laugh] = laughEmitter;
                _emoteDict[EmoteType.OMG] = omgEmitter;
                _emoteDict[EmoteType.Urgh] = urghEmitter;
                _emoteDict[EmoteType.No] = noEmitter;
                _emoteDict[EmoteType.Woo] = wooEmitter;
                _emoteDict[EmoteType.Heart] = heartEmitter;
                _emoteDict[EmoteType.Correct] = correctEmitter;
                _emoteDict[EmoteType.Wrong] = wrongEmitter;
            }
            return _emoteDict;
        }
    }

    public virtual void Emit(EmoteType emoteType, int? particleCount=null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null, Transform followTransform = null)
    {
        if (emoteType == EmoteType.None)
        {
            return;
        }

        EmoteDict[emoteType].Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, followTransform);

        // Extra test for falling music notes
        if (emoteType == EmoteType.Hum && position != null)
        {
            // The notes appear at position plus (0.75, 0.75, 0.75). One particle is emitted at
            // once, then Play runs at emission rate 1 for a playTime of 0.25; each call fetches
            // its own item from the pool.
            PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter").Emit(1, 
                position.Value + Vector3.one * 0.75f, ParticleEffectOverrides.StartSpeed1p5);
            PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter").Play(1, 
                position.Value + Vector3.one * 0.75f, ParticleEffectOverrides.StartSpeed1p5, 0.25f);
        }
    } // END Emit()

    public void Play(EmoteType emoteType, float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0, bool loop = true)
    {
        if (emoteType == EmoteType.None)
        {
            return;
        }

        // Unlike Emit, Play adds no extra effect for Hum.
        EmoteDict[emoteType].Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, loop);
    }

    public void Stop(EmoteType emoteType)
    {
        EmoteDict[emoteType].Stop();
    }
}
