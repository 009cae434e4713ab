using UnityEngine;

public class CrowdBounce : MonoBehaviour
{
    public static CrowdBounce I;
    public RectTransform layerA;
    public RectTransform layerB;
    private Vector2 baseA, baseB;
    private float excitement = 0.15f;
    private float phase;

    void Awake()
    {
        I = this;
        baseA = layerA.anchoredPosition;
        baseB = layerB.anchoredPosition;
    }

    public static void Excite(float amount)
    {
        if (I) I.excitement = Mathf.Clamp01(I.excitement + amount);
    }

    void Update()
    {
        float dt = Time.unscaledDeltaTime;
        // Excitement drifts back to the 0.15 resting level at 0.25 per second, so a maxed crowd
        // settles in about 3.4 seconds.
        excitement = Mathf.MoveTowards(excitement, 0.15f, dt * 0.25f);
        float speed = Mathf.Lerp(4f, 14f, excitement);
        float amp = Mathf.Lerp(0.8f, 7f, excitement);
        // Unscaled time keeps the crowd moving while the game is paused. The phase moves on by
        // this frame's speed, so a change of speed never makes it jump.
        phase += dt * speed;
        layerA.anchoredPosition = baseA + new Vector2(0, Mathf.Abs(Mathf.Sin(phase)) * amp);
        // The 1.6 phase offset stops the two layers bouncing in unison.
        layerB.anchoredPosition = baseB + new Vector2(0, Mathf.Abs(Mathf.Sin(phase + 1.6f)) * amp);
    }
}
