/*
 * Shows a defeat screen where the revive button appears at once and the exit button only after
 * exitButtonDelay seconds of unscaled time. Either button hides the panel, then asks LevelManager
 * to restart the sub-level or to leave to the menu without saving.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DefeatPanel : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Button reviveButton;
    [SerializeField] private Button exitButton;

    [SerializeField] private float exitButtonDelay = 3f;

    private Tween exitButtonDelayCall;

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
        // Hidden again on each Show, and an earlier Show's delay cancelled, so the exit button waits
        // out the delay every time.
        exitButton.gameObject.SetActive(false);
        exitButtonDelayCall?.Kill();

        // ignoreTimeScale and SetUpdate(true) let this delay run out even while Time.timeScale is
        // 0.
        exitButtonDelayCall = DOVirtual.DelayedCall(exitButtonDelay, () =>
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
