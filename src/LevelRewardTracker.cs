/*
 * Counts the diamonds gathered during a world run and shows the end-of-world reward panel.
 * LevelManager zeroes the count on entering a world, and the reset handler restores it on restart.
 * OnFinish opens the panel once per run, and ClaimReward pays the count into PlayerWallet once.
 * Only after that does the menu button appear; it closes the panel and goes to the menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelRewardTracker : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private GameObject rewardPanel;
    [SerializeField] private TextMeshProUGUI resultText;
    [SerializeField] private Button rewardButton;
    [SerializeField] private Button menuButton;

    private int currentDiamonds;
    /// <summary>
    /// rewardCalculated stops OnFinish from running twice in a run and is cleared only by
    /// ResetForNewWorld; rewardClaimed stops a second payment.
    /// </summary>
    private bool rewardCalculated;
    private bool rewardClaimed;

    public static LevelRewardTracker Instance { get; private set; }

    public int CurrentDiamonds => currentDiamonds;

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

        // The panel starts hidden, and the menu button stays hidden until a reward is claimed.
        if (rewardPanel != null) rewardPanel.SetActive(false);
        if (menuButton != null)
        {
            menuButton.onClick.AddListener(() =>
            {
                // The panel closes as the menu opens, so it does not stay over the menu.
                if (rewardPanel != null) rewardPanel.SetActive(false);
                LevelManager.Instance?.GoToMenu();
            });
        }
        if (rewardButton != null) rewardButton.onClick.AddListener(ClaimReward);
        if (menuButton != null) menuButton.gameObject.SetActive(false);
    }

    public void AddDiamond(int amount = 1)
    {
        currentDiamonds += amount;
    }

    public void SetDiamonds(int amount)
    {
        currentDiamonds = amount;
    }

    public void OnFinish()
    {
        if (rewardCalculated) return;
        rewardCalculated = true;
        rewardClaimed = false;

        if (rewardPanel != null) rewardPanel.SetActive(true);
        if (resultText != null) resultText.text = $"Собрано {currentDiamonds} алмазов";
        if (rewardButton != null) rewardButton.gameObject.SetActive(true);
        if (menuButton != null) menuButton.gameObject.SetActive(false);
    }

    private void ClaimReward()
    {
        if (rewardClaimed) return;
        rewardClaimed = true;
        SoundManager.Instance?.PlaySFX(SoundManager.SFXType.LevelComplete);
        // Pays the whole run's count at once, so 5 diamonds gathered over three sub-levels adds 5.
        PlayerWallet.Instance?.AddDiamonds(currentDiamonds);
        if (rewardButton != null) rewardButton.gameObject.SetActive(false);
        if (menuButton != null) menuButton.gameObject.SetActive(true);
    }

    public void ResetForNewWorld()
    {
        currentDiamonds = 0;
        rewardCalculated = false;
        rewardClaimed = false;
        if (rewardPanel != null) rewardPanel.SetActive(false);
        // The claim button is shown and the menu button hidden again so the next finish starts
        // from the unclaimed state.
        if (rewardButton != null) rewardButton.gameObject.SetActive(true);
        if (menuButton != null) menuButton.gameObject.SetActive(false);
    }
}
