/*
 * Fades UI canvas groups in and out over unscaled time, so fades still run while the game is
 * paused. Every coroutine runs on one shared runner object, and the runner tracks at most one fade
 * per canvas group. Show turns input on at once and then fades in. Hide turns input off at once
 * and fades to zero, but it leaves the object active. The instant variants cancel any running fade
 * before they set alpha directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Fade
{
    static FadeRunner runner;

    /// <summary>
    /// The runner is created on first use and kept across scene loads. It is rebuilt if destroyed,
    /// because Unity's null check treats a destroyed component as false.
    /// </summary>
    static FadeRunner Runner
    {
        get
        {
            if (!runner)
            {
                var go = new GameObject("FadeRunner");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<FadeRunner>();
            }
            return runner;
        }
    }

    public static void Show(CanvasGroup g, float duration = 0.22f)
    {
        if (!g) return;
        g.gameObject.SetActive(true);
        g.blocksRaycasts = true;
        g.interactable = true;
        Runner.Run(g, 1f, duration);
    }

    public static void Hide(CanvasGroup g, float duration = 0.18f)
    {
        if (!g) return;
        g.blocksRaycasts = false;
        g.interactable = false;
        Runner.Run(g, 0f, duration);
    }

    public static void HideInstant(CanvasGroup g)
    {
        if (!g) return;
        Runner.Stop(g);
        g.alpha = 0f;
        g.blocksRaycasts = false;
        g.interactable = false;
    }

    public static void ShowInstant(CanvasGroup g)
    {
        if (!g) return;
        Runner.Stop(g);
        g.gameObject.SetActive(true);
        g.alpha = 1f;
        g.blocksRaycasts = true;
        g.interactable = true;
    }

    public static IEnumerator To(CanvasGroup g, float target, float duration)
    {
        float start = g.alpha;
        float t = 0f;
        // A zero duration skips the loop, so t / duration is never evaluated with a zero divisor.
        // Lerp clamps any overshoot of t, and the final assignment snaps alpha exactly to the
        // target.
        while (t < duration)
        {
            t += Time.unscaledDeltaTime;
            g.alpha = Mathf.Lerp(start, target, t / duration);
            yield return null;
        }
        g.alpha = target;
    }
}

public class FadeRunner : MonoBehaviour
{
    readonly Dictionary<CanvasGroup, Coroutine> running = new Dictionary<CanvasGroup, Coroutine>();

    public void Run(CanvasGroup g, float target, float duration)
    {
        // Cancelling first means a new fade replaces an old one, so two fades never fight over the
        // same alpha.
        Stop(g);
        running[g] = StartCoroutine(Routine(g, target, duration));
    }

    public void Stop(CanvasGroup g)
    {
        if (running.TryGetValue(g, out var c) && c != null) StopCoroutine(c);
        running.Remove(g);
    }

    IEnumerator Routine(CanvasGroup g, float target, float duration)
    {
        yield return Fade.To(g, target, duration);
        running.Remove(g);
    }
}
