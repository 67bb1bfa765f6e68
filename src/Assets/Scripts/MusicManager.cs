/*
 * Plays lobby and game music and fires one-shot sound effects through a single instance that
 * persists across scenes. Static methods forward to that instance and do nothing when none exists.
 * Lobby music plays an intro once and then starts the looping lobby track. Each sound effect gets
 * a temporary AudioSource routed to the SFX mixer group.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
    private static MusicManager instance;

    // ==================================================== Audio
    [Header("---------- Audio Sources ----------")]
    public AudioSource introSource;
    public AudioSource loopSource;
    public AudioSource SFXSource;

    [Header("---------- Clips ----------")]
    public AudioClip intro;
    public AudioClip lobby;
    public AudioClip game;
    public AudioClip alertClip;

    [Header("---------- Menu Clips ----------")]
    public AudioClip buttonPress;
    public AudioClip changeSlider;

    // ==================================================== State
    private bool playingGameMusic;

    // ==================================================== SFX Node
    [SerializeField]
    private AudioMixerGroup sfxMixerGroup;

    // ==================================================== Built-In
    private void Awake()
    {
        // A duplicate from a later scene load destroys itself, so the first instance and its
        // playing music carry on.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        SwitchToLobbyMusic();
    }

    // ==================================================== Functions
    private void StopMusic()
    {
        introSource.Stop();
        loopSource.Stop();
    }

    private void SwitchToGameMusic()
    {
        // The guard stops repeated calls, such as those made every frame by RoomManager, from
        // restarting the track.
        if (playingGameMusic) 
        {  
            return; 
        }
        playingGameMusic = true;

        StopMusic();
        loopSource.clip = game;
        loopSource.loop = true;
        loopSource.Play();
    }

    private void SwitchToLobbyMusic()
    {
        playingGameMusic = false;
        StopMusic();

        introSource.clip = intro;
        introSource.loop = false;
        introSource.Play();

        loopSource.clip = lobby;
        loopSource.loop = true;
        // The loop is scheduled on the DSP clock at the end of the intro, so the lobby track
        // follows it without a gap.
        double startTime = AudioSettings.dspTime + intro.length; 
        loopSource.PlayScheduled(startTime);
    }

    private void PlaySound(AudioClip clip, float pitch)
    {
        GameObject audioNode = new GameObject("TempAudio");
        AudioSource audioSource = audioNode.AddComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = sfxMixerGroup;
        audioSource.clip = clip;
        audioSource.pitch = pitch;
        audioSource.Play();

        // The lifetime is the clip length divided by the pitch, since pitch changes playback
        // speed. For example, a 1 s clip at pitch 0.5 plays for 2 s.
        Destroy(audioNode, clip.length / pitch);
    }

    // ==================================================== Static Functions
    public static void SwitchToMusic(string musicType)
    {
        if (instance != null)
        {
            // Any string other than "Game", "Lobby" or "Stop" is ignored.
            if (musicType == "Game")
            {
                instance.SwitchToGameMusic();
            }
            else if (musicType == "Lobby")
            {
                instance.SwitchToLobbyMusic();
            }
            else if (musicType == "Stop")
            {
                instance.StopMusic();
            }
        }
    }

    public static void PlaySFX(AudioClip audio, float min, float max)
    {
        if (instance != null)
        {
            // The pitch is picked at random between min and max for each call.
            instance.PlaySound(audio, Random.Range(min, max));
        }
    }

    public static void Alert()
    {
        if (instance != null)
        {
            instance.PlaySound(instance.alertClip, 1f);
        }
    }

    public static void MenuSFX(bool isButton)
    {
        if (instance != null)
        {
            instance.PlayMenuSound(isButton);
        }
    }

    private void PlayMenuSound(bool isButton)
    {
        if (isButton)
        {
            PlaySound(buttonPress, 1f);
            return;
        }
        PlaySound(changeSlider, 1f);
    }
}
