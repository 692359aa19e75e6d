/*
 * Shows per-world state markers and a progress label from WorldProgressManager, redrawn on each
 * enable and whenever Refresh is called.
 */
using UnityEngine;
using TMPro;

public class WorldProgressUI : MonoBehaviour
{
    [System.Serializable]
    public class WorldStateObjects
    {
        public GameObject completed;
        public GameObject current;
        public GameObject locked;
    }

    [SerializeField] private WorldStateObjects[] worlds;
    [SerializeField] private TextMeshProUGUI currentLevelText;

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (WorldProgressManager.Instance == null) return;

        // A value of -1 means every world is done; otherwise the label is one-based, so index 1 of
        // 3 worlds reads as 2 / 3.
        int currentWorldIndex = WorldProgressManager.Instance.GetNextAvailableWorldIndex();
        int totalWorlds = worlds.Length;

        if (currentLevelText != null)
        {
            if (currentWorldIndex == -1) // все пройдены
                currentLevelText.text = "Все уровни пройдены!";
            else
                currentLevelText.text = $"Текущий уровень {currentWorldIndex + 1} / {totalWorlds}";
        }

        for (int i = 0; i < worlds.Length; i++)
        {
            bool isCompleted = WorldProgressManager.Instance.IsWorldCompleted(i);
            bool isUnlocked = WorldProgressManager.Instance.IsWorldUnlocked(i);
            // At most one of the three objects is active per world: completed, current, or locked
            // for everything else, including unlocked worlds that are not the next one.
            bool isCurrent = !isCompleted && isUnlocked && (i == currentWorldIndex);

            var world = worlds[i];
            if (world.completed != null)
                world.completed.SetActive(isCompleted);
            if (world.current != null)
                world.current.SetActive(isCurrent);
            if (world.locked != null)
                world.locked.SetActive(!isCompleted && !isCurrent);
        }
    }
}
