using UnityEngine;

/// <summary>
/// Plays the sound effects and the background music. The first instance wins and is kept across
/// scene loads, so the game scene finds the one the menu made.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; set; }

    [SerializeField] private AudioSource effectsSource;
    [SerializeField] private AudioSource musicSource;

    // Indexed by the integer value of SoundEffect, so this order must match the enum.
    [SerializeField] private AudioClip[] soundEffects;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    public void PlayOneShot(SoundEffect effect, float volume = 1f)
    {
        effectsSource.PlayOneShot(soundEffects[(int)effect], volume);
    }

    public void ChangeBGM(AudioClip clip)
    {
        if (musicSource.clip == clip && musicSource.isPlaying)
        {
            return;
        }

        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }
}
