/*
 * Drives the MainMenu scene through host commands and checks what the player sees and hears. It
 * covers which buttons can be pressed, how volume sliders reach the audio mixer and come back from
 * PlayerPrefs, and how Quit stops the host. It also checks that Play wipes a continued game's
 * progress and that a click on the hero model starts its easter-egg animation. Each test starts
 * from the clean host and empty data folder that GameTest sets up.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// The data folder is new, so there is no save: Continue is listed but disabled, and clicking
    /// it leaves the active scene unchanged.
    /// </summary>
    [Fact]
    public void MainMenuShowsItsButtonsAndNoContinueWithoutSave()
    {
        Menu();
        string s = Screen();
        Assert.Contains("Play: button interactable=true", s);
        Assert.Contains("Continue: button interactable=false", s);
        Assert.Contains("Settings: button interactable=true", s);
        Assert.Contains("Quit: button interactable=true", s);
        Assert.Contains("Scene: MainMenu", s);
        Run("click Continue", "wait 0.2");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SettingsSlidersSetTheMixerAndComeBackFromPlayerPrefs()
    {
        Menu();
        Run("click Settings");
        Assert.True(Find("SettingsPanel").activeSelf);
        Run("slider MasterVolume 0.5", "slider MusicVolume 0");
        Assets.Mixer.GetFloat("Master", out float master);
        Assets.Mixer.GetFloat("Music", out float music);
        // A slider value v reaches the mixer as 20·log10(v) decibels, so 0.5 gives about −6.02 dB.
        // At 0, where the logarithm has no value, the test expects −80.
        Assert.Equal(20f * Mathf.Log10(0.5f), master, 3);
        Assert.Equal(-80f, music);

        Host.Reset();   // the settings must come from the prefs file, not from memory
        // Master is set to 0 first, so the later check passes only if the menu re-applies the
        // stored 0.5 to the mixer.
        Assets.Mixer.SetFloat("Master", 0f);
        Menu();
        Run("click Settings");
        Assert.Contains("MasterVolume: slider 0.5/1", Screen());
        Assert.Contains("MusicVolume: slider 0/1", Screen());
        Assets.Mixer.GetFloat("Master", out master);
        Assert.Equal(20f * Mathf.Log10(0.5f), master, 3);
        // A second click on Settings closes the panel that the first click opened.
        Run("click Settings");
        Assert.False(Find("SettingsPanel").activeSelf);
    }

    [Fact]
    public void QuitButtonEndsTheHost()
    {
        Menu();
        int start = Time.frameCount;
        // The script runs as one host session. If Quit works, "wait 10" never starts, so fewer
        // than 60 frames pass, and the later "wait 1" advances no frame at all.
        Host.Run(new StringReader("click Quit\nwait 10"));
        int frame = Time.frameCount;
        Run("wait 1");
        Assert.True(frame - start < 60, "the commands after Quit still ran");
        Assert.Equal(frame, Time.frameCount);

        // Resetting brings the host back after Quit. The new game then checks that leaving through
        // "quit" writes a save where there was none.
        Host.Reset();
        NewGame();
        Assert.False(GameSaveSystem.HasSave);
        Run("quit");   // OnApplicationQuit: the dungeon saves on the way out
        Assert.True(GameSaveSystem.HasSave);
    }

    [Fact]
    public void PlayStartsAFreshGameAfterAContinuedOne()
    {
        Continue(new SaveData { selectedWeaponName = "Axe", currency = 100, bonusDamage = 10, battlesWithoutBlue = 1,
            chestKeyCollected = true, equippedSkillNames = new[] { "Rage" }, aliveSkillNames = new[] { "Rage" } });
        // Escape leaves the dungeon for MainMenu. The Play that follows must clear both the save
        // file and every store the continued game filled.
        Run("key escape", "wait 0.1");
        NewGame();
        Assert.False(GameSaveSystem.HasSave);
        Assert.Equal(0, CurrencyStorage.Instance.Amount.Value);
        Assert.Equal((0, 0), (WeaponUpgradeTracker.Instance.BonusDamage, WeaponUpgradeTracker.Instance.BattlesWithoutBlue));
        Assert.Empty(InheritanceStorage.Instance.AliveSkillList);
        Assert.Empty(Player.skillLoadout.GetAll());
        Assert.False(KeyStorage.HasKey);
    }

    [Fact]
    public void MenuButtonsPlayHoverAndClickSounds()
    {
        Menu();
        Run("hover Settings");
        Assert.Contains("[audio] UIAudioManager: ui_hover", Log.ToString());
        Assert.DoesNotContain("ui_click", Log.ToString());
        Run("click Settings");
        Assert.Contains("[audio] UIAudioManager: ui_click", Log.ToString());
    }

    [Fact]
    public void ClickOnTheHeroPlaysTheEasterEgg()
    {
        Menu();
        var hero = Find("HeroModel").GetComponent<Animator>();
        // The point 100,100 misses the hero and must not start the animation; 960,540 hits it.
        Run("mouseclick 100 100");
        Assert.False(hero.GetCurrentAnimatorStateInfo(0).IsName("EasterEgg"));
        Run("mouseclick 960 540");
        Assert.True(hero.GetCurrentAnimatorStateInfo(0).IsName("EasterEgg"));
    }
}
