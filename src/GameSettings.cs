/*
 * Holds persistent display, performance, audio and gameplay settings in static fields, stored as
 * one JSON string under a single PlayerPrefs key through the private Data class. Load reads the
 * saved values and clamps the indices, or falls back to ResetDefaults when nothing is stored. The
 * resolution is saved as width and height rather than as an index, because the resolution list is
 * rebuilt from the monitor on each run. ApplyDisplay sets the screen mode and size and then the
 * frame limits. ApplyAll reapplies the frame limits, volumes and time scale, but not the
 * resolution.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kalıcı ayarlar (çözünürlük, görüntü modu, FPS, sesler, oyun hızı).
/// PlayerPrefs'e yazılır; bir sonraki açılışta da aynı ayarlarla başlar.
/// </summary>
public static class GameSettings
{
    /// <summary>
    /// Changing this key makes every previously saved setting unreachable, and Load then falls back
    /// to the defaults.
    /// </summary>
    private const string Key = "arenaclash_settings_v1";

    [System.Serializable]
    private class Data
    {
        public int displayMode, resW, resH, fpsIndex, speedIndex;
        public bool vsync, screenShake, blood, damageNumbers;
        public float master, music, sfx;
    }

    public static int displayMode;      // 0 Tam ekran, 1 Pencereli, 2 Özel tam ekran (yalnız Windows'ta)
    public static int resolutionIndex;  // Resolutions listesi içinde
    public static bool vsync = true;
    public static int fpsIndex = 1;     // FpsOptions içinde
    public static int speedIndex;       // SpeedOptions içinde
    public static float masterVolume = 0.9f, musicVolume = 0.55f, sfxVolume = 0.9f;
    public static bool screenShake = true, blood = true, damageNumbers = true;

    /// <summary>
    /// −1 means no cap. It is passed straight to Application.targetFrameRate and is named
    /// "Sınırsız" by FpsName.
    /// </summary>
    public static readonly int[] FpsOptions = { 30, 60, 120, 144, -1 };
    public static readonly float[] SpeedOptions = { 1f, 1.5f, 2f };

    public static float GameSpeed { get { return SpeedOptions[Mathf.Clamp(speedIndex, 0, SpeedOptions.Length - 1)]; } }

    public static int DisplayModeCount
    {
        // The third, exclusive mode is offered only in the Windows player. On other platforms,
        // Load clamps a saved mode 2 down to 1.
        get { return Application.platform == RuntimePlatform.WindowsPlayer ? 3 : 2; }
    }

    public static string DisplayModeName(int m)
    {
        // Any value other than 0 or 1 is named as the exclusive mode.
        switch (m) { case 0: return "Tam Ekran"; case 1: return "Pencereli"; default: return "Özel Tam Ekran"; }
    }

    /// <summary>
    /// Neither name helper clamps its index, so callers must pass a valid index.
    /// </summary>
    public static string FpsName(int i) { return FpsOptions[i] < 0 ? "Sınırsız" : FpsOptions[i].ToString(); }
    public static string SpeedName(int i) { return "x" + SpeedOptions[i].ToString("0.#"); }

    private static List<Vector2Int> resolutions;

    /// <summary>Monitörün desteklediği (en az 800x600) çözünürlükleri büyükten küçüğe sunar.</summary>
    public static List<Vector2Int> Resolutions
    {
        get
        {
            if (resolutions != null) return resolutions;
            // A HashSet drops duplicate sizes, since Screen.resolutions can list the same size
            // more than once at different refresh rates.
            var list = new HashSet<Vector2Int>();
            foreach (var r in Screen.resolutions)
                if (r.width >= 800 && r.height >= 600) list.Add(new Vector2Int(r.width, r.height));
            var cur = new Vector2Int(Screen.currentResolution.width, Screen.currentResolution.height);
            // The current resolution is checked only against the 800-pixel width, not against the
            // height.
            if (cur.x >= 800) list.Add(cur);
            if (list.Count == 0) // Screen.resolutions boş dönebilir
                foreach (var r in new[] { new Vector2Int(1920, 1080), new Vector2Int(1600, 900),
                                          new Vector2Int(1280, 720) })
                    list.Add(r);
            resolutions = new List<Vector2Int>(list);
            // Sorted by pixel area, largest first. For example, 1920×1080 (2,073,600 pixels) comes
            // before 1600×900 (1,440,000).
            resolutions.Sort((a, b) => (b.x * b.y).CompareTo(a.x * a.y));
            return resolutions;
        }
    }

    public static string ResolutionName(int i)
    {
        Vector2Int r = Resolutions[Mathf.Clamp(i, 0, Resolutions.Count - 1)];
        // In windowed mode, the label shows the shrunken window size that ApplyDisplay will
        // actually use.
        if (displayMode == 1) r = WindowSizeFor(r);
        return r.x + " × " + r.y;
    }

    public static void Load()
    {
        var json = PlayerPrefs.GetString(Key, "");
        if (string.IsNullOrEmpty(json)) { ResetDefaults(); return; }
        var d = JsonUtility.FromJson<Data>(json);
        // Indices are clamped so a stale or hand-edited value cannot point past the option arrays.
        // Flags and volumes are taken exactly as stored.
        displayMode = Mathf.Clamp(d.displayMode, 0, DisplayModeCount - 1);
        // If the saved size is not in this monitor's list, FindResolution returns 0, the largest
        // size.
        resolutionIndex = FindResolution(d.resW, d.resH);
        vsync = d.vsync;
        fpsIndex = Mathf.Clamp(d.fpsIndex, 0, FpsOptions.Length - 1);
        speedIndex = Mathf.Clamp(d.speedIndex, 0, SpeedOptions.Length - 1);
        screenShake = d.screenShake;
        blood = d.blood;
        damageNumbers = d.damageNumbers;
        masterVolume = d.master;
        musicVolume = d.music;
        sfxVolume = d.sfx;
    }

    public static void Save()
    {
        Vector2Int r = Resolutions[Mathf.Clamp(resolutionIndex, 0, Resolutions.Count - 1)];
        var d = new Data
        {
            displayMode = displayMode, resW = r.x, resH = r.y,
            fpsIndex = fpsIndex, speedIndex = speedIndex, vsync = vsync,
            screenShake = screenShake, blood = blood, damageNumbers = damageNumbers,
            master = masterVolume, music = musicVolume, sfx = sfxVolume
        };
        PlayerPrefs.SetString(Key, JsonUtility.ToJson(d));
        PlayerPrefs.Save();
    }

    public static void ResetDefaults()
    {
        displayMode = 0;
        // The default is the current desktop size, or the largest listed size if that is not in
        // the list.
        resolutionIndex = FindResolution(Screen.currentResolution.width, Screen.currentResolution.height);
        vsync = true;   // Laptop pili ve ekran yırtığı için güvenli başlangıç
        fpsIndex = 1;
        speedIndex = 0;
        screenShake = true;
        blood = true;
        damageNumbers = true;
        masterVolume = 0.9f; musicVolume = 0.55f; sfxVolume = 0.9f;
    }

    private static int FindResolution(int w, int h)
    {
        var list = Resolutions;
        for (int i = 0; i < list.Count; i++)
            if (list[i].x == w && list[i].y == h) return i;
        return 0;
    }

    /// <summary>Görüntü modu + çözünürlüğü OS'a uygular.</summary>
    public static void ApplyDisplay()
    {
        Vector2Int r = Resolutions[Mathf.Clamp(resolutionIndex, 0, Resolutions.Count - 1)];
        FullScreenMode mode;
        switch (displayMode)
        {
            case 0: mode = FullScreenMode.FullScreenWindow; break;     // Tam ekran
            case 1: mode = FullScreenMode.Windowed; break;             // Pencereli
            default: mode = FullScreenMode.ExclusiveFullScreen; break; // Özel tam ekran
        }
        if (mode == FullScreenMode.Windowed)
            r = WindowSizeFor(r);   // Monitörden büyük çözünürlüğü pencereli modda sığdır
        // The editor window's resolution is left alone; only the frame limits are applied there.
        if (!Application.isEditor) Screen.SetResolution(r.x, r.y, mode);
        ApplyPerformance();
    }

    /// <summary>Pencereli mod: monitörün %85'ine sığmayan çözünürlük, 16:9 oranında
    /// ekrana sığacak boyuta küçültülür (sığanlar aynen kalır).</summary>
    private static Vector2Int WindowSizeFor(Vector2Int wanted)
    {
        Resolution mon = Screen.currentResolution;
        int maxW = Mathf.RoundToInt(mon.width * 0.85f);
        int maxH = Mathf.RoundToInt(mon.height * 0.85f);
        if (wanted.x <= maxW && wanted.y <= maxH) return wanted; // zaten sığıyor
        // Example for a 1366×768 monitor: the limits are 1161×653, so w = min(1161, 1161) = 1161.
        // Trimming to a multiple of 16 gives 1152, and the result is 1152×648.
        int w = Mathf.Min(maxW, Mathf.RoundToInt(maxH * 16f / 9f));
        // The 960 floor can give a window larger than 85% of a very small monitor.
        w = Mathf.Max(960, w - (w % 16));
        return new Vector2Int(w, Mathf.RoundToInt(w * 9f / 16f));
    }

    /// <summary>V-Sync + FPS limiti (laptop pil ömrü ve ekran yırtığı).</summary>
    private static void ApplyPerformance()
    {
        QualitySettings.vSyncCount = vsync ? 1 : 0;         // ekran yenileme hızıyla senkron
        // With v-sync on, the target is −1, so the frame rate follows v-sync instead of the FPS
        // option.
        Application.targetFrameRate = vsync ? -1 : FpsOptions[fpsIndex]; // v-sync açıkken limit yoksayılır
    }

    public static void ApplyAll()
    {
        ApplyPerformance();
        if (AudioManager.I) AudioManager.I.ApplyVolumes();
        TimeFx.Refresh();
    }
}
