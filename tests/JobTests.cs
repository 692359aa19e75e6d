/*
 * Each test builds a Game with seeded PlayerPrefs, or with none for a first start that opens the
 * tutorial level. It feeds one script of wait, tap, move, slide, click, menu and screen commands
 * to a new process. It then asserts on the blocks printed by the screen commands, on the whole
 * output, or on the saved prefs. Screen(n) counts only within the latest Run, so a second Run on
 * the same Game counts from zero again while sharing the prefs file; that second run is how a test
 * checks what the next start restores.
 */
using System.Linq;
using Xunit;

/// <summary>One test for each job of shared/JOBS.md, run from the start as a user runs it.</summary>
public class JobTests
{
    /// <summary>
    /// Waits for the menu, taps PlayButton and waits for the level; it is used only with prefs that
    /// mark the tutorial as done, because a first start opens the tutorial level instead of the
    /// menu.
    /// </summary>
    private const string Play = "wait 1\ntap PlayButton\nwait 1\n";
    /// <summary>
    /// A returning player with world index 0 completed and world index 1 unlocked, so the menu
    /// reports level 2 of 3 and Play loads World2-1.
    /// </summary>
    private const string SecondWorld = Game.Returning + ",\"WorldProgress_0_completed\":1,\"WorldProgress_1_unlocked\":1";

    [Fact]
    public void Boot_InitializesTheModulesLoadsTheSaveAndTheGameScene()
    {
        // The stored levels 1 and 2 show as 2 and 3, so a saved level is displayed one higher.
        var game = new Game(Game.Returning + ",\"Diamonds\":7,\"BootsLevel\":1,\"PickaxeLevel\":2").Run("wait 1\nscreen\n");
        int initialized = game.Output.IndexOf("[Initializer] Core modules initialized.");
        // Requires the initializer message before the scene-load message; the lower bound 0 also
        // fails when the message is missing, since IndexOf then returns -1.
        Assert.InRange(initialized, 0, game.Output.IndexOf("[Initializer] Loading game scene: Game"));
        Assert.Contains("text WalletText: 7", game.Screen(0));
        Assert.Contains("text BootsLevel: Ур. 2", game.Screen(0));
        Assert.Contains("text PickaxeLevel: Ур. 3", game.Screen(0));
    }

    [Fact]
    public void TutorialLevel_WaitsForContinueThenRunsTheTimerAndShowsTheRewardAtTheFinish()
    {
        // A Game with no prefs file starts in the tutorial level: screen 0 is before Continue and
        // has no timer, screen 1 shows 119.x, and screen 2 follows the walk to the finish.
        var game = new Game().Run("wait 1\nscreen\ntap ContinueButton\nwait 0.5\nscreen\n" + Game.WalkToFinish + "screen\n");
        Assert.Contains("button ContinueButton: pressable", game.Screen(0));
        Assert.DoesNotContain("TimerText", game.Screen(0));
        Assert.Contains("text TimerText: 119.", game.Screen(1));
        Assert.Contains("[JOYSTICK] Show()", game.Output);
        Assert.Contains("button RewardButton: pressable", game.Screen(2));
    }

    [Fact]
    public void Move_TheJoystickMovesTheGnomeWhereItPoints()
    {
        // Joystick y drives the gnome along +z and joystick x along +x, which is what the two
        // ranges check.
        var game = new Game().Run(Game.ContinueTutorial + "move 0 1 0.5\nscreen\nmove 1 0 0.5\nscreen\n");
        Assert.InRange(Game.Gnome(game.Screen(0))[2], 1.2f, 1.4f);
        Assert.True(Game.Gnome(game.Screen(1))[0] > 1f);
    }

