using UnityEngine;
using UnityEngine.UI;

public class PlayButton : MonoBehaviour
{
    [SerializeField] private Button playButton;

    private void Start()
    {
        playButton.onClick.AddListener(OnPlayClicked);
        UpdateButtonState();
    }

    private void OnEnable()
    {
        UpdateButtonState();
    }

    /// <summary>
    /// Обновляет состояние кнопки Play
    /// </summary>
    public void UpdateButtonState()
    {
        if (WorldProgressManager.Instance == null) return;

        // Проверяем есть ли доступные миры
        int nextWorld = WorldProgressManager.Instance.GetNextAvailableWorldIndex();
        
        // Кнопка активна только если есть непройденные доступные миры
        playButton.interactable = nextWorld != -1;
    }

    private void OnPlayClicked()
    {
        if (WorldProgressManager.Instance == null) return;
        
        SoundManager.Instance?.PlaySFX(SoundManager.SFXType.ButtonClick);
        
        // Находим первый непройденный доступный мир
        int nextWorld = WorldProgressManager.Instance.GetNextAvailableWorldIndex();
        
        if (nextWorld >= 0)
        {
            LevelManager.Instance?.StartWorld(nextWorld);
        }
    }
}
