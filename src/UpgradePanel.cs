/*
 * Shop panel for the boots and pickaxe upgrades. The levels live in GameManager: this class reads
 * them, charges diamonds through SpendDiamonds, writes the new level back, applies the matching
 * config entry to GnomeMovement or PlayerMiningStats, and redraws both rows. Start wires the rows
 * and reapplies the saved levels, so gameplay values match the save before any purchase.
 */
using UnityEngine;

public class UpgradePanel : MonoBehaviour
{
    [Header("Upgrade Configs")]
    [SerializeField] private BootsConfig bootsConfig;
    [SerializeField] private PickaxeConfig pickaxeConfig;

    [Header("UI Items")]
    [SerializeField] private UpgradeItem bootsItem;
    [SerializeField] private UpgradeItem pickaxeItem;

    private void Start()
    {
        bootsItem.Setup(this, UpgradeType.Boots);
        pickaxeItem.Setup(this, UpgradeType.Pickaxe);

        // 🔹 Применяем сохранённые уровни при старте
        ApplyBoots(GameManager.Instance.BootsLevel);
        ApplyPickaxe(GameManager.Instance.PickaxeLevel);

        UpdateUI();
    }

    public void UpdateUI()
    {
        int bootsLvl = GameManager.Instance.BootsLevel;
        int pickaxeLvl = GameManager.Instance.PickaxeLevel;

        bootsItem.UpdateUI(bootsLvl, bootsConfig.costs);
        pickaxeItem.UpdateUI(pickaxeLvl, pickaxeConfig.costs);
    }

    public void BuyUpgrade(UpgradeType type)
    {
        switch (type)
        {
            case UpgradeType.Boots:
                {
                    int level = GameManager.Instance.BootsLevel; // 0–2
                    // The cap of 2 is checked here separately from the cost array length; with
                    // three-entry configs this allows levels 0, 1 and 2.
                    if (level >= 2) return; // 🚫 лимит 3 уровня

                    // The cost is indexed by the current level, so buying from level 0 charges
                    // costs[0] and moves to level 1.
                    int cost = bootsConfig.costs[level];
                    // SpendDiamonds decides whether the upgrade is affordable; if it returns false
                    // nothing changes and the rows are not redrawn.
                    if (GameManager.Instance.SpendDiamonds(cost))
                    {
                        SoundManager.Instance?.PlaySFX(SoundManager.SFXType.UpgradePurchase);

                        int newLevel = level + 1;
                        GameManager.Instance.SetBootsLevel(newLevel); // ✅ записали в GameManager и сохранили
                        // The level is stored first, then its effects are applied, then the rows
                        // are redrawn from GameManager with the new level.
                        ApplyBoots(newLevel);
                        UpdateUI();
                    }
                    break;
                }

            case UpgradeType.Pickaxe:
                {
                    int level = GameManager.Instance.PickaxeLevel; // 0–2
                    // The pickaxe follows the same cap, pricing and order as the boots.
                    if (level >= 2) return; // 🚫 лимит 3 уровня

                    int cost = pickaxeConfig.costs[level];
                    if (GameManager.Instance.SpendDiamonds(cost))
                    {
                        SoundManager.Instance?.PlaySFX(SoundManager.SFXType.UpgradePurchase);
                        
                        int newLevel = level + 1;
                        GameManager.Instance.SetPickaxeLevel(newLevel); // ✅ записали в GameManager и сохранили
                        ApplyPickaxe(newLevel);
                        UpdateUI();
                    }
                    break;
                }
        }
    }

    private void ApplyBoots(int level)
    {
        GnomeMovement gnome = FindObjectOfType<GnomeMovement>();
        // Nothing is applied when there is no GnomeMovement in the scene or the level is past the
        // end of moveSpeed.
        if (gnome != null && bootsConfig.moveSpeed.Length > level)
        {
            gnome.SetMoveSpeed(bootsConfig.moveSpeed[level]);
            gnome.SetAcceleration(bootsConfig.acceleration[level]);
        }
    }

    private void ApplyPickaxe(int level)
    {
        PlayerMiningStats stats = PlayerMiningStats.Instance;
        // Nothing is applied when PlayerMiningStats has no instance or the level is past the end
        // of minDamage.
        if (stats != null && pickaxeConfig.minDamage.Length > level)
        {
            stats.UpgradeDamage(pickaxeConfig.minDamage[level], pickaxeConfig.maxDamage[level]);
            stats.UpgradeSpeed(pickaxeConfig.interval[level]);
        }
    }
}

[System.Serializable]
public class BootsConfig
{
    /// <summary>
    /// Each array holds one entry per level from 0 to 2 and is indexed by the level.
    /// </summary>
    public int[] costs = new int[3];
    public float[] moveSpeed = new float[3];
    public float[] acceleration = new float[3];
}

[System.Serializable]
public class PickaxeConfig
{
    public int[] costs = new int[3];
    public int[] minDamage = new int[3];
    public int[] maxDamage = new int[3];
    public float[] interval = new float[3];
}