    [Fact]
    public void Mine_ThePickaxeHitsTheRockAheadUntilItBreaks()
    {
        // After walking 0.7 seconds the rock is within reach; a second of mining leaves a partial
        // fill and damage numbers of 3 to 8, and eight more seconds break it, so it drops out of
        // the listing.
        var game = new Game().Run(Game.ContinueTutorial + "move 0 1 0.7\nwait 1\nscreen\nwait 8\nscreen\n");
        Assert.Matches(@"  OreRock \S+ \S+ \S+ fill 0\.[1-9]", game.Screen(0));
        int[] damages = Game.Damages(game.Screen(0));
        Assert.NotEmpty(damages);
        Assert.All(damages, d => Assert.InRange(d, 3, 8));
        Assert.DoesNotContain("  OreRock", game.Screen(1));
    }

    [Fact]
    public void DiamondOre_ThrowsDiamondsThatAreCollectedByWalkingOverThem()
    {
        // The range 4 to 6 allows for how many of the thrown diamonds the walk to the finish picks
        // up.
        var game = new Game().Run(Game.ContinueTutorial + Game.MineBoth + "screen\n" + Game.WalkToFinish + "screen\n");
        Assert.DoesNotContain("DiamondOre", game.Screen(0));
        Assert.InRange(Game.Collected(game.Screen(1)), 4, 6);
    }

    [Fact]
    public void PlacedDiamond_IsCollectedByWalkingOverIt()
    {
        // Without mining, the only diamond on the way is the one listed at z 11, so the count is
        // exactly 1.
        var game = new Game().Run(Game.ContinueTutorial + "screen\n" + Game.WalkToFinish + "screen\n");
        Assert.Contains("  Diamond (0.00, 0.00, 11.00)", game.Screen(0));
        Assert.Equal(1, Game.Collected(game.Screen(1)));
    }

    [Fact]
    public void Potion_RaisesTheSpeedFor10Seconds()
    {
        // Moving backward lowers z, so each backward second is measured as z falling: about 4.25
        // units within the potion's time, and about 3.8 once ten more seconds have passed.
        var game = new Game().Run(Game.ContinueTutorial + "move 0 1 2.8\nwait 0.5\nscreen\nmove 0 -1 1\nscreen\nwait 10\nmove 0 -1 1\nscreen\n");
        float[] z = Enumerable.Range(0, 3).Select(i => Game.Gnome(game.Screen(i))[2]).ToArray();
        Assert.DoesNotContain("  Potion", game.Screen(0));
        Assert.InRange(z[0] - z[1], 4.15f, 4.35f);
        Assert.InRange(z[1] - z[2], 3.7f, 3.9f);
    }

    [Fact]
    public void Timer_ShowsTheSecondsLeftAndEndsInDefeat()
    {
        // The timer shows 59.x about a second after the level starts. After 60 more seconds it
        // reads 0.0 and only Revive is offered; Exit appears only after a further 3 seconds.
        var game = new Game(Game.Returning).Run(Play + "screen\nwait 60\nscreen\nwait 3\nscreen\n");
        Assert.Matches("text TimerText: 59\\.[0-9]с", game.Screen(0));
        Assert.Contains("text TimerText: 0.0с", game.Screen(1));
        Assert.Contains("button ReviveButton: pressable", game.Screen(1));
        Assert.DoesNotContain("ExitButton", game.Screen(1));
        Assert.Contains("button ExitButton: pressable", game.Screen(2));
    }

    [Fact]
    public void Revive_BringsTheSubLevelBackAsItWasEntered()
    {
        // The walk and the 45-second wait run the level's 60 seconds out before Revive is tapped.
        var game = new Game(SecondWorld).Run(Play + Game.MineBoth + "move 0 1 1\nwait 45\ntap ReviveButton\nwait 1\nscreen\n" + Game.WalkToFinish + "screen\n");
        string revived = game.Screen(0);
        // After the revive, the rock, the ore, the potion, the gnome and the timer are as they
        // were on entry, and the next walk counts 1, not the diamonds from before.
        Assert.Contains("  OreRock (0.00, 0.00, 4.00) fill 0.00", revived);
        Assert.Contains("  DiamondOre (0.00, 0.00, 8.00) fill 0.00", revived);
        Assert.Contains("  Potion (0.00, 0.00, 13.00)", revived);
        Assert.Contains("gnome: (0.00, 0.00, 0.00)", revived);
        Assert.Contains("text TimerText: 59.", revived);
        Assert.Equal(1, Game.Collected(game.Screen(1)));
    }

