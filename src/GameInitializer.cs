/*
 * Bootstraps the game once per run. An early-running component publishes its settings and canvas
 * through static properties and survives scene loads. During Awake it initializes the listed
 * modules in array order, and in Start it additively loads the game scene unless that scene is
 * already open. Saving is handed to a child SaveManager when the object is destroyed or the app
 * loses focus.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The negative order makes this Awake run before default-order scripts, so the static properties
/// are set before those scripts read them.
/// </summary>
[DefaultExecutionOrder(-999)]
public class GameInitializer : MonoBehaviour
{
    [SerializeField] private GameSettings settings;
    
    [SerializeField] private Canvas systemCanvas;
    [SerializeField] private EventSystem eventSystem;


    [Header("Managers (will be initialized in order)")]
    [SerializeField] private MonoBehaviour[] coreModules;
    
    private static GameInitializer _instance;
    public static Canvas SystemCanvas { get; private set; }
    public static GameObject InitializerObject { get; private set; }
    public static GameSettings Settings { get; private set; }
    public static bool IsInitialized { get; private set; }
    public static bool IsStartInitialized { get; private set; }
    
    private void Awake()
    {
        // Reserves room for 500 tweens and 125 sequences.
        DOTween.SetTweensCapacity(500, 125);
        
        // Later copies destroy themselves, so the static properties keep pointing at the first
        // instance.
        if(IsInitialized)
        {
            Destroy(gameObject);
            return;
        }
        
        IsInitialized = true;
        
        _instance = this;
        Settings = settings;
        SystemCanvas = systemCanvas;
        InitializerObject = gameObject;
        
        if (eventSystem != null)
        {
            eventSystem.gameObject.AddComponent<StandaloneInputModule>();
        }
        
        DontDestroyOnLoad(gameObject);
        systemCanvas.gameObject.SetActive(true);
        
        Application.targetFrameRate = settings.targetFrameRate;
        
        // Initialize all core modules in order
        foreach (var module in coreModules)
        {
            // Modules are initialized in array order. Null entries fail this test and are skipped
            // without a message below, while non-module components only log a warning.
            if (module is IGameModule gameModule)
            {
                gameModule.Initialize();
                continue;
            }

            if (module == null)
            {
                continue;
            }

            Debug.LogWarning($"Module {module.name} doesn't implement IGameModule and won't be initialized automatically.");
        }
        
        Debug.Log("[Initializer] Core modules initialized.");
    }
    
    private void Start()
    {
        // The flag is static, so the scene load happens at most once per run, whichever instance
        // reaches Start.
        if (IsStartInitialized)
        {
            return;
        }
        
        IsStartInitialized = true;
        
        if(!SceneManager.GetSceneByName(settings.gameScene).isLoaded)
        {
            // Additive mode keeps this scene's objects loaded alongside the game scene.
            SceneManager.LoadScene(settings.gameScene, LoadSceneMode.Additive);
            
            Debug.Log($"[Initializer] Loading game scene: {settings.gameScene}");
                
            return;
        }
        
        
        Debug.Log($"[Initializer] Game scene '{settings.gameScene}' is already loaded. Skipping load.");
    }
    
    private void OnDestroy()
    {
        SaveGame();
    }
    
    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            SaveGame();
        }
    }
    
    private void SaveGame()
    {        
        // Searches this object and its children, so the SaveManager must sit under the initializer
        // to be found.
        var saveManager = GetComponentInChildren<SaveManager>();
        if (saveManager != null)
        {
            saveManager.Save();
            return;
        }
        
        Debug.LogWarning("[Initializer] SaveManager not found");
    }
    
    public static bool IsModuleInitialized(System.Type moduleType)
    {
        // Returns true only if a component of exactly this type is listed in coreModules. Derived
        // types don't match, and whether Initialize ran is not checked.
        if (Instance == null) return false;
        
        foreach (var module in Instance.coreModules)
        {
            if (module != null && module.GetType() == moduleType)
                return true;
        }
        return false;
    }
    
    public static GameInitializer Instance
    {
        get
        {
            if (_instance == null)
            {
                // Lazy lookup for callers that run before Awake has set _instance; it still
                // returns null if no GameInitializer exists.
                _instance = FindObjectOfType<GameInitializer>();
            }
            return _instance;
        }
    }
}
