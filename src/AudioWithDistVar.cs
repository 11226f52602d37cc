/*
 * Holds one sound whose volume is rescaled by distance each frame: its clip ID, a fixed position
 * or a transform to follow, its pooled AudioSource, that source's pool slot, and an optional
 * volume override.
 */
using UnityEngine;

public partial class SoundManager : MonoBehaviour
{
    public class AudioWithDistVar
    {
        public string audioID;
        public Vector2 location;
        public Transform sourceTrans;
        public AudioSource audioSource;
        public int sourceIndex;
        public float overrideVolume;

        public AudioWithDistVar(string ID, Vector2 loc, Transform trans, 
            AudioSource source, int index, float overrideVol = -1f)
        {
            audioID = ID;
            location = loc;
            sourceTrans = trans;
            audioSource = source;
            sourceIndex = index;
            overrideVolume = overrideVol;
            // Constructing a record marks its pool slot busy, so GetAudioSource skips it until
            // SoundManager.ResetSource frees it.
            availableAudioSources[sourceIndex] = false;
        }
    }
}