    [Fact]
    public void ExitWithoutSaving_ReturnsToTheMenuAndDropsTheGems()
    {
        // Walking in, running the timer and the Exit delay out, then exiting returns to the menu
        // with the wallet still at the seeded 7 and no level listed.
        var game = new Game(Game.Returning + ",\"Diamonds\":7").Run(Play + "move 0 1 2.5\nwait 61\ntap ExitButton\nwait 1\nscreen\n");
        Assert.Contains("button PlayButton: pressable", game.Screen(0));
        Assert.Contains("text WalletText: 7", game.Screen(0));
        Assert.DoesNotContain("level ", game.Screen(0));
    }

    [Fact]
    public void Finish_LoadsTheNextSubLevelThenCompletesTheWorld()
    {
        // The first walk finishes World1-1 and loads World1-2 with game music; the second finishes
        // the world with victory music and saves world 0 as completed and world 1 as unlocked.
        var game = new Game(Game.Returning).Run(Play + Game.WalkToFinish + "screen\n" + Game.WalkToFinish + "screen\n");
        Assert.Contains("level World1-2(Clone)", game.Screen(0));
        Assert.Contains("music: gameMusic", game.Screen(0));
        Assert.Equal(2, Game.Collected(game.Screen(1)));
        Assert.Contains("music: victoryMusic", game.Screen(1));
        Assert.Contains("\"WorldProgress_0_completed\":1", game.Prefs);
        Assert.Contains("\"WorldProgress_1_unlocked\":1", game.Prefs);
    }

    [Fact]
    public void Claim_PaysTheGemsIntoTheWalletThenLeadsToTheMenu()
    {
        var game = new Game(Game.Returning + ",\"Diamonds\":7").Run(Play + Game.WalkToFinish + Game.WalkToFinish +
            "tap RewardButton\nwait 1\nscreen\ntap MenuButton\nwait 1\nscreen\n");
        // Claiming pays the 2 gems from the two sub-levels into the wallet: 7 + 2 = 9, shown on
        // screen and saved.
        Assert.Contains("text WalletText: 9", game.Screen(0));
        Assert.Contains("button MenuButton: pressable", game.Screen(0));
        Assert.DoesNotContain("RewardButton", game.Screen(0));
        Assert.Contains("button PlayButton: pressable", game.Screen(1));
        Assert.DoesNotContain("ResultText", game.Screen(1));
        Assert.Contains("\"Diamonds\":9", game.Prefs);
    }

    [Fact]
    public void MenuTutorial_StepsAdvanceOnClicksAndAreSavedAsCompleted()
    {
        // A first start goes through the tutorial level, the reward and the menu, where each click
        // advances the instruction text until two more clicks hide it.
        var game = new Game().Run(Game.ContinueTutorial + Game.WalkToFinish + "tap RewardButton\ntap MenuButton\nwait 1\nscreen\nclick\nscreen\nclick\nclick\nscreen\n");
        Assert.Contains("text InstructionText: Нажми «Играть»", game.Screen(0));
        Assert.Contains("text InstructionText: Покупай улучшения", game.Screen(1));
        Assert.DoesNotContain("InstructionText", game.Screen(2));
        // The second start on the same prefs opens the menu with no ContinueButton, so finishing
        // the menu tutorial saved the tutorial as completed.
        game.Run("wait 1\nscreen\n");
        Assert.Contains("button PlayButton: pressable", game.Screen(0));
        Assert.DoesNotContain("ContinueButton", game.Screen(0));
    }

