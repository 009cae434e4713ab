/*
 * Plays fights through the GameTest command loop and direct edits to Combat's fighters to check
 * move costs, key bindings, status effects, enemy scaling, rewards, ranks and weapon changes. Most
 * tests set health, energy or a status between turns to force a case, then let Turn or EndFight
 * step frames until the game resolves it.
 */
using System;
using UnityEngine;
using Xunit;

public class FightTests : GameTest
{
    [Fact]
    public void Fight_MovesByButtonAndKey_EnemyAnswers_EndPaysAndSaves()
    {
        Start();
        Run("click GameFlow.OnNewGame", "type Maximus", "click CharacterCreator.Confirm", "wait 1.2");
        // 1.2 s after Confirm the level banner is up; the next four seconds let the intro finish
        // and hand the player the turn.
        Assert.Contains("bannerTitle: SEVİYE 1", Show());
        Run("wait 4");
        Assert.Contains("turnText: SIRA SENDE", Show());

        Run("click CombatManager.OnQuickAttack");
        // The button turns off as soon as the move starts, before the enemy answers.
        Assert.Contains("[CombatManager.OnQuickAttack] off", Show());
        // "wait 0" runs no time itself; Turn then steps frames until Combat is no longer busy.
        Turn("wait 0");
        string shown = Show();
        // The sword's quick attack cost 10 of the 50 energy.
        Assert.Contains("bar playerEnergy: 40 / 50", shown);
        Assert.Contains("turnText: SIRA SENDE", shown);
        // The log now starts with the enemy's name, so the enemy took its turn.
        Assert.StartsWith(Combat.enemy.fighterName, Combat.logText.text);

        // Key 3 charges, here bringing energy back to the 50 maximum.
        Turn("key 3");
        Assert.Contains("bar playerEnergy: 50 / 50", Show());

        EndFight(true);
        Assert.Equal(1, PlayerProgress.wins);
        // The career started at 0 coins, so the header's amount equals the whole balance.
        Assert.Contains("headerText: ZAFER! +" + PlayerProgress.coins + " altın", Show());
        Assert.Contains("\"wins\":1,", PlayerPrefs.GetString("arenaclash_save_v2"));
    }

    [Fact]
    public void Fight_WithoutEnergy_RefusesAttack()
    {
        Start();
        NewCareer();
        // 5 energy is below the power attack's cost: the move is refused, the turn stays with the
        // player and the energy is kept.
        Combat.player.energy = 5;
        Run("click CombatManager.OnPowerAttack");
        Assert.Equal("Yeterli enerjin yok! Şarj ol.", Combat.logText.text);
        Assert.Contains("Popup: ENERJİ YOK", Show());
        Assert.Contains("turnText: SIRA SENDE", Show());
        Assert.Equal(5, Combat.player.energy);
    }

    [Fact]
    public void Special_NeedsFullHype_ThenResetsIt()
    {
        Start();
        NewCareer();
        // With hype below full the button is disabled; key 6 still reaches the move and is refused
        // with a log line showing the hype.
        Assert.Contains("CombatManager.OnSpecial is disabled", Run("click CombatManager.OnSpecial"));
        Run("key 6");
        Assert.Equal("Özel hamle için seyirciyi coştur! (Coşku: %0)", Combat.logText.text);
        // Up to twenty turns of the key 5 move, resetting both healths so neither side falls,
        // until the special button unlocks.
        for (int i = 0; i < 20 && !Combat.specialButton.interactable; i++)
        {
            Combat.player.health = Combat.player.maxHealth;
            Combat.enemy.health = Combat.enemy.maxHealth;
            Turn("key 5");
        }
        Assert.Contains("bar hypeBar: 100 / 100", Show());
        bool flash = false;
        // The special move fades the screen flash in on some frame.
        everyFrame = () => flash |= Scene.juice.flash.color.a > 0f;
        Turn("key space");
        Assert.True(flash);
        Assert.Equal(1, PlayerProgress.specialMoves);
        Assert.Contains("bar hypeBar: 0 / 100", Show());
    }

