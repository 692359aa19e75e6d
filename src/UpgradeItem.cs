/*
 * One upgrade row in the shop. Setup links it to its UpgradePanel and type, UpgradePanel then
 * pushes the level and cost table into UpdateUI, and the buy button hands the type back to
 * UpgradePanel.BuyUpgrade.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeItem : MonoBehaviour
{
    [SerializeField] private UpgradeType upgradeType;

    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private TextMeshProUGUI costText;

    [SerializeField] private Button buyButton;

    [SerializeField] private Image currencyImage;

    private UpgradePanel panel;
    private int currentLevel;
    private bool isMaxLevel;

    public void Setup(UpgradePanel panel, UpgradeType type)
    {
        this.panel = panel;
        upgradeType = type;
        buyButton.onClick.AddListener(OnBuyClicked);
    }

    public void UpdateUI(int level, int[] costs)
    {
        currentLevel = level;
        int displayLevel = level + 1;
        // The last cost entry marks the top level: with three costs, levels 0 and 1 show costs[0]
        // and costs[1], and level 2 shows MAX. The displayed level is one-based, so level 0 reads
        // as 1.
        isMaxLevel = level >= costs.Length - 1;

        string title = upgradeType == UpgradeType.Boots ? "Скорость" : "Сила";
        if (titleText != null)
            titleText.text = title;

        levelText.text = $"Ур. {displayLevel}";

        if (isMaxLevel)
        {
            costText.text = "MAX";
            buyButton.interactable = false;

            if (currencyImage != null)
                currencyImage.gameObject.SetActive(false);
        }
        else
        {
            int cost = costs[level];
            costText.text = cost.ToString();
            buyButton.interactable = true;

            if (currencyImage != null)
                currencyImage.gameObject.SetActive(true);
        }
    }

    private void OnBuyClicked()
    {
        panel.BuyUpgrade(upgradeType);
    }
}
