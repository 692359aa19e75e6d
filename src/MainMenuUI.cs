using UnityEngine;

/// <summary>
/// The main menu's root. Showing it re-enables its children, and Refresh brings the play button and
/// the world progress up to date with WorldProgressManager.
/// </summary>
public class MainMenuUI : MonoBehaviour
{
    public static MainMenuUI Instance { get; private set; }

    [Header("Menu Parts")]
    [SerializeField] private PlayButton playButton;
    [SerializeField] private WorldProgressUI worldProgressUI;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Refresh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Refresh()
    {
        if (playButton != null)
            playButton.UpdateButtonState();

        if (worldProgressUI != null)
            worldProgressUI.Refresh();
    }
}