    [Fact]
    public void Crit_DoublesTheRoll()
    {
        Start();
        NewCareer();
        var sword = WeaponDatabase.Get("sword");
        float critChance = sword.critChance;
        // WeaponDatabase entries are shared static objects, so the forced 100% crit is undone in
        // finally for the tests that follow.
        sword.critChance = 1f;
        try
        {
            string hit = null;
            // Keeps the first log line of the player's own hit; the enemy's lines start with
            // another name.
            everyFrame = () => { if (hit == null && Combat.logText.text.StartsWith("Maximus ") && Combat.logText.text.Contains("hasar verdi")) hit = Combat.logText.text; };
            for (int i = 0; i < 10 && hit == null; i++)
            {
                Combat.player.health = Combat.player.maxHealth;
                Combat.player.energy = Combat.player.maxEnergy;
                Turn("click CombatManager.OnQuickAttack");
            }
            Assert.EndsWith(" KRİTİK VURUŞ!", hit);
            // The second word is the damage; the sword rolls 5-10 as its tooltip shows, so a
            // doubled roll lies within 10-20.
            Assert.InRange(int.Parse(hit.Split(' ')[1]), 10, 20);
            Assert.Equal(1, PlayerProgress.criticalHits);
        }
        finally
        {
            sword.critChance = critChance;
        }
    }

    [Fact]
    public void Stun_CostsTheTurnWithoutEnergy()
    {
        Start();
        NewCareer();
        // The stun spends the move: it clears, no energy is used and the enemy takes no damage.
        Combat.player.isStunned = true;
        Run("click CombatManager.OnPowerAttack", "wait 0.2");
        Assert.Equal("Sersemlemiştin, turunu kaybettin!", Combat.logText.text);
        Turn("wait 0");
        Assert.False(Combat.player.isStunned);
        Assert.Equal(50, Combat.player.energy);
        Assert.Equal(Combat.enemy.maxHealth, Combat.enemy.health);
    }

    [Fact]
    public void Bleed_TicksAtTheStartOfTheTurn()
    {
        Start();
        NewCareer();
        // Two turns of 4 damage: the first ticks as soon as the player moves, 50 → 46, leaving one
        // turn shown.
        Combat.player.bleedTurns = 2;
        Combat.player.bleedDamage = 4;
        Run("click CombatManager.OnCharge", "wait 0.2");
        Assert.Equal("Maximus kan kaybediyor: -4", Combat.logText.text);
        Assert.Contains("playerStatusText: KANAMA 1", Show());
        Assert.Equal(46, Combat.player.health);
    }

    [Fact]
    public void EnemyScales_ByLevel_ChampionEveryFifth()
    {
        // Two wins make this a level 3 fight.
        SaveCareer(0, 2);
        Start();
        Continue();
        string shown = Show();
        Assert.Contains("bar enemyHealth: 60 / 60", shown);
        Assert.Contains("bar enemyEnergy: 60 / 60", shown);
        Assert.Equal(0.96f, Combat.enemy.damageMultiplier, 3);
        Assert.Equal(0.06f, Combat.enemy.armor, 3);

        // Raising wins to 4 in memory and going back through the menu gives a level 5 fight, a
        // champion level.
        PlayerProgress.wins = 4;
        Run("key escape", "wait 0.3", "click GameFlow.OnPauseToMenu", "click GameFlow.ConfirmYes", "wait 2", "click GameFlow.OnContinue", "wait 1.5");
        shown = Show();
        Assert.Contains("bannerTitle: ŞAMPİYON MAÇI", shown);
        Assert.Contains("music bossMusic", shown);
        // The champion is stronger than the level 3 fighter: 108 health, 70 energy and 0.2 armor.
        Assert.Contains("bar enemyHealth: 108 / 108", shown);
        Assert.Contains("bar enemyEnergy: 70 / 70", shown);
        Assert.Contains("enemyTitleText: Arenanın Şampiyonu", shown);
        Assert.Equal(0.2f, Combat.enemy.armor, 3);
        // The champion carries some weapon other than the sword.
        Assert.NotEqual("sword", Combat.enemy.weapon.id);
    }

