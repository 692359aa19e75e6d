/*
 * Holds the diamond count and the boots and pickaxe upgrade levels, and raises an event with the
 * new value on every change so listeners can update. Initialize makes the first instance the
 * persistent singleton and asks SaveManager to load saved values through the setters; later
 * instances destroy themselves. Upgrade setters write to PlayerPrefs immediately, while diamonds
 * reach storage only through SaveManager.Save.
 */
using System;
using UnityEngine;

public class GameManager : MonoBehaviour, IGameModule
{
    public static GameManager Instance { get; private set; }

    [Header("Diamonds")]
    [SerializeField] private int currentDiamonds;
    private int diamonds;
    public int Diamonds => diamonds;

    private bool isInitialized = false;

    [Header("Upgrade Levels")]
    [SerializeField] private int bootsLevel;
    [SerializeField] private int pickaxeLevel;
    public int BootsLevel => bootsLevel;
    public int PickaxeLevel => pickaxeLevel;

    public event Action<int> OnDiamondsChanged;
    public event Action<int> OnBootsLevelChanged;
    public event Action<int> OnPickaxeLevelChanged;

    public void Initialize()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            SaveManager.Instance?.Load();
            isInitialized = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void UpdateInspectorDisplay()
    {
        currentDiamonds = diamonds;
    }

    private void OnValidate()
    {
        // Reacts only in play mode after Initialize, so inspector edits outside that leave
        // diamonds untouched.
        if (!isInitialized || !Application.isPlaying) return;

        if (currentDiamonds != diamonds)
        {
            SetDiamonds(currentDiamonds);
        }
    }

    public void AddDiamonds(int amount)
    {
        // Zero or negative amounts are ignored and raise no event.
        if (amount <= 0) return;

        diamonds += amount;
        UpdateInspectorDisplay();
        OnDiamondsChanged?.Invoke(diamonds);
    }

    public bool SpendDiamonds(int amount)
    {
        // A spend larger than the balance fails with no change; for example, spending 5 against a
        // balance of 3 returns false.
        if (amount <= 0 || diamonds < amount)
            return false;

        diamonds -= amount;
        UpdateInspectorDisplay();
        OnDiamondsChanged?.Invoke(diamonds);
        return true;
    }

    public void SetDiamonds(int amount)
    {
        diamonds = amount;
        UpdateInspectorDisplay();
        OnDiamondsChanged?.Invoke(diamonds);
    }

    public void SetBootsLevel(int level)
    {
        bootsLevel = level;
        PlayerPrefs.SetInt("BootsLevel", level);
        OnBootsLevelChanged?.Invoke(level);
    }

    public void SetPickaxeLevel(int level)
    {
        pickaxeLevel = level;
        PlayerPrefs.SetInt("PickaxeLevel", level);
        OnPickaxeLevelChanged?.Invoke(level);
    }

    [ContextMenu("Reset All Progress")]
    public void ResetProgress()
    {
        SetDiamonds(0);
        SetBootsLevel(0);
        SetPickaxeLevel(0);

        // The level setters above just wrote 0 under these keys; after deletion, loads fall back
        // to their default of 0 anyway.
        PlayerPrefs.DeleteKey("Diamonds");
        PlayerPrefs.DeleteKey("BootsLevel");
        PlayerPrefs.DeleteKey("PickaxeLevel");
        PlayerPrefs.Save();
    }
}
