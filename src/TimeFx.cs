using UnityEngine;

/// <summary>Single authority for Time.timeScale so layered effects don't fight each other.</summary>
public static class TimeFx
{
    public static bool paused;
    public static bool inCombat;
    public static float hitStop = 1f;
    public static float slowMo = 1f;

    public static void Refresh()
    {
        float baseScale = inCombat ? GameSettings.GameSpeed : 1f;
        // Pause overrides everything. Otherwise the factors multiply: speed 1.5 with hitStop 0.1
        // gives 0.15. Game speed only applies in combat.
        Time.timeScale = paused ? 0f : baseScale * hitStop * slowMo;
    }
}
