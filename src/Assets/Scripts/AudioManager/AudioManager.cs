/*
 * Plays sound effects and looping background music through one persistent AudioManager that
 * borrows AudioSource components from an AudioSourcePool on its own GameObject. Each clip's
 * volume, loop, music-stop and sting flags come from a clip-keyed configuration table. That table
 * is built lazily from the inspector array and grows at runtime for unknown clips. Sound effects
 * get integer ids and are capped per clip name and rate limited. A once-per-second recycle pass
 * returns finished effects and faded-out music to the pool. Music runs in a primary and a
 * secondary slot that fade in, fade out and crossfade through coroutines, and it is ducked while
 * any sting plays.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using QuameVio.BubbleShooter;


/// <summary>
/// Per-clip playback settings. loop repeats the clip, and stopBgm fades out current music when the
/// clip starts as an effect. isSting ducks music while the clip plays. volume is multiplied by the
/// player's sfx or bgm level.
/// </summary>
[System.Serializable]
public class AudioClipConfiguration {
    public bool loop = false;
    public bool stopBgm = false;
    public bool isSting = false;
    public float volume = 1.0f;
}

/// <summary>
/// Inspector entry tying one clip to its settings; note is editor text and is not read by the code.
/// </summary>
[System.Serializable]
public class AudioConfigPair {
    public string note; // Describe what we are clarifying with this
    public AudioClip audioClip;
    public AudioClipConfiguration config;
}

public class AudioManager : MonoBehaviour {
    /// <summary>
    /// Set by Awake or by the instance getter; a later AudioManager that finds it set destroys its
    /// own GameObject.
    /// </summary>
    private static AudioManager s_instance;

    /// <summary>
    /// Read once into the lookup table below, so editing it after the first lookup has no effect.
    /// </summary>
    [UnityEngine.SerializeField]
    private AudioConfigPair[] configurations;

    /// <summary>
    /// Default cap on simultaneous copies of one clip name, used when the name is not in
    /// CUSTOM_SFX_LIST.
    /// </summary>
    private const int SFX_LIMIT_COUNT = 6;

    private Dictionary<AudioClip, AudioClipConfiguration> m_audioClipConfigurations;
    /// <summary>
    /// Built on first access, and the first entry for a clip wins; later duplicates only log a
    /// warning. Runtime calls with unknown clips add default entries, so the table can outgrow the
    /// inspector list.
    /// </summary>
    private Dictionary<AudioClip, AudioClipConfiguration> audioClipConfigurations {
        get {
            if (m_audioClipConfigurations == null) {
                m_audioClipConfigurations = new Dictionary<AudioClip, AudioClipConfiguration>();
                if (configurations != null) {
                    foreach (AudioConfigPair configuration in configurations) {
                        if (m_audioClipConfigurations.ContainsKey(configuration.audioClip)) {
                            Debug.LogWarning("Found duplicate audio clip configuration. Audio Clip: " + configuration.audioClip.name);
                        } else {
                            m_audioClipConfigurations.Add(configuration.audioClip, configuration.config);
                        }
                    }
                }
            }
            return m_audioClipConfigurations;
        }
    }


    private AudioSourcePool m_audioSourcePool;
    /// <summary>
    /// Reuses an AudioSourcePool already on this GameObject, otherwise adds one, so every pooled
    /// source lives on the manager's object.
    /// </summary>
    private AudioSourcePool audioSourcePool {
        get {
            if (m_audioSourcePool == null) {
                m_audioSourcePool = GetComponent<AudioSourcePool>();
                if (m_audioSourcePool == null) {
                    m_audioSourcePool = gameObject.AddComponent<AudioSourcePool>();
                }
            }

            return m_audioSourcePool;
        }
    }

    /// <summary>
    /// Null until first use, so PlayerPrefs is read only on first access. The setter clamps to 0..1
    /// and saves, e.g. 1.4 is stored as 1.
    /// </summary>
    private float? m_sfxVolume;

    public float sfxVolume {
        get {
            if (m_sfxVolume == null) {
                m_sfxVolume = PlayerPrefs.GetFloat("sfxVolume", 1.0f);
            }
            return m_sfxVolume.Value;
        }
        private set {
            m_sfxVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat("sfxVolume", m_sfxVolume.Value);
        }
    }

    /// <summary>
    /// Same lazy load and clamped save as sfxVolume, but it defaults to 0.5 when nothing is stored.
    /// </summary>
    private float? m_bgmVolume;

    public float bgmVolume {
        get {
            if (m_bgmVolume == null) {
                m_bgmVolume = PlayerPrefs.GetFloat("bgmVolume", 0.5f);
            }
            return m_bgmVolume.Value;
        }
        private set {
            m_bgmVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat("bgmVolume", m_bgmVolume.Value);
        }
    }

    /// <summary>
    /// While this is true, every music volume formula multiplies by stingVolumeMultiplier.
    /// </summary>
    bool stingPlaying { get { return stingsPlaying.Count > 0; } }

    /// <summary>
    /// Per-name caps replacing SFX_LIMIT_COUNT, e.g. at most 3 HIT instances at once. Keys are clip
    /// names, so different clips with the same name share one count.
    /// </summary>
    private static Dictionary<string, int> CUSTOM_SFX_LIST = new Dictionary<string, int>{
        {"PET_RESCUED", 2},
        {"HIT", 3 }
    };

    /// <summary>
    /// Minimum seconds between starts of a name, checked only once that name has a count entry.
    /// </summary>
    private static Dictionary<string, float> CUSTOM_SFX_PLAYRATE = new Dictionary<string, float>{
        {"HIT", 0.2f }
    };

    /// <summary>
    /// Static, so it is shared by every AudioManager instance.
    /// </summary>
    private static Dictionary<string, float> m_lastPlayTimeOnSfx = new Dictionary<string, float>();

    /// <summary>
    /// Effects by id, whether playing or finished; entries leave only in RecycleFinishedSound,
    /// which pools their sources.
    /// </summary>
    private Dictionary<int, AudioSource> m_soundEffects;
    private Dictionary<int, AudioSource> soundEffects {
        get {
            if (m_soundEffects == null) {
                m_soundEffects = new Dictionary<int, AudioSource>();
            }
            return m_soundEffects;
        }
    }

    /// <summary>
    /// Live effects per clip name, raised on each play and lowered when recycled; a key left at 0
    /// stays in the table.
    /// </summary>
    private Dictionary<string, int> m_activePlayingSounds;
    private Dictionary<string, int> ActivePlayingSounds {
        get {
            if (m_activePlayingSounds == null) {
                m_activePlayingSounds = new Dictionary<string, int>();
            }
            return m_activePlayingSounds;
        }
    }

    AudioSource activeBgm;
    AudioSource activeIntenseBgm;

    /// <summary>
    /// Holds the latest music fade-in so later calls can cancel it; both slots share it.
    /// </summary>
    Coroutine fadeInCoroutine;

    /// <summary>
    /// Selects which slot SetBackgroundMusicVolume updates; SwapBkgMusic sets it.
    /// </summary>
    bool m_intenseActive = false;
    public bool InstenseActive { get { return m_intenseActive; } set { m_intenseActive = value; } }

    /// <summary>
    /// Static, so ids count up from 0 across instances; -1 is returned instead when nothing plays.
    /// </summary>
    static int idGenerator = 0;

    int GetId() {
        int newId = idGenerator;
        idGenerator++;
        return newId;
    }

    /// <summary>
    /// Music sources fading out; once stopped, the recycle pass pools them.
    /// </summary>
    HashSet<AudioSource> m_stoppingBgms;
    HashSet<AudioSource> stoppingBgms {
        get {
            if (m_stoppingBgms == null) {
                m_stoppingBgms = new HashSet<AudioSource>();
            }
            return m_stoppingBgms;
        }
    }

    /// <summary>
    /// Sources started from isSting clips; Update drops each one once it stops.
    /// </summary>
    HashSet<AudioSource> m_stingsPlaying;
    HashSet<AudioSource> stingsPlaying {
        get {
            if (m_stingsPlaying == null) {
                m_stingsPlaying = new HashSet<AudioSource>();
            }
            return m_stingsPlaying;
        }
    }

    /// <summary>
    /// Example: with clip volume 1.0 and bgmVolume 0.5, music drops from 0.5 to 0.15 while a sting
    /// plays.
    /// </summary>
    float stingVolumeMultiplier = 0.3f;
    /// <summary>
    /// Null before the first Update, so the first comparison differs and music volume is applied
    /// once at startup.
    /// </summary>
    bool? stingPlayingLastFrame;

    /// <summary>
    /// Creates a GameObject carrying the manager when none exists.
    /// </summary>
    public static AudioManager instance {
        get {
            if (s_instance == null) {
                var go = new GameObject("AudioManager");
                s_instance = go.AddComponent<AudioManager>();
            }
            return s_instance;
        }
    }

    void Update() {
        // Iterates a copy because removing from a HashSet while enumerating it invalidates the
        // enumerator.
        HashSet<AudioSource> tempStings = new HashSet<AudioSource>(stingsPlaying);

        HashSet<AudioSource>.Enumerator enumerator = tempStings.GetEnumerator();
        while (enumerator.MoveNext()) {
            AudioSource stingSource = enumerator.Current;
            // A source is kept only while its current clip is still flagged as a sting and it is
            // still playing.
            if (!audioClipConfigurations[stingSource.clip].isSting) {
                stingsPlaying.Remove(stingSource);
            } else if (!stingSource.isPlaying) {
                stingsPlaying.Remove(stingSource);
            }
        }

        // Music volume is re-applied only on frames where the sting state flips, which starts or
        // ends the ducking.
        if (stingPlaying != stingPlayingLastFrame) {
            SetBackgroundMusicVolume(bgmVolume);
        }

        stingPlayingLastFrame = stingPlaying;
    }

    /// <summary>
    /// Configured clips use their stored settings. Unknown clips go through the overload below,
    /// which stores a default entry with volume 1 and no loop.
    /// </summary>
    public int PlaySoundEffect(AudioClip audioClip) {
        if (audioClipConfigurations.ContainsKey(audioClip)) {
            AudioClipConfiguration clipConfig = audioClipConfigurations[audioClip];
            return PlaySoundEffect(audioClip, clipConfig);
        }
        return PlaySoundEffect(audioClip, 1.0f, false);
    }

    /// <summary>
    /// Overwrites volume and loop on the shared configuration object, so they also apply to later
    /// plays and volume changes of this clip.
    /// </summary>
    public int PlaySoundEffect(AudioClip audioClip, float volume, bool looping) {
        AudioClipConfiguration newConfig;
        if (audioClipConfigurations.ContainsKey(audioClip)) {
            newConfig = audioClipConfigurations[audioClip];
        } else {
            newConfig = new AudioClipConfiguration();
            audioClipConfigurations.Add(audioClip, newConfig);
        }
        newConfig.volume = volume;
        newConfig.loop = looping;
        return PlaySoundEffect(audioClip, newConfig);
    }

    /// <summary>
    /// Returns -1 for a null clip or when the cap or rate limit refuses the play; otherwise it
    /// returns the new id.
    /// </summary>
    private int PlaySoundEffect(AudioClip audioClip, AudioClipConfiguration config) {
        if (audioClip == null) {
            LogIt.Error(this, "Cannot play a null AudioClip. Returning -1");
            return -1;
        }
        bool canPlay = true;
        // Limits apply only once the name has a count entry, so the very first play of a name
        // skips both checks.
        if (ActivePlayingSounds.ContainsKey(audioClip.name)) {
            if (CUSTOM_SFX_LIST.ContainsKey(audioClip.name)) {
                if (ActivePlayingSounds[audioClip.name] >= CUSTOM_SFX_LIST[audioClip.name]) {
                    canPlay = false;
                }
            } else {
                if (ActivePlayingSounds[audioClip.name] >= SFX_LIMIT_COUNT) {
                    canPlay = false;
                }
            }

            if (canPlay && CUSTOM_SFX_PLAYRATE.ContainsKey(audioClip.name)) {
                // A name with no stored time is compared against 0, so its first limited play
                // passes and then stores the current time.
                float lastPlayTimeByThis = 0f;

                if (m_lastPlayTimeOnSfx.ContainsKey(audioClip.name)) {
                    lastPlayTimeByThis = m_lastPlayTimeOnSfx[audioClip.name];
                } else {
                    m_lastPlayTimeOnSfx.Add(audioClip.name, Time.realtimeSinceStartup);
                }

                // With HIT at 0.2 s and a last start at 10.0, a call at 10.15 is refused; a call
                // at 10.25 passes and stores 10.25.
                if (Time.realtimeSinceStartup - lastPlayTimeByThis > CUSTOM_SFX_PLAYRATE[audioClip.name]) {
                    m_lastPlayTimeOnSfx[audioClip.name] = Time.realtimeSinceStartup;
                } else {
                    canPlay = false;
                }
            }
        }


        if (!canPlay) {
            return -1;
        }

        AudioSource source = audioSourcePool.GetInstance();
        source.clip = audioClip;
        // Example: clip volume 0.8 and player volume 0.5 give 0.4.
        source.volume = config.volume * sfxVolume;
        source.loop = config.loop;

        int id = GetId();
        soundEffects.Add(id, source);

        source.Play();

        if (config.stopBgm) {
            StopBackgroundMusic();
        }

        if (config.isSting) {
            stingsPlaying.Add(source);
        }


        // Counted after starting, so the caps see this instance on the next call.
        string sfxName = audioClip.name;
        if (ActivePlayingSounds.ContainsKey(sfxName)) {
            ActivePlayingSounds[sfxName]++;
        } else {
            ActivePlayingSounds.Add(sfxName, 1);
        }

        return id;
    }

    /// <summary>
    /// The id is not removed here; the recycle pass sees the stopped source and pools it, after
    /// which this id returns silently.
    /// </summary>
    public void StopSoundEffect(int id) {
        if (!soundEffects.ContainsKey(id)) {
            return;
        }

        AudioSource audioSource = soundEffects[id];
        audioSource.Stop();
    }

    /// <summary>
    /// Saves the level and rescales every tracked effect, e.g. a clip set to 0.8 at a new level of
    /// 0.25 plays at 0.2.
    /// </summary>
    public void SetSoundEffectsVolume(float volume) {
        sfxVolume = volume;

        foreach (KeyValuePair<int, AudioSource> soundEffectsPair in soundEffects) {
            int id = soundEffectsPair.Key;
            AudioSource s = soundEffectsPair.Value;
            AudioClip clip = s.clip;
            AudioClipConfiguration config = audioClipConfigurations[clip];
            s.volume = config.volume * sfxVolume;
        }
    }

    /// <summary>
    /// Starts at full target volume with no fade. Only the primary slot's previous source is
    /// stopped first.
    /// </summary>
    public void PlayBackgroundMusicInstant(AudioClip audioClip, bool secondary = false) {
        AudioClipConfiguration config;
        if (audioClipConfigurations.ContainsKey(audioClip)) {
            config = audioClipConfigurations[audioClip];
        } else {
            config = new AudioClipConfiguration();
            audioClipConfigurations.Add(audioClip, config);
            config.volume = 1.0f;
        }

        if (!secondary) {
            if (activeBgm != null) {
                activeBgm.Stop();
            }
        }

        AudioSource source = audioSourcePool.GetInstance();
        source.Stop();
        source.clip = audioClip;
        source.loop = true;
        source.volume = config.volume * bgmVolume * (stingPlaying ? stingVolumeMultiplier : 1.0f);
        source.Play();

        if (secondary) {
            activeIntenseBgm = source;

        } else {
            activeBgm = source;
        }
    }

    /// <summary>
    /// An unknown clip is logged and gets a default configuration with volume 1 through the
    /// overload below.
    /// </summary>
    public void PlayBackgroundMusic(AudioClip audioClip, bool secondary = false) {
        if (audioClipConfigurations.ContainsKey(audioClip)) {
            PlayBackgroundMusic(audioClip, audioClipConfigurations[audioClip], secondary);
        } else {
            Debug.Log("Couldn't find configuration for " + audioClip.name + " AudioClip. Setting to default.");
            PlayBackgroundMusic(audioClip, 1.0f, secondary);
        }
    }

    /// <summary>
    /// Pools both slot sources, which stops them at once without fading, then clears the slots.
    /// </summary>
    public void CleanBackgroundMusic() {
        if (activeIntenseBgm != null) {
            audioSourcePool.Pool(activeIntenseBgm);
            activeIntenseBgm = null;
        }

        if (activeBgm != null) {
            audioSourcePool.Pool(activeBgm);
            activeBgm = null;
        }
    }

    /// <summary>
    /// The volume is written into the shared configuration, so it stays in effect for later plays
    /// of this clip.
    /// </summary>
    public void PlayBackgroundMusic(AudioClip audioClip, float volume, bool secondary = false) {
        AudioClipConfiguration newConfig;
        if (audioClipConfigurations.ContainsKey(audioClip)) {
            newConfig = audioClipConfigurations[audioClip];
        } else {
            newConfig = new AudioClipConfiguration();
            audioClipConfigurations.Add(audioClip, newConfig);
        }
        newConfig.volume = volume;
        PlayBackgroundMusic(audioClip, newConfig, secondary);
    }

    /// <summary>
    /// An empty slot fades in at once. An occupied slot cancels any pending fade-in and fades the
    /// old source out over about a second. The new source fades in only after a one-second delay.
    /// </summary>
    private void PlayBackgroundMusic(AudioClip audioClip, AudioClipConfiguration config, bool secondary = false) {
        AudioSource source = audioSourcePool.GetInstance();
        source.clip = audioClip;
        source.loop = true;

        if ((!secondary && activeBgm == null) || (secondary && activeIntenseBgm == null)) {
            fadeInCoroutine = StartCoroutine(StartBackgroundMusic(source, false));
        } else {
            if (fadeInCoroutine != null) {
                StopCoroutine(fadeInCoroutine);
            }
            fadeInCoroutine = StartCoroutine(StartBackgroundMusic(source, true));
            AudioSource replacedBgm = secondary ? activeIntenseBgm : activeBgm;
            // Tracked so the recycle pass pools the old source after its fade-out stops it.
            stoppingBgms.Add(replacedBgm);
            StartCoroutine(StopBackgroundMusic(replacedBgm));
        }

        if (secondary) {
            activeIntenseBgm = source;

        } else {
            activeBgm = source;
        }
    }

    /// <summary>
    /// Does nothing without a primary track. Otherwise it fades out both slots, marks them for
    /// pooling and clears the slots at once, so new music can start during the fade.
    /// </summary>
    public void StopBackgroundMusic() {
        if (activeBgm == null) {
            return;
        }

        if (fadeInCoroutine != null) {
            StopCoroutine(fadeInCoroutine);
        }

        stoppingBgms.Add(activeBgm);
        StartCoroutine(StopBackgroundMusic(activeBgm));
        if (activeIntenseBgm != null) {
            stoppingBgms.Add(activeIntenseBgm);
            StartCoroutine(StopBackgroundMusic(activeIntenseBgm));
        }
        activeBgm = null;
        activeIntenseBgm = null;
    }

    /// <summary>
    /// Needs both slots filled. levelStart mutes the secondary at once; otherwise the slots
    /// crossfade over about one second.
    /// </summary>
    public void SwapBkgMusic(bool toSecondary, bool levelStart = false) {
        if (activeBgm == null || activeIntenseBgm == null) return;
        if (fadeInCoroutine != null) {
            StopCoroutine(fadeInCoroutine);
        }

        if (levelStart) {
            activeIntenseBgm.volume = 0f;
        } else if (toSecondary) {
            StartCoroutine(FadeBackgroundVolume(activeIntenseBgm, true));
            StartCoroutine(FadeBackgroundVolume(activeBgm, false));
        } else {

            StartCoroutine(FadeBackgroundVolume(activeIntenseBgm, false));
            StartCoroutine(FadeBackgroundVolume(activeBgm, true));
        }

        InstenseActive = toSecondary;
    }
    /// <summary>
    /// Moves volume linearly toward the target at a speed that covers the whole change in about
    /// fadeDuration, then snaps once within 0.1. A fade-out targets 0.
    /// </summary>
    IEnumerator FadeBackgroundVolume(AudioSource audioSource, bool fadeIn) {
        float fadeDuration = 1f;
        AudioClipConfiguration config = audioClipConfigurations[audioSource.clip];
        var targetVolume = config.volume * bgmVolume * (stingPlaying ? stingVolumeMultiplier : 1.0f);

        if (!fadeIn) {
            targetVolume = 0f;
        }

        // Example: going from 0.5 to 0 over 1 s gives -0.5 per second.
        float speed = (targetVolume - audioSource.volume) / fadeDuration;
        while (Mathf.Abs(audioSource.volume - targetVolume) > 0.1f) {
            yield return null;
            audioSource.volume += speed * Time.deltaTime;
        }

        audioSource.volume = targetVolume;
    }

    /// <summary>
    /// Only the slot chosen by InstenseActive is rescaled; the other slot keeps its current volume.
    /// </summary>
    public void SetBackgroundMusicVolume(float volume) {
        bgmVolume = volume;

        // Unity's bool conversion of an AudioSource treats a destroyed source as missing.
        if (activeBgm && !InstenseActive) {
            AudioClipConfiguration config = audioClipConfigurations[activeBgm.clip];
            float targetVolume = config.volume * bgmVolume * (stingPlaying ? stingVolumeMultiplier : 1.0f);
            activeBgm.volume = targetVolume;

        }

        if (activeIntenseBgm && InstenseActive) {
            AudioClipConfiguration config = audioClipConfigurations[activeIntenseBgm.clip];
            float targetVolume = config.volume * bgmVolume * (stingPlaying ? stingVolumeMultiplier : 1.0f);
            activeIntenseBgm.volume = targetVolume;

        }
    }

    /// <summary>
    /// Ids that were recycled or never issued report false.
    /// </summary>
    public bool IsSoundEffectPlaying(int id) {
        if (soundEffects.ContainsKey(id)) {
            return soundEffects[id].isPlaying;
        }
        return false;
    }

    /// <summary>
    /// Pausing fades the chosen slot to 0 and stops it. Resuming calls Play on the stopped source,
    /// which restarts the clip, and fades it in. A pending fade-in is cancelled first and both
    /// slots are zeroed.
    /// </summary>
    public void PauseBkgMusic(bool paused, bool secondary = false) {
        if (activeBgm == null && activeIntenseBgm == null) {
            return;
        }

        if (fadeInCoroutine != null) {
            StopCoroutine(fadeInCoroutine);
            if (activeBgm != null) {
                activeBgm.volume = 0f;
            }
            if (activeIntenseBgm != null) {
                activeIntenseBgm.volume = 0f;
            }
        }

        if (paused) {
            if (secondary) {
                StartCoroutine(StopBackgroundMusic(activeIntenseBgm));
            } else {
                StartCoroutine(StopBackgroundMusic(activeBgm));

            }
        } else {
            if (secondary) {
                fadeInCoroutine = StartCoroutine(StartBackgroundMusic(activeIntenseBgm, false));
            } else {
                fadeInCoroutine = StartCoroutine(StartBackgroundMusic(activeBgm, false));
            }
        }
    }

    /// <summary>
    /// Keeps one manager; a duplicate removes its whole GameObject.
    /// </summary>
    void Awake() {
        if (s_instance != null) {
            Destroy(gameObject);
        } else {
            s_instance = this;
        }
    }
    /// <summary>
    /// Survives scene loads, and the recycle loop runs for the object's lifetime.
    /// </summary>
    void Start() {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(RecycleLoop());
    }

    /// <summary>
    /// Keys are collected first because a Dictionary cannot change during enumeration. Each stopped
    /// effect lowers its name's count and returns to the pool. Stopped music is pooled the same
    /// way.
    /// </summary>
    void RecycleFinishedSound() {
        List<int> toRemove = new List<int>();
        foreach (KeyValuePair<int, AudioSource> soundEffectsPair in soundEffects) {
            int id = soundEffectsPair.Key;
            AudioSource s = soundEffectsPair.Value;
            if (!s.isPlaying) {
                toRemove.Add(id);
            }
        }

        foreach (int id in toRemove) {
            string sfxName = soundEffects[id].clip.name;
            if (ActivePlayingSounds.ContainsKey(sfxName) && ActivePlayingSounds[sfxName] > 0) {
                ActivePlayingSounds[sfxName]--;
            }
            audioSourcePool.Pool(soundEffects[id]);
            soundEffects.Remove(id);
        }

        List<AudioSource> toRemoveFromStopping = new List<AudioSource>();
        foreach (AudioSource source in stoppingBgms) {
            if (!source.isPlaying) {
                toRemoveFromStopping.Add(source);
            }
        }

        foreach (AudioSource source in toRemoveFromStopping) {
            stoppingBgms.Remove(source);
            audioSourcePool.Pool(source);
        }
    }

    /// <summary>
    /// Runs once per second, so a finished effect keeps its id and source for up to a second.
    /// </summary>
    IEnumerator RecycleLoop() {
        while (true) {
            yield return new WaitForSeconds(1.0f);
            RecycleFinishedSound();
        }
    }

    /// <summary>
    /// Speed comes from the starting volume, so any level reaches 0 in about a second; e.g. 0.5
    /// falls by 0.5 per second. Playback then stops.
    /// </summary>
    IEnumerator StopBackgroundMusic(AudioSource audioSource) {
        float fadeDuration = 1f;
        float speed = (audioSource.volume - 0) / fadeDuration;
        while (audioSource.volume > 0) {
            yield return null;
            audioSource.volume -= speed * Time.deltaTime;
        }

        audioSource.Stop();
    }

    /// <summary>
    /// The delay lets a replaced track fade out first. The target is recomputed each frame so
    /// volume or sting changes during the fade are followed. The last line then sets the exact
    /// final value.
    /// </summary>
    IEnumerator StartBackgroundMusic(AudioSource audioSource, bool hasDelay) {
        if (hasDelay) {
            yield return new WaitForSeconds(1.0f);
        }
        audioSource.volume = 0f;
        audioSource.Play();

        float fadeDuration = 1.0f;
        AudioClipConfiguration config = audioClipConfigurations[audioSource.clip];
        float targetVolume = config.volume * bgmVolume * (stingPlaying ? stingVolumeMultiplier : 1.0f);

        while (audioSource.volume < targetVolume) {
            yield return null;
            targetVolume = config.volume * bgmVolume * (stingPlaying ? stingVolumeMultiplier : 1.0f);
            float speed = (targetVolume - 0) / fadeDuration;

            audioSource.volume += speed * Time.deltaTime;
        }

        audioSource.volume = config.volume * bgmVolume * (stingPlaying ? stingVolumeMultiplier : 1.0f);
    }
}
