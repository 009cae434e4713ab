/*
 * Draws a fill bar with a trailing ghost fill, a number label and a shake. Set stores the new
 * fraction and starts the ghost delay and the shake; Update then drains the ghost and runs the
 * shake on unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Can/kalkan çubuğu: ana dolguya az kalmış bir hayalet eşlik eder, hasar alınınca sarsılır, sayı yazar.
/// </summary>
public class BarView : MonoBehaviour
{
    public Image fill;
    public Image ghost;
    public Text label;
    public RectTransform shakeTarget;
    public string format = "{0} / {1}";

    float value = 1f;
    float ghostValue = 1f;
    float ghostDelay;
    float shake;
    Vector2 basePos;
    bool baseSet;

    public void Set(int current, int max, bool instant = false)
    {
        // A max of zero or less shows an empty bar instead of dividing by zero.
        float v = max > 0 ? Mathf.Clamp01(current / (float)max) : 0f;
        if (label) label.text = string.Format(format, current, max);

        if (instant)
        {
            value = ghostValue = v;
        }
        else
        {
            if (v < value - 0.001f)
            {
                ghostDelay = 0.45f;
                // The shake grows with the size of the drop and is capped at 1: falling from 1.0
                // to 0.8 adds 0.8. Update then decays it at 3 per second, with an offset of up to
                // 6 units.
                shake = Mathf.Min(1f, shake + (value - v) * 4f);
            }
            else if (v > ghostValue)
            {
                ghostValue = v; // iyileşmede hayalet geri gelir
            }
            value = v;
        }
        fill.fillAmount = value;
        if (ghost) ghost.fillAmount = ghostValue;
    }

    void Update()
    {
        float dt = Time.unscaledDeltaTime;
        // After each hit the ghost waits 0.45 s, then slides down at 0.6 per second.
        if (ghostDelay > 0) ghostDelay -= dt;
        else if (ghostValue > value) ghostValue = Mathf.MoveTowards(ghostValue, value, dt * 0.6f);
        if (ghost) ghost.fillAmount = ghostValue;

        if (shakeTarget)
        {
            // The resting position is captured on the first frame, so it is the position the shake
            // returns to.
            if (!baseSet) { basePos = shakeTarget.anchoredPosition; baseSet = true; }
            if (shake > 0f)
            {
                shake = Mathf.Max(0f, shake - dt * 3f);
                shakeTarget.anchoredPosition = basePos + Random.insideUnitCircle * 6f * shake;
            }
            else shakeTarget.anchoredPosition = basePos;
        }
    }
}
