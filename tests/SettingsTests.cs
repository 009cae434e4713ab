/*
 * Drives the settings panel through scripted clicks, slides and key presses, then checks the
 * panel's text and the live Unity screen, quality, frame-rate and audio values. Each test opens
 * the panel via GameFlow.OnSettings after Start. A second Start within a test reloads what the
 * panel saved, so values are checked across a simulated restart.
 */
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void Settings_AppliedLiveSavedAndKeptOnNextStart()
    {
        Start();
        Run("click GameFlow.OnSettings", "wait 0.5");
        // With default settings the frame cap reads 60 and carries the dim marker.
        Assert.Contains("fpsValue: 60 (dim)", Show());
        Run("click SettingsPanel.NextDisplayMode", "click SettingsPanel.ToggleVsync", "click SettingsPanel.NextFps",
            "slide SettingsPanel.SetMaster 0.4", "slide SettingsPanel.SetMusic 0.2", "click SettingsPanel.NextSpeed",
            "click SettingsPanel.ToggleShake", "click SettingsPanel.ToggleBlood", "click SettingsPanel.ToggleNumbers", "wait 1");
        string shown = Show();
        Assert.Contains("displayModeValue: Pencereli", shown);
        Assert.Contains("resolutionValue: 1632 × 918", shown);
        Assert.Contains("vsyncValue: Kapalı", shown);
        // The trailing newline rules out a " (dim)" suffix, so once vsync is off the 120 cap is
        // shown as active.
        Assert.Contains("fpsValue: 120\n", shown);
        Assert.Contains("masterValue: %40", shown);
        Assert.Contains("musicValue: %20", shown);
        Assert.Contains("speedValue: x1.5", shown);
        Assert.Contains("shakeValue: Kapalı", shown);
        Assert.Contains("bloodValue: Kapalı", shown);
        Assert.Contains("numbersValue: Kapalı", shown);
        Assert.Contains("music menuMusic 0.16", shown);
        Assert.Equal(1632, Screen.width);
        Assert.Equal(918, Screen.height);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(120, Application.targetFrameRate);
        Assert.Equal(0.4f, AudioListener.volume);
        // Escape closes the panel, after which none of its value labels are shown.
        Run("key escape", "wait 0.5");
        Assert.DoesNotContain("displayModeValue", Show());

        // The second Start checks the saved values are applied again; game speed only shows up as
        // the time scale once a career starts.
        Start();
        Assert.Equal(1632, Screen.width);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.False(GameSettings.screenShake);
        NewCareer();
        Assert.Equal(1.5f, Time.timeScale);
    }

    [Fact]
    public void Sliders_SavedOnClose()
    {
        Start();
        // The slider value is only checked after Close and a fresh Start, so this covers saving
        // when the panel closes.
        Run("click GameFlow.OnSettings", "wait 0.5", "slide SettingsPanel.SetSfx 0.25", "click SettingsPanel.Close");
        Start();
        Assert.Equal(0.25f, GameSettings.sfxVolume);
    }

    [Fact]
    public void ResetDefaults_RestoresEveryOption()
    {
        Start();
        Run("click GameFlow.OnSettings", "wait 0.5", "click SettingsPanel.NextResolution", "click SettingsPanel.ToggleVsync",
            "click SettingsPanel.PrevSpeed", "slide SettingsPanel.SetMusic 0.1", "click SettingsPanel.ToggleBlood");
        // From the defaults, Next moves resolution one step to 1600 × 900, and Prev on speed wraps
        // from x1 to x2.
        Assert.Contains("resolutionValue: 1600 × 900", Show());
        Assert.Contains("speedValue: x2", Show());
        Run("click SettingsPanel.ResetDefaults");
        string shown = Show();
        Assert.Contains("resolutionValue: 1920 × 1080", shown);
        Assert.Contains("vsyncValue: Açık", shown);
        Assert.Contains("speedValue: x1", shown);
        Assert.Contains("musicValue: %55", shown);
        Assert.Contains("bloodValue: Açık", shown);
        Assert.Equal(1920, Screen.width);
    }

    [Fact]
    public void Options_Wrap()
    {
        Start();
        // Prev from the first display mode and resolution wraps to the last entry; two Prev steps
        // from 60 reach the unlimited frame cap.
        Run("click GameFlow.OnSettings", "wait 0.5", "click SettingsPanel.PrevDisplayMode", "click SettingsPanel.PrevFps", "click SettingsPanel.PrevFps", "click SettingsPanel.PrevResolution");
        string shown = Show();
        Assert.Contains("displayModeValue: Pencereli", shown);
        Assert.Contains("fpsValue: Sınırsız", shown);
        Assert.Contains("resolutionValue: 1024 × 768", shown);
        // Next from the last entries wraps back to the first.
        Run("click SettingsPanel.NextDisplayMode", "click SettingsPanel.NextResolution");
        Assert.Contains("displayModeValue: Tam Ekran", Show());
        Assert.Contains("resolutionValue: 1920 × 1080", Show());
    }
}
