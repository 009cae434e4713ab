/*
 * Drives short-lived UI sprites on this rect. Each public effect method calls Spawn, which reuses
 * a pooled Image or creates one, resets every per-particle field, and returns the particle so the
 * caller can set gravity, drag, spin or flags. Update moves each active particle by gravity, drag
 * and velocity, scales it from size0 to size1, rotates it and fades it, then pools it once life
 * reaches maxLife. Ambient motes spawn on a random timer and are placed behind other particles.
 * Awake must run before any spawn, since Spawn and Mote use the cached rect transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lightweight UI particle system. Pools Image instances, simulates each frame. Also owns background
/// ambient motes (floating dots).
/// </summary>
public class UIParticles : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static UIParticles I;

    public Sprite dot, spark, puff, petal, coin, star;

    public bool ambientMotes = true;

    /// <summary>
    /// A particle sits in active from Spawn until Update or Clear deactivates it and pushes it onto
    /// pool.
    /// </summary>
    readonly List<Particle> active = new List<Particle>();
    readonly Stack<Particle> pool = new Stack<Particle>();
    RectTransform self;
    float moteTimer;

    class Particle
    {
        public RectTransform rt;
        public Image img;
        public Vector2 pos, vel;
        public float life, maxLife;
        public float gravity, drag, spin;
        public float size0, size1;
        public Color color;
        public bool alignToVelocity, fadeIn;
    }

    void Awake()
    {
        I = this;
        self = (RectTransform)transform;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (ambientMotes && dt > 0f)
        {
            // The timer only runs while dt is positive, so a paused game (deltaTime 0) spawns no
            // motes.
            moteTimer -= dt;
            if (moteTimer <= 0f)
            {
                moteTimer = Random.Range(0.18f, 0.4f);
                Mote();
            }
        }

        // Iterating backwards lets RemoveAt drop finished particles without skipping the next
        // entry.
        for (int i = active.Count - 1; i >= 0; i--)
        {
            var p = active[i];
            p.life += dt;
            float t = p.life / p.maxLife;
            if (t >= 1f)
            {
                p.rt.gameObject.SetActive(false);
                pool.Push(p);
                active.RemoveAt(i);
                continue;
            }

            // Anchored y grows upward, so positive gravity pulls down and Dust's negative gravity
            // makes puffs rise.
            p.vel.y -= p.gravity * dt;
            // Clamping keeps the damping factor between 0 and 1; drag 2 at dt 0.016 gives vel *=
            // 0.968.
            p.vel *= 1f - Mathf.Clamp01(p.drag * dt);
            p.pos += p.vel * dt;
            p.rt.anchoredPosition = p.pos;

            float s = Mathf.Lerp(p.size0, p.size1, t);
            p.rt.localScale = new Vector3(s, s, 1f);
            // The speed threshold avoids snapping to an arbitrary angle from Atan2 when the
            // particle is almost still.
            if (p.alignToVelocity && p.vel.sqrMagnitude > 1f)
                p.rt.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(p.vel.y, p.vel.x) * Mathf.Rad2Deg);
            else
                p.rt.localEulerAngles += new Vector3(0, 0, p.spin * dt);

            // Alpha stays full for the first 60% of life, then falls linearly to zero; at t = 0.8
            // it is 0.5.
            float alpha = t < 0.6f ? 1f : 1f - (t - 0.6f) / 0.4f;
            // fadeIn ramps alpha up over the first 15% of life; at t = 0.075 it is halved.
            if (p.fadeIn && t < 0.15f) alpha *= t / 0.15f;
            p.img.color = new Color(p.color.r, p.color.g, p.color.b, p.color.a * alpha);
        }
    }

    Particle Spawn(Sprite sprite, Vector3 worldPos, Vector2 vel, float life, Color color, float size0, float size1)
    {
        Particle p;
        if (pool.Count > 0) p = pool.Pop();
        else p = Create();

        p.img.sprite = sprite;
        // SetNativeSize sizes the rect to the sprite's pixels, so size0 and size1 act as scale
        // multipliers on that size.
        p.img.SetNativeSize();
        // World position is converted into this rect's local space, which Update then writes as
        // anchoredPosition.
        p.pos = self.InverseTransformPoint(worldPos);
        p.vel = vel;
        p.life = 0f;
        p.maxLife = life;
        p.gravity = 0;
        p.drag = 0;
        p.spin = 0;
        p.size0 = size0;
        p.size1 = size1;
        p.color = color;
        p.alignToVelocity = false;
        p.fadeIn = false;
        p.rt.anchoredPosition = p.pos;
        p.rt.localEulerAngles = Vector3.zero;
        p.rt.localScale = new Vector3(size0, size0, 1f);
        p.img.color = color;
        p.rt.gameObject.SetActive(true);
        // Newest particles draw on top; Mote reverses this so motes sit behind everything.
        p.rt.SetAsLastSibling();
        active.Add(p);
        return p;
    }

    Particle Create()
    {
        var go = new GameObject("Particle", typeof(RectTransform), typeof(Image));
        go.transform.SetParent(transform, false);
        var p = new Particle { rt = (RectTransform)go.transform, img = go.GetComponent<Image>() };
        // Particles ignore raycasts so they never block clicks on UI underneath.
        p.img.raycastTarget = false;
        return p;
    }

    static Vector2 Dir(float degrees, float speed)
    {
        float r = degrees * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(r), Mathf.Sin(r)) * speed;
    }

    public void Sparks(Vector3 worldPos, int dir, int count = 14)
    {
        for (int i = 0; i < count; i++)
        {
            // dir > 0 aims sparks right (0°), otherwise left (180°), each spread by ±70°.
            float a = (dir > 0 ? 0f : 180f) + Random.Range(-70f, 70f);
            var p = Spawn(spark, worldPos, Dir(a, Random.Range(350f, 900f)), Random.Range(0.18f, 0.4f),
                Color.Lerp(new Color(1f, 0.95f, 0.6f), new Color(1f, 0.6f, 0.15f), Random.value),
                Random.Range(0.35f, 0.7f), 0.1f);
            p.gravity = 900f;
            p.drag = 2f;
            p.alignToVelocity = true;
        }
    }

    public void Blood(Vector3 worldPos, int dir, int count = 12)
    {
        // Skipped entirely when GameSettings.blood is off.
        if (!GameSettings.blood) return;
        for (int i = 0; i < count; i++)
        {
            float a = (dir > 0 ? 20f : 160f) + Random.Range(-45f, 45f);
            var p = Spawn(dot, worldPos, Dir(a, Random.Range(150f, 520f)), Random.Range(0.4f, 0.8f),
                new Color(Random.Range(0.55f, 0.8f), 0.05f, 0.05f), Random.Range(0.18f, 0.38f), 0.12f);
            p.gravity = 1300f;
        }
    }

    public void Dust(Vector3 worldPos, int count = 8, float spread = 1f)
    {
        for (int i = 0; i < count; i++)
        {
            // Angles 0–180° give only upward or sideways velocities.
            float a = Random.Range(0f, 180f);
            var p = Spawn(puff, worldPos + new Vector3(Random.Range(-30f, 30f) * spread, 0, 0),
                Dir(a, Random.Range(40f, 160f) * spread), Random.Range(0.5f, 0.9f),
                new Color(0.86f, 0.76f, 0.58f, 0.55f), Random.Range(0.25f, 0.45f) * spread, 0.9f * spread);
            p.drag = 2.5f;
            p.gravity = -40f;
            p.fadeIn = true;
        }
    }

    public void Coins(Vector3 worldPos, int count = 16)
    {
        for (int i = 0; i < count; i++)
        {
            var p = Spawn(coin, worldPos, Dir(Random.Range(55f, 125f), Random.Range(400f, 750f)),
                Random.Range(0.9f, 1.3f), Color.white, 0.4f, 0.4f);
            p.gravity = 1400f;
            p.spin = Random.Range(-500f, 500f);
        }
    }

    public void Petals(int count = 40)
    {
        var r = self.rect;
        for (int i = 0; i < count; i++)
        {
            // Petals start above the top edge, up to 120 units higher, and fall through the rect.
            var local = new Vector3(Random.Range(r.xMin, r.xMax), r.yMax + Random.Range(0f, 120f), 0f);
            var p = Spawn(petal, self.TransformPoint(local),
                new Vector2(Random.Range(-60f, 60f), -Random.Range(120f, 260f)), Random.Range(2.5f, 4f),
                Random.value < 0.6f ? new Color(0.9f, 0.15f, 0.2f) : new Color(1f, 0.85f, 0.9f),
                Random.Range(0.7f, 1.1f), 0.8f);
            p.spin = Random.Range(-220f, 220f);
            p.gravity = 30f;
        }
    }

    public void Glow(Vector3 worldPos, Color color, int count = 14)
    {
        for (int i = 0; i < count; i++)
        {
            var p = Spawn(dot, worldPos + new Vector3(Random.Range(-60f, 60f), Random.Range(-80f, 60f), 0f),
                new Vector2(Random.Range(-20f, 20f), Random.Range(80f, 200f)), Random.Range(0.6f, 1f),
                color, Random.Range(0.25f, 0.5f), 0.05f);
            p.fadeIn = true;
        }
    }

    void Mote()
    {
        var r = self.rect;
        // Motes start in the lower 65% of the rect and drift slowly upward.
        var local = new Vector3(Random.Range(r.xMin, r.xMax), Random.Range(r.yMin, r.yMin + r.height * 0.65f), 0f);
        float size = Random.Range(0.12f, 0.26f);
        var p = Spawn(dot, self.TransformPoint(local), new Vector2(Random.Range(-18f, 18f), Random.Range(8f, 30f)),
            Random.Range(4f, 7f), new Color(1f, 0.95f, 0.8f, Random.Range(0.35f, 0.7f)), size, size * 0.7f);
        p.fadeIn = true;
        p.rt.SetAsFirstSibling();
    }

    /// <summary>
    /// Hides and pools every active particle without destroying any of them, so later spawns reuse
    /// them.
    /// </summary>
    public void Clear()
    {
        foreach (var p in active)
        {
            p.rt.gameObject.SetActive(false);
            pool.Push(p);
        }
        active.Clear();
    }
}