    [Fact]
    public void Play_StartsTheFirstUnlockedWorldNotCompleted()
    {
        // Worlds 1, 2 and 3 show as completed, current and locked, and Play loads World2-1, the
        // first unlocked world not yet completed.
        var game = new Game(SecondWorld).Run("wait 1\nscreen\n" + "tap PlayButton\nwait 1\nscreen\n");
        Assert.Contains("text CurrentLevelText: Текущий уровень 2 / 3", game.Screen(0));
        Assert.Contains("text World1Completed: Мир 1: пройден", game.Screen(0));
        Assert.Contains("text World2Current: Мир 2: текущий", game.Screen(0));
        Assert.Contains("text World3Locked: Мир 3: закрыт", game.Screen(0));
        Assert.Contains("level World2-1(Clone)", game.Screen(1));
    }

    [Fact]
    public void Upgrades_AreBoughtShownAndAppliedToTheGnomeAndPickaxe()
    {
        // One boots and two pickaxe purchases from 100 diamonds: boots cost 10 (see
        // SaveAndRestore), so the pickaxe took 35 and 100 - 10 - 35 = 55.
        var game = new Game(Game.Returning + ",\"Diamonds\":100").Run(
            "wait 1\ntap BootsBuyButton\ntap PickaxeBuyButton\ntap PickaxeBuyButton\nwait 1\nscreen\ntap PlayButton\nwait 1\nmove 0 1 1\nscreen\n");
        Assert.Contains("text BootsLevel: Ур. 2", game.Screen(0));
        Assert.Contains("text BootsCost: 25", game.Screen(0));
        Assert.Contains("text PickaxeCost: MAX", game.Screen(0));
        Assert.Contains("button PickaxeBuyButton: not pressable", game.Screen(0));
        Assert.Contains("text WalletText: 55", game.Screen(0));
        // A forward second now reaches 4.45 to 4.65 and hits do 7 to 12, both above the unupgraded
        // figures in Potion and Mine.
        Assert.InRange(Game.Gnome(game.Screen(1))[2], 4.45f, 4.65f);
        Assert.All(Game.Damages(game.Screen(1)), d => Assert.InRange(d, 7, 12));
    }

    [Fact]
    public void DailyTasks_PayTheirRewardsAndKeepTheirState()
    {
        // Task 1 is claimable at once and tasks 2 and 3 are not; task 2 is completed after its
        // link is tapped, and the wallet, empty in the seed, then shows 15.
        var game = new Game(Game.Returning).Run("wait 1\ntap TasksButton\nwait 1\nscreen\ntap Task1Claim\ntap Task2Link\ntap Task2Claim\nwait 1\nscreen\ntap TasksButton\nwait 1\nscreen\n");
        Assert.Contains("text Task1ClaimText: Забрать", game.Screen(0));
        Assert.Contains("text Task2ClaimText: Недоступно", game.Screen(0));
        Assert.Contains("text Task3ClaimText: Недоступно", game.Screen(0));
        Assert.Contains("[Application.OpenURL] https://yourgame.com", game.Output);
        // After the claim, task 1 counts down from just under 6 hours, and a second tap on
        // TasksButton closes the panel.
        Assert.Contains("text Task1ClaimText: 05:59:5", game.Screen(1));
        Assert.Contains("text Task2ClaimText: Выполнено", game.Screen(1));
        Assert.Contains("text WalletText: 15", game.Screen(1));
        Assert.DoesNotContain("Task1", game.Screen(2));
        Assert.Contains("\"DailyReward_2_Done\":1", game.Prefs);
    }

    [Fact]
    public void Volume_SlidersSetTheVolumesAndAreRestoredOnStart()
    {
        // The second start on the same prefs shows both volumes restored, so the slider values are
        // saved.
        var game = new Game(Game.Returning).Run("wait 1\nslide MusicSlider 0.3\nslide SFXSlider 0.6\nscreen\n");
        Assert.Contains("music: menuMusic at 0.30", game.Screen(0));
        game.Run("wait 1\nscreen\n");
        Assert.Contains("slider SFXSlider: 0.60", game.Screen(0));
        Assert.Contains("music: menuMusic at 0.30", game.Screen(0));
    }

