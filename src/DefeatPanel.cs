using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DefeatPanel : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Button reviveButton;
    [SerializeField] private Button exitButton;

    [SerializeField] private float exitButtonDelay = 3f;

    private void Awake()
    {
        panel.SetActive(false);
        exitButton.gameObject.SetActive(false);

        reviveButton.onClick.AddListener(OnRevive);
        exitButton.onClick.AddListener(OnExit);
    }

    public void Show()
    {
        panel.SetActive(true);
        reviveButton.gameObject.SetActive(true);
        // Hidden again on each Show so the exit button waits out the delay every time.
        exitButton.gameObject.SetActive(false);

        // Unscaled time, so the exit button still appears while the game is paused at time scale
        // zero.
        DOVirtual.DelayedCall(exitButtonDelay, () =>
        {
            exitButton.gameObject.SetActive(true);
        }, ignoreTimeScale: true).SetUpdate(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    private void OnRevive()
    {
        Hide();
        LevelManager.Instance.RestartSubLevel();
    }

    private void OnExit()
    {
        Hide();
        LevelManager.Instance.ExitToMenuWithoutSaving();
    }
}
