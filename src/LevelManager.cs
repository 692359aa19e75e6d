/*
 * Runs the game loop. At start it plays the tutorial level or goes to the menu, and StartWorld
 * loads the first sub-level of an unlocked world. Each level change happens behind the transition
 * overlay: Show fades in, its callback swaps the level instance and moves the player, then Hide
 * fades out and its callback starts the timer, marks the game active and shows the joystick. A
 * finish advances to the next sub-level, or on the last one opens the reward panel and reports
 * world completion. Timer expiry opens the defeat panel, and RestartSubLevel or
 * ExitToMenuWithoutSaving continue from there.
 */
using UnityEngine;

/// <summary>
/// One sub-level entry: the prefab instantiated for it, where the player is placed, and the seconds
/// given to the timer when it starts or restarts.
/// </summary>
[System.Serializable]
public class SubLevelData
{
    public GameObject prefab;
    /// <summary>
    /// When null, the player is not moved, because PlacePlayerAtSubLevelSpawn returns early.
    /// </summary>
    public Transform spawnPoint;
    [Tooltip("Время на прохождение подуровня в секундах")]
    public float timeLimit = 60f;
}

/// <summary>
/// A world is an ordered list of sub-levels played from index 0, and finishing the last index
/// completes the world.
/// </summary>
[System.Serializable]
public class WorldData
{
    public string worldName;
    public SubLevelData[] subLevels;
}

