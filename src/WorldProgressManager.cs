/*
 * Tracks whether each world index is completed and whether it is unlocked. Both flags are kept in
 * PlayerPrefs as 0/1 ints, under keys built from a shared prefix, the index and a suffix. A
 * persistent singleton loads the flags once in Awake, and OnWorldCompleted marks a world done,
 * unlocks the next one and saves at once. The query methods return false for indices out of range,
 * and world 0 is unlocked in code rather than from a saved key.
 */
using UnityEngine;

public class WorldProgressManager : MonoBehaviour
{
    public static WorldProgressManager Instance { get; private set; }

    private const string PROGRESS_KEY = "WorldProgress";

    /// <summary>
    /// This must be at least 1, because loading writes index 0 directly.
    /// </summary>
    [SerializeField] private int totalWorlds = 3;

    private bool[] worldCompleted;
    private bool[] worldUnlocked;

    public bool AllWorldsCompleted
    {
        get
        {
            // The result is true only when every world's completed flag is set.
            foreach (bool completed in worldCompleted)
                if (!completed) return false;
            return true;
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        LoadProgress();
    }

    private void LoadProgress()
    {
        worldCompleted = new bool[totalWorlds];
        worldUnlocked = new bool[totalWorlds];

        // Первый мир всегда открыт
        worldUnlocked[0] = true;

        for (int i = 0; i < totalWorlds; i++)
        {
            // World 2, for example, reads "WorldProgress_2_completed"; a missing key reads as 0,
            // which means false.
            worldCompleted[i] = PlayerPrefs.GetInt($"{PROGRESS_KEY}_{i}_completed", 0) == 1;
            if (i > 0)
                worldUnlocked[i] = PlayerPrefs.GetInt($"{PROGRESS_KEY}_{i}_unlocked", 0) == 1;
        }
    }

    public bool IsWorldCompleted(int index)
    {
        return index >= 0 && index < worldCompleted.Length && worldCompleted[index];
    }

    public bool IsWorldUnlocked(int index)
    {
        return index >= 0 && index < worldUnlocked.Length && worldUnlocked[index];
    }

    public void OnWorldCompleted(int worldIndex)
    {
        // An out-of-range index is ignored and nothing is saved.
        if (worldIndex < 0 || worldIndex >= worldCompleted.Length) return;

        worldCompleted[worldIndex] = true;
        PlayerPrefs.SetInt($"{PROGRESS_KEY}_{worldIndex}_completed", 1);

        // Открываем следующий мир
        int nextWorld = worldIndex + 1;
        // The last world has no next world, so only its completion is stored.
        if (nextWorld < worldUnlocked.Length)
        {
            worldUnlocked[nextWorld] = true;
            PlayerPrefs.SetInt($"{PROGRESS_KEY}_{nextWorld}_unlocked", 1);
        }

        PlayerPrefs.Save();
    }

    public int GetNextAvailableWorldIndex()
    {
        // The first world in index order that is unlocked but not completed is returned. With
        // unlocked flags true, true, false and completed flags true, false, false the result is 1,
        // and it is -1 when there is no such world.
        for (int i = 0; i < worldUnlocked.Length; i++)
        {
            if (worldUnlocked[i] && !worldCompleted[i])
                return i;
        }
        return -1;
    }

    /// <summary>
    /// This runs from the Inspector's context menu; it clears both flags in memory, deletes every
    /// key and unlocks world 0 again.
    /// </summary>
    [ContextMenu("Reset Progress")]
    public void ResetProgress()
    {
        for (int i = 0; i < totalWorlds; i++)
        {
            worldCompleted[i] = false;
            worldUnlocked[i] = i == 0;
            PlayerPrefs.DeleteKey($"{PROGRESS_KEY}_{i}_completed");
            PlayerPrefs.DeleteKey($"{PROGRESS_KEY}_{i}_unlocked");
        }
        PlayerPrefs.Save();
    }
}
