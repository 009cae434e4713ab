using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The game's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a clean scene and clean saved preferences, then plays through the example's command loop.</summary>
public abstract class GameTest : IDisposable
{
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
    protected PlayerSession session;
    /// <summary>Called on every frame that Turn plays, to watch what happens within a turn.</summary>
    protected Action everyFrame = () => { };

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        EngineLoop.Reset();
        PlayerProgress.DeleteSave();
    }

    public void Dispose() { File.Delete(prefsFile); }

    protected GameScene Scene { get { return session.scene; } }
    protected CombatManager Combat { get { return session.scene.combat; } }

    /// <summary>Starts the program, or starts it again as a new run would.</summary>
    protected void Start() { session = new PlayerSession(); }

    protected string Run(params string[] lines)
    {
        var said = new StringBuilder();
        foreach (var line in lines) said.Append(session.Run(line));
        return said.ToString();
    }

    protected string Show() { return session.Show(); }

    /// <summary>A saved career, written by the game's own Save.</summary>
    protected static void SaveCareer(int coins, int wins = 0, string weapon = "sword")
    {
        PlayerProgress.playerName = "Spartak";
        PlayerProgress.look = new GladiatorLook { skin = 3, cloth = 2, metal = 1, helm = 1, plume = 2, hair = 1, beard = true };
        PlayerProgress.coins = coins;
        PlayerProgress.wins = wins;
        if (weapon != "sword") PlayerProgress.AddWeapon(weapon);
        PlayerProgress.equippedWeaponId = weapon;
        PlayerProgress.Save();
    }

    protected void NewCareer(string name = "Maximus")
    {
        Run("click GameFlow.OnNewGame", "type " + name, "click CharacterCreator.Confirm", "wait 5");
    }

    protected void Continue() { Run("click GameFlow.OnContinue", "wait 5"); }

    /// <summary>Plays the fight to its end: the enemy (or the player) is left with 1 health, then the turns are played until the shop shows.</summary>
    protected void EndFight(bool win)
    {
        for (int turn = 0; turn < 40 && !Scene.shop.IsOpen; turn++)
        {
            Combat.enemy.health = win ? 1 : Combat.enemy.maxHealth;
            Combat.player.health = win ? Combat.player.maxHealth : 1;
            Turn(win ? "click CombatManager.OnQuickAttack" : "click CombatManager.OnDefend");
        }
        Assert.True(Scene.shop.IsOpen, "the fight did not end");
    }

    /// <summary>A move, then the frames until the turn is over (or the shop shows).</summary>
    protected void Turn(string command)
    {
        Run(command);
        for (int i = 0; i < 900 && Combat.Busy && !Scene.shop.IsOpen; i++)
        {
            session.Frame();
            everyFrame();
        }
    }
}
