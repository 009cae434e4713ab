/*
 * Keeps all player progress in static fields so it survives scene loads. Rank, stat values, enemy
 * level and shop prices are worked out from those counters on every read instead of being stored.
 * Save copies every field into a SaveData and writes it as JSON under one PlayerPrefs key, and
 * Load reads that key back field by field. ResetAll leaves the name and look alone, so DeleteSave
 * removes the key, resets those two itself, and then calls ResetAll.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static session data that survives scene reloads: coins, upgrades, owned weapons, stats and the
/// player look. Saved to PlayerPrefs as JSON and restored with Load.
/// </summary>
public static class PlayerProgress
{
    public static string playerName = "Gladyatör";
    public static GladiatorLook look = LookPalette.DefaultPlayer;
    public static int coins;
    public static int wins;                        // also feeds RankIndex and EnemyLevel
    public static int attackLevel;
    public static int healthLevel;
    public static int energyLevel;
    public static int armorLevel;
    public static string equippedWeaponId = "sword";

    // Stats
    public static int losses, streak, bestStreak, totalGold, totalDamage,
                     bossesDefeated, criticalHits, specialMoves;

    /// <summary>
    /// Owned weapon ids. Load and ResetAll add "sword" back after each clear, so the sword is
    /// always owned and is always a valid fallback for the equipped weapon.
    /// </summary>
    static readonly HashSet<string> owned = new HashSet<string> { "sword" };

    const string SaveKey = "arenaclash_save_v2";

    /// <summary>
    /// Win thresholds in ascending order. Each one matches the name at the same index in RankNames,
    /// so both arrays must keep the same length.
    /// </summary>
    static readonly int[] RankWins = { 0, 2, 4, 7, 10, 15, 20, 30 };
    static readonly string[] RankNames = { "Köle", "Acemi", "Dövüşçü", "Gladyatör", "Usta", "Şampiyon", "Efsane", "Arena Tanrısı" };

    /// <summary>
    /// Keeps the last threshold that is not above w, which depends on the ascending order. For
    /// example, w = 5 passes 0, 2 and 4 and gives index 2, while a negative w stays at 0.
    /// </summary>
    public static int RankIndex(int w) { int r = 0; for (int i = 0; i < RankWins.Length; i++) if (w >= RankWins[i]) r = i; return r; }
    public static string RankName => RankNames[RankIndex(wins)];
    public static string NextRankInfo
    {
        get
        {
            int r = RankIndex(wins);
            // At index 2 with 5 wins, the next threshold is 7, so the text asks for 2 more wins.
            // The top index has no next entry and returns the fixed text instead.
            return r >= RankWins.Length - 1 ? "En yüksek rütbe" : RankNames[r + 1] + " için " + (RankWins[r + 1] - wins) + " galibiyet";
        }
    }

    /// <summary>
    /// Each level adds 15, so healthLevel 2 gives 80. In the same way, attackLevel 2 gives a damage
    /// multiplier of 1.3.
    /// </summary>
    public static int MaxHealth => 50 + 15 * healthLevel;
    public static int MaxEnergy => 50 + 15 * energyLevel;
    public static float DamageMultiplier => 1f + 0.15f * attackLevel;
    /// <summary>
    /// Capped at 0.5. Level 8 gives 0.48, and level 9 would give 0.54 but is clamped, which is why
    /// the shop treats 0.5 as maxed.
    /// </summary>
    public static float Armor => Mathf.Min(0.5f, 0.06f * armorLevel);

    // The next opponent's level: 1 at the start, +1 for every won fight.
    public static int EnemyLevel => wins + 1;
    /// <summary>
    /// Levels 5, 10 and 15 are boss levels.
    /// </summary>
    public static bool IsBossLevel(int level) => level % 5 == 0;

    /// <summary>
    /// Prices grow linearly with the current level, so attack costs 30 at level 0 and 50 at level
    /// 1.
    /// </summary>
    public static int AttackPrice => 30 + 20 * attackLevel;
    public static int HealthPrice => 25 + 15 * healthLevel;
    public static int EnergyPrice => 25 + 15 * energyLevel;
    public static int ArmorPrice => 40 + 25 * armorLevel;

    public static bool Owns(string weaponId) => owned.Contains(weaponId);
    public static void AddWeapon(string weaponId) => owned.Add(weaponId);

    public static bool TrySpend(int price)
    {
        // A price equal to the balance is accepted and leaves zero coins.
        if (coins < price) return false;
        coins -= price;
        return true;
    }

    public static bool HasSave => PlayerPrefs.HasKey(SaveKey);

    /// <summary>Restores the saved session from PlayerPrefs; resets to a fresh session when there is no save.</summary>
    public static void Load()
    {
        var json = PlayerPrefs.GetString(SaveKey, "");
        // With no save, the session is reset without writing, so just loading never creates a save
        // entry.
        if (string.IsNullOrEmpty(json)) { ResetAll(false); return; }
        var d = JsonUtility.FromJson<SaveData>(json);
        playerName = string.IsNullOrEmpty(d.name) ? "Gladyatör" : d.name;
        look = d.look;
        coins = d.coins; wins = d.wins;
        attackLevel = d.attackLevel; healthLevel = d.healthLevel;
        energyLevel = d.energyLevel; armorLevel = d.armorLevel;
        losses = d.losses; streak = d.streak; bestStreak = d.bestStreak;
        totalGold = d.totalGold; totalDamage = d.totalDamage;
        bossesDefeated = d.bossesDefeated; criticalHits = d.criticalHits; specialMoves = d.specialMoves;
        owned.Clear();
        owned.Add("sword");
        foreach (var id in d.owned) owned.Add(id);
        // If the saved equipped id is not among the owned ids, the sword is equipped instead.
        equippedWeaponId = owned.Contains(d.equipped) ? d.equipped : "sword";
    }

    public static void Save()
    {
        var d = new SaveData
        {
            name = playerName, look = look, coins = coins, wins = wins,
            attackLevel = attackLevel, healthLevel = healthLevel, energyLevel = energyLevel, armorLevel = armorLevel,
            losses = losses, streak = streak, bestStreak = bestStreak, totalGold = totalGold, totalDamage = totalDamage,
            bossesDefeated = bossesDefeated, criticalHits = criticalHits, specialMoves = specialMoves,
            equipped = equippedWeaponId, owned = new List<string>(owned)
        };
        PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(d));
        // Writes PlayerPrefs to storage right away instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    public static void ResetAll(bool save = true)
    {
        coins = 0; wins = 0;
        attackLevel = healthLevel = energyLevel = armorLevel = 0;
        losses = streak = bestStreak = totalGold = totalDamage = 0;
        bossesDefeated = criticalHits = specialMoves = 0;
        owned.Clear();
        owned.Add("sword");
        equippedWeaponId = "sword";
        if (save) Save();
    }

    public static void DeleteSave()
    {
        PlayerPrefs.DeleteKey(SaveKey);
        PlayerPrefs.Save();
        playerName = "Gladyatör";
        look = LookPalette.DefaultPlayer;
        ResetAll(false);
    }

    /// <summary>
    /// Serialized form used by JsonUtility. Field names become the JSON keys, so renaming a field
    /// leaves that value at its default when older saves are loaded.
    /// </summary>
    [System.Serializable]
    class SaveData
    {
        public string name;
        public GladiatorLook look;
        public int coins, wins, attackLevel, healthLevel, energyLevel, armorLevel;
        public int losses, streak, bestStreak, totalGold, totalDamage;
        public int bossesDefeated, criticalHits, specialMoves;
        public string equipped;
        public List<string> owned = new List<string>();
    }
}
