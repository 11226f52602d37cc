/*
 * Plays named sound effects through a fixed pool of AudioSources and crossfades background music,
 * as one component kept across scene loads. Awake keeps only the first instance. It sets up mixer
 * groups, the source pool and a table of clips with default volumes and mixer groups, then hooks
 * scene loads to reset the pool and choose music. PlayAudio takes a source from the circular pool.
 * PlayAudioWithDistance also records that source so Update can rescale its volume by distance to
 * the camera each frame and free the slot when it ends. Music alternates between two looping
 * sources, fading one out while the other fades in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public partial class SoundManager : MonoBehaviour
{
    /// <summary>
    /// One entry in the sound table: its ID, default volume, the mixer group path it plays through
    /// and the loaded clip.
    /// </summary>
    [System.Serializable]
    public class SoundClip
    {
        public string audioID;
        public string prefabPath;
        public string mixerGroupPath;
        public float volume;
        public AudioClip audioClip;

        /// <summary>
        /// The volume is clamped to 0–1, so entries registered at 1.25 end up at 1. The clip is
        /// fetched from ChaosBundle by its full asset path.
        /// </summary>
        public SoundClip(string id, string prefabPath, float vol, string mixerGroup = "Master/SFX/Game")
        {
            this.audioID = id;
            this.volume = Mathf.Clamp01(vol);
            this.mixerGroupPath = mixerGroup;
            this.audioClip = ChaosBundle.GetSFX(prefabPath);
            
            // A missing asset is only logged; the entry stays in the table with a null clip.
            if (this.audioClip == null)
            {
                Debug.Log("Missing sound file: " + id + " - " + prefabPath);
            }
        }
    }

    private static SoundManager instance = null;
    /// <summary>
    /// Multiplied into every clip's volume once, right after the table is built in Initialize.
    /// </summary>
    private static float globalClipVolumeModifier = 1f;

    /// <summary>
    /// Every pool array is sized from this in Initialize, and every pool loop runs up to it, so it
    /// must not change after Initialize.
    /// </summary>
    public static int audioSourceCount = 50;
    public static AudioSource[] audioSources;
    /// <summary>
    /// PlayAudioWithDistance also reads this right after PlayAudio to learn which slot was just
    /// used.
    /// </summary>
    public static int currentAudioSourceIndex = 0; //used for tracking the last source used
    /// <summary>
    /// Scratch index for the free-slot scan in GetAudioSource.
    /// </summary>
    private static int nextAudioSourceIndex; //used for tracking other available sources if the source is occupied

    /// <summary>
    /// Keyed by audio ID; PlayAudio returns null for IDs that are not here.
    /// </summary>
    private static Dictionary<string, SoundClip> soundClipDict;
    /// <summary>
    /// Last Time.time each ID started playing, used with minTimeForReplay.
    /// </summary>
    private static Dictionary<string, float> soundPlayedTime;
    /// <summary>
    /// A replay of the same ID less than 0.05 seconds after its last start is dropped unless the
    /// caller ignores the restriction.
    /// </summary>
    private const float minTimeForReplay = 0.05f;

    public AudioMixer masterMixer;
    const string gameMixerGroup = "Master/SFX/Game";
    /// <summary>
    /// Keyed by full mixer path. A SoundClip's mixerGroupPath must be one of these three keys, or
    /// PlayAudio's lookup throws.
    /// </summary>
    private static Dictionary<string, AudioMixerGroup> mixerGroupDict;
    static readonly string uiMixerGroup = "Master/SFX/UI";
    static readonly string bgmMixerGroup = "Master/BGM";

    /// <summary>
    /// Sources paused by TogglePause(true), so that TogglePause(false) restarts only those sources.
    /// </summary>
    public static List<AudioSource> pausedAudioSourceList = new List<AudioSource>();
    public static bool isPaused = false;

    /// <summary>
    /// Parallel to audioSources: slot i holds the distance record for pool source i, or null when
    /// untracked.
    /// </summary>
    public static AudioWithDistVar[] audioWithDistVars;
    /// <summary>
    /// True means GetAudioSource may pick the slot. Only distance-tracked sounds mark a slot busy;
    /// plain PlayAudio sounds leave it free and may be cut off when the rotation returns to them.
    /// </summary>
    public static bool[] availableAudioSources;
    /// <summary>
    /// Scratch reference reused by Update for each slot.
    /// </summary>
    AudioWithDistVar audioVar;

    /// <summary>
    /// While true, PlayAudio returns null and BGMTransition exits at once.
    /// </summary>
    public static bool muteAudio = false;

    public static SoundManager Instance
    {
        get
        {
            return instance;
        }
    }

    #region Resource Strings
    static readonly string baseResourcePath = "Assets/Sounds/";
    static readonly string baseFormat = ".wav";
    /// <summary>
    /// Folder prefix that AddClipToDict puts before each name. LoadSoundClipDict changes it before
    /// each group of entries.
    /// </summary>
    string currentResourcePath = string.Empty;
    #endregion

    #region BGM
    static readonly string bgmFormat = ".ogg";
    static readonly string bgmPathStr = "Assets/Sounds/BGM/";
    static readonly string oriPostStr = string.Empty;
    static readonly string jazzPostStr = "_Jazz";
    static readonly string pianoPostStr = "_Piano";
    /// <summary>
    /// Set from saved game variables in InitBGMSettings. With None, HandleBGMTrack starts no music.
    /// </summary>
    public static BGMTrackType bgmTrack = BGMTrackType.None;
    static AudioSource[] bgmSourceArr;
    static GameObject bgmGameObject;
    /// <summary>
    /// Picks the roles of the two BGM sources: when false, index 0 is current and index 1 is next,
    /// and the reverse when true. It flips after each successful switch.
    /// </summary>
    static bool mainBgmAudio;
    static AudioSource currentBGM;
    static AudioSource nextBGM;
    /// <summary>
    /// Also serves as the default sound-effect volume in AddClipToDict and as the original-track
    /// music volume (0.25).
    /// </summary>
    const float bgmVolumeTransMultiplier = 0.25f;
    static bool bgmTransInProgress;
    /// <summary>
    /// Target volumes per track style: original 0.25, jazz and piano 0.9.
    /// </summary>
    static float bgmOriginalVol = bgmVolumeTransMultiplier, bgmJazzVol = 0.9f, bgmPianoVol = 0.9f;
    #endregion

    /// <summary>
    /// Scratch statics reused by PlayAudio, PlayAudioWithDistance and StopAudio rather than locals.
    /// </summary>
    static AudioSource playSource;
    static AudioSource distanceSource;
    static AudioClip stopClip;
    static float distanceVolume;
    /// <summary>
    /// PlayAudioQueue stores a position here under the sound's ID; a later call for the same ID
    /// overwrites it.
    /// </summary>
    static Dictionary<string, Vector2> queuedAudioDict = new Dictionary<string, Vector2>();

    /// <summary>
    /// Distance from the camera at which a distance-scaled sound reaches zero volume.
    /// </summary>
    const float standardMaxDistance = 24f;

    /// <summary>
    /// Recomputed on every scene load. When true, PlayAudioWithDistance starts sounds at full
    /// distance factor.
    /// </summary>
    static bool inBossScene = false;

    #region BGM Overrides
    /// <summary>
    /// True while a crossfade runs or ChaosBundle is still loading a BGM; BGMTransition waits on
    /// this before starting.
    /// </summary>
    public static bool BGMTransitionInProgress
    {
        get
        {
            return bgmTransInProgress || ChaosBundle.bgmLoadInProgress;
        }
    }
    #endregion

    #region Audio Pitch Adjust Overrides
    /// <summary>
    /// Each read draws a new random pitch between 0.9 and 1.1.
    /// </summary>
    public static float StandardPitchRange
    {
        get
        {
            return Random.Range(0.9f, 1.1f);

        }
    }
    #endregion

    #region Main SoundManager Behavior Methods
    /// <summary>
    /// The first instance becomes the singleton; a later copy destroys its own GameObject and
    /// returns before subscribing to anything.
    /// </summary>
    public void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        Initialize();
        // Removing before adding keeps a handler from being registered twice if Awake runs again.
        SceneManager.sceneLoaded -= this.AutoPlayBGM;
        SceneManager.sceneLoaded += this.AutoPlayBGM;
        //reset the manager once a new scene loads
        SceneManager.sceneLoaded -= ResetAllAudioSources;
        SceneManager.sceneLoaded += ResetAllAudioSources;
        // Keeps the pool, the BGM sources and the scene hooks alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Each frame, scans every distance-tracked slot. It frees slots whose sounds have ended or
    /// lost their source, and rescales the volume of the rest.
    /// </summary>
    public void Update()
    {
        for (int i = 0; i < audioSourceCount; i++)
        {
            audioVar = audioWithDistVars[i];
            if (audioVar == null)
            {
                continue;
            }

            //check if the audio clip is playing or if the transform has been destroyed
            if (!audioVar.audioSource)
            {
                // Unity's bool check on a destroyed AudioSource is false, so a destroyed source
                // frees its slot here.
                ResetSource(audioVar.sourceIndex, i);
                continue;
            }
            else
            {
                // Looping sounds never end by themselves, so they are stopped and released only
                // once the followed transform is gone. A looping sound registered with only a
                // position has no transform and is stopped on the first Update that sees it.
                if (audioVar.audioSource.loop)
                {
                    if (audioVar.sourceTrans == null)
                    {
                        audioVar.audioSource.Stop();
                        ResetSource(audioVar.sourceIndex, i);
                        continue;
                    }
                }
                else if (!audioVar.audioSource.isPlaying)
                {
                    // A one-shot that has finished playing frees its slot.
                    ResetSource(audioVar.sourceIndex, i);
                    continue;
                }

                // Base volume (the override if 0 or more, else the clip's table volume) times a
                // distance factor, using the live transform position or the fixed location. It
                // always uses the standard 24-unit range. Example: table volume 0.4 at 12 units
                // gives 0.4 × (1 − 12/24) = 0.2.
                audioVar.audioSource.volume = (audioVar.overrideVolume >= 0f ? audioVar.overrideVolume : soundClipDict[audioVar.audioID].volume) *
                    GetPercentageVolume(audioVar.sourceTrans == null ? audioVar.location : (Vector2)audioVar.sourceTrans.transform.position);
            }
        }
    }

    /// <summary>
    /// In practice both indices are equal, because PlayAudioWithDistance stores each record in the
    /// slot of its own source.
    /// </summary>
    private void ResetSource(int sourceIndex, int distIndex)
    {
        availableAudioSources[sourceIndex] = true;
        audioWithDistVars[distIndex] = null;
    }

    /// <summary>
    /// Runs on every scene load. It stops every pooled source, drops all distance records and marks
    /// every slot free. The BGM sources are outside this pool and keep playing.
    /// </summary>
    private static void ResetAllAudioSources(Scene scene, LoadSceneMode loadSceneMode)
    {
        //hard reset audio sources
        currentAudioSourceIndex = 0;
        // Cleared so a later unpause does not restart sounds from the previous scene.
        pausedAudioSourceList.Clear();
        for (int i = 0; i < audioSourceCount; i++)
        {
            audioWithDistVars[i] = null;
            availableAudioSources[i] = true;
            if (audioSources[i] != null)
            {
                audioSources[i].Stop();
            }
        }

        // Refreshed here so PlayAudioWithDistance knows whether to skip distance attenuation in
        // this scene.
        inBossScene = NextLevelLoader.InBossScene();
    }
    #endregion

    #region Methods for Playing Audio
    /// <summary>
    /// Advances one slot past the last used one, wrapping at the pool size. It then scans up to the
    /// whole pool from there for the first free slot. Example with 50 sources: current 49 wraps to
    /// 0; if slots 0 and 1 are busy and 2 is free, slot 2 is returned and becomes current. If no
    /// slot is free, the scan leaves current at the slot just after the previous one. The returned
    /// source is not marked busy here.
    /// </summary>
    public static AudioSource GetAudioSource()
    {
        //increment the used source
        currentAudioSourceIndex++;
        //check for a full loop of the circular array
        if (currentAudioSourceIndex == audioSourceCount)
        {
            currentAudioSourceIndex = 0;
        }

        //update the used source if needed
        for (int i = 0; i < audioSourceCount; i++) 
        {
            nextAudioSourceIndex = (currentAudioSourceIndex + i) % audioSourceCount;
            if (availableAudioSources[nextAudioSourceIndex])
            {
                currentAudioSourceIndex = nextAudioSourceIndex;
                break;
            }
        }
        return audioSources[currentAudioSourceIndex]; //if none are available, simply go sequentially
    }

    /// <summary>
    /// Returns null when muted, when the ID is unknown, or when the same ID started less than 0.05
    /// seconds ago without ignoreTimeRestriction. The value -1 for overrideVolume and
    /// percentageVolume means "not given".
    /// </summary>
    public static AudioSource PlayAudio(string audioID, float pitch = 1f, bool ignoreTimeRestriction = false, 
        float overrideVolume = -1f, float percentageVolume = -1f)
    {
        if (muteAudio)
        {
            return null;
        }

        if (!soundClipDict.ContainsKey(audioID))
        {
            return null;
        }

        if (!ignoreTimeRestriction && soundPlayedTime.ContainsKey(audioID) && Time.time - soundPlayedTime[audioID] < minTimeForReplay)
        {
            return null;
        }

        // With no free slot, this is still the next source in rotation, so its current sound is
        // cut off.
        playSource = GetAudioSource(); //if none are available, simply go with the current sequential one
        if (playSource == null)
        {
            return null;
        }
        // Stops whatever the reused source was playing before its clip is replaced.
        playSource.Stop();
        playSource.outputAudioMixerGroup = mixerGroupDict[soundClipDict[audioID].mixerGroupPath];
        playSource.clip = soundClipDict[audioID].audioClip;
        // Example: table volume 0.4 with percentageVolume 0.5 gives 0.2; an overrideVolume of 0.8
        // with the same percentage gives 0.4.
        playSource.volume = overrideVolume == -1f ? soundClipDict[audioID].volume : overrideVolume;
        if (percentageVolume != -1f)
        {
            playSource.volume *= percentageVolume;
        }
        playSource.pitch = pitch;
        playSource.Play();
        // The replay time is recorded only when a sound actually starts.
        soundPlayedTime[audioID] = Time.time;
        // Resets looping, because PlayIfNotPlaying may have left this reused source set to loop.
        playSource.loop = false;

        return playSource;
    }

    //changes the pitch of a given audio source in accordance with the TimeScale change
    IEnumerator AdjustPitchWithTimeScale(AudioSource curAudioSrc)
    {
        // Keeps the pitch in step with slow motion until timeScale is back at 1. Example:
        // timeScale 0.5 gives pitch 0.625 × the original. While timeScale is 0, the pitch is held
        // at 0.
        float originalPitch = curAudioSrc.pitch;
        while (Time.timeScale < 1f)
        {
            curAudioSrc.pitch = originalPitch * (Time.timeScale * 1.25f);
            yield return null;
        }
        
    }

    /// <summary>
    /// Position-only distance sound with the standard range and no volume override. Its pitch is a
    /// random 0.9–1.1 scaled by pitchMod; for example, pitchMod 2 gives 1.8–2.2.
    /// </summary>
    public static AudioSource PlayWithDistAndSPR(string givenID, Vector2 givenPosition, float pitchMod = 1f)
    {
        return PlayAudioWithDistance(givenID, givenPosition, null, standardMaxDistance,
            -1f, StandardPitchRange * pitchMod);
    }

    /// <summary>
    /// A given transform takes precedence over soundOrigin, and Update keeps following that
    /// transform. With neither a transform nor a position, nothing plays.
    /// </summary>
    public static AudioSource PlayAudioWithDistance(string audioID, Vector2? soundOrigin = null,
        Transform originTrans = null, 
        float maxDistFromListener = standardMaxDistance, 
        float overrideVol = -1f,
        float overridePitch = 1f,
        bool ignoreTimeRestriction = false)
    {
        if (originTrans != null)
        {
            soundOrigin = originTrans.position;
        }
        if (soundOrigin == null)
        {
            return null;
        }

        // Example outside a boss scene with max 24: a sound 30 units away gives 1 − 30/24 = −0.25,
        // clamped to 0, so nothing is played.
        distanceVolume = inBossScene ? 
            1f : GetPercentageVolume(soundOrigin.Value, maxDistFromListener);
        if (distanceVolume <= 0f)
        {
            return null;
        }
        // The distance factor goes in as a percentage, so it multiplies either the override or the
        // table volume.
        distanceSource = SoundManager.PlayAudio(audioID, overridePitch, ignoreTimeRestriction, overrideVol, distanceVolume);
        if (distanceSource == null)
        {
            return null;
        }
        // currentAudioSourceIndex is the slot GetAudioSource just gave PlayAudio, so the record
        // lands beside its own source and its constructor marks that slot busy. Any earlier record
        // in the slot is replaced.
        audioWithDistVars[currentAudioSourceIndex] = new AudioWithDistVar(audioID, soundOrigin.Value, originTrans, distanceSource, currentAudioSourceIndex, overrideVol);
        return distanceSource;
    }

    public static void PlayAudioQueue(string audioID, Vector2 soundOrigin)
    {
        queuedAudioDict[audioID] = soundOrigin;
    }

    /// <summary>
    /// For looping sounds tied to an object. The caller keeps the returned source and passes it
    /// back on later calls, and a new one is started only when the old one is null or stopped. It
    /// does nothing while paused or without a transform, and returns the given source unchanged in
    /// those cases.
    /// </summary>
    public static AudioSource PlayIfNotPlaying(string audioID, AudioSource givenAudio, Transform originTrans,
        bool useStdPitchOverride = true, float overridePitch = -1f, float overrideVolume = -1f)
    {
        if (!isPaused && originTrans != null)
        {
            if (givenAudio == null || !givenAudio.isPlaying)
            {
                givenAudio = SoundManager.PlayAudioWithDistance(audioID, null, originTrans,
                    standardMaxDistance, overrideVolume,
                    useStdPitchOverride ? StandardPitchRange : overridePitch);
                
                if (givenAudio != null)
                {
                    // Looping keeps the sound going until Update sees the transform destroyed,
                    // then Update stops it and frees its slot.
                    givenAudio.loop = true;
                }
            }
        }

        return givenAudio;
    }

    #region Distance Related Methods
    /// <summary>
    /// A null transform counts as full volume.
    /// </summary>
    public static float GetPercentageVolume(Transform givenTrans, float maxDist = standardMaxDistance)
    {
        return givenTrans == null ? 1f : SoundManager.GetPercentageVolume((Vector2)givenTrans.position, maxDist);
    }

    public static float GetPercentageVolume(Vector2 soundOrigin, float maxDist = standardMaxDistance)
    {
        // Linear falloff: 1 at the camera, 0 at maxDist and beyond. A zero-vector origin is
        // treated as unplaced and gets full volume. Example: 6 units with max 24 gives 1 − 6/24 =
        // 0.75.
        return soundOrigin == Vector2.zero ? 1f : Mathf.Clamp01(1f - Vector2.Distance(soundOrigin, CameraController.V2Position) / maxDist);
    }
    #endregion

    /// <summary>
    /// An unknown ID throws from the dictionary lookup.
    /// </summary>
    public static void StopAudio(string audioID)
    {
        stopClip = soundClipDict[audioID].audioClip;
        //Turn off sounds playing on the script
        for (int i = 0; i < audioSourceCount; i++)
        {
            // Matches by clip reference, so every pooled source playing this clip stops. Slots are
            // not freed here; Update frees one-shot slots once they stop playing.
            if (audioSources[i].clip == stopClip)
            {
                audioSources[i].Stop();
            }
        }
    }
    #endregion

    #region State Toggles
    /// <summary>
    /// Pausing records each pool source that is playing, and resuming calls Play on exactly those,
    /// then forgets them. BGM sources are not part of the pool; BGMPaused controls them.
    /// </summary>
    public static void TogglePause(bool givenStatus = true)
    {
        isPaused = givenStatus;
        if (givenStatus)
        {
            for (int i = 0; i < audioSourceCount; i++)
            {
                if (audioSources[i].isPlaying)
                {
                    audioSources[i].Pause();
                    pausedAudioSourceList.Add(audioSources[i]);
                }
            }
        }
        else
        {
            foreach (AudioSource curSource in pausedAudioSourceList)
            {
                curSource.Play();
            }

            pausedAudioSourceList.Clear();
        }
    }
    #endregion

    #region BGM Methods
    /// <summary>
    /// "Credits" skips the track-style suffix and always plays the plain track at the original
    /// volume. Every other name goes through HandleBGMTrack.
    /// </summary>
    public static void PlayBGM(string givenTrackName)
    {
        if (givenTrackName == "Credits")
        {
            instance.StartCoroutine(BGMTransition(givenTrackName, bgmOriginalVol));
            return;
        }
        HandleBGMTrack(givenTrackName);
    }

    /// <summary>
    /// Unlike PlayBGM("Credits"), this applies the chosen style's suffix and volume.
    /// </summary>
    public static void PlayEpilogueBGM()
    {
        HandleBGMTrack("Credits");
    }

    /// <summary>
    /// Appends the suffix for the chosen style, so "Hub" with Jazz becomes "Hub_Jazz" at 0.9. An
    /// empty name yields a suffix-only name, or an empty one for Original, which is not in bgmSet,
    /// so the current music fades out. With None, nothing happens.
    /// </summary>
    private static void HandleBGMTrack(string givenTrackName)
    {
        switch (bgmTrack)
        {
            case BGMTrackType.Original:
                instance.StartCoroutine(BGMTransition(givenTrackName + oriPostStr, bgmOriginalVol));
                break;
            case BGMTrackType.Jazz:
                instance.StartCoroutine(BGMTransition(givenTrackName + jazzPostStr, bgmJazzVol));
                break;
            case BGMTrackType.Piano:
                instance.StartCoroutine(BGMTransition(givenTrackName + pianoPostStr, bgmPianoVol));
                break;
        }
    }

    /// <summary>
    /// Reads as true when there is no current track or it is not playing, so a stopped track also
    /// counts as paused. Setting it does nothing when there is no current track.
    /// </summary>
    public static bool BGMPaused
    {
        get
        {
            return currentBGM == null || currentBGM.isPlaying == false;
        }
        set
        {
            if (currentBGM == null)
            {
                return;
            }

            if (value)
            {
                currentBGM.Pause();
            }
            else
            {
                currentBGM.UnPause();
            }
        }
    }

    /// <summary>
    /// Only one transition runs at a time. A waiting call sets bgmTransInProgress before its next
    /// yield, so other waiters resuming later see it set and keep waiting.
    /// </summary>
    static IEnumerator BGMTransition(string givenTrackName, float givenVol = bgmVolumeTransMultiplier)
    {
        if (muteAudio)
        {
            yield break;
        }
        while (BGMTransitionInProgress)
        {
            yield return null;
        }

        bgmTransInProgress = true;

        // Unpauses first so the isPlaying checks below see the real state; otherwise a paused copy
        // of the same track would not be matched and would be replaced without a fade.
        if (BGMPaused)
        {
            BGMPaused = false;
        }

        //check if the source has exactly the given clip
        if (currentBGM != null && currentBGM.isPlaying && currentBGM.clip != null && currentBGM.clip.name == givenTrackName)
        {
            // The requested track is already playing, so it keeps running uninterrupted. The match
            // compares the clip asset's name with the track name.
            bgmTransInProgress = false;
            yield break;
        }

        // Unknown track: fade out whatever is playing. tempMulti works out to the starting volume,
        // so the fade lasts about one second; for example, 0.9 drops by 0.9 per second.
        if (!bgmSet.Contains(givenTrackName))
        {
            if (currentBGM != null)
            {
                float tempMulti = currentBGM.volume / bgmVolumeTransMultiplier * bgmVolumeTransMultiplier;
                while (currentBGM.volume > 0f)
                {
                    currentBGM.volume -= Time.deltaTime * tempMulti;
                    yield return null;
                }
                currentBGM.volume = 0f;
                currentBGM.Stop();
            }
            bgmTransInProgress = false;
            yield break;
        }

        // Starts the asynchronous load; the loop below waits until ChaosBundle reports it
        // finished.
        ChaosBundle.LoadBGM(givenTrackName);

        while (ChaosBundle.bgmLoadInProgress)
        {
            yield return null;
        }

        // Example: on the first switch mainBgmAudio is false, so index 0 is current and index 1
        // receives the new clip. After the flip, the next call uses index 1 as current and index 0
        // as next.
        currentBGM = bgmSourceArr[mainBgmAudio ? 1 : 0];
        nextBGM = bgmSourceArr[mainBgmAudio ? 0 : 1];
        // For example, "Hub_Jazz" resolves to Assets/Sounds/BGM/Hub_Jazz.ogg.
        nextBGM.clip = ChaosBundle.GetBGM(bgmPathStr + givenTrackName + bgmFormat);

        // With nothing audible to fade from, the new track starts straight at its target volume.
        // The roles flip only if a clip was actually found.
        if (currentBGM == null || !currentBGM.isPlaying)
        {
            currentBGM = nextBGM;
            if (currentBGM.clip != null)
            {                
                currentBGM.volume = givenVol;
                currentBGM.Play();
                mainBgmAudio = !mainBgmAudio;
            }
            bgmTransInProgress = false;
            yield break;
        }

        nextBGM.volume = 0f;
        nextBGM.Play();
        //transition the BGM between 
        float tempCurMulti = currentBGM.volume / bgmVolumeTransMultiplier * bgmVolumeTransMultiplier;
        // Both rates reduce to the starting and target volumes per second, so each fade takes
        // about one second. Example: fading 0.25 out and 0.9 in at 60 fps moves them by about
        // 0.004 and 0.015 per frame.
        float tempNextMulti = givenVol / bgmVolumeTransMultiplier * bgmVolumeTransMultiplier;
        bool tempCheck = true;
        // The loop continues while either fade is unfinished. Overshoot from the last step is
        // snapped to the exact volumes afterwards.
        while (tempCheck)
        {
            tempCheck = false;
            if (currentBGM.volume > 0f)
            {
                currentBGM.volume -= Time.deltaTime * tempCurMulti;
                tempCheck = true;
            }

            if (nextBGM.volume < givenVol)
            {
                nextBGM.volume += Time.deltaTime * tempNextMulti;
                tempCheck = true;
            }
            yield return null;
        }

        nextBGM.volume = givenVol;
        currentBGM.volume = 0f;
        currentBGM.Stop();
        currentBGM = nextBGM;
        bgmTransInProgress = false;
        mainBgmAudio = !mainBgmAudio;
        yield break;
    }
    #endregion

    #region Initialization Methods
    /// <summary>
    /// The dictionary is static and built only once, so later instances reuse it. Each path takes
    /// the first matching group, and a path with no match throws on the empty result.
    /// </summary>
    private void InitializeMixerGroups()
    {
        if (mixerGroupDict != null)
        {
            return;
        }

        mixerGroupDict = new Dictionary<string, AudioMixerGroup>();
        mixerGroupDict[gameMixerGroup] = masterMixer.FindMatchingGroups(gameMixerGroup)[0];
        mixerGroupDict[uiMixerGroup] = masterMixer.FindMatchingGroups(uiMixerGroup)[0];
        mixerGroupDict[bgmMixerGroup] = masterMixer.FindMatchingGroups(bgmMixerGroup)[0];
    }

    /// <summary>
    /// Order matters: mixer groups must exist before sources are given a group. The table must be
    /// built before the global modifier scales it, and bgmGameObject must exist before
    /// InitBGMSettings adds sources to it.
    /// </summary>
    void Initialize()
    {
        //set the audio mixer to the default state
        InitializeMixerGroups();
        // Moves the mixer to its "Default" snapshot immediately.
        masterMixer.FindSnapshot("Default").TransitionTo(0f);

        audioSources = new AudioSource[audioSourceCount];
        audioWithDistVars = new AudioWithDistVar[audioSourceCount];
        availableAudioSources = new bool[audioSourceCount];
        for (int i = 0; i < audioSourceCount; i++)
        {
            availableAudioSources[i] = true;
        }
        currentAudioSourceIndex = 0;
        soundClipDict = new Dictionary<string, SoundClip>();
        soundPlayedTime = new Dictionary<string, float>();
        for (int i = 0; i < audioSourceCount; i++)
        {
            // Pool sources start on the UI group, but PlayAudio sets each clip's own group on
            // every play.
            audioSources[i] = gameObject.AddComponent<AudioSource>();
            audioSources[i].outputAudioMixerGroup = mixerGroupDict[uiMixerGroup];
        }

        LoadSoundClipDict();
        // The table was just rebuilt from fresh entries, so the modifier is applied exactly once
        // per Initialize.
        foreach (SoundClip curClip in soundClipDict.Values)
        {
            curClip.volume *= globalClipVolumeModifier;
        }

        //BGM setup
        if (bgmGameObject != null)
        {
            // bgmGameObject is static, so a previous manager's BGM object is destroyed before a
            // new one is made.
            Destroy(bgmGameObject);
        }
        bgmGameObject = new GameObject("BgmPlayer");
        bgmGameObject.transform.SetParent(this.transform);
        // Adds the two BGM sources only if none exist yet.
        InitBGMSettings();

        // Replaces the static list, dropping anything recorded before this instance initialised.
        pausedAudioSourceList = new List<AudioSource>();
    }

    /// <summary>
    /// Builds the asset path from the current folder prefix. Example: with the Allies folder,
    /// "Artisan0" becomes Assets/Sounds/Allies/Artisan0.wav at volume 0.25 on the game mixer group.
    /// Registering an existing name replaces its entry.
    /// </summary>
    void AddClipToDict(string newName, float newVolume = bgmVolumeTransMultiplier, 
        string newMixerGroup = gameMixerGroup)
    {
        soundClipDict[newName] = new SoundClip(
            newName, currentResourcePath + newName + baseFormat, newVolume, newMixerGroup);
    }

    /// <summary>
    /// Rereads the saved track style on every call. The two looping sources are created once, at
    /// volume 0.125 on the BGM mixer group. This needs bgmGameObject and mixerGroupDict already
    /// set.
    /// </summary>
    public static void InitBGMSettings()
    {
        bgmTrack = (BGMTrackType)GameDataManager.gameVars.GetIntValue(GameVarsKey.BgmTrack);
        if (bgmSourceArr == null)
        {
            bgmSourceArr = new AudioSource[2];
            bgmSourceArr[0] = bgmGameObject.AddComponent<AudioSource>();
            bgmSourceArr[0].volume = bgmVolumeTransMultiplier / 2f;
            bgmSourceArr[0].outputAudioMixerGroup = mixerGroupDict[bgmMixerGroup];
            bgmSourceArr[0].loop = true;
            bgmSourceArr[1] = bgmGameObject.AddComponent<AudioSource>();
            bgmSourceArr[1].volume = bgmVolumeTransMultiplier / 2f;
            bgmSourceArr[1].outputAudioMixerGroup = mixerGroupDict[bgmMixerGroup];
            bgmSourceArr[1].loop = true;
        }
    }

    /// <summary>
    /// Each folder block sets currentResourcePath before its entries, and entries keep using the
    /// last prefix set. Names with no volume get 0.25, and only the UI block routes through the UI
    /// mixer group.
    /// </summary>
    void LoadSoundClipDict()
    {
        soundClipDict.Clear();

        currentResourcePath = baseResourcePath + "Allies/";
        AddClipToDict("Artisan0");
        AddClipToDict("Artisan1");
        AddClipToDict("Banker0");
        AddClipToDict("Banker1");
        AddClipToDict("BossRush0", 0.35f);
        AddClipToDict("Collector0");
        AddClipToDict("Collector1");
        AddClipToDict("CursedMerchant0");
        AddClipToDict("Doctor0");
        AddClipToDict("Doctor1");
        AddClipToDict("Doctor2");
        AddClipToDict("Jeweler0", 0.3f);
        AddClipToDict("Looper0", 0.3f);
        AddClipToDict("Looper1", 0.3f);
        AddClipToDict("OldWizard0", 0.4f);
        AddClipToDict("OldWizard1", 0.4f);
        AddClipToDict("Shuffler0", 0.3f);
        AddClipToDict("Tailor0");
        AddClipToDict("Virtuoso0");

        currentResourcePath = baseResourcePath + "Bosses/";
        // Registers EarthBossFlex0–3 and EarthBossHurt0–3, all at the default volume.
        for (int i = 0; i < 4; i++)
        {
            AddClipToDict("EarthBossFlex" + i.ToString());
            AddClipToDict("EarthBossHurt" + i.ToString());
        }
        AddClipToDict("EarthBossGrunt", 0.1f);
        AddClipToDict("EarthBossHmph", 0.18f);
        AddClipToDict("FinalBossHurt0", 0.5f);
        AddClipToDict("FinalBossHurt1", 0.5f);
        AddClipToDict("FinalBossHurt2", 0.5f);
        AddClipToDict("FinalBossHurt3", 0.5f);
        AddClipToDict("FireBossHurt0", 0.5f);
        AddClipToDict("FireBossHurt1", 0.5f);
        AddClipToDict("FireBossHurt2", 0.5f);
        AddClipToDict("FireBossFlex0");
        AddClipToDict("FireBossFlex1");
        AddClipToDict("IceBossHurt0");
        AddClipToDict("IceBossHurt1");
        AddClipToDict("IceBossLaugh");
        AddClipToDict("IceBossLaughAlt", 0.18f);
        AddClipToDict("AirBossLaugh");
        AddClipToDict("AirBossHurt0", 0.35f);
        AddClipToDict("AirBossHurt1", 0.35f);
        AddClipToDict("LightningBossHurt0", 0.4f);
        AddClipToDict("LightningBossHurt1", 0.4f);
        AddClipToDict("LightningBossHurt2", 0.4f);
        AddClipToDict("LightningBossHurt3", 0.4f);

        currentResourcePath = baseResourcePath + "Cards/";
        AddClipToDict("CardSelect", 0.9f);
        AddClipToDict("CardShuffle", 0.9f);
        AddClipToDict("CardSpawn", 0.18f);

        currentResourcePath = baseResourcePath + "Enemies/Attacks/";
        AddClipToDict("ArcherArrow");
        AddClipToDict("ArcherAttackRelease");
        AddClipToDict("ArcherAttackWindup");
        AddClipToDict("FireArrowStart");
        AddClipToDict("FrostArcherIceArrow");
        AddClipToDict("FrostArcherIceArrowShower");
        AddClipToDict("GhoulAttack");
        AddClipToDict("KnightAttack");
        AddClipToDict("LancerAttackWindup", 0.3f);
        AddClipToDict("MageFireballForm");
        AddClipToDict("MageFireballRelease");
        AddClipToDict("RogueAttack");
        AddClipToDict("RogueStealth");

        currentResourcePath = baseResourcePath + "Enemies/Blob/";
        AddClipToDict("BlobAttack");
        AddClipToDict("BlobCharge");
        AddClipToDict("BlobDead");
        AddClipToDict("BlobHurt", 0.3f);
        AddClipToDict("BlobSpin", 0.1f);

        currentResourcePath = baseResourcePath + "Enemies/Coffin/";
        AddClipToDict("CoffinJump");
        AddClipToDict("CoffinLand");

        currentResourcePath = baseResourcePath + "Enemies/General/";
        AddClipToDict("EnemyCast", 0.1f);
        AddClipToDict("EnemyCastLong", 0.1f);
        // The plain "EnemyDead" entry is separate from the numbered EnemyDead0–6 below, which use
        // the default volume.
        AddClipToDict("EnemyDead", 0.5f);
        for (int i = 0; i < 7; i++)
        {
            AddClipToDict("EnemyDead" + i);
        }
        for (int i = 0; i < 5; i++)
        {
            AddClipToDict("EnemyHurt" + i);
        }

        currentResourcePath = baseResourcePath + "Enemies/MovingStatue/";
        AddClipToDict("MovingStatueDead", 0.55f);
        AddClipToDict("MovingStatueRoar", 0.35f);

        currentResourcePath = baseResourcePath + "Enemies/Other/";
        AddClipToDict("BounceEarth");
        AddClipToDict("GhoulGrowl");
        AddClipToDict("Squeak0");
        AddClipToDict("Squeak1");
        AddClipToDict("TurretSpawn");
        AddClipToDict("TurretAttack");
        AddClipToDict("TurretDead");
        
        // No prefix change precedes these, so they are still loaded from Enemies/Other/.
        AddClipToDict("LaserOrbWindup", 0.15f);
        AddClipToDict("LaserOrbShoot", 0.2f);
        AddClipToDict("MimicAttack");
        AddClipToDict("MimicDead");
        AddClipToDict("MimicHurt");
        AddClipToDict("RushChargeUp", 0.2f);
        AddClipToDict("AirWindup", 0.2f);

        currentResourcePath = baseResourcePath + "Environment/";
        AddClipToDict("BookClose", 0.14f);
        AddClipToDict("CeramicBreak");
        AddClipToDict("DoorClose", 0.3f);
        AddClipToDict("DoorOpen", 0.3f);
        AddClipToDict("ExitPortal", 0.75f);
        AddClipToDict("FloorSpike", 0.3f);
        AddClipToDict("GrassCut", 0.9f);
        for (int i = 0; i < 4; i++)
        {
            AddClipToDict("PaperFlap" + i);
        }
        AddClipToDict("Portal", 0.18f);
        AddClipToDict("Switch", 0.35f);
        AddClipToDict("WoodBreak");
        AddClipToDict("WoodCreak", 0.3f);
        AddClipToDict("WoodCreakShort", 0.1f);

        currentResourcePath = baseResourcePath + "Footsteps/";
        AddClipToDict("DullFootstep", 0.1f);
        AddClipToDict("HeavyFootstep", 0.32f);
        AddClipToDict("LightFootstep", 0.4f);
        AddClipToDict("MediumFootstep", 0.4f);
        AddClipToDict("MetalFootstep");
        AddClipToDict("PlayerFootstep", 0.125f);
        AddClipToDict("PlayerFootstepAlt", 0.125f);
        AddClipToDict("RunSpeed");

        currentResourcePath = baseResourcePath + "Generics/";
        AddClipToDict("AquaSplash", 0.2f);
        AddClipToDict("BubblePop");
        AddClipToDict("BubblePopAlt");
        AddClipToDict("BuyCursedRelic");
        AddClipToDict("BuyEmpoweredArcana");
        AddClipToDict("ChaosFormFlutter");
        AddClipToDict("ChaosFormLong");
        AddClipToDict("ChaosFormShort");
        AddClipToDict("CrowdCheer", 0.1f);
        AddClipToDict("CrowdMurmur", 0.025f);
        AddClipToDict("DropItem");
        AddClipToDict("DropSpell");
        AddClipToDict("DrumEcho", 0.6f);
        AddClipToDict("EarthExplosion");
        AddClipToDict("EarthExplosionShort");
        AddClipToDict("EarthLoop");
        // bgmVolumeTransMultiplier is 0.25, the same as the default volume.
        AddClipToDict("Fall", bgmVolumeTransMultiplier);
        AddClipToDict("FireChargeup");
        AddClipToDict("FireSpinLoop");
        AddClipToDict("IceBreak");
        AddClipToDict("IceChime");
        AddClipToDict("IceExplode");
        AddClipToDict("IceForm");
        AddClipToDict("IceForm2");
        AddClipToDict("IceFormQuick");
        AddClipToDict("IceSolidify", 0.35f);
        AddClipToDict("MetalHit", 0.4f);
        AddClipToDict("MetalBreak", 0.35f);
        AddClipToDict("MetalClang");
        AddClipToDict("MetalDullThud", 0.8f);
        AddClipToDict("PopClear", 1.0f);
        AddClipToDict("Resurrect", 0.5f);
        AddClipToDict("RockExplode");
        AddClipToDict("RockForm");
        AddClipToDict("RockFormShort");
        AddClipToDict("SlowEffect", 0.125f);
        AddClipToDict("StandardChargeup");
        AddClipToDict("StandardHeavySwing");
        AddClipToDict("StandardJump");
        AddClipToDict("StandardSlam");
        AddClipToDict("StandardSpin");
        AddClipToDict("StandardSpinSingle");
        AddClipToDict("StandardThrow");
        AddClipToDict("StaticCrackle");
        AddClipToDict("Stretch", 0.35f);
        AddClipToDict("StunEffect");
        AddClipToDict("StunRecover");
        AddClipToDict("Teleport", 0.1f);
        AddClipToDict("WaterExplode");
        AddClipToDict("WaterLoop");
        AddClipToDict("Woosh", 0.9f);

        currentResourcePath = baseResourcePath + "Impacts/";
        AddClipToDict("ImpactAir", 0.22f);
        AddClipToDict("ImpactChaos");
        AddClipToDict("ImpactEarth");
        AddClipToDict("ImpactEarthAlt");
        AddClipToDict("ImpactEvade");
        AddClipToDict("ImpactFire");
        AddClipToDict("ImpactGuard");
        AddClipToDict("ImpactIce");
        AddClipToDict("ImpactLightning");
        AddClipToDict("ImpactNegate");
        AddClipToDict("ImpactPhysicalHeavy");
        AddClipToDict("ImpactPhysicalLight");
        AddClipToDict("ImpactPoison");
        AddClipToDict("ImpactReflect", 1.0f);
        AddClipToDict("ImpactShield");
        AddClipToDict("ImpactWater");

        currentResourcePath = baseResourcePath + "Items/";
        AddClipToDict("Coin", 0.12f);
        AddClipToDict("CoinDebt", 0.12f);
        AddClipToDict("Gem", 0.12f);
        AddClipToDict("GemSpawn");
        AddClipToDict("GoldSpawn", 0.35f);
        AddClipToDict("Heal", 0.15f);
        AddClipToDict("HealRegen");
        AddClipToDict("HealSpawn", 0.35f);
        AddClipToDict("MagicianDove");
        AddClipToDict("MagicianSparkle");
        AddClipToDict("Powerup", 0.1f);
        AddClipToDict("TreasureFare", 0.15f);

        currentResourcePath = baseResourcePath + "Other/";
        AddClipToDict("Broom", 0.2f);
        AddClipToDict("BroomAlt", 0.2f);
        AddClipToDict("ChaosLightningCrackle", 0.4f);
        AddClipToDict("Chime");
        AddClipToDict("ColdWind");
        AddClipToDict("CrestSpinUp", 0.5f);
        AddClipToDict("DisplayGlassShatter", 0.6f);
        AddClipToDict("Drill", 0.4f);
        AddClipToDict("DrillLoop", 0.15f);
        AddClipToDict("DrillShort");
        AddClipToDict("EarthChargeUp", 0.2f);
        AddClipToDict("EarthCrumble", 0.22f);
        AddClipToDict("EarthRumble", 0.22f);
        AddClipToDict("ElectricSwoop");
        AddClipToDict("EnemyFireballImpact", 0.2f);
        AddClipToDict("Explosion2", 0.15f);
        AddClipToDict("ExplosionPop", 0.15f);
        AddClipToDict("ExplosionShort", 0.15f);
        AddClipToDict("FallRecover");
        AddClipToDict("Fizzle", 0.15f);
        AddClipToDict("FlameLight", 0.1f);
        AddClipToDict("FloorVictory", 0.6f);
        AddClipToDict("Frozen", 0.2f);
        AddClipToDict("GasEscape", 0.03f);
        AddClipToDict("HeavySwing", 0.1f);
        AddClipToDict("PartyHorn", 0.3f);
        AddClipToDict("PoisonEffect");
        AddClipToDict("PortalShine", 0.4f);
        AddClipToDict("PopSnap", 0.2f);
        AddClipToDict("QuickSwing");
        AddClipToDict("ReflectShieldBreak", 0.5f);
        AddClipToDict("ReflectShieldComplete", 0.5f);
        AddClipToDict("ReflectShieldForm", 0.5f);
        AddClipToDict("RockPunchImpact", 0.12f);
        AddClipToDict("RoomLock", 0.5f);
        // Volumes above 1, such as 1.25 here, are clamped to 1 by SoundClip.
        AddClipToDict("RoomVictory", 1.25f);
        AddClipToDict("RoomVictoryUnlock", 0.5f);
        AddClipToDict("Rumble", 0.35f);
        AddClipToDict("Shatter", 0.15f);
        AddClipToDict("SlashIntro", 0.3f);
        AddClipToDict("Spin", 0.4f);
        AddClipToDict("StageVictory", 0.4f);
        AddClipToDict("StandardChestOpen");
        AddClipToDict("StandardChestSpawn");
        AddClipToDict("SwordDraw", 0.3f);
        AddClipToDict("Thud");
        AddClipToDict("WhipSwing", 0.3f);
        AddClipToDict("WindAmbience", 0.05f);
        AddClipToDict("WindHowl", 0.12f);
        AddClipToDict("WindHowlShort", 0.1f);

        currentResourcePath = baseResourcePath + "Player/";
        AddClipToDict("PlayerDead", 0.35f);
        AddClipToDict("PlayerOverdrive");
        AddClipToDict("PlayerOverdriveActivate");
        AddClipToDict("PlayerOverdriveExpire");

        currentResourcePath = baseResourcePath + "Spells/";
        AddClipToDict("AirJet");
        AddClipToDict("AquaBeamLoop");
        AddClipToDict("AquaBeamStart");
        AddClipToDict("AquaPrisonImpact");
        AddClipToDict("AquaPrisonLoop");
        AddClipToDict("AquaVortex", 0.35f);
        AddClipToDict("AquaWhoosh");
        AddClipToDict("AxeWhirl", 0.3f);
        AddClipToDict("BallLightningEnd");
        AddClipToDict("BallLightningShort");
        AddClipToDict("BallLightningLoop", 0.15f);
        AddClipToDict("BlazingBlitzEnd", 0.375f);
        AddClipToDict("Blizzard");
        AddClipToDict("BlizzardLoop");
        AddClipToDict("BlizzardShort");
        AddClipToDict("BoltClaymore");
        AddClipToDict("BoltRailBasic", 0.2f);
        AddClipToDict("BoulderShield");
        AddClipToDict("ChaosBall");
        AddClipToDict("ChaosBarrier", 0.35f);
        AddClipToDict("ChaosBeamLoop");
        AddClipToDict("ChaosBeamStart", 0.35f);
        AddClipToDict("ChaosClose");
        AddClipToDict("ChaosDash", 0.2f);
        AddClipToDict("ChaosFade", 0.3f);
        AddClipToDict("ChaosOpen");
        AddClipToDict("ChaosPillar", 0.35f);
        AddClipToDict("ChaosPop");
        AddClipToDict("ChaosShot", 0.1f);
        AddClipToDict("ChaosStormEnd", 0.35f);
        AddClipToDict("ChaosStormLoop", 0.35f);
        AddClipToDict("ChaosStormStart", 0.35f);
        AddClipToDict("ChaosSummon");
        AddClipToDict("ChaosSword", 0.5f);
        AddClipToDict("ChaosWarble", 0.1f);
        AddClipToDict("ChaosWarp", 0.125f);
        AddClipToDict("ChargedArrowShoot", 0.15f);
        AddClipToDict("Charm");
        AddClipToDict("CharmShort");
        AddClipToDict("ChessPiece");
        AddClipToDict("ChurningEarth");
        AddClipToDict("CombustionWave");
        AddClipToDict("CombustionWaveEnd", 0.35f);
        AddClipToDict("DelugeBomb", 0.35f);
        AddClipToDict("DragonStomp");
        AddClipToDict("EarthDust", 0.35f);
        AddClipToDict("EarthPebble", 0.4f);
        AddClipToDict("EarthPebbleShort", 0.1f);
        AddClipToDict("ElectricField");
        AddClipToDict("FireArcEnd");
        AddClipToDict("FireArcStart");
        AddClipToDict("FireballCast");
        AddClipToDict("FireBlast");
        AddClipToDict("FireBlastODEnd");
        AddClipToDict("FireBlastODLoop");
        AddClipToDict("FireBlastODStart");
        AddClipToDict("FireWallLoop", 0.1f);
        AddClipToDict("FireWallStart", 0.2f);
        AddClipToDict("FlameCast", 0.35f);
        AddClipToDict("FlameSlam", 0.5f);
        AddClipToDict("FlameSpinUp", 0.4f);
        AddClipToDict("FlameStrikeBasic");
        AddClipToDict("FlameTrapIdle", 0.08f);
        AddClipToDict("FrostBlast");
        AddClipToDict("FrostSwing", 0.3f);
        AddClipToDict("GaleBoomerang");
        AddClipToDict("GroundSlam", 0.35f);
        AddClipToDict("HomingMissile");
        AddClipToDict("IceBeam");
        AddClipToDict("IceBlast", 0.12f);
        AddClipToDict("IceDaggerBasic");
        AddClipToDict("IceDash");
        AddClipToDict("IceField", 0.3f);
        AddClipToDict("IceSeeker", 0.08f);
        AddClipToDict("IceShake", 0.18f);
        AddClipToDict("IceShakeLong", 0.18f);
        AddClipToDict("IceSwordSwing");
        AddClipToDict("IceTrapArm");
        AddClipToDict("IgnitionOrbForm");
        AddClipToDict("IgnitionOrbLoop", 0.15f);
        AddClipToDict("IonSpike");
        AddClipToDict("LightningBurst");
        AddClipToDict("LightningPinball", 0.2f);
        AddClipToDict("LightningStrike", 0.18f);
        AddClipToDict("MetalSlash");
        AddClipToDict("MeteorExplosion");
        AddClipToDict("MeteorLoop");
        AddClipToDict("MortalCoil");
        AddClipToDict("RockThrowBasic");
        AddClipToDict("RockThrowShort");
        AddClipToDict("ShatterStone", 0.35f);
        AddClipToDict("ShockDart", 0.35f);
        AddClipToDict("Shockwave", 0.2f);
        AddClipToDict("SparkLoopShort", 0.06f);
        AddClipToDict("StandardDash");
        AddClipToDict("SummonRock");
        AddClipToDict("SummonShark", 0.35f);
        AddClipToDict("SummonSharkExplosion");
        AddClipToDict("SummonSnowman");
        AddClipToDict("SwordStorm", 0.0625f);
        AddClipToDict("TeleStrike");
        AddClipToDict("ThrowBoulder");
        AddClipToDict("ThunderBounce", 0.15f);
        AddClipToDict("ThunderClap", 0.45f);
        AddClipToDict("ThunderKnock", 0.45f);
        AddClipToDict("TornadoEnd", 0.35f);
        AddClipToDict("TornadoLoop");
        AddClipToDict("TornadoStart");
        AddClipToDict("VacuumExplosion", 0.6f);
        AddClipToDict("VacuumExplosionForm", 0.6f);
        AddClipToDict("VacuumShot", 0.3f);
        AddClipToDict("VineSwing", 0.15f);
        AddClipToDict("VineWaveEnd");
        AddClipToDict("VineWaveLoop");
        AddClipToDict("VineWhip");
        AddClipToDict("WaterArcBasic");
        AddClipToDict("WaterBlast");
        AddClipToDict("WindArrowEnd");
        AddClipToDict("WindArrowStart");
        AddClipToDict("WindBlastDeep", 0.2f);
        AddClipToDict("WindBlastSharp", 0.15f);
        AddClipToDict("WindBuildup", 0.2f);
        AddClipToDict("WindChirp", 0.2f);
        AddClipToDict("WindCircle", 0.18f);
        AddClipToDict("WindSlashBasic");
        AddClipToDict("WindSnap", 0.15f);
        AddClipToDict("WindThump");
        AddClipToDict("WindVortexLoop", 0.15f);
        AddClipToDict("WindWindup", 0.2f);

        // Only the entries from here on route through the UI mixer group.
        currentResourcePath = baseResourcePath + "UI/";
        AddClipToDict("Correct", 0.5f, uiMixerGroup);
        AddClipToDict("Dialog", 0.5f, uiMixerGroup);
        AddClipToDict("Equip", 0.12f, uiMixerGroup);
        AddClipToDict("FullHealth", bgmVolumeTransMultiplier, uiMixerGroup);
        AddClipToDict("FullShield", bgmVolumeTransMultiplier, uiMixerGroup);
        AddClipToDict("HealthLow", bgmVolumeTransMultiplier, uiMixerGroup);
        AddClipToDict("ItemActivate", 0.4f, uiMixerGroup);
        AddClipToDict("ItemDeactivate", 0.4f, uiMixerGroup);
        AddClipToDict("ItemReady", 0.4f, uiMixerGroup);
        AddClipToDict("LightBeamWindup", 0.6f, uiMixerGroup);
        AddClipToDict("LightFillScreen", 0.6f, uiMixerGroup);
        AddClipToDict("LostArcana", 0.75f, uiMixerGroup);
        AddClipToDict("LostRelic", 0.5f, uiMixerGroup);
        AddClipToDict("MenuBuy", 0.18f, uiMixerGroup);
        AddClipToDict("MenuClose", bgmVolumeTransMultiplier, uiMixerGroup);
        AddClipToDict("MenuError", bgmVolumeTransMultiplier, uiMixerGroup);
        AddClipToDict("MenuMove", 0.15f, uiMixerGroup);
        AddClipToDict("MenuOpen", bgmVolumeTransMultiplier, uiMixerGroup);
        AddClipToDict("MetalBell", 0.1f, uiMixerGroup);
        AddClipToDict("RelicChestOpen", 1.25f, uiMixerGroup);
        AddClipToDict("RelicChestOpenFull", 1.25f, uiMixerGroup);
        AddClipToDict("UnlockNotifierIntro", 0.55f, uiMixerGroup);
        AddClipToDict("UnlockNotifierOutro", 0.6f, uiMixerGroup);
        AddClipToDict("WoodPickUp", 1.25f, uiMixerGroup);
        AddClipToDict("CameraShutter", 1f, uiMixerGroup);
    }
    #endregion

    #region External Loading
    /// <summary>
    /// Loads the names in externalSFXList as WAV files from the Sounds folder beside the
    /// application data.
    /// </summary>
    public void LoadFromExternalFolder()
    {
        StartCoroutine(LoadAllExternalSoundFiles());
    }

    void LoadExternal(string givenName)
    {
        StartCoroutine(LoadExternalSoundFile(givenName));
    }

    IEnumerator LoadAllExternalSoundFiles()
    {
        // This also changes the prefix that later AddClipToDict calls use.
        currentResourcePath = "file://" + Application.dataPath + "/Sounds/";
        Debug.LogError("STARTING: Current sound directory: " + currentResourcePath);
        int externalCount = externalSFXList.Count;
        int counter = 0;
        while (counter < externalCount)
        {
            // Yielding on each nested coroutine loads the files one at a time; the extra frame
            // wait comes between files.
            yield return StartCoroutine(LoadExternalSoundFile(externalSFXList[counter]));
            counter++;
            yield return null;
        }

        // Waits until no clip is still decoding before logging completion. Both progress messages
        // go through Debug.LogError.
        while (externalClipLoadCount > 0)
        {
            yield return null;
        }

        yield return null;
        Debug.LogError("FINISHED loading sound files");
        yield break;
    }

    List<string> externalSFXList = new List<string>();
    int externalClipLoadCount = 0;
    AudioClip externalClip;
    /// <summary>
    /// A failed download, clip creation or decode is skipped without logging. On success, the name
    /// is registered with default volume and game mixer group, and its clip is replaced by the
    /// decoded one.
    /// </summary>
    IEnumerator LoadExternalSoundFile(string givenName)
    {
        WWW loader = new WWW(currentResourcePath + givenName + ".wav");
        yield return loader;
        if (loader.error != null)
        {
            loader.Dispose();
            yield break;
        }

        externalClip = loader.GetAudioClip(false, false, AudioType.WAV);
        externalClip.LoadAudioData();
        externalClip.name = givenName;

        if (externalClip == null || externalClip.loadState.Equals(AudioDataLoadState.Failed))
        {
            loader.Dispose();
            yield break;
        }
        // Counts decodes in progress so LoadAllExternalSoundFiles can wait for all of them.
        externalClipLoadCount++;
        while (externalClip.loadState == AudioDataLoadState.Loading)
        {
            yield return null;
        }
        externalClipLoadCount--;
        if (externalClip.loadState == AudioDataLoadState.Unloaded)
        {
            loader.Dispose();
            yield break;
        }

        // The new entry's constructor first looks the path up through ChaosBundle and may log a
        // missing file before its clip is replaced below.
        AddClipToDict(givenName);
        soundClipDict[givenName].audioClip = externalClip;

        loader.Dispose();
        yield break;
    }
    #endregion

    #region Automation Methods
    /// <summary>
    /// Scene names containing "Boss" pass an empty name, which fades the music out unless the style
    /// is None. "PvP" reuses the Hub music. Any other scene plays the track named after
    /// Application.loadedLevelName.
    /// </summary>
    public void AutoPlayBGM(Scene scene, LoadSceneMode loadSceneMode)
    {
        string sceneName = scene.name;
        if (sceneName.Contains("Boss"))
        {
            PlayBGM(string.Empty);
        }
        else if (sceneName == "PvP")
        {
            PlayBGM("Hub");
        }
        else
        {
            PlayBGM(Application.loadedLevelName);
        }
    }
    #endregion

    /// <summary>
    /// The sceneLoaded handler is static and shared, so only the live instance removes it.
    /// </summary>
    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= this.AutoPlayBGM;
        if (instance == this)
        {
            SceneManager.sceneLoaded -= ResetAllAudioSources;
        }
    }

    #region UI Audio Overrides
    /// <summary>
    /// Menu, confirm and error sounds ignore the 0.05-second replay limit, so rapid presses each
    /// play.
    /// </summary>
    public static void PlayMenuAudio(bool open)
    {
        if (open)
        {
            SoundManager.PlayAudio("MenuOpen", 1f, true);
        }
        else
        {
            SoundManager.PlayAudio("MenuClose", 1f, true);
        }
    }

    public static void PlayConfirmAudio()
    {
        SoundManager.PlayAudio("Equip", 1f, true);
    }

    public static void PlayErrorAudio()
    {
        SoundManager.PlayAudio("MenuError", 1f, true);
    }

    public static void PlayCancelAudio()
    {
    }
    #endregion
}
