using UnityEngine;

public class ProgressResetHandler : MonoBehaviour
{
    public void ResetAllProgress()
    {
        // 🔹 Сброс всех миров
        if (WorldProgressManager.Instance != null)
            WorldProgressManager.Instance.ResetProgress();

        // 🔹 Сброс обучения
        PlayerPrefs.DeleteKey("TutorialCompleted");

        // 🔹 Сброс GameManager (алмазы + уровни улучшений)
        if (GameManager.Instance != null)
        {
            GameManager.Instance.SetDiamonds(0);
            GameManager.Instance.SetBootsLevel(0);
            GameManager.Instance.SetPickaxeLevel(0);
        }

        // 🔹 Сброс ежедневных заданий (timer + claimed state)
        SaveManager.Instance?.ResetAllDailyRewards();
        // The tasks hold their state in memory too, loaded only when they first start.
        foreach (DailyRewardManager task in Object.FindObjectsOfType<DailyRewardManager>(true))
            task.ResetTimer();

        // 🔹 Сброс добычи игрока (кирка)
        PlayerMiningStats stats = PlayerMiningStats.Instance;
        if (stats != null)
        {
            // Hard-coded base stats; these must match the first entries of the pickaxe and boots
            // configs to stay consistent with level 0.
            stats.UpgradeDamage(3, 8); // урон 3-8
            stats.UpgradeSpeed(0.3f);  // интервал удара
        }

        // 🔹 Сброс скорости гнома (ботинки)
        GnomeMovement gnome = Object.FindObjectOfType<GnomeMovement>();
        if (gnome != null)
        {
            gnome.SetMoveSpeed(5f);
            gnome.SetAcceleration(10f);
        }

        // 🔹 Сброс кошелька алмазов
        if (PlayerWallet.Instance != null)
        {
            PlayerWallet.Instance.SetDiamonds(0);
        }

        // 🔹 Обновляем UI
        UpgradePanel panel = Object.FindObjectOfType<UpgradePanel>();
        if (panel != null)
            panel.UpdateUI();

        // 🔹 Обновление главного меню
        MainMenuUI menu = Object.FindObjectOfType<MainMenuUI>();
        if (menu != null)
        {
            menu.Refresh();
        }

        // 🔹 Закрываем панель заданий
        PanelToggleButton panelToggle = Object.FindObjectOfType<PanelToggleButton>();
        // Closes the first PanelToggleButton found, which is assumed to be the tasks panel.
        panelToggle?.Close();

        Debug.Log("Прогресс полностью сброшен, включая задания.");
    }
}
