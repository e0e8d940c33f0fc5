using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class handles the sfx playback from a pool of audio sources.
/// </summary>
[RequireComponent(typeof(AudioListener), typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    private AudioSource[] sfxSources;
    private AudioClip[] clips;

    /// <summary>
    /// Seconds after a played sound during which PlaySFX drops further calls; they are not queued.
    /// </summary>
    public float soundCooldownTime;
    private float timer;
    private bool countDown;

    bool allowSound = true;

    [Range(0,2)]
    public float minPitch = .25f;

    [Range(0,2)]
    public float maxPitch = 2f;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy (gameObject);
        }

        sfxSources = GetComponents<AudioSource>();
        clips = Resources.LoadAll<AudioClip>("_FlashyFireworks/Sounds");

    }

    /// <summary>
    /// allowSound is restored only once the timer set by a play has run out.
    /// </summary>
    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else if (timer <= 0 && countDown)
        {
            countDown = false;
            allowSound = true;
        }
    }

    internal void PlaySFX(string sfxName, bool randomPitch)
    {
        // When sound is off, this returns before any cooldown starts.
        if (!RALVADORSettings.Instance.IsSoundOnOff) { return; }

        if (allowSound)
        {
            allowSound = false;

            var source = GetAvailableAudioSource();

            if(randomPitch)
            {
                source.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
            }
            else
            {
                source.pitch = 1;
            }
            
            source.clip = GetAudioClip(sfxName);
            source.Play();
            timer = soundCooldownTime;
            countDown = true;
        }
    }

    private AudioClip GetAudioClip(string sfxName)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            if(clips[i].name == sfxName)
            {
                return clips[i];
            }
        }

        // An unknown name throws instead of playing nothing.
        throw new System.NullReferenceException("AudioClip with name |" + sfxName + "| not found!");
    }

    /// <summary>
    /// Returns the first idle source. When all are playing, it adds one.
    /// </summary>
    private AudioSource GetAvailableAudioSource()
    {
        AudioSource source = null;

        for (int i = 0; i < sfxSources.Length; i++)
        {
            if(!sfxSources[i].isPlaying)
            {
                return sfxSources[i];
            }
        }

        source = gameObject.AddComponent<AudioSource>();
        // The array is refreshed so the added source is reused later, rather than a new one being
        // added for every busy call.
        sfxSources = GetComponents<AudioSource>();

        return source;
    }
}
