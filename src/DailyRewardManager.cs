/*
 * Drives one reward task button that grants diamonds through GameManager, either once or again
 * after a cooldown, and can require a completed world and a click on an external link. Start wires
 * the claim and link buttons and loads three values from SaveManager under saveKey: the next claim
 * time, the link-clicked flag and the completed flag. Update then redraws the button, bonus cell,
 * timer and link button every frame from those values. ClaimReward, OnExternalLinkButtonClicked
 * and ResetTimer change that state, and each saves it straight away.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardManager : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private Button claimButton;
    [SerializeField] private Image claimButtonImage;
    [SerializeField] private TextMeshProUGUI buttonText;
    [SerializeField] private GameObject bonusCell;
    [SerializeField] private TextMeshProUGUI bonusText;
    [SerializeField] private TextMeshProUGUI timerText;
    [SerializeField] private Button externalLinkButton; // Кнопка для внешней ссылки (если нужна)
    /// <summary>
    /// Chooses the mode for Update and ClaimReward: one-time tasks ignore the cooldown and stay
    /// locked once oneTimeCompleted is set, while repeatable tasks are gated by nextClaimTime.
    /// </summary>
    [SerializeField] private bool isOneTime = false; // Если true, это одноразовое задание

    [Header("Conditions")]
    [SerializeField] private bool requireLevelCompletion = false;
    [SerializeField] private bool requireExternalLink = false;
    
    [Header("Colors")]
    [SerializeField] private Color readyColor = Color.green;
    [SerializeField] private Color waitingColor = Color.gray;
    [SerializeField] private Color doneColor = Color.green;

    [Header("Reward Settings")]
    [SerializeField] private int rewardAmount = 5;
    /// <summary>
    /// Added to the moment of a claim to get the next claim time; claiming at 12:00 with 6 gives
    /// 18:00.
    /// </summary>
    [SerializeField] private float cooldownHours = 6f;
    [SerializeField] private string externalLinkURL = "https://yourgame.com";

    [Header("Save Key (unique for each task)")]
    [SerializeField] private string saveKey = "DailyReward_1";

    /// <summary>
    /// Local-clock moment from which a repeatable claim is allowed; left at its default it is
    /// already in the past, so claiming is open until the first claim sets it.
    /// </summary>
    private DateTime nextClaimTime;
    private bool externalLinkClicked = false; // Нажата ли кнопка ссылки
    private bool oneTimeCompleted = false; // Выполнено ли одноразовое задание

    private void Start()
    {
        if (bonusText != null) bonusText.text = $"{rewardAmount}";
        claimButton.onClick.AddListener(ClaimReward);
        
        if (externalLinkButton != null)
            externalLinkButton.onClick.AddListener(OnExternalLinkButtonClicked);

        // Runs before the first Update, so the first frame already draws the saved state instead
        // of the field defaults.
        LoadState();
        
        // Для разового бонуса показываем сразу
        if (isOneTime)
        {
            if (bonusCell != null) bonusCell.SetActive(true);
            if (timerText != null) timerText.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (isOneTime)
            UpdateOneTimeMode();
        else
            UpdateRepeatableMode();
    }

    private void UpdateRepeatableMode()
    {
        // The two gates are kept apart: the time gate alone decides whether the bonus or the
        // countdown shows, while the conditions only change the button's state inside the open
        // window.
        bool canClaimByTime = CanClaim();
        bool canClaim = canClaimByTime && AreConditionsMet();
        
        if (canClaimByTime)
        {
            bonusCell?.SetActive(true);
            timerText?.gameObject.SetActive(false);
        }
        else
        {
            bonusCell?.SetActive(false);
            if (timerText != null)
            {
                timerText.gameObject.SetActive(true);
                timerText.text = FormatTime(nextClaimTime - DateTime.Now);
            }
        }

        claimButton.gameObject.SetActive(true);
        
        if (canClaimByTime)
        {
            claimButton.interactable = canClaim;
            claimButtonImage.color = canClaim ? readyColor : waitingColor;
            buttonText.text = canClaim ? "Забрать" : "Недоступно";
        }
        else
        {
            claimButton.interactable = false;
            claimButtonImage.color = waitingColor;
            // While waiting, the button itself shows the same countdown as the timer text.
            buttonText.text = FormatTime(nextClaimTime - DateTime.Now);
        }

        if (externalLinkButton != null)
        {
            // The link button shows only while the window is open, the task needs the link and it
            // has not been clicked yet; after a click it hides until ClaimReward clears the flag.
            bool showLink = canClaimByTime && requireExternalLink && !externalLinkClicked;
            externalLinkButton.gameObject.SetActive(showLink);
            externalLinkButton.interactable = !externalLinkClicked;
        }
    }

    private void UpdateOneTimeMode()
    {
        bonusCell?.SetActive(true);
        timerText?.gameObject.SetActive(false);
        claimButton.gameObject.SetActive(true);
        
        if (oneTimeCompleted)
        {
            claimButton.interactable = false;
            claimButtonImage.color = doneColor;
            buttonText.text = "Выполнено";
            externalLinkButton?.gameObject.SetActive(false);
        }
        else
        {
            bool canClaim = AreConditionsMet();
            claimButton.interactable = canClaim;
            claimButtonImage.color = canClaim ? readyColor : waitingColor;
            buttonText.text = canClaim ? "Забрать" : "Недоступно";
            
            if (externalLinkButton != null)
            {
                bool showLink = requireExternalLink && !externalLinkClicked;
                externalLinkButton.gameObject.SetActive(showLink);
                externalLinkButton.interactable = !externalLinkClicked;
            }
        }
    }

    private bool CanClaim()
    {
        return DateTime.Now >= nextClaimTime;
    }

    private bool AreConditionsMet()
    {
        // Проверка: пройден ли хотя бы один мир
        if (requireLevelCompletion && !IsLevelCompleted())
            return false;

        // Проверка: нажата ли кнопка ссылки
        if (requireExternalLink && !externalLinkClicked)
            return false;

        // With neither requirement enabled, the conditions are always met.
        return true;
    }

    // Проверяет, пройден ли хотя бы один мир
    private bool IsLevelCompleted()
    {
        // With no WorldProgressManager present the level condition counts as unmet; otherwise
        // worlds 0 to 2 are checked and a single completed world is enough.
        if (WorldProgressManager.Instance != null)
        {
            // Проверяем пройден ли хотя бы один мир
            for (int i = 0; i < 3; i++)
            {
                if (WorldProgressManager.Instance.IsWorldCompleted(i))
                    return true;
            }
        }
        return false;
    }

    public void ClaimReward()
    {
        if (isOneTime)
        {
            // ClaimReward is public, so the gates are checked here as well as in Update, and a
            // completed one-time task never pays twice.
            if (!AreConditionsMet() || oneTimeCompleted) return;
            
            GameManager.Instance?.AddDiamonds(rewardAmount);
            oneTimeCompleted = true;
        }
        else
        {
            if (!CanClaim() || !AreConditionsMet()) return;
            
            GameManager.Instance?.AddDiamonds(rewardAmount);
            // The next window starts cooldownHours after the actual claim, not after the previous
            // deadline, and the link flag is then cleared so each cycle needs a fresh click.
            nextClaimTime = DateTime.Now.AddHours(cooldownHours);
            // Сбрасываем состояние ссылки для следующего раза
            externalLinkClicked = false;
        }
        
        // A rejected claim has already returned by this point, so only a successful claim is
        // saved.
        SaveState();
    }

    public void OnExternalLinkButtonClicked()
    {
        if (!string.IsNullOrEmpty(externalLinkURL))
        {
            string url = externalLinkURL;
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                url = "https://" + url;
                
            Application.OpenURL(url);
            // The flag is set as soon as OpenURL is called; whether the page loaded is not
            // checked.
            externalLinkClicked = true;
            SaveState();
        }
    }

    private void LoadState()
    {
        // The out parameters overwrite all three fields; when SaveManager is absent the call is
        // skipped and the fields keep their initial values.
        SaveManager.Instance?.LoadDailyReward(saveKey, out nextClaimTime, out externalLinkClicked, out oneTimeCompleted);
    }

    private void SaveState()
    {
        SaveManager.Instance?.SaveDailyReward(saveKey, nextClaimTime, externalLinkClicked, oneTimeCompleted);
    }

    private string FormatTime(TimeSpan time)
    {
        // Zero or negative spans print as all zeros; otherwise 5 h 3 min 7 s left prints as
        // 05:03:07.
        if (time.TotalSeconds <= 0) return "00:00:00";
        return $"{time.Hours:D2}:{time.Minutes:D2}:{time.Seconds:D2}";
    }

    [ContextMenu("Reset Timer")]
    public void ResetTimer()
    {
        // Setting the time to now makes CanClaim true at once; the completed flag is cleared only
        // for one-time tasks, and the result is saved.
        nextClaimTime = DateTime.Now;
        externalLinkClicked = false;
        if (isOneTime)
            oneTimeCompleted = false;
        SaveState();
    }
}