    [Fact]
    public void ProgressReset_ClearsEverythingAndClosesTheTasks()
    {
        // Reset from the tasks panel zeroes the wallet, the boots level and the world progress,
        // and closes the panel; reopening shows task 2 unavailable again, and the world and
        // tutorial keys are gone from the prefs.
        var game = new Game(SecondWorld + ",\"Diamonds\":50,\"BootsLevel\":2,\"DailyReward_2_Done\":1")
            .Run("wait 1\ntap TasksButton\nwait 1\ntap ResetButton\nwait 1\nscreen\ntap TasksButton\nwait 1\nscreen\n");
        Assert.Contains("text WalletText: 0", game.Screen(0));
        Assert.Contains("text BootsLevel: Ур. 1", game.Screen(0));
        Assert.Contains("text CurrentLevelText: Текущий уровень 1 / 3", game.Screen(0));
        Assert.DoesNotContain("Task1", game.Screen(0));
        Assert.Contains("text Task2ClaimText: Недоступно", game.Screen(1));
        Assert.DoesNotContain("WorldProgress_0_completed", game.Prefs);
        Assert.DoesNotContain("TutorialCompleted", game.Prefs);
    }

    [Fact]
    public void SaveAndRestore_TheNextStartShowsTheSameDiamondsAndLevels()
    {
        // The purchase is made in one process and checked in the next, which reads the same prefs
        // file.
        var game = new Game(Game.Returning + ",\"Diamonds\":30").Run("wait 1\ntap BootsBuyButton\nwait 1\n");
        game.Run("wait 1\nscreen\n");
        Assert.Contains("text WalletText: 20", game.Screen(0));
        Assert.Contains("text BootsLevel: Ур. 2", game.Screen(0));
    }

    [Fact]
    public void Sound_EachStatePlaysItsMusic()
    {
        // The wait of 60 seconds after the level starts runs the timer out, so the third screen is
        // the defeat state.
        var game = new Game(Game.Returning).Run("wait 1\nscreen\n" + Play + "screen\nwait 60\nscreen\n");
        Assert.Contains("music: menuMusic", game.Screen(0));
        Assert.Contains("music: gameMusic", game.Screen(1));
        Assert.Contains("music: defeatMusic", game.Screen(2));
    }

    [Fact]
    public void Cameras_TheMenuCameraInTheMenuTheGameCameraInPlay()
    {
        // Screen 0 is taken in the menu and screen 1 after Play has loaded the level.
        var game = new Game(Game.Returning).Run("wait 1\nscreen\n" + Play + "screen\n");
        Assert.Contains("camera: MenuCam", game.Screen(0));
        Assert.Contains("camera: GameCam", game.Screen(1));
    }

    [Fact]
    public void ContextMenu_RunsTheEditorItems()
    {
        // Each menu command names an object and one of its context menu items. Reset Timer makes
        // the just-claimed task 1 claimable again, and Toggle moves from the menu camera to the
        // game camera. The reset items zero the wallet and world progress and write
        // TutorialCompleted as 0, where ResetButton in ProgressReset removes the key.
        var game = new Game(SecondWorld + ",\"Diamonds\":9").Run("wait 1\ntap TasksButton\nwait 1\ntap Task1Claim\nwait 1\n" +
            "menu Task1 Reset Timer\nmenu CameraController Toggle Camera (Menu/Game)\nwait 1\nscreen\nmenu CameraController Switch to Menu\nscreen\n" +
            "menu CameraController Switch to Game\nmenu GameManager Reset All Progress\nmenu WorldProgressManager Reset Progress\nmenu GameSettings Reset Tutorial Progress\nwait 1\nscreen\n");
        Assert.Contains("text Task1ClaimText: Забрать", game.Screen(0));
        Assert.Contains("camera: GameCam", game.Screen(0));
        Assert.Contains("camera: MenuCam", game.Screen(1));
        Assert.Contains("camera: GameCam", game.Screen(2));
        Assert.Contains("text WalletText: 0", game.Screen(2));
        Assert.Contains("Tutorial progress has been reset.", game.Output);
        Assert.Contains("\"TutorialCompleted\":0", game.Prefs);
        Assert.DoesNotContain("WorldProgress_0_completed", game.Prefs);
    }
}
