/*
 * Plays looping background music on one source and short effects across a fixed ring of child
 * AudioSources, picking clips from inspector fields by enum. Awake makes the first instance the
 * persistent singleton, finds or adds the music source and builds the effect pool, leaving
 * Initialize nothing to do. Volumes are read when a sound starts. A music volume change applies to
 * the playing track at once, while an effect volume change affects only later effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour, IGameModule
{
    public static SoundManager Instance { get; private set; }

    public enum MusicType { Menu, Game, Victory, Defeat }
    public enum SFXType { PickupDiamond, PickupPotion, RockHit, RockBreak, ButtonClick, UpgradePurchase, LevelComplete, TimerWarning }

    [Header("Music")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioClip menuMusic;
    [SerializeField] private AudioClip gameMusic;
    [SerializeField] private AudioClip victoryMusic;
    [SerializeField] private AudioClip defeatMusic;

    [Header("SFX Clips")]
    [SerializeField] private AudioClip pickupDiamond;
    [SerializeField] private AudioClip pickupPotion;
    [SerializeField] private AudioClip rockHit;
    [SerializeField] private AudioClip rockBreak;
    [SerializeField] private AudioClip buttonClick;
    [SerializeField] private AudioClip upgradePurchase;
    [SerializeField] private AudioClip levelComplete;
    [SerializeField] private AudioClip timerWarning;

    [Header("SFX Pool")]
    [SerializeField] private int sfxPoolSize = 5;
    private List<AudioSource> sfxPool = new List<AudioSource>();
    private int nextSfxIndex = 0;

    [Header("Volume")]
    [Range(0f, 1f)] public float musicVolume = 0.5f;
    [Range(0f, 1f)] public float sfxVolume = 1f;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            // Returning here keeps a duplicate from building its own sources before it is
            // destroyed.
            return;
        }

        if (musicSource == null)
            musicSource = GetComponent<AudioSource>();

        if (musicSource == null)
            musicSource = gameObject.AddComponent<AudioSource>();

        musicSource.loop = true;

        // Each source lives on its own child object, so up to sfxPoolSize effects can sound at the
        // same time.
        for (int i = 0; i < sfxPoolSize; i++)
        {
            GameObject sourceObj = new GameObject("SFX_Source_" + i);
            sourceObj.transform.SetParent(transform);
            AudioSource source = sourceObj.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = false;
            sfxPool.Add(source);
        }
    }

    public void Initialize() { }

    public void PlayMusic(MusicType type)
    {
        // A music type with no case leaves clip null, which the check below treats like an
        // unassigned clip.
        AudioClip clip = null;
        switch (type)
        {
            case MusicType.Menu: clip = menuMusic; break;
            case MusicType.Game: clip = gameMusic; break;
            case MusicType.Victory: clip = victoryMusic; break;
            case MusicType.Defeat: clip = defeatMusic; break;
        }

        // Requesting the track already playing does not restart it; a stopped one starts again.
        // Unassigned clips are ignored and the current music keeps playing.
        if (clip == null || (clip == musicSource.clip && musicSource.isPlaying)) return;

        musicSource.clip = clip;
        musicSource.volume = musicVolume;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    public void PlaySFX(SFXType type)
    {
        AudioClip clip = GetSFXClip(type);
        if (clip == null) return;

        AudioSource source = sfxPool[nextSfxIndex];
        // Sources are reused round robin whether or not they are still playing: with 5 sources,
        // the sixth effect restarts the first source and cuts off its clip if it is still
        // sounding.
        nextSfxIndex = (nextSfxIndex + 1) % sfxPool.Count;

        source.clip = clip;
        source.volume = sfxVolume;
        source.Play();
    }

    private AudioClip GetSFXClip(SFXType type)
    {
        switch (type)
        {
            case SFXType.PickupDiamond: return pickupDiamond;
            case SFXType.PickupPotion: return pickupPotion;
            case SFXType.RockHit: return rockHit;
            case SFXType.RockBreak: return rockBreak;
            case SFXType.ButtonClick: return buttonClick;
            case SFXType.UpgradePurchase: return upgradePurchase;
            case SFXType.LevelComplete: return levelComplete;
            case SFXType.TimerWarning: return timerWarning;
            // Values outside the enum yield no clip, so PlaySFX plays nothing for them.
            default: return null;
        }
    }

    public void SetMusicVolume(float vol)
    {
        musicVolume = vol;
        // Set on the source directly, so a track already playing changes volume right away.
        if (musicSource != null)
            musicSource.volume = vol;
    }

    public void SetSFXVolume(float vol)
    {
        sfxVolume = vol;
    }
}
