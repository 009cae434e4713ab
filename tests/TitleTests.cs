/*
 * Checks what the title screen shows on Start with and without a saved career: the save summary,
 * music, ambience, loaded volume and the showcase fighters.
 */
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void Start_LoadsSaveAndSettings_ShowsTitle()
    {
        SaveCareer(120, 3);
        // Saved before Start so the loaded master volume can be checked on the audio listener.
        GameSettings.masterVolume = 0.3f;
        GameSettings.Save();
        Start();
        string shown = Show();
        Assert.Contains("saveInfoText: Spartak  •  Acemi  •  3 galibiyet  •  120 altın", shown);
        Assert.Contains("[GameFlow.OnContinue] on", shown);
        Assert.Contains("music menuMusic", shown);
        Assert.Contains("ambience crowdAmbience", shown);
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.False(Scene.flow.fader.blocksRaycasts);
        // The showcase: the player's saved look, a champion with the mace.
        Assert.Equal(LookPalette.Skins[3].r, Combat.player.visual.bodySkin.color.r);
        Assert.Equal("Şampiyon", Combat.enemy.fighterName);
        Assert.Equal("mace", Combat.enemy.weapon.id);
    }

    [Fact]
    public void Start_WithoutSave_DisablesContinue()
    {
        // No SaveCareer call here, so Continue starts disabled.
        Start();
        string shown = Show();
        Assert.Contains("[GameFlow.OnContinue] off", shown);
        Assert.DoesNotContain("saveInfoText", shown);
    }
}
