/*
 * Shows a title strip that pops open, holds and squashes away, driven by the Show coroutine on
 * unscaled time so it also runs when time is scaled to zero. Awake starts the strip invisible and
 * not catching clicks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Raund ve maç geçişi anonsu (Şan ve Şeref'teki belleği hatırlatan, aşırı olmayan).
/// Ortada belirip büyüyerek kapanan tek şerit.
/// </summary>
public class Banner : MonoBehaviour
{
    public CanvasGroup group;
    public RectTransform body;
    public Text title, subtitle;

    void Awake()
    {
        group.alpha = 0;
        group.blocksRaycasts = false;
    }

    public IEnumerator Show(string titleText, string subtitleText, float hold, Color titleColor)
    {
        title.text = titleText;
        title.color = titleColor;
        subtitle.text = subtitleText ?? "";
        subtitle.gameObject.SetActive(!string.IsNullOrEmpty(subtitleText));

        // Açılma: hızlı büyür, hafif geri çekilip oturur
        float t = 0f, dur = 0.32f;
        while (t < dur)
        {
            t += Time.unscaledDeltaTime;
            float k = Mathf.Clamp01(t / dur);
            // BackOut maps 0 to 0 and 1 to 1 but overshoots past 1 in between, so the strip's
            // width springs slightly wide before settling.
            float punch = BackOut(k);
            body.localScale = new Vector3(punch, Mathf.Lerp(0.6f, 1f, k), 1f);
            // Alpha reaches full at half of the 0.32 s opening.
            group.alpha = Mathf.Clamp01(k * 2f);
            yield return null;
        }
        body.localScale = Vector3.one; group.alpha = 1;

        yield return new WaitForSecondsRealtime(hold);

        // Kapanış
        t = 0;
        while (t < 0.25f)
        {
            t += Time.unscaledDeltaTime;
            float k = Mathf.Clamp01(t / 0.25f);
            group.alpha = 1f - k;
            body.localScale = new Vector3(1f + 0.15f * k, 1f - 0.2f * k, 1f);
            yield return null;
        }
        group.alpha = 0;
    }

    /// <summary>
    /// StopAllCoroutines ends Show only when Show was started on this component; the scale is left
    /// as it was.
    /// </summary>
    public void Hide() { StopAllCoroutines(); group.alpha = 0; }

    static float BackOut(float k) { float s = 1.70158f, x = k - 1f; return 1f + (s + 1f) * x * x * x + s * x * x; }
}
