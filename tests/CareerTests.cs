/*
 * Drives the title screen, the new-career confirm dialog and the character creator through the
 * shared GameTest command loop, then checks the shown UI text, the fighter's tint and the static
 * PlayerProgress state. A career saved up front with SaveCareer is what brings up the overwrite
 * prompt and the Continue path; without one, New Game goes straight into the creator.
 */
using UnityEngine;
using Xunit;

public class CareerTests : GameTest
{
    [Fact]
    public void NewCareer_AsksOverSave_CreatorPreviews_ConfirmEntersLevelOne()
    {
        SaveCareer(120, 3);
        Start();
        Run("click GameFlow.OnNewGame", "wait 0.5");
        Assert.Contains("confirmText: Yeni bir kariyer başlatılsın mı?", Show());
        // Declining the prompt must leave the loaded save untouched, both its coins and HasSave.
        Run("click GameFlow.ConfirmNo", "wait 0.5");
        Assert.Equal(120, PlayerProgress.coins);
        Assert.True(PlayerProgress.HasSave);

        Run("click GameFlow.OnNewGame", "click GameFlow.ConfirmYes", "wait 0.5");
        // The creator starts from skin index 1 (see the next test), so one NextSkin lands on
        // Skins[2]; the tint is checked before Confirm because the creator previews on the live
        // player fighter.
        Run("click CharacterCreator.NextSkin", "click CharacterCreator.ToggleBeard", "click CharacterCreator.NextHelm", "click CharacterCreator.NextHelm");
        string shown = Show();
        Assert.Contains("skinValue: Esmer", shown);
        Assert.Contains("beardValue: Var", shown);
        Assert.Contains("helmValue: Barbar", shown);
        Assert.Contains("plumeValue: —", shown);
        Assert.Equal(LookPalette.Skins[2].r, Combat.player.visual.bodySkin.color.r);
        Assert.True(Combat.player.visual.bodyBeard.enabled);

        // The typed text has surrounding spaces and a third word; the expected name drops the
        // spaces and keeps only "Xerxes Octavus". The five-second wait covers the move into the
        // arena.
        Run("type   Xerxes Octavus Magnus ", "click CharacterCreator.Confirm", "wait 5");
        Assert.Equal("Xerxes Octavus", PlayerProgress.playerName);
        Assert.Equal(2, PlayerProgress.look.skin);
        shown = Show();
        // The HUD shows the name upper-cased.
        Assert.Contains("playerNameText: XERXES OCTAVUS", shown);
        Assert.Contains("levelText: SEVİYE 1", shown);
        // The old save is wiped: a fresh career is saved in its place.
        Assert.Equal(0, PlayerProgress.coins);
        // Reads the raw JSON under the save key to prove the new career was written, not only held
        // in memory.
        Assert.Contains("\"name\":\"Xerxes Octavus\",", PlayerPrefs.GetString("arenaclash_save_v2"));
        Assert.Contains("\"coins\":0,", PlayerPrefs.GetString("arenaclash_save_v2"));
    }

    [Fact]
    public void Creator_BackAndEscape_ReturnToTitleWithSavedLook()
    {
        SaveCareer(120, 3);
        Start();
        // The creator previews its own default look (skin 1), not the saved skin 3.
        Run("click GameFlow.OnNewGame", "click GameFlow.ConfirmYes", "wait 0.5");
        Assert.Equal(LookPalette.Skins[1].r, Combat.player.visual.bodySkin.color.r);
        // Escape leaves the creator and puts the saved look back on the fighter.
        Run("key escape", "wait 0.5");
        Assert.Contains("[GameFlow.OnNewGame] on", Show());
        Assert.Equal(LookPalette.Skins[3].r, Combat.player.visual.bodySkin.color.r);

        // Back does the same as Escape even after a skin change, and the 120 coins show the old
        // career was never wiped.
        Run("click GameFlow.OnNewGame", "click GameFlow.ConfirmYes", "wait 0.5", "click CharacterCreator.NextSkin", "click CharacterCreator.Back", "wait 0.5");
        Assert.Contains("saveInfoText: Spartak", Show());
        Assert.Equal(LookPalette.Skins[3].r, Combat.player.visual.bodySkin.color.r);
        Assert.Equal(120, PlayerProgress.coins);
    }

    [Fact]
    public void Creator_EmptyName_BecomesGladyator()
    {
        Start();
        // A name of only spaces ends up as the default name.
        Run("click GameFlow.OnNewGame", "wait 0.5", "type    ", "click CharacterCreator.Confirm", "wait 5");
        Assert.Equal("Gladyatör", PlayerProgress.playerName);
        Assert.Contains("playerNameText: GLADYATÖR", Show());
    }

    [Fact]
    public void Creator_OptionsWrapBothWays()
    {
        Start();
        // Two steps back from skin index 1 pass index 0 and wrap to the last skin.
        Run("click GameFlow.OnNewGame", "wait 0.5", "click CharacterCreator.PrevSkin", "click CharacterCreator.PrevSkin", "click CharacterCreator.PrevCloth", "click CharacterCreator.PrevHelm");
        string shown = Show();
        Assert.Contains("skinValue: Kızıl", shown);
        Assert.Contains("clothValue: Kahve", shown);
        Assert.Contains("helmValue: Miğfersiz", shown);
        Run("click CharacterCreator.NextHelm");
        Assert.Contains("helmValue: Galea", Show());
    }

    [Fact]
    public void Continue_EntersArenaWithSavedCareer()
    {
        // Set before SaveCareer so the upgrade level is written into the save; the expected 65
        // maximum health comes from it.
        PlayerProgress.healthLevel = 1;
        SaveCareer(120, 3, "mace");
        Start();
        Continue();
        string shown = Show();
        Assert.Contains("playerNameText: SPARTAK", shown);
        Assert.Contains("bar playerHealth: 65 / 65", shown);
        Assert.Contains("coinText: 120", shown);
        // Three wins put the career on level 4.
        Assert.Contains("levelText: SEVİYE 4", shown);
        // The mace's quick attack costs 18 energy, against 10 for the sword and 8 for the spear in
        // FightTests.
        Assert.Contains("[CombatManager.OnQuickAttack] on  Hızlı Saldırı | 18 enerji  [1]", shown);
        Assert.Contains("[CombatManager.SelectMace] on", shown);
        Assert.Equal("mace", Combat.player.weapon.id);
        // Index 4 of the weapon sprites belongs to the mace.
        Assert.Equal(Combat.weaponSprites[4], Combat.player.visual.weaponImage.sprite);
        Assert.Equal(LookPalette.Skins[3].r, Combat.player.visual.bodySkin.color.r);
    }

    [Fact]
    public void Continue_WithoutSave_DoesNothing()
    {
        Start();
        // The command loop refuses the disabled button; calling OnContinue directly must also do
        // nothing, which is checked two seconds later.
        Assert.Contains("GameFlow.OnContinue is disabled", Run("click GameFlow.OnContinue"));
        Scene.flow.OnContinue();
        Run("wait 2");
        Assert.Contains("[GameFlow.OnNewGame] on", Show());
        Assert.False(Combat.InFight);
    }
}
