using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared start for every test: a clean host, a fresh data folder, the example's scenes, and the steps a player takes.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Static, so the scenes are registered once per process and not again for each test.
    /// </summary>
    static bool _registered;
    /// <summary>
    /// The real console writer, put back in Dispose.
    /// </summary>
    readonly TextWriter _console = Console.Out;
    protected readonly StringWriter Log = new();
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own empty temp folder.
    /// </summary>
    protected readonly string DataDir = Directory.CreateTempSubdirectory("game-tests-").FullName;

    protected GameTest()
    {
        // Application.persistentDataPath reads GAME_DATA_DIR on every call; PlayerPrefs is forgotten by Host.Reset
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        // All game output goes into Log; Screen and the error check in Dispose read it.
        Console.SetOut(Log);
        Host.Reset();
        // Static flags that outlive a scene change are set back so no earlier test's value carries
        // over.
        KeyStorage.HasKey = false;
        GameSaveManager.ShouldLoadSave = false;
        WeaponSelectMenuUI.ShowOnNewGame = false;
        if (!_registered) { Scenes.Register(); _registered = true; }
        Assets.Load();
    }

    public void Dispose()
    {
        Host.Reset();
        Console.SetOut(_console);
        // Deleted recursively, together with the save and prefs written inside it.
        Directory.Delete(DataDir, true);
        Assert.DoesNotContain("[error]", Log.ToString());   // an exception inside the game (the host logs it and goes on)
    }

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines) Host.Execute(line);
    }

    protected string Screen()
    {
        // Only the output of this one "screen" command is returned, by starting at the log length
        // it had before.
        int from = Log.GetStringBuilder().Length;
        Run("screen");
        return Log.ToString().Substring(from);
    }

    protected static void WaitUntil(Func<bool> done, float seconds = 30f)
    {
        // Uses 60 frames per second: the default 30 s allows up to 1800 frames. done is checked
        // before each frame and once more at the end.
        for (int i = 0; i < seconds * 60 && !done(); i++) Host.RunFrames(1);
        Assert.True(done(), "timed out");
    }

    // Any object by name, inactive ones too
    protected static GameObject Find(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == name)?.gameObject;

    /// <summary>
    /// Throws if no object has that name or it has no TMP_Text.
    /// </summary>
    protected static string Text(string name) => Find(name).GetComponent<TMP_Text>().text;

    protected static PlayerBattleEntity Player => PlayerBattleEntity.Instance;

    protected static void Menu()
    {
        SceneManager.LoadScene("MainMenu");
        // Gives the scene load time to finish.
        Run("wait 0.1");
    }

    // MainMenu → Play → weapon → Enter: the player stands at the spawn with the controller on
    protected static void NewGame(string weapon = "WeaponSword")
    {
        Menu();
        Run("click Play", "wait 0.5", "click " + weapon, "click Enter", "wait 0.5");
    }

    // A save written as the game writes it, then MainMenu → Continue
    protected static void Continue(SaveData data)
    {
        // The save is written before the menu opens, so Continue is enabled there.
        GameSaveSystem.Save(data);
        Menu();
        Run("click Continue", "wait 0.5");
    }

    // Walks along z with W/S (4 m/s, facing +z)
    protected static void WalkZ(float z)
    {
        // The hold time is distance / 4 m/s: from z = 0 to 21 holds "w" for 5.25 s.
        float dz = z - Player.transform.position.z;
        Run($"hold {(dz > 0 ? "w" : "s")} {Math.Abs(dz) / 4f}");
    }

    // Around the battle zones (they span x -3..3) to z, then back to x = 0
    protected static void WalkAround(float z)
    {
        // One second at 4 m/s moves 4 m to x = 4, outside the zones' -3..3, when starting from x =
        // 0.
        Run("hold d 1");
        WalkZ(z);
        Run("hold a 1");
    }

    protected static bool Won => Find("ResultPanel").activeInHierarchy;

    // One round: click the cards left to right until Confirm may be pressed, Confirm, wait for the next round or the end
    protected static void PlayRound()
    {
        string round = Text("Round");
        // Clicks at most HandSize cards and stops as soon as Confirm may be pressed.
        for (int i = 1; i <= PlayerBattleEntity.HandSize && !Player.IsReadyToConfirm(); i++)
            Run("click Card(Clone)" + (i > 1 ? "#" + i : ""));
        Run("click Confirm");
        WaitUntil(() =>
        {
            // the damage popups rise to their end with their position a number
            Assert.All(UnityEngine.Object.FindObjectsByType<DamagePopup>(FindObjectsSortMode.None), d => Assert.False(float.IsNaN(d.transform.position.y)));
            // The round is over when the round label changes, the result panel shows, or the
            // battle ends in a loss.
            return Text("Round") != round || Won || !BattleManager.Instance.IsBattleActive;
        });
    }

    // After a victory: wait for the upgrade cards, pick the first (select, then confirm), let the battle end
    protected static void TakeFirstUpgrade()
    {
        var panel = Find("WeaponUpgradePanel").GetComponent<CanvasGroup>();
        WaitUntil(() => panel.gameObject.activeInHierarchy && panel.alpha == 1f && panel.interactable);
        // The first click selects the card, the second confirms it.
        Run("click Upgrade1", "click Upgrade1", "wait 0.5");
    }

    protected static void Fight()
    {
        // Capped at 30 rounds, so a battle that never ends cannot loop forever; each round also
        // times out on its own.
        for (int r = 0; r < 30 && BattleManager.Instance.IsBattleActive && !Won; r++) PlayRound();
    }

    // ── minimal battle entities for the rule tests ──
    protected static T Entity<T>(string name, WeaponData weapon, params SkillData[] skills) where T : BattleEntity
    {
        // AddComponent runs Awake at once, so the model child and its Animator are made before the
        // entity is added.
        var go = new GameObject(name);
        var model = new GameObject(name + "Model");
        model.transform.SetParent(go.transform, false);
        model.AddComponent<Animator>().runtimeAnimatorController = Assets.PlayerBattle;
        var e = go.AddComponent<T>();
        e.weapon = weapon;
        foreach (var s in skills) e.skillLoadout.Equip(s);
        return e;
    }
}
