/*
 * Covers the pause menu, confirm dialogs, info panels and quitting through the GameTest command
 * loop, reading Time.timeScale and the shown text. Pausing is expected only in a running fight,
 * and leaving a fight for the menu is expected to count neither a win nor a loss.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void Pause_StopsTime_SettingsReturnToPause_MenuDropsFight()
    {
        SaveCareer(50, 1);
        Start();
        Continue();
        Run("key escape", "wait 0.5");
        // Pause stops time completely; a second Escape sets it back to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("pauseTitle: DURAKLATILDI", Show());
        Run("key escape", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("pauseTitle", Show());

        // Settings opened from pause replace the pause panel, and closing them returns to pause
        // with time still stopped.
        Run("click GameFlow.Pause", "wait 0.5", "click GameFlow.OnPauseSettings", "wait 0.5");
        string shown = Show();
        Assert.Contains("displayModeValue: Tam Ekran", shown);
        Assert.DoesNotContain("pauseTitle", shown);
        Run("click SettingsPanel.Close", "wait 0.5");
        Assert.Contains("pauseTitle: DURAKLATILDI", Show());
        Assert.Equal(0f, Time.timeScale);

        Run("click GameFlow.OnPauseToMenu", "wait 0.5");
        Assert.Contains("confirmText: Ana menüye dönülsün mü? | Bu dövüş sayılmayacak (ilerlemen kayıtlı).", Show());
        Run("click GameFlow.ConfirmYes", "wait 2");
        shown = Show();
        // One win maps to rank index 0, shown as the first rank name.
        Assert.Contains("saveInfoText: Spartak  •  Köle  •  1 galibiyet  •  50 altın", shown);
        Assert.Contains("music menuMusic", shown);
        Assert.Equal(1f, Time.timeScale);
        // The abandoned fight adds no loss.
        Assert.Equal(0, PlayerProgress.losses);
        Assert.False(Combat.InFight);
    }

    [Fact]
    public void Pause_OnlyInTheArena()
    {
        SaveCareer(50, 1);
        Start();
        // On the title screen Pause() does nothing; after the fight is over, with the shop open,
        // neither Pause() nor Escape pauses.
        Scene.flow.Pause();
        Run("key escape", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Continue();
        EndFight(true);
        Scene.flow.Pause();
        Run("key escape", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("pauseTitle", Show());
    }

    [Fact]
    public void InfoPanels_ShowAndClose()
    {
        // Set before SaveCareer so they go into the save and then show in the stats panel.
        PlayerProgress.losses = 2;
        PlayerProgress.bestStreak = 3;
        SaveCareer(120, 3);
        Start();
        Run("click GameFlow.OnHowTo", "wait 0.5");
        string shown = Show();
        Assert.Contains("HowToText: NASIL OYNANIR", shown);
        Assert.Contains("Esc", shown);
        Run("key escape", "wait 0.5");
        Assert.DoesNotContain("HowToText", Show());

        Run("click GameFlow.OnCredits", "wait 0.5");
        Assert.Contains("CreditsText: EMEĞİ GEÇENLER", Show());
        Run("click GameFlow.CloseInfo", "wait 0.5");
        Assert.DoesNotContain("CreditsText", Show());

        Run("click GameFlow.OnStats", "wait 0.5");
        // With 3 wins the rank is index 1, one win short of the next rank at 4.
        Assert.Contains("statsText: Spartak   —   Acemi | Dövüşçü için 1 galibiyet |  | Galibiyet:  3          Yenilgi:  2 | En uzun seri:  3", Show());
        Run("click GameFlow.CloseInfo", "wait 0.5");
        Assert.DoesNotContain("statsText", Show());
    }

    [Fact]
    public void Confirm_NoAndEscapeCancel_YesQuitsOnce()
    {
        Start();
        int quits = 0;
        // Counts real quit requests through Application.quitting.
        Application.quitting += () => quits++;
        Run("click GameFlow.OnQuit", "wait 0.5");
        Assert.Contains("confirmText: Oyundan çıkılsın mı?", Show());
        Run("click GameFlow.ConfirmNo", "wait 0.5");
        Assert.DoesNotContain("confirmText", Show());
        Run("click GameFlow.OnQuit", "wait 0.5", "key escape", "wait 0.5");
        Assert.DoesNotContain("confirmText", Show());
        Assert.Equal(0, quits);

        Run("click GameFlow.OnQuit", "wait 0.5", "click GameFlow.ConfirmYes");
        // A second ConfirmYes after the dialog has closed must not quit again.
        Scene.flow.ConfirmYes();
        Assert.Equal(1, quits);
        Assert.True(session.Quit);
    }
}