public class LevelManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform player;
    [SerializeField] private LevelTimer timer;
    [SerializeField] private LevelResetHandler resetHandler;
    [SerializeField] private Transform menuSpawnPoint;
    [SerializeField] private DefeatPanel defeatPanel;
    [SerializeField] private TransitionOverlay transitionOverlay;

    [Header("Tutorial Level")]
    [SerializeField] private GameObject tutorialLevelPrefab;
    [SerializeField] private Transform tutorialSpawnPoint;

    [Header("Worlds Setup")]
    [SerializeField] private WorldData[] worlds;
    [Header("Transitions")]
    [SerializeField] private float transitionDuration = 0.3f;

    /// <summary>
    /// With currentSubLevelIndex, this picks the spawn point and time limit used on restart and on
    /// finish, so it must stay valid while a world is being played.
    /// </summary>
    private int currentWorldIndex;
    private int currentSubLevelIndex;
    /// <summary>
    /// Only one level instance exists at a time: every load destroys the previous one first, and
    /// both menu paths also set this to null.
    /// </summary>
    private GameObject currentLevelInstance;
    /// <summary>
    /// False during transitions, after defeat and after a finish; it turns true only once an
    /// overlay has finished hiding and the timer has started.
    /// </summary>
    private bool isGameActive;

    /// <summary>
    /// Used instead of a sub-level's timeLimit while isTutorialLevel is true, both on the first
    /// start and on every restart.
    /// </summary>
    [SerializeField] private float tutorialTimeLimit = 120f;
    /// <summary>
    /// Selects the tutorial branch in restart, finish handling and the time-limit lookup;
    /// StartWorld clears it.
    /// </summary>
    private bool isTutorialLevel;

    [SerializeField] private TutorialController tutorialController;
    [SerializeField] private FloatingJoystick floatingJoystick;

    public static LevelManager Instance { get; private set; }

    public bool IsGameActive => isGameActive;

    /// <summary>
    /// Keeps the first LevelManager as Instance, and any later one destroys its whole GameObject.
    /// </summary>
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
    }

    private void Start()
    {
        // With no worlds configured it stops here, so the timer event is never subscribed and
        // neither the tutorial nor the menu starts.
        if (worlds.Length == 0)
        {
            Debug.LogError("No worlds defined!");
            return;
        }

        // Subscribed once, so OnTimeExpired handles every expiry, in the tutorial and in worlds
        // alike.
        timer.OnTimeExpired += OnTimeExpired;
        // A missing key reads as 0, so a fresh install counts as not completed.
        bool tutorialCompleted = PlayerPrefs.GetInt("TutorialCompleted", 0) == 1;
        // The tutorial runs only if settings exist, enable it, it is not completed and a prefab is
        // assigned; otherwise the game opens on the menu.
        if (GameInitializer.Settings != null
            && GameInitializer.Settings.enableTutorial
            && !tutorialCompleted
            && tutorialLevelPrefab != null)
        {
            StartTutorialLevel();
            return;
        }

        GoToMenu();
    }

    private void StartTutorialLevel()
    {
        // Set before the transition so that later restart and finish calls take the tutorial
        // branch.
        isTutorialLevel = true;

        SimpleCameraController.Instance?.SwitchToGame();

        MainMenuUI.Instance?.Hide();
        PlayerWallet.Instance?.Hide();

        // The overlay shows, the level is swapped behind it, the overlay hides, and only the start
        // panel's callback then starts the timer and activates play.
        transitionOverlay.Show(transitionDuration, () =>
        {
            LoadTutorialLevel();
            transitionOverlay.Hide(transitionDuration, () =>
            {
                tutorialController.ShowStartPanel(() =>
                {
                    timer.StartTimer(tutorialTimeLimit);
                    isGameActive = true;
                    floatingJoystick?.Show();
                });
            });
        });
    }

    private void LoadTutorialLevel()
    {
        // This is also the tutorial restart path, so a fresh copy of the prefab replaces the old
        // state instead of going through LevelResetHandler.
        if (currentLevelInstance != null)
            Destroy(currentLevelInstance);

        currentLevelInstance = Instantiate(tutorialLevelPrefab);
        SoundManager.Instance?.PlayMusic(SoundManager.MusicType.Game);
        PlayerMiningStats.Instance?.ResetState();
        // The diamond count returns to zero on every tutorial load, restarts included.
        LevelRewardTracker.Instance?.ResetForNewWorld();

        if (tutorialSpawnPoint != null)
        {
            // The CharacterController is disabled while teleporting, because an enabled controller
            // can overwrite a direct position change; it is re-enabled afterwards.
            CharacterController cc = player.GetComponent<CharacterController>();
            if (cc != null) cc.enabled = false;

            player.position = tutorialSpawnPoint.position;
            player.rotation = tutorialSpawnPoint.rotation;

            if (cc != null) cc.enabled = true;
        }
    }

    public void StartWorld(int worldIndex)
    {
        // An out-of-range index is ignored without a message.
        if (worldIndex < 0 || worldIndex >= worlds.Length)
            return;

        // Without a progress manager, every world is treated as unlocked.
        if (WorldProgressManager.Instance != null && !WorldProgressManager.Instance.IsWorldUnlocked(worldIndex))
        {
            Debug.Log("Мир заблокирован");
            return;
        }
        SoundManager.Instance?.PlayMusic(SoundManager.MusicType.Game);

        isTutorialLevel = false;
        currentWorldIndex = worldIndex;
        currentSubLevelIndex = 0;

        SimpleCameraController.Instance?.SwitchToGame();

        MainMenuUI.Instance?.Hide();
        PlayerWallet.Instance?.Hide();

        transitionOverlay.Show(transitionDuration, () =>
        {
            LoadSubLevel(currentWorldIndex, currentSubLevelIndex);
            transitionOverlay.Hide(transitionDuration, () =>
            {
                // Uses sub-level 0's limit, which matches the index reset above.
                timer.StartTimer(worlds[currentWorldIndex].subLevels[0].timeLimit);
                isGameActive = true;
                Debug.Log("Joystick Instance: " + (FloatingJoystick.Instance != null ? FloatingJoystick.Instance.name : "NULL"));

                FloatingJoystick.Instance?.Show();
            });
        });
    }

    private void LoadSubLevel(int worldIndex, int subLevelIndex)
    {
        // The old instance is destroyed before the bounds and prefab checks, so an out-of-range
        // index or a missing prefab leaves no level in the scene and the player unmoved.
        if (currentLevelInstance != null)
        {
            Destroy(currentLevelInstance);
        }

        WorldData world = worlds[worldIndex];
        if (subLevelIndex >= world.subLevels.Length)
            return;

        SubLevelData subData = world.subLevels[subLevelIndex];
        if (subData.prefab == null)
            return;

        currentLevelInstance = Instantiate(subData.prefab);
        PlayerMiningStats.Instance?.ResetState();

        // Diamonds reset only on entering a world, so they add up across its sub-levels: 3 in
        // sub-level 0 and 2 in sub-level 1 give 5 at the finish.
        if (subLevelIndex == 0)
        {
            LevelRewardTracker.Instance?.ResetForNewWorld();
        }

        // The snapshot is taken right after instantiation, so a restart returns to the prefab's
        // initial state and to the diamond count held on entry.
        if (resetHandler != null)
        {
            resetHandler.SetLevelContainer(currentLevelInstance.transform);
            resetHandler.CacheCurrentLevelState();
        }

        PlacePlayerAtSubLevelSpawn(worldIndex, subLevelIndex);
    }

    private void PlacePlayerAtSubLevelSpawn(int worldIndex, int subLevelIndex)
    {
        // Same disable, move, enable pattern as the tutorial spawn; a null spawn point leaves the
        // player in place.
        Transform spawnPoint = worlds[worldIndex].subLevels[subLevelIndex].spawnPoint;
        if (spawnPoint == null) return;
        CharacterController cc = player.GetComponent<CharacterController>();
        if (cc != null) cc.enabled = false;

        player.position = spawnPoint.position;
        player.rotation = spawnPoint.rotation;

        if (cc != null) cc.enabled = true;
    }

    private void RestartCurrentSubLevel()
    {
        SoundManager.Instance?.PlayMusic(SoundManager.MusicType.Game);
        // Buffs are cancelled before the reset so that speed and mining interval return to their
        // pre-potion values.
        MagicPotionBehaviour.CancelBuffs();

        // The tutorial is rebuilt from its prefab, while world sub-levels are restored in place by
        // the reset handler and keep the same instance.
        if (isTutorialLevel)
        {
            LoadTutorialLevel();
            return;
        }
        resetHandler?.ResetLevel();
        PlacePlayerAtSubLevelSpawn(currentWorldIndex, currentSubLevelIndex);
    }

    private void OnTimeExpired()
    {
        SoundManager.Instance?.PlayMusic(SoundManager.MusicType.Defeat);
        // Play is marked inactive and the joystick hidden while the defeat panel is up; the timer
        // has already stopped itself before raising this event.
        isGameActive = false;
        timer.Pause();

        FloatingJoystick.Instance?.Hide();
        defeatPanel.Show();
    }

    public void RestartSubLevel()
    {
        defeatPanel.Hide();
        transitionOverlay.Show(transitionDuration, () =>
        {
            RestartCurrentSubLevel();
            transitionOverlay.Hide(transitionDuration, () =>
            {
                // The limit is read when the overlay has hidden: tutorialTimeLimit in the
                // tutorial, otherwise the current sub-level's own limit, for example
                // worlds[1].subLevels[2].timeLimit for world 1, sub-level 2.
                float limit = isTutorialLevel ? tutorialTimeLimit : worlds[currentWorldIndex].subLevels[currentSubLevelIndex].timeLimit;
                timer.StartTimer(limit);
                isGameActive = true;
                FloatingJoystick.Instance?.Show();
            });
        });
    }

    public void ExitToMenuWithoutSaving()
    {
        FloatingJoystick.Instance?.Hide();
        MagicPotionBehaviour.CancelBuffs();

        defeatPanel.Hide();
        SoundManager.Instance?.PlayMusic(SoundManager.MusicType.Menu);

        transitionOverlay.Show(transitionDuration, () =>
        {
            if (currentLevelInstance != null)
            {
                Destroy(currentLevelInstance);
                currentLevelInstance = null;
            }
            timer.ResetTimer();
            isGameActive = false;
            // Drops the diamonds counted in this run, unlike GoToMenu, which leaves the tracker as
            // it is.
            LevelRewardTracker.Instance?.ResetForNewWorld();

            SimpleCameraController.Instance?.SwitchToMenu();

            PlacePlayerAtMenuSpawn();

            PlayerWallet.Instance?.Show();
            MainMenuUI.Instance?.Show();
            // Hide is called with no callback, so nothing restarts the timer or play on the menu.
            transitionOverlay.Hide(transitionDuration);
        });
    }
    public void OnFinishReached()
    {
        SoundManager.Instance?.PlayMusic(SoundManager.MusicType.Victory);

        // A tutorial finish opens the reward panel at once, since the tutorial has no further
        // sub-levels.
        if (isTutorialLevel)
        {
            isGameActive = false;
            timer.ResetTimer();
            MagicPotionBehaviour.CancelBuffs();
            FloatingJoystick.Instance?.Hide();
            PlayerWallet.Instance?.Show();
            LevelRewardTracker.Instance?.OnFinish();
            return;
        }

        WorldData world = worlds[currentWorldIndex];
        // Any index before the last advances. With 3 sub-levels, finishing index 0 or 1 loads the
        // next one, and finishing index 2 completes the world.
        if (currentSubLevelIndex != world.subLevels.Length - 1)
        {
            isGameActive = false;
            // The timer is stopped before the transition so it cannot expire while the overlay is
            // up.
            timer.ResetTimer();

            transitionOverlay.Show(transitionDuration, () =>
            {
                // The increment happens inside the Show callback, so during the fade-in the index
                // still names the finished sub-level.
                currentSubLevelIndex++;
                LoadSubLevel(currentWorldIndex, currentSubLevelIndex);
                // The victory music of the finish gives way to the game music in the next sub-level.
                SoundManager.Instance?.PlayMusic(SoundManager.MusicType.Game);
                transitionOverlay.Hide(transitionDuration, () =>
                {
                    timer.StartTimer(worlds[currentWorldIndex].subLevels[currentSubLevelIndex].timeLimit);
                    isGameActive = true;
                    FloatingJoystick.Instance?.Show();
                });
            });
        }
        else
        {
            // On the last sub-level the player stays in the finished level with the reward panel
            // open; the tracker's menu button later calls GoToMenu.
            isGameActive = false;
            timer.ResetTimer();
            FloatingJoystick.Instance?.Hide();
            PlayerWallet.Instance?.Show();
            LevelRewardTracker.Instance?.OnFinish();
            WorldProgressManager.Instance?.OnWorldCompleted(currentWorldIndex);
        }
    }

    public void GoToMenu()
    {
        FloatingJoystick.Instance?.Hide();
        MagicPotionBehaviour.CancelBuffs();
        SoundManager.Instance?.PlayMusic(SoundManager.MusicType.Menu);

        transitionOverlay.Show(transitionDuration, () =>
        {
            if (currentLevelInstance != null)
            {
                Destroy(currentLevelInstance);
                currentLevelInstance = null;
            }
            timer.ResetTimer();
            isGameActive = false;

            SimpleCameraController.Instance?.SwitchToMenu();

            PlacePlayerAtMenuSpawn();

            // Unlike ExitToMenuWithoutSaving, this keeps the reward tracker's diamond count.
            MainMenuUI.Instance?.Show();
            transitionOverlay.Hide(transitionDuration);

            PlayerWallet.Instance?.Show();
            // Same PlayerPrefs check as Start. While the tutorial is enabled and not completed,
            // the scene's TutorialController is found, inactive ones included, and begun again.
            bool tutorialCompleted = PlayerPrefs.GetInt("TutorialCompleted", 0) == 1;
            if (GameInitializer.Settings != null
                && GameInitializer.Settings.enableTutorial
                && !tutorialCompleted)
            {
                var tutorial = FindObjectOfType<TutorialController>(true);
                if (tutorial != null)
                {
                    tutorial.Begin();
                }
                else
                {
                    Debug.LogWarning("TutorialController not found in scene!");
                }
            }
        });
    }

    private void PlacePlayerAtMenuSpawn()
    {
        // Same teleport pattern as the sub-level spawn; without a menu spawn point the player
        // stays where it is.
        if (menuSpawnPoint == null) return;

        CharacterController cc = player.GetComponent<CharacterController>();
        if (cc != null)
        {
            cc.enabled = false;
        }

        player.position = menuSpawnPoint.position;
        player.rotation = menuSpawnPoint.rotation;

        if (cc != null)
        {
            cc.enabled = true;
        }
    }
}
