/*
 * Checks PlayerProgress, GameSettings and Fighter rules directly, with a running session only in
 * the last test: rank thresholds, upgrade prices and stats, damage, bleed, and how saved JSON is
 * read back, including bad or missing values that fall back.
 */
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// A bare Fighter with 100 health, 50 energy, a 1.0 damage multiplier, the given armor and the
    /// sword.
    /// </summary>
    static Fighter NewFighter(float armor)
    {
        var f = new GameObject("Fighter").AddComponent<Fighter>();
        f.Setup("Test", 100, 50, 1f, armor, WeaponDatabase.Get("sword"));
        return f;
    }

    [Fact]
    public void Ranks_FollowWinThresholds()
    {
        // Below 2 wins, negative included, is rank 0; 30 wins reach rank 7, the highest.
        Assert.Equal(0, PlayerProgress.RankIndex(-1));
        Assert.Equal(0, PlayerProgress.RankIndex(1));
        Assert.Equal(1, PlayerProgress.RankIndex(2));
        Assert.Equal(3, PlayerProgress.RankIndex(8));
        Assert.Equal(6, PlayerProgress.RankIndex(29));
        Assert.Equal(7, PlayerProgress.RankIndex(30));
        PlayerProgress.wins = 5;
        Assert.Equal("Dövüşçü", PlayerProgress.RankName);
        Assert.Equal("Gladyatör için 2 galibiyet", PlayerProgress.NextRankInfo);
        PlayerProgress.wins = 31;
        Assert.Equal("Arena Tanrısı", PlayerProgress.RankName);
        Assert.Equal("En yüksek rütbe", PlayerProgress.NextRankInfo);
    }

    [Fact]
    public void Prices_RiseWithLevel_ArmorCapsAtHalf_SpendNeedsCoins()
    {
        PlayerProgress.attackLevel = 2;
        PlayerProgress.healthLevel = 1;
        PlayerProgress.energyLevel = 3;
        PlayerProgress.armorLevel = 2;
        Assert.Equal(70, PlayerProgress.AttackPrice);
        Assert.Equal(40, PlayerProgress.HealthPrice);
        Assert.Equal(70, PlayerProgress.EnergyPrice);
        Assert.Equal(90, PlayerProgress.ArmorPrice);
        // Two attack levels give 1 + 2 × 0.15 = 1.3; two armor levels give 2 × 0.06 = 0.12.
        Assert.Equal(1.3f, PlayerProgress.DamageMultiplier, 3);
        Assert.Equal(0.12f, PlayerProgress.Armor, 3);
        // Nine levels would give 0.54, so armor is capped at 0.5.
        PlayerProgress.armorLevel = 9;
        Assert.Equal(0.5f, PlayerProgress.Armor);
        PlayerProgress.coins = 30;
        // A failed spend leaves the coins alone; spending exactly the balance is allowed and
        // leaves 0.
        Assert.False(PlayerProgress.TrySpend(40));
        Assert.Equal(30, PlayerProgress.coins);
        Assert.True(PlayerProgress.TrySpend(30));
        Assert.Equal(0, PlayerProgress.coins);
        // Every fifth level is a champion level: 10 is, 6 is not.
        Assert.True(PlayerProgress.IsBossLevel(10));
        Assert.False(PlayerProgress.IsBossLevel(6));
    }

    [Fact]
    public void Damage_DefencePierceAndArmour_AtLeastOne()
    {
        var f = NewFighter(0.25f);
        f.isDefending = true;
        // With 25% armor a 20-point hit takes 15; defending cuts it to 6, and piercing through a
        // defence gives 11.
        Assert.Equal(6, f.TakeDamage(20, false));
        Assert.Equal(11, f.TakeDamage(20, true));
        f.isDefending = false;
        Assert.Equal(15, f.TakeDamage(20, false));
        // A zero hit still takes 1, so 6 + 11 + 15 + 1 = 33 has been taken from 100.
        Assert.Equal(1, f.TakeDamage(0, false));
        Assert.Equal(67, f.health);
        // Overkill leaves health at 0, never below.
        f.TakeDamage(500, false);
        Assert.Equal(0, f.health);
        Assert.False(f.IsAlive());
    }

    [Fact]
    public void Bleed_CappedAtHealth_UsesATurn()
    {
        var f = NewFighter(0f);
        f.health = 3;
        f.bleedTurns = 3;
        f.bleedDamage = 5;
        // Bleed of 5 against 3 health takes only 3, and one bleed turn is used.
        Assert.Equal(3, f.TakeBleed());
        Assert.Equal(0, f.health);
        Assert.Equal(2, f.bleedTurns);
    }

    [Fact]
    public void Save_RoundTrip_SwordAlwaysOwned_UnownedWeaponFallsBack()
    {
        PlayerProgress.armorLevel = 3;
        PlayerProgress.totalDamage = 77;
        PlayerProgress.AddWeapon("bow");
        SaveCareer(42, 6, "bow");
        // After a reset and a changed name, Load must bring back every saved field.
        PlayerProgress.ResetAll(false);
        PlayerProgress.playerName = "Other";
        PlayerProgress.Load();
        Assert.Equal("Spartak", PlayerProgress.playerName);
        Assert.Equal(3, PlayerProgress.look.skin);
        Assert.True(PlayerProgress.look.beard);
        Assert.Equal(42, PlayerProgress.coins);
        Assert.Equal(6, PlayerProgress.wins);
        Assert.Equal(3, PlayerProgress.armorLevel);
        Assert.Equal(77, PlayerProgress.totalDamage);
        Assert.Equal("bow", PlayerProgress.equippedWeaponId);

        // Hand-written JSON: the empty name falls back to the default, the sword is owned though
        // not listed, the bow owned before is no longer owned after this Load, and the unowned
        // mace falls back to the sword.
        PlayerPrefs.SetString("arenaclash_save_v2", "{\"name\":\"\",\"coins\":5,\"equipped\":\"mace\",\"owned\":[\"axe\"]}");
        PlayerProgress.Load();
        Assert.Equal("Gladyatör", PlayerProgress.playerName);
        Assert.True(PlayerProgress.Owns("sword"));
        Assert.True(PlayerProgress.Owns("axe"));
        Assert.False(PlayerProgress.Owns("bow"));
        Assert.Equal("sword", PlayerProgress.equippedWeaponId);
    }

    [Fact]
    public void Settings_RoundTrip_UnknownSizeAndWindowsOnlyModeFallBack()
    {
        GameSettings.displayMode = 1;
        GameSettings.resolutionIndex = 2;
        GameSettings.vsync = false;
        GameSettings.fpsIndex = 4;
        GameSettings.speedIndex = 2;
        GameSettings.musicVolume = 0.3f;
        GameSettings.blood = false;
        GameSettings.Save();
        // ResetDefaults first, so every value checked after Load comes from the save.
        GameSettings.ResetDefaults();
        GameSettings.Load();
        Assert.Equal(1, GameSettings.displayMode);
        Assert.Equal(2, GameSettings.resolutionIndex);
        Assert.False(GameSettings.vsync);
        Assert.Equal(4, GameSettings.fpsIndex);
        // Speed index 2 means a game speed of 2.
        Assert.Equal(2f, GameSettings.GameSpeed);
        Assert.Equal(0.3f, GameSettings.musicVolume);
        Assert.False(GameSettings.blood);

        // Bad values: display mode 2 ends up 1, the unknown 1234×567 size gives resolution index
        // 0, fps index 9 ends up 4, and speed index -1 ends up 0.
        PlayerPrefs.SetString("arenaclash_settings_v1", "{\"displayMode\":2,\"resW\":1234,\"resH\":567,\"fpsIndex\":9,\"speedIndex\":-1}");
        GameSettings.Load();
        Assert.Equal(1, GameSettings.displayMode);
        Assert.Equal(0, GameSettings.resolutionIndex);
        Assert.Equal(4, GameSettings.fpsIndex);
        Assert.Equal(0, GameSettings.speedIndex);
    }

    [Fact]
    public void Keys_DigitsNumpadAndSpace_OnlyUnpaused()
    {
        Start();
        NewCareer();
        // Key 2 leaves 32 of 50 energy after the turn.
        Turn("key 2");
        Assert.Equal(32, Combat.player.energy);
        Turn("key numpad4");
        Assert.True(Combat.player.isDefending);
        Assert.Contains("SAVUNMADA", Show());
        // While paused, key 1 is ignored and energy stays 32.
        Run("key escape", "key 1", "wait 1");
        Assert.Equal(32, Combat.player.energy);
        Run("key escape", "wait 0.3");
        // The numpad digit works like the top row: the quick attack costs 10, 32 → 22.
        Turn("key numpad1");
        Assert.Equal(22, Combat.player.energy);
    }
}
