/*
 * Binds two sliders to the SoundManager music and effects volumes and keeps them in PlayerPrefs.
 * Start loads the stored values, or the inspector defaults, into the sliders and pushes them to
 * SoundManager. It subscribes only after that, so loading does not trigger a save; from then on
 * each slider change sets the volume and saves both values.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSettingsUI : MonoBehaviour
{
    [Header("Sliders")]
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider sfxSlider;

    [Header("Defaults")]
    [Range(0f, 1f)]
    [SerializeField] private float defaultMusicVolume = 0.5f;
    
    [Range(0f, 1f)]
    [SerializeField] private float defaultSFXVolume = 1f;

    private const string MUSIC_VOLUME_KEY = "MusicVolume";
    private const string SFX_VOLUME_KEY = "SFXVolume";

    private void Start()
    {
        LoadSettings();
        ApplyVolumes();
        
        // Подписываемся на изменения слайдеров
        musicSlider.onValueChanged.AddListener(OnMusicSliderChanged);
        sfxSlider.onValueChanged.AddListener(OnSFXSliderChanged);
    }

    private void OnMusicSliderChanged(float value)
    {
        SoundManager.Instance?.SetMusicVolume(value);
        SaveSettings();
    }

    private void OnSFXSliderChanged(float value)
    {
        SoundManager.Instance?.SetSFXVolume(value);
        SaveSettings();
    }

    private void LoadSettings()
    {
        musicSlider.value = PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, defaultMusicVolume);
        sfxSlider.value = PlayerPrefs.GetFloat(SFX_VOLUME_KEY, defaultSFXVolume);
    }

    private void SaveSettings()
    {
        PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, musicSlider.value);
        PlayerPrefs.SetFloat(SFX_VOLUME_KEY, sfxSlider.value);
        // Save is called on every slider change, so a drag writes to storage at each step.
        PlayerPrefs.Save();
    }

    private void ApplyVolumes()
    {
        SoundManager.Instance?.SetMusicVolume(musicSlider.value);
        SoundManager.Instance?.SetSFXVolume(sfxSlider.value);
    }
}
