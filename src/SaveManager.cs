/*
 * Persists GameManager's diamonds and upgrade levels to PlayerPrefs and restores them through
 * GameManager's setters, so loading raises the same change events as gameplay. Load and Save do
 * nothing while GameManager.Instance is unset, which is why GameManager.Initialize also calls
 * Load. Progress is saved on quit and whenever the application loses focus. Separate helpers store
 * daily reward state under a given key plus _Time, _Link and _Done suffixes.
 */
using System;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance { get; private set; }

    private const string DIAMONDS_KEY = "Diamonds";
    private const string BOOTS_KEY = "BootsLevel";
    private const string PICKAXE_KEY = "PickaxeLevel";

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Load();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Load()
    {
        if (GameManager.Instance == null) return;

        int loadedDiamonds = PlayerPrefs.GetInt(DIAMONDS_KEY, 0);
        int loadedBoots = PlayerPrefs.GetInt(BOOTS_KEY, 0);
        int loadedPickaxe = PlayerPrefs.GetInt(PICKAXE_KEY, 0);

        GameManager.Instance.SetDiamonds(loadedDiamonds);
        GameManager.Instance.SetBootsLevel(loadedBoots);
        GameManager.Instance.SetPickaxeLevel(loadedPickaxe);
    }

    public void Save()
    {
        if (GameManager.Instance == null) return;

        PlayerPrefs.SetInt(DIAMONDS_KEY, GameManager.Instance.Diamonds);
        PlayerPrefs.SetInt(BOOTS_KEY, GameManager.Instance.BootsLevel);
        PlayerPrefs.SetInt(PICKAXE_KEY, GameManager.Instance.PickaxeLevel);
        PlayerPrefs.Save();
    }

    public void SaveDailyReward(string saveKey, DateTime nextClaimTime, bool externalLinkClicked, bool oneTimeCompleted)
    {
        // PlayerPrefs has no 64-bit integer type, so the DateTime's ToBinary value is stored as a
        // decimal string and parsed back in LoadDailyReward.
        PlayerPrefs.SetString(saveKey + "_Time", nextClaimTime.ToBinary().ToString());
        PlayerPrefs.SetInt(saveKey + "_Link", externalLinkClicked ? 1 : 0);
        PlayerPrefs.SetInt(saveKey + "_Done", oneTimeCompleted ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void ResetAllDailyRewards()
    {
        // Only these three keys are cleared; rewards saved under any other key remain.
        string[] keys = new string[] { "DailyReward_1", "DailyReward_2", "DailyReward_3" };
        foreach (string key in keys)
        {
            PlayerPrefs.DeleteKey(key + "_Time");
            PlayerPrefs.DeleteKey(key + "_Link");
            PlayerPrefs.DeleteKey(key + "_Done");
        }
        PlayerPrefs.Save();
    }

    public void LoadDailyReward(string saveKey, out DateTime nextClaimTime, out bool externalLinkClicked, out bool oneTimeCompleted)
    {
        string timeString = PlayerPrefs.GetString(saveKey + "_Time", "");
        // With no saved time, the next claim time is the current moment.
        nextClaimTime = string.IsNullOrEmpty(timeString) ? DateTime.Now : DateTime.FromBinary(Convert.ToInt64(timeString));

        externalLinkClicked = PlayerPrefs.GetInt(saveKey + "_Link", 0) == 1;
        oneTimeCompleted = PlayerPrefs.GetInt(saveKey + "_Done", 0) == 1;
    }

    private void OnApplicationQuit()
    {
        Save();
    }

    private void OnApplicationFocus(bool focus)
    {
        // Saves only when focus is lost, not when it returns.
        if (!focus)
        {
            Save();
        }
    }
}
