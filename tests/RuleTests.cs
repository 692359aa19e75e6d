/*
 * Most tests run the game through Game as JobTests do. LevelTimer, Gnome and Music instead build
 * GameObjects and components in this process and advance them with Host.RunFrame. Wire sets
 * private serialized fields by reflection, so a component can be tested without a scene.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: prices and caps, unlocks, task timers, the level timer, restarts, the potion, gravity and the music.</summary>
public class RuleTests
{
    [Fact]
    public void Upgrade_IsRefusedOnAShortBalanceAndCappedAtTheLastLevel()
    {
        // The first purchase costs 10 of the 30 diamonds; the second is refused at 20 against the
        // next price of 25, so the level stays 2 and the wallet 20.
        var game = new Game(Game.Returning + ",\"Diamonds\":30").Run("wait 1\ntap BootsBuyButton\ntap BootsBuyButton\nwait 1\nscreen\n");
        Assert.Contains("text BootsLevel: Ур. 2", game.Screen(0));
        Assert.Contains("text WalletText: 20", game.Screen(0));

        // A stored boots level of 2 is the last, so the cost shows MAX, the button is disabled and
        // the tap leaves the 100 diamonds untouched.
        game = new Game(Game.Returning + ",\"Diamonds\":100,\"BootsLevel\":2").Run("wait 1\ntap BootsBuyButton\nwait 1\nscreen\n");
        Assert.Contains("text BootsCost: MAX", game.Screen(0));
        Assert.Contains("button BootsBuyButton: not pressable", game.Screen(0));
        Assert.Contains("text WalletText: 100", game.Screen(0));
    }

    [Fact]
    public void Worlds_UnlockInOrderAndPlayIsDisabledOnceAllAreCompleted()
    {
        // A completed world does not unlock the worlds before it; the first is always open.
        var game = new Game(Game.Returning + ",\"WorldProgress_1_completed\":1").Run("wait 1\nscreen\n");
        Assert.Contains("text CurrentLevelText: Текущий уровень 1 / 3", game.Screen(0));
        Assert.Contains("text World2Completed: Мир 2: пройден", game.Screen(0));
        Assert.Contains("text World3Locked: Мир 3: закрыт", game.Screen(0));

        // With all three worlds completed, the text reports everything done, Play is disabled, and
        // tapping it loads no level.
        game = new Game(Game.Returning + ",\"WorldProgress_0_completed\":1,\"WorldProgress_1_completed\":1,\"WorldProgress_2_completed\":1")
            .Run("wait 1\ntap PlayButton\nwait 1\nscreen\n");
        Assert.Contains("text CurrentLevelText: Все уровни пройдены!", game.Screen(0));
        Assert.Contains("button PlayButton: not pressable", game.Screen(0));
        Assert.DoesNotContain("level ", game.Screen(0));
    }

    [Fact]
    public void DailyTask_WaitsOutItsCooldownChecksItsConditionAndKeepsItsState()
    {
        // Task 1's time is seeded one hour ahead as a DateTime binary in the string prefs, so its
        // countdown shows 00:59:5x and the claim is refused.
        string later = DateTime.Now.AddHours(1).ToBinary().ToString();
        var game = new Game(Game.Returning + ",\"WorldProgress_0_completed\":1,\"WorldProgress_1_unlocked\":1", $"\"DailyReward_1_Time\":\"{later}\"")
            .Run("wait 1\ntap TasksButton\nwait 1\ntap Task1Claim\ntap Task3Claim\nwait 1\nscreen\n");
        Assert.Contains("text Task1ClaimText: 00:59:5", game.Screen(0));
        Assert.Contains("button Task1Claim: not pressable", game.Screen(0));
        // Only task 3 pays, as the seed marks world 0 completed, giving 15 from an empty wallet.
        Assert.Contains("text WalletText: 15", game.Screen(0));

        // On the next start task 3 is still done and a second claim pays nothing, while task 1
        // keeps counting down.
        game.Run("wait 1\ntap TasksButton\nwait 1\ntap Task3Claim\nwait 1\nscreen\n");
        Assert.Contains("text Task3ClaimText: Выполнено", game.Screen(0));
        Assert.Contains("text Task1Timer: 00:59:", game.Screen(0));
        Assert.Contains("text WalletText: 15", game.Screen(0));
    }

    [Fact]
    public void LevelTimer_FallsBackToItsDefaultAndReportsExpiryOnce()
    {
        LevelTimer timer = new GameObject("Timer").AddComponent<LevelTimer>();
        int expired = 0;
        timer.OnTimeExpired += () => expired++;

        // A duration of 0 is replaced by the default of 60 seconds.
        timer.StartTimer(0f);
        Assert.Equal(60f, timer.CurrentTime);

        timer.StartTimer(0.5f);
        // After 60 frames of a half-second timer, the event has fired exactly once and the time
        // stops at 0 rather than going negative.
        for (int i = 0; i < 60; i++) Host.RunFrame();
        Assert.Equal(1, expired);
        Assert.Equal(0f, timer.CurrentTime);
    }

    [Fact]
    public void Restart_RemovesThrownDiamondsAndRestoresTheGemsTheSubLevelWasEnteredWith()
    {
        // Mined from the edge of its reach, the ore throws most diamonds beyond the gnome's pickup reach.
        var game = new Game(Game.Returning).Run("wait 1\ntap PlayButton\nwait 1\n" + Game.WalkToFinish +
            "move 0 1 0.7\nwait 7\nmove 0 1 1\nwait 52\ntap ReviveButton\nwait 1\nscreen\n" + Game.WalkToFinish + "screen\n");
        // The first walk enters World1-2, where the ore is mined and the timer runs out before
        // Revive.
        Assert.Contains("level World1-2(Clone)", game.Screen(0));
        // The revived sub-level has no thrown diamonds and an unmined ore, and the next walk
        // counts 2, as in Finish without any mining.
        Assert.DoesNotContain("Diamond(Clone)", game.Screen(0));
        Assert.Contains("  DiamondOre (0.00, 0.00, 8.00) fill 0.00", game.Screen(0));
        Assert.Equal(2, Game.Collected(game.Screen(1)));
    }

    [Fact]
    public void Potion_ASecondOneRestartsTheTimeWithoutStackingTheBonus()
    {
        var game = new Game(Game.Returning).Run("wait 1\ntap PlayButton\nwait 1\nmove 0 1 3.5\nwait 0.7\nmove 0 1 2.5\nwait 0.5\nscreen\n" +
            "move 0 -1 1\nscreen\nwait 5\nmove 0 -1 1\nscreen\nwait 3\nmove 0 -1 1\nscreen\n");
        float[] z = Enumerable.Range(0, 4).Select(i => Game.Gnome(game.Screen(i))[2]).ToArray();
        // Both the backward second just after the pickup and the one five seconds later cover
        // about 4.25 units, the one-potion distance, so the bonus does not stack; after three more
        // seconds the distance is back to about 3.8.
        Assert.Contains("level World1-2(Clone)", game.Screen(0));
        Assert.DoesNotContain("  Potion", game.Screen(0));
        Assert.InRange(z[0] - z[1], 4.15f, 4.35f);
        Assert.InRange(z[1] - z[2], 4.15f, 4.35f);
        Assert.InRange(z[2] - z[3], 3.7f, 3.9f);
    }

    [Fact]
    public void Potion_ItsEndDoesNotUndoAnUpgradeBoughtLater()
    {
        var game = new Game(Game.Returning + ",\"Diamonds\":100").Run("wait 1\ntap PlayButton\nwait 1\nmove 0 1 2.8\nwait 61\ntap ExitButton\nwait 1\n" +
            "tap BootsBuyButton\ntap PlayButton\nwait 1\nwait 61\ntap ReviveButton\nwait 1\nmove 0 1 1\nscreen\n");
        // After a potion, an exit, a boots purchase and a revive, a forward second reaches the
        // upgraded 4.45 to 4.65, so the potion's expiry kept the bought speed.
        Assert.InRange(Game.Gnome(game.Screen(0))[2], 4.45f, 4.65f);
    }

    [Fact]
    public void Gnome_FallingFromTwoUnitsLandsWithinASecond()
    {
        // Both objects stay inactive until the joystick is wired, since Unity calls Awake and
        // OnEnable on activation.
        GameObject stick = new GameObject("Joystick");
        stick.SetActive(false);
        GameObject gnome = new GameObject("Gnome", typeof(CharacterController));
        gnome.SetActive(false);
        Wire(gnome.AddComponent<GnomeMovement>(), "joystick", stick.AddComponent<FloatingJoystick>());
        gnome.transform.position = new Vector3(0, 2, 0);
        gnome.SetActive(true);

        // Started at y 2, after 60 frames the gnome rests at exactly 0.
        for (int i = 0; i < 60; i++) Host.RunFrame();
        Assert.Equal(0f, gnome.transform.position.y);
    }

    [Fact]
    public void Music_AStoppedTrackPlaysAgainWhenRequested()
    {
        GameObject go = new GameObject("SoundManager", typeof(AudioSource));
        SoundManager sound = go.AddComponent<SoundManager>();
        // A one-sample clip fills menuMusic; the test checks that playing again after StopMusic
        // restarts the source.
        Wire(sound, "menuMusic", AudioClip.Create("menuMusic", 1, 1, 44100, false));

        sound.PlayMusic(SoundManager.MusicType.Menu);
        sound.StopMusic();
        sound.PlayMusic(SoundManager.MusicType.Menu);
        Assert.True(go.GetComponent<AudioSource>().isPlaying);
    }

    /// <summary>Sets a serialized private field, as the Inspector does.</summary>
    private static void Wire(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