    [Fact]
    public void Win_PaysRewardWithHypeBonus_ChampionPaysMore()
    {
        SaveCareer(0, 4);
        Start();
        Continue();
        EndFight(true);
        // A level 5 champion pays 60 × 2.5 = 150, and up to half again for hype.
        Assert.InRange(PlayerProgress.coins, 150, 225);
        Assert.Equal(PlayerProgress.coins, PlayerProgress.totalGold);
        Assert.Equal(1, PlayerProgress.bossesDefeated);
        Assert.Equal(1, PlayerProgress.streak);
    }

    [Fact]
    public void Loss_PaysConsolation_ResetsStreak()
    {
        SaveCareer(0, 3);
        PlayerProgress.streak = 3;
        PlayerProgress.Save();
        Start();
        Continue();
        EndFight(false);
        // Level 4: 6 + 12, and up to 10 for hype.
        Assert.InRange(PlayerProgress.coins, 18, 28);
        Assert.Equal(1, PlayerProgress.losses);
        Assert.Equal(0, PlayerProgress.streak);
        Assert.Equal(3, PlayerProgress.wins);
        Assert.Contains("headerText: YENİLDİN... Seyirci teselli için +" + PlayerProgress.coins + " altın attı.", Show());
    }

    [Fact]
    public void RankUp_ShowsBanner()
    {
        SaveCareer(0, 1);
        Start();
        Continue();
        bool seen = false;
        // Steps frames by hand instead of Turn: every 180 frames, when no turn is running, the
        // enemy is set to 1 health and attacked; the loop ends once the banner is seen or after
        // 1200 frames.
        for (int frame = 0; frame < 1200 && !seen; frame++)
        {
            if (frame % 180 == 0 && !Combat.Busy)
            {
                Combat.enemy.health = 1;
                Run("click CombatManager.OnQuickAttack");
            }
            session.Frame();
            seen = Scene.banner.title.text == "YENİ RÜTBE" && Scene.banner.group.alpha > 0.5f;
        }
        Assert.True(seen);
        // The win takes the career from 1 to 2 wins, RankIndex(2) is 1, and that rank's name is
        // the subtitle.
        Assert.Equal("Acemi", Scene.banner.subtitle.text);
    }

    [Fact]
    public void WeaponChange_OnlyOwned_OnlyBetweenTurns()
    {
        PlayerProgress.AddWeapon("spear");
        SaveCareer(0);
        Start();
        Continue();
        // The axe is not owned: its button is disabled and a direct SelectWeapon call leaves the
        // sword equipped.
        Assert.Contains("CombatManager.SelectAxe is disabled", Run("click CombatManager.SelectAxe"));
        Combat.SelectWeapon("axe");
        Assert.Equal("sword", PlayerProgress.equippedWeaponId);

        Run("click CombatManager.SelectSpear");
        Assert.Equal("spear", PlayerProgress.equippedWeaponId);
        // The change is saved at once, under "equipped" in the JSON.
        Assert.Contains("\"equipped\":\"spear\"", PlayerPrefs.GetString("arenaclash_save_v2"));
        Assert.Equal("spear", Combat.player.weapon.id);
        Assert.Equal(Combat.weaponSprites[1], Combat.player.visual.weaponImage.sprite);
        // The spear's quick attack costs 8 energy and its tip shows 5-9 damage with 25% crit.
        Assert.Contains("[CombatManager.OnQuickAttack] on  Hızlı Saldırı | 8 enerji  [1]", Show());
        Assert.StartsWith("<b>Hızlı Saldırı</b>\n5-9 hasar, %25 kritik", Combat.actionTips[0].content);
        Assert.StartsWith("Mızrak kuşandın.", Combat.logText.text);

        // Charge starts a turn, and a weapon change during a turn is ignored.
        Run("click CombatManager.OnCharge");
        Combat.SelectWeapon("sword");
        Assert.Equal("spear", Combat.player.weapon.id);
    }
}
