/*
 * Singleton that plays one-shot sound effects and one looping music track. Clips come from
 * Inspector-filled arrays keyed by the Sound and Music enums. Each effect gets its own temporary
 * GameObject with a 3D AudioSource, destroyed when its clip ends. The hold and footstep sounds are
 * rate-limited through timerDict. The music source is created once in Awake and follows the shared
 * volume and pitch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    /// <summary>
    /// Keys for soundArray entries. getSAC looks these up by linear search, returning the first
    /// matching entry.
    /// </summary>
    public enum Sound {
        laser,enemyLaser,doorClose,doorOpen,door,hold,blink,hit,dying,playerHit,
        step1,step2,metalStep1,buttonHover,buttonClick,batonSwing,heal,explosion,
        newGun,defaultBreak,glassBreak,defaultBreak2,smallBreak,metalBreak
    }
    public enum Music {
        dungeon1,dungeon2,boss
    }
    [System.Serializable] public class SoundAudioClip {
        public Sound sound;
        public AudioClip clip;
        /// <summary>
        /// Per-clip volume multiplied by the global volume when the clip plays.
        /// </summary>
        public float indVolume;
    }
    [System.Serializable] public class MusicAudioClip {
        public Music music;
        public AudioClip clip;
        public float indVolume;
    }
    public SoundAudioClip[] soundArray;
    public MusicAudioClip[] musicArray;
    /// <summary>
    /// Global volume. Effects read it when they start; music is updated immediately through
    /// setVolume.
    /// </summary>
    public float volume;
    private float pitch;
    /// <summary>
    /// Setting Pitch retunes the playing music right away. Effects started later pick up the new
    /// pitch.
    /// </summary>
    public float Pitch { get{return pitch;} set{
        pitch = value;
        if (musicSource != null) {
            musicSource.pitch = value;
        }
    }}
    /// <summary>
    /// Time.time each throttled sound last played. Only keys seeded in Awake can ever pass
    /// checkDict.
    /// </summary>
    private Dictionary<Sound, float> timerDict;
    private GameObject musicPlayer;
    private AudioSource musicSource;
    private MusicAudioClip musicSAC;
    /// <summary>
    /// Swaps the clip on the single music source and restarts it looping, so calling this again
    /// replaces the current track.
    /// </summary>
    public void playMusic(Music music) {
        if (musicPlayer == null) {
            musicPlayer = new GameObject("Music");
            musicSource = musicPlayer.AddComponent<AudioSource>();
        }   
        musicSAC = getSAC(music);
        musicSource.clip = musicSAC.clip;
        musicSource.volume = volume * musicSAC.indVolume;
        musicSource.loop = true;
        musicSource.Play();
    }
    public void setVolume(float newVolume) {
        volume = newVolume;
        // musicSAC is null until playMusic has run, so before that only the stored volume changes.
        if (musicSAC != null) {
            musicSource.volume = (newVolume) * musicSAC.indVolume;
        }
    }
    public void pauseMusic() {
        musicSource.Pause();
    }
    public void unpauseMusic() {
        musicSource.UnPause();
    }
    public void stopMusic() {
        musicSource.Stop();
    }
    /// <summary>
    /// Plays an effect at a world position. The positionless overload below builds the same source
    /// at the origin.
    /// </summary>
    public void playSound(Sound sound, Vector2 position) {
        if (!canPlaySound(sound)) {
            return;
        }
        GameObject soundGameObject = new GameObject("Sound");
        soundGameObject.transform.position = position;
        AudioSource audioSource = soundGameObject.AddComponent<AudioSource>();
        SoundAudioClip sac = getSAC(sound);
        audioSource.clip = sac.clip;
        // A fully 3D source with linear falloff to silence at 100 units and no Doppler effect.
        audioSource.maxDistance = 100f;
        audioSource.spatialBlend = 1f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.dopplerLevel = 0f;
        audioSource.volume = volume * sac.indVolume;
        audioSource.pitch = pitch;
        // The hold sound gets a fade envelope from decreaseVolume instead of playing at flat
        // volume.
        if (sound == Sound.hold) {
            StartCoroutine(decreaseVolume(audioSource));
        }
        audioSource.Play();
        // Frees the temporary object once the clip has had time to finish.
        Object.Destroy(soundGameObject, audioSource.clip.length);
    }
    /// <summary>
    /// Fades the volume in over length*40 frames, then out over length*20 frames. The steps are
    /// counted in frames, not seconds. For a 0.5 s clip, that is 20 frames up and 10 down. The
    /// checks on source stop the fade if the object is destroyed first.
    /// </summary>
    private IEnumerator decreaseVolume(AudioSource source) {
        if (!source) {yield break;}
        float length = source.clip.length;
        float increaseAmount = source.volume / (length*40);
        float decreaseAmount = source.volume / (length*20);
        source.volume = 0;
        for (int i = 0; i < length*40; i++) {
            if (!source) {break;}
            source.volume += increaseAmount;
            yield return null;
        }
        for (int i = 0; i < length*20; i++) {
            if (!source) {break;}
            source.volume -= decreaseAmount;
            yield return null;
        }
    }
    public void playSound(Sound sound) {
        if (!canPlaySound(sound)) {
            return;
        }
        GameObject soundGameObject = new GameObject("Sound");
        AudioSource audioSource = soundGameObject.AddComponent<AudioSource>();
        SoundAudioClip sac = getSAC(sound);
        audioSource.clip = sac.clip;
        audioSource.maxDistance = 100f; 
        audioSource.spatialBlend = 1f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.dopplerLevel = 0f;
        audioSource.volume = volume * sac.indVolume;
        audioSource.pitch = pitch;
        if (sound == Sound.hold) {
            StartCoroutine(decreaseVolume(audioSource));
        }
        audioSource.Play();
        Object.Destroy(soundGameObject, audioSource.clip.length);
    }
    /// <summary>
    /// Only hold (0.3 s) and the two footsteps are throttled; every other sound may always play.
    /// The footstep gap shrinks as player speed rises.
    /// </summary>
    private bool canPlaySound(Sound sound) {
        bool canPlaySound = true;
        switch (sound) {
            case Sound.hold:
                canPlaySound = checkDict(sound, 0.3f);
                break;
            case Sound.step1:
                canPlaySound = checkDict(sound, 1f/(LevelInfo.Instance.getPlayerSpeed()*Time.deltaTime));
                break;
            case Sound.step2:
                canPlaySound = checkDict(sound, 1f/(LevelInfo.Instance.getPlayerSpeed()*Time.deltaTime));
                break;
        }
        return canPlaySound;
    }
    /// <summary>
    /// Passes and records the current time only if more than timeDelay has gone by since the last
    /// play. A sound with no entry in timerDict always fails.
    /// </summary>
    private bool checkDict(Sound sound, float timeDelay) {
        if (timerDict.ContainsKey(sound)) {
            float lastTimePlayed = timerDict[sound];
            if (lastTimePlayed + timeDelay < Time.time) { // Last played over *time* ago
                timerDict[sound] = Time.time;   // Update last played
                return true;
            } else {
                return false;
            }
        }
        
        return false;
    }
    private SoundAudioClip getSAC(Sound sound) {
        foreach (SoundAudioClip sac in soundArray) {
            if (sac.sound == sound) {
                return sac;
            }
        }
        Debug.LogError("Sound " + sound + " was not found.");
        return null;
    }
    private MusicAudioClip getSAC(Music music) {
        foreach (MusicAudioClip sac in musicArray) {
            if (sac.music == music) {
                return sac;
            }
        }
        Debug.LogError("Music " + music + " was not found.");
        return null;
    }
    /// <summary>
    /// The first instance becomes the singleton and seeds the throttle timers at 0. It also builds
    /// a persistent music player, so music keeps playing across scene changes.
    /// </summary>
    private void Awake() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
            timerDict = new Dictionary<Sound, float>();
            timerDict[Sound.hold] = 0;
            timerDict[Sound.step1] = 0;
            timerDict[Sound.step2] = 0;
            timerDict[Sound.metalStep1] = 0;
            pitch = 1f;
            musicPlayer = new GameObject("Music");
            musicSource = musicPlayer.AddComponent<AudioSource>();
            DontDestroyOnLoad(musicPlayer);
        } else if (Instance != this) {
            Destroy(gameObject);
        }
    }
}
