/*
 * Produces hit feedback from one scene instance reachable through Juice.I. Update applies screen
 * shake and a zoom punch to the world transform each frame. HitStop and SlowMo write time factors
 * into TimeFx, and Flash fades a full-screen colour. All timing uses unscaled time, so the effects
 * keep running while they slow or freeze the game. ResetTime stops every running coroutine and
 * restores all effect values.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vuruş hissi: ekran sarsıntısı, hitstop (kısa donma), slow-motion ve renk flaşı.
/// TimeFx üzerinden çalışır.
/// </summary>
public class Juice : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so whichever instance wakes last is the one reached through I.
    /// </summary>
    public static Juice I;

    public RectTransform world;
    public Image flash;

    private float zoom = 1f, zoomTarget = 1f;

    void Awake() { I = this; }

    // --------------------------------------------------------------- shake
    private float shakeAmp, shakeDur, shakeTime;

    public void Shake(float amplitude, float duration)
    {
        if (!GameSettings.screenShake) return;
        // Compares against the current shake's linearly decayed strength. With amplitude 20,
        // duration 0.5 and 0.25 s left, cur is 10: a new shake of 8 is ignored, while 12 replaces
        // it.
        float cur = shakeTime > 0 ? shakeAmp * Mathf.Clamp01(shakeTime / Mathf.Max(0.01f, shakeDur)) : 0f;
        if (cur > amplitude) return;   // daha güçlü bir sarsıntı sürüyorsa üzerine yazma
        shakeAmp = amplitude;
        shakeDur = duration;
        shakeTime = duration;
    }

    void Update()
    {
        float dt = Time.unscaledDeltaTime;

        // Ekran sarsıntısı (dünyayı kaydırır)
        Vector2 offset = Vector2.zero;
        if (shakeTime > 0)
        {
            shakeTime -= dt;
            float k = Mathf.Clamp01(shakeTime / shakeDur);
            // Strength falls with the square of the remaining fraction, so at half the duration
            // the offset is a quarter of the amplitude.
            offset = Random.insideUnitCircle * shakeAmp * (k * k);
        }
        // The world position is overwritten every frame, so any other change to
        // world.anchoredPosition is lost.
        world.anchoredPosition = offset;

        // Ölçek sıçraması ("punch zoom")
        zoom = Mathf.Lerp(zoom, zoomTarget, dt * 10f);
        zoomTarget = Mathf.Lerp(zoomTarget, 1f, dt * 6f);
        world.localScale = new Vector3(zoom, zoom, 1);
    }

    public void Punch(float amount)
    {
        if (!GameSettings.screenShake) return;
        zoomTarget = 1f + amount;
    }

    // ------------------------------------------------------------ zaman efektleri
    public void HitStop(float seconds)
    {
        // A new hit stop replaces the running one, so its full duration counts from this call.
        if (hitStopRoutine != null) StopCoroutine(hitStopRoutine);
        hitStopRoutine = StartCoroutine(HitStopRoutine(seconds));
    }

    private Coroutine hitStopRoutine;
    private IEnumerator HitStopRoutine(float seconds)
    {
        TimeFx.hitStop = 0.03f;
        TimeFx.Refresh();
        yield return new WaitForSecondsRealtime(seconds);
        // Time is restored only after the full real-time wait, so a paused or slowed game does not
        // lengthen the hit stop.
        TimeFx.hitStop = 1f;
        TimeFx.Refresh();
        hitStopRoutine = null;
    }

    private Coroutine slowRoutine;
    public void SlowMo(float scale, float seconds)
    {
        if (slowRoutine != null) StopCoroutine(slowRoutine);
        slowRoutine = StartCoroutine(SlowRoutine(scale, seconds));
    }

    private IEnumerator SlowRoutine(float scale, float seconds)
    {
        TimeFx.slowMo = scale;
        TimeFx.Refresh();
        yield return new WaitForSecondsRealtime(seconds);
        // Yumuşakça geri dön
        float t = 0f;
        while (t < 0.3f)
        {
            t += Time.unscaledDeltaTime;
            // After the hold, the slow-motion factor blends linearly back to 1 over 0.3 seconds of
            // real time.
            TimeFx.slowMo = Mathf.Lerp(scale, 1f, t / 0.3f);
            TimeFx.Refresh();
            yield return null;
        }
        TimeFx.slowMo = 1f;
        TimeFx.Refresh();
        slowRoutine = null;
    }

    public void ResetTime()
    {
        // Stopping every coroutine also ends any running flashes; the flash colour is cleared
        // below.
        StopAllCoroutines();
        hitStopRoutine = slowRoutine = null;
        TimeFx.hitStop = 1f;
        TimeFx.slowMo = 1f;
        TimeFx.Refresh();
        shakeTime = 0;
        zoom = zoomTarget = 1f;
        if (flash) flash.color = Color.clear;
    }

    // ---------------------------------------------------------------- renk flaşı
    public void Flash(Color color, float duration)
    {
        if (!flash) return;
        // Overlapping flashes each write the colour, so the one that runs last in a frame wins.
        StartCoroutine(FlashRoutine(color, duration));
    }

    private IEnumerator FlashRoutine(Color c, float duration)
    {
        float t = 0f;
        while (t < duration)
        {
            t += Time.unscaledDeltaTime;
            // Alpha falls linearly to zero. With a duration of zero the loop never runs, and the
            // colour is cleared at once.
            flash.color = new Color(c.r, c.g, c.b, c.a * (1f - t / duration));
            yield return null;
        }
        flash.color = Color.clear;
    }
}
