/*
 * Runs the settings overlay. Each button handler changes one GameSettings field, and then Changed
 * reapplies the settings, saves them, redraws every label and plays a click. Volume sliders take a
 * lighter path: they apply the level and update one label without saving, so those values are only
 * written when Close saves. Refresh reads every value back from GameSettings, so the panel keeps
 * no copy of its own.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The settings overlay: display, sound and gameplay options.</summary>
public class SettingsPanel : MonoBehaviour
{
    public GameFlow flow;
    public CanvasGroup group;
    public Text displayModeValue;
    public Text resolutionValue;
    public Text vsyncValue;
    public Text fpsValue;
    public CanvasGroup fpsRow;
    public Slider masterSlider;
    public Slider musicSlider;
    public Slider sfxSlider;
    public Text masterValue;
    public Text musicValue;
    public Text sfxValue;
    public Text speedValue;
    public Text shakeValue;
    public Text bloodValue;
    public Text numbersValue;

    /// <summary>
    /// Counts as open while the CanvasGroup is more than half visible, so the answer flips partway
    /// through a fade.
    /// </summary>
    public bool IsOpen => group && group.alpha > 0.5f;

    public void Open()
    {
        Refresh();
        Fade.Show(group, 0.22f);
    }

    public void Close()
    {
        GameSettings.Save();
        Fade.Hide(group, 0.18f);
        if (flow) flow.OnSettingsClosed();
    }

    void Refresh()
    {
        displayModeValue.text = GameSettings.DisplayModeName(GameSettings.displayMode);
        resolutionValue.text = GameSettings.ResolutionName(GameSettings.resolutionIndex);
        vsyncValue.text = OnOff(GameSettings.vsync);
        fpsValue.text = GameSettings.FpsName(GameSettings.fpsIndex);
        // The frame-rate row is dimmed while vsync is on.
        if (fpsRow) fpsRow.alpha = GameSettings.vsync ? 0.4f : 1f;
        // SetValueWithoutNotify stops these updates from firing the slider callbacks. Otherwise
        // SetMaster, SetMusic and SetSfx would run and reapply settings during a redraw.
        masterSlider.SetValueWithoutNotify(GameSettings.masterVolume);
        musicSlider.SetValueWithoutNotify(GameSettings.musicVolume);
        sfxSlider.SetValueWithoutNotify(GameSettings.sfxVolume);
        masterValue.text = Pct(GameSettings.masterVolume);
        musicValue.text = Pct(GameSettings.musicVolume);
        sfxValue.text = Pct(GameSettings.sfxVolume);
        speedValue.text = GameSettings.SpeedName(GameSettings.speedIndex);
        shakeValue.text = OnOff(GameSettings.screenShake);
        bloodValue.text = OnOff(GameSettings.blood);
        numbersValue.text = OnOff(GameSettings.damageNumbers);
    }

    static string OnOff(bool b) => b ? "Açık" : "Kapalı";
    /// <summary>
    /// Turns a 0-1 volume into a rounded percentage, so 0.42 becomes 42, shown after the percent
    /// sign.
    /// </summary>
    static string Pct(float v) => "%" + Mathf.RoundToInt(v * 100f);

    void Changed(bool display)
    {
        // Display settings are applied only when a display option changed, while ApplyAll runs on
        // every change.
        if (display) GameSettings.ApplyDisplay();
        GameSettings.ApplyAll();
        GameSettings.Save();
        Refresh();
        if (AudioManager.I) AudioManager.I.Play(AudioManager.I.uiToggle, 0.5f, 0.02f, 1f);
    }

    /// <summary>
    /// Wraps the index and also handles negative values. With count 3, -1 becomes 2 and 3 becomes
    /// 0, so Prev and Next loop around the options.
    /// </summary>
    static int Wrap(int v, int count) => (v % count + count) % count;

    public void PrevDisplayMode() { GameSettings.displayMode = Wrap(GameSettings.displayMode - 1, GameSettings.DisplayModeCount); Changed(true); }
    public void NextDisplayMode() { GameSettings.displayMode = Wrap(GameSettings.displayMode + 1, GameSettings.DisplayModeCount); Changed(true); }
    public void PrevResolution() { GameSettings.resolutionIndex = Wrap(GameSettings.resolutionIndex - 1, GameSettings.Resolutions.Count); Changed(true); }
    public void NextResolution() { GameSettings.resolutionIndex = Wrap(GameSettings.resolutionIndex + 1, GameSettings.Resolutions.Count); Changed(true); }
    public void ToggleVsync() { GameSettings.vsync = !GameSettings.vsync; Changed(true); }
    public void PrevFps() { GameSettings.fpsIndex = Wrap(GameSettings.fpsIndex - 1, GameSettings.FpsOptions.Length); Changed(true); }
    public void NextFps() { GameSettings.fpsIndex = Wrap(GameSettings.fpsIndex + 1, GameSettings.FpsOptions.Length); Changed(true); }
    public void ToggleShake() { GameSettings.screenShake = !GameSettings.screenShake; Changed(false); }
    public void ToggleBlood() { GameSettings.blood = !GameSettings.blood; Changed(false); }
    public void ToggleNumbers() { GameSettings.damageNumbers = !GameSettings.damageNumbers; Changed(false); }

    /// <summary>
    /// Runs on every slider move, so it only applies the value and updates its label. Saving is
    /// left to Close.
    /// </summary>
    public void SetMaster(float v) { GameSettings.masterVolume = v; masterValue.text = Pct(v); GameSettings.ApplyAll(); }
    public void SetMusic(float v) { GameSettings.musicVolume = v; musicValue.text = Pct(v); GameSettings.ApplyAll(); }
    public void SetSfx(float v) { GameSettings.sfxVolume = v; sfxValue.text = Pct(v); GameSettings.ApplyAll(); }

    public void PrevSpeed() { GameSettings.speedIndex = Wrap(GameSettings.speedIndex - 1, GameSettings.SpeedOptions.Length); Changed(false); }
    public void NextSpeed() { GameSettings.speedIndex = Wrap(GameSettings.speedIndex + 1, GameSettings.SpeedOptions.Length); Changed(false); }

    public void ResetDefaults()
    {
        // Passes true so that display options restored by the reset are applied too.
        GameSettings.ResetDefaults();
        Changed(true);
    }
}
