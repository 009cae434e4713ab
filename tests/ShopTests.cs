/*
 * Takes a saved career into the shop by continuing and losing a fight. It then buys upgrades and a
 * weapon through button clicks and checks coins, button labels, the saved JSON and the stats
 * carried into the next fight. The second test pushes armor to its cap and leaves for the title
 * screen.
 */
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    [Fact]
    public void Shop_BuysUpgradesAndWeapons_SavesAndStartsNextFight()
    {
        SaveCareer(230);
        Start();
        Continue();
        EndFight(false);
        int coins = PlayerProgress.coins;
        string shown = Show();
        Assert.Contains("coinText: " + coins, shown);
        Assert.Contains("nextFightText: Sıradaki rakip: Seviye 1   •   Şampiyona 4 maç", shown);
        Assert.Contains("rankText: Rütbe: Köle  —  Acemi için 2 galibiyet", shown);
        Assert.Contains("[ShopManager.BuyAttack] on  Saldırı Gücü +%15  (Sv 0) | 30 altın", shown);

        Run("click ShopManager.BuyAttack", "click ShopManager.BuyAttack", "click ShopManager.BuyHealth",
            "click ShopManager.BuyEnergy", "click ShopManager.BuyArmor", "click ShopManager.BuySpear");
        // Attack costs 30 then 50, so the total spent is 30+50+25+25+40+40 = 210, the amount
        // checked after the mace attempt.
        Assert.Equal(coins - 30 - 50 - 25 - 25 - 40 - 40, PlayerProgress.coins);
        Assert.Contains("ShopManager.BuyAxe is disabled", Run("click ShopManager.BuyAxe"));
        // Calling BuyMace directly skips the disabled button; coins stay at coins - 210 and the
        // mace is not owned.
        Scene.shop.BuyMace();
        Assert.Equal(coins - 210, PlayerProgress.coins);
        Assert.False(PlayerProgress.Owns("mace"));

        shown = Show();
        Assert.Contains("[ShopManager.BuyAttack] off  Saldırı Gücü +%15  (Sv 2) | 70 altın", shown);
        Assert.Contains("[ShopManager.BuySpear] off  Mızrak  • SENDE •", shown);
        Assert.Equal("spear", PlayerProgress.equippedWeaponId);
        Assert.True(Combat.weaponButtons[1].interactable);
        string save = PlayerPrefs.GetString("arenaclash_save_v2");
        Assert.Contains("\"attackLevel\":2,", save);
        Assert.Contains("\"coins\":" + PlayerProgress.coins + ",", save);
        Assert.Contains("\"owned\":[\"sword\",\"spear\"]", save);

        Run("click ShopManager.OnStartFight", "wait 5");
        shown = Show();
        Assert.Contains("bar playerHealth: 65 / 65", shown);
        Assert.Contains("bar playerEnergy: 65 / 65", shown);
        Assert.Contains("Hızlı Saldırı | 8 enerji", shown);
        // Two attack levels at +15% each give 1 + 2 × 0.15 = 1.3, and one armor level at 6% gives
        // 0.06.
        Assert.Equal(1.3f, Combat.player.damageMultiplier, 3);
        Assert.Equal(0.06f, Combat.player.armor, 3);
    }

    [Fact]
    public void Armor_CapsAtHalf_ShowsMaximum_MainMenuReturnsToTitle()
    {
        // Set before SaveCareer so the saved career starts at armor level 8.
        PlayerProgress.armorLevel = 8;
        SaveCareer(1000);
        Start();
        Continue();
        EndFight(false);
        Run("click ShopManager.BuyArmor");
        Assert.Equal(9, PlayerProgress.armorLevel);
        // Level 9 at 6% each would be 54%, but armor is held at 0.5.
        Assert.Equal(0.5f, PlayerProgress.Armor);
        Assert.Contains("[ShopManager.BuyArmor] off  Zırh +%6  (şu an %50) | MAKSİMUM", Show());
        int coins = PlayerProgress.coins;
        // At the cap, a direct BuyArmor call leaves coins unchanged.
        Scene.shop.BuyArmor();
        Assert.Equal(coins, PlayerProgress.coins);

        Run("click ShopManager.OnMainMenu", "wait 2");
        Assert.Contains("[GameFlow.OnNewGame] on", Show());
        Assert.Contains("music menuMusic", Show());
    }
}
