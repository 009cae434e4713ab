/*
 * Animates a puppet-style UI gladiator built from RectTransforms and Images. Each frame Update
 * builds the rig's position, rotation and scale, the arm angle, the shadow and the stun stars from
 * a few pose fields. The combat coroutines never touch transforms directly; they only drive those
 * fields through the shared Tween helper. Colours work the same way: ApplyLook stores a base
 * colour per image, and SetFlash multiplies every base by one tint. Arrows, slashes and text
 * popups are created as temporary objects under effectsLayer and destroyed when their routines
 * finish. Several routines can write the same pose fields, so whichever writes last in a frame
 * decides the pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Karakterin çizimi, ölçümü, zırhı, silahı ve savaş animasyonları.
/// </summary>
public class FighterVisual : MonoBehaviour
{
    [Header("Kukla")]
    public RectTransform rig;
    public RectTransform body;
    public RectTransform arm;
    public RectTransform weapon;
    public Image weaponImage;
    public RectTransform shadow;
    public RectTransform stars;

    [Header("Katmanlar")]
    public Image bodySkin;
    public Image bodyCloth;
    public Image bodyFixed;
    public Image bodyBeard;
    public Image helmMetal;
    public Image helmDeco;
    public Image armSkin;
    public Image armStrap;
    public Image armMetal;
    public Image fistImage;
    public Sprite[] helmMetalSprites;
    public Sprite[] helmDecoSprites;

    [Header("Efektler")]
    public RectTransform effectsLayer;
    public Font popupFont;
    public Sprite arrowSprite;
    public Sprite slashSprite;
    /// <summary>
    /// Gap, in rig-parent units, that a melee attacker leaves in front of its target. ReachTowards
    /// scales it by the larger of the two size multipliers.
    /// </summary>
    const float MeleeStopDistance = 240f;

    /// <summary>
    /// Multiplies the rig's X scale and the sign of every sideways offset, tilt and effect angle,
    /// so -1 mirrors the whole fighter.
    /// </summary>
    public int facing = 1;
    public float baseScale = 0.74f;

    /// <summary>
    /// Colour of each layer without any flash. ApplyTint multiplies these by flashTint, so a flash
    /// can always be undone by setting the tint back to white.
    /// </summary>
    readonly Dictionary<Image, Color> baseColors = new Dictionary<Image, Color>();
    float sizeMul = 1f;
    Image[] tintables;
    /// <summary>
    /// Rig position captured once. Update adds rigOffset to it every frame, so offsets never
    /// accumulate.
    /// </summary>
    Vector2 rigBase;
    bool baseCaptured;

    /// <summary>
    /// Pose state written by the routines and turned into transforms by Update. armAnim is added on
    /// top of the idle sway and the guard angle.
    /// </summary>
    float armAnim;
    float rigAngle;
    Vector2 rigOffset;
    Vector2 squash = Vector2.one;
    Color flashTint = Color.white;
    bool defending;
    bool dead;
    bool stunned;
    /// <summary>
    /// Random start of the breathing cycle, so two fighters don't breathe in step. 6 is close to
    /// one full period of 2π.
    /// </summary>
    float phase;

    static readonly Vector2 HeadLocal = new Vector2(8f, 380f);
    static readonly Vector2 ChestLocal = new Vector2(0f, 240f);
    /// <summary>
    /// Normalised point inside the weapon sprite that should sit at the hand.
    /// </summary>
    static readonly Vector2 WeaponPivot = new Vector2(0.5f, 0.3125f); // elin durduğu yer (oran)

    void Awake()
    {
        // CaptureBase is safe to call repeatedly, and ApplyLook and ResetPose call it again in
        // case they run before Awake.
        CaptureBase();
        phase = Random.value * 6f;
    }

    void CaptureBase()
    {
        // Without a rig nothing is stored and tintables stays null, so ApplyTint then does
        // nothing.
        if (baseCaptured || !rig) return;
        rigBase = rig.anchoredPosition;
        baseCaptured = true;
        tintables = new[] { bodySkin, bodyCloth, bodyFixed, bodyBeard, helmMetal,
                            helmDeco, armSkin, armStrap, armMetal, fistImage };
        foreach (var img in tintables)
            if (img && !baseColors.ContainsKey(img)) baseColors[img] = img.color;
    }

    void Update()
    {
        // Phase advances 2.2 radians per second, which gives one breath about every 2.86 seconds.
        float t = Time.time * 2.2f + phase;

        // Soluk (idle)
        body.localScale = dead
            ? Vector3.one
            : new Vector3(1f, 1f + 0.012f * Mathf.Sin(t), 1f);

        // Kolun doğal hareketi
        float idle = dead ? 0f : 2.5f * Mathf.Sin(t);
        // Defending adds a fixed 65 degrees to the arm so the guard pose holds while other arm
        // animation runs.
        float guard = defending ? 65f : 0f;
        arm.localEulerAngles = new Vector3(0f, 0f, idle + guard + armAnim);

        rig.anchoredPosition = rigBase + rigOffset;
        rig.localEulerAngles = new Vector3(0f, 0f, rigAngle);
        float s = baseScale * sizeMul;
        // Example: baseScale 0.74 with sizeMul 1.2 gives s = 0.888; with facing -1 and no squash,
        // the X scale is -0.888.
        rig.localScale = new Vector3(facing * s * squash.x, s * squash.y, 1f);

        if (shadow)
        {
            // Height is mapped to 0..1 over the first 300 units of lift. At rigOffset.y = 150, up
            // = 0.5 and the shadow shrinks to 0.75 × sizeMul. A dead fighter's shadow is 1.5 times
            // larger.
            float up = Mathf.Clamp01(rigOffset.y / 300f);
            // The shadow follows the fighter sideways but stays on the ground, 4 units above the
            // rig's base.
            shadow.anchoredPosition = new Vector2(rigBase.x + rigOffset.x, rigBase.y + 4f);
            float scale = sizeMul * (1f - 0.5f * up) * (dead ? 1.5f : 1f);
            shadow.localScale = new Vector3(scale, scale, 1f);
        }

        if (stars)
        {
            stars.gameObject.SetActive(stunned && !dead);
            // Stars spin at 240 degrees per second while stunned.
            if (stunned) stars.localEulerAngles = new Vector3(0f, 0f, Time.time * 240f);
        }
    }

    /// <summary>Oyuncunun bu savaş için kilitlenen görünümünü uygular.</summary>
    public void ApplyLook(GladiatorLook look)
    {
        CaptureBase();

        // Each look index is clamped, so an out-of-range value picks the first or last palette
        // entry instead of throwing.
        var skin = LookPalette.Skins[Mathf.Clamp(look.skin, 0, LookPalette.Skins.Length - 1)];
        var metal = LookPalette.Metals[Mathf.Clamp(look.metal, 0, LookPalette.Metals.Length - 1)];
        // The same clamped helm index is used for both the metal and the decoration sprite arrays.
        int helm = Mathf.Clamp(look.helm, 0, helmMetalSprites.Length - 1);

        SetBase(bodySkin, skin);
        SetBase(armSkin, skin);
        SetBase(fistImage, skin);
        SetBase(bodyCloth, LookPalette.Cloths[Mathf.Clamp(look.cloth, 0, LookPalette.Cloths.Length - 1)]);
        SetBase(helmMetal, metal);
        SetBase(armMetal, metal);

        SetBase(bodyBeard, LookPalette.Hairs[Mathf.Clamp(look.hair, 0, LookPalette.Hairs.Length - 1)]);
        // The beard takes the hair colour, but its visibility depends only on look.beard.
        bodyBeard.enabled = look.beard;

        helmMetal.sprite = helmMetalSprites[helm];
        helmDeco.sprite = helmDecoSprites[helm];
        Color deco = LookPalette.DecoColor(look, out bool hasDeco);
        SetBase(helmDeco, deco);
        helmDeco.enabled = hasDeco;

        // Pushes the new bases to the images, combined with whatever flash tint is current.
        ApplyTint();
    }

    /// <summary>
    /// Alpha is forced to 1, so palette transparency never reaches the layers.
    /// </summary>
    void SetBase(Image img, Color c) { c.a = 1f; baseColors[img] = c; }

    /// <summary>Silahı ele yerleştirir; tutuş noktası elin içinde.</summary>
    public void SetWeapon(WeaponDef w, Sprite sprite)
    {
        weaponImage.sprite = sprite;
        // Native size comes first and the pivot is set afterwards, so the grip point of the new
        // sprite lands on the arm's anchor.
        weaponImage.SetNativeSize();
        weapon.pivot = WeaponPivot;
        weapon.localEulerAngles = new Vector3(0f, 0f, w.holdAngle);
    }

    public void SetSize(float mul) { sizeMul = mul; }

    public void ResetPose()
    {
        CaptureBase();
        // Stops coroutines started on this component, including popups and slashes still
        // animating, then clears every pose field and the flash.
        StopAllCoroutines();
        dead = false; defending = false; stunned = false;
        armAnim = 0f; rigAngle = 0f;
        rigOffset = Vector2.zero;
        squash = Vector2.one;
        flashTint = Color.white;
        ApplyTint();
    }

    public void SetDefending(bool on)
    {
        // Popup, sound and squash fire only on the change from not defending to defending, so
        // repeated calls don't retrigger them.
        if (on && !defending)
        {
            Popup("SAVUNMA", new Color(0.55f, 0.85f, 1f), 26, false);
            if (AudioManager.I) AudioManager.I.Play(AudioManager.I.block, 0.5f, 0.05f, 0.85f);
            // The squash starts wide and low, then relaxes back to normal over 0.18 s.
            StartCoroutine(Squash(new Vector2(1.06f, 0.94f), 0.18f));
        }
        defending = on;
    }

    public void SetStunned(bool on)
    {
        // Like SetDefending, the feedback fires only when stun begins.
        if (on && !stunned)
        {
            Popup("SERSEMLEDİ!", new Color(1f, 0.9f, 0.3f), 28, false);
            if (AudioManager.I) AudioManager.I.Play(AudioManager.I.stun, 0.7f, 0.06f, 1f);
        }
        stunned = on;
    }

    // ---------------------------------------------------------------- ATAK

    const float Windup = 0.11f;
    const float Strike = 0.08f;
    const float Recover = 0.3f;

    /// <summary>
    /// The caller starts this routine. onImpact is invoked once, at the moment of the hit. On the
    /// ranged path the routine waits for the whole arrow flight before impact.
    /// </summary>
    public IEnumerator AttackRoutine(FighterVisual target, bool ranged, bool power, System.Action onImpact)
    {
        var au = AudioManager.I;

        if (ranged)
        {
            yield return Tween(0.2f, k => armAnim = Mathf.Lerp(0f, 14f, Ease(k)));
            if (au) au.Play(au.whoosh, 0.6f, 0.05f, 1.5f);
            yield return FireArrow(target);
            if (au) au.Play(au.arrowHit, 0.8f, 0.06f, 1f);
            onImpact?.Invoke();
            yield return Tween(0.2f, k => armAnim = Mathf.Lerp(14f, 0f, k));
            yield break;
        }

        // Reach is measured once at the start, so the lunge doesn't follow a target that moves
        // during the attack.
        float reach = ReachTowards(target);
        float wind = power ? 95f : 65f;

        // Kasıl
        yield return Tween(0.09f, k =>
        {
            squash = new Vector2(1f + 0.08f * k, 1f - 0.08f * k);
            armAnim = -15f * k;
        });
        Dust(0.6f);

        // Hamle — ileri atılıp zıplayarak varır
        int lastStep = -1;
        // The step index is floor(k × 3), so it is 0, 1 and 2 from k = 0, 1/3 and 2/3. k = 1 gives
        // 3, which is excluded, so at most three footsteps play.
        yield return Tween(0.24f, k =>
        {
            squash = Vector2.Lerp(new Vector2(1.08f, 0.92f), new Vector2(0.96f, 1.04f), k);
            // |sin(2πk)| × 16 makes two small hops, peaking at k = 0.25 and k = 0.75, while Ease
            // carries the rig forward to the full reach.
            rigOffset = new Vector2(reach * Ease(k), Mathf.Abs(Mathf.Sin(k * Mathf.PI * 2f)) * 16f);
            armAnim = Mathf.Lerp(-15f, 25f, k);
            int step = (int)(k * 3f);
            if (step != lastStep && step < 3)
            {
                lastStep = step;
                if (au) au.Play(au.step, 0.45f, 0.08f, 1f);
            }
        });
        // Squash is reset before the swing, because the lunge ends at 0.96/1.04.
        squash = Vector2.one;

        // Savur
        yield return Tween(power ? 0.2f : Windup, k => armAnim = Mathf.Lerp(25f, wind, Ease(k)));
        if (au) au.Play(power ? au.whooshBig : au.whoosh, power ? 0.8f : 0.6f, 0.06f, 1f);

        // Çakıl
        yield return Tween(Strike, k =>
        {
            armAnim = Mathf.Lerp(wind, -60f, k);
            squash = new Vector2(1f + 0.06f * k, 1f - 0.04f * k);
        });

        // Vuruş
        Slash(target, power);
        onImpact?.Invoke();

        // Holds the pose on the target for 0.14 s before pulling back.
        yield return new WaitForSeconds(0.14f);

        // Geri dön
        Dust(0.5f);
        yield return Tween(Recover, k =>
        {
            // The rig travels back with 1 − Ease and rises in an arc that peaks at 22 units
            // halfway.
            rigOffset = new Vector2(reach * (1f - Ease(k)), Mathf.Sin(k * Mathf.PI) * 22f);
            armAnim = Mathf.Lerp(-60f, 0f, k);
            squash = Vector2.Lerp(new Vector2(1.06f, 0.96f), Vector2.one, k);
        });
        // Snaps the pose to exact rest after the tweens end.
        rigOffset = Vector2.zero;
        squash = Vector2.one;
    }

    // -------------------------------------------------------------- ÖZEL ATAK

    public IEnumerator SpecialRoutine(FighterVisual target, bool ranged, System.Action onImpact)
    {
        var au = AudioManager.I;

        if (au) au.Play(au.charge, 0.8f, 0.02f, 1.2f);

        // Şarj: esner, parlar
        yield return Tween(0.35f, k =>
        {
            squash = new Vector2(1f + 0.14f * k, 1f - 0.14f * k);
            armAnim = Mathf.Lerp(0f, 110f, k);
            // Tints every layer gold as the charge builds. The ranged branch and the melee impact
            // both clear this tint.
            SetFlash(Color.Lerp(Color.white, new Color(1f, 0.85f, 0.4f), k));
        });

        if (UIParticles.I) UIParticles.I.Glow(ChestWorld(), new Color(1f, 0.85f, 0.3f), 18);

        if (ranged)
        {
            // Three arrows start 0.1 s apart, each on its own coroutine. The last one starts at
            // about 0.2 s and lands about 0.3 s later, around 0.5 s, when the 0.2 s wait ends and
            // onImpact fires.
            for (int i = 0; i < 3; i++)
            {
                if (au) au.Play(au.whoosh, 0.6f, 0.05f, 1.6f);
                StartCoroutine(FireArrow(target));
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.2f);
            if (au) au.Play(au.arrowHit, 0.9f, 0.06f, 1f);
            onImpact?.Invoke();
            SetFlash(Color.white);
            squash = Vector2.one;
            yield return Tween(0.25f, k => armAnim = Mathf.Lerp(110f, 0f, k));
            yield break;
        }

        float reach = ReachTowards(target);
        squash = Vector2.one;
        if (au) au.Play(au.whooshBig, 0.9f, 0.03f, 0.85f);
        Dust(1.2f);

        // Uçuş - kavisli yol
        yield return Tween(0.42f, k =>
        {
            // The leap rises to 260 units at the midpoint, while the body tilts up to 25 degrees
            // against the facing direction.
            float up = Mathf.Sin(k * Mathf.PI) * 260f;
            rigOffset = new Vector2(reach * k, up);
            rigAngle = -facing * 25f * Mathf.Sin(k * Mathf.PI);
            armAnim = Mathf.Lerp(110f, 140f, k);
            squash = new Vector2(0.94f, 1.08f);
        });

        // Çakıl
        yield return Tween(0.07f, k =>
        {
            armAnim = Mathf.Lerp(140f, -70f, k);
        });
        // Tilt is cleared and a strong landing squash is set before the slash and impact.
        rigAngle = 0f;
        squash = new Vector2(1.18f, 0.84f);
        Slash(target, true);
        Dust(2.2f);
        onImpact?.Invoke();
        SetFlash(Color.white);

        yield return new WaitForSeconds(0.25f);

        // Kavisli geri dön
        yield return Tween(0.35f, k =>
        {
            rigOffset = new Vector2(reach * (1f - Ease(k)), Mathf.Sin(k * Mathf.PI) * 60f);
            armAnim = Mathf.Lerp(-70f, 0f, k);
            squash = Vector2.Lerp(new Vector2(1.18f, 0.84f), Vector2.one, k);
        });
        rigOffset = Vector2.zero;
        squash = Vector2.one;
    }

    // -------------------------------------------------------------- COŞTUR

    public IEnumerator TauntRoutine()
    {
        var au = AudioManager.I;
        Popup("COŞTUR!", new Color(1f, 0.6f, 0.2f), 32, false);

        // Two bounces of 0.32 s each, with a thump at the top of every arm raise.
        for (int i = 0; i < 2; i++)
        {
            yield return Tween(0.16f, k =>
            {
                armAnim = Mathf.Lerp(0f, 130f, Ease(k));
                rigOffset = new Vector2(0f, Mathf.Sin(k * Mathf.PI) * 30f);
                squash = new Vector2(0.96f, 1.05f);
            });

            if (au) au.Play(au.thump, 0.7f, 0.08f, 1f);

            yield return Tween(0.16f, k =>
            {
                armAnim = Mathf.Lerp(130f, 20f, k);
                squash = Vector2.Lerp(new Vector2(1.06f, 0.94f), Vector2.one, k);
            });
        }

        rigOffset = Vector2.zero;
        squash = Vector2.one;
        armAnim = 0f;
    }

    // -------------------------------------------------------------- ŞARJ

    public IEnumerator ChargeRoutine(int amount)
    {
        var au = AudioManager.I;
        if (au) au.Play(au.charge, 0.7f, 0.04f, 1f);
        Popup("+" + amount + " ENERJİ", new Color(0.45f, 0.75f, 1f), 26, true);
        if (UIParticles.I) UIParticles.I.Glow(ChestWorld(), new Color(0.45f, 0.75f, 1f), 16);

        yield return Tween(0.45f, k =>
        {
            // pulse rises from 0 to 1 and back to 0, so squash, arm and tint all peak at k = 0.5
            // and return to rest.
            float pulse = Mathf.Sin(k * Mathf.PI);
            squash = new Vector2(1f + 0.06f * pulse, 1f - 0.06f * pulse);
            armAnim = pulse * 30f;
            SetFlash(Color.Lerp(Color.white, new Color(0.75f, 0.88f, 1f), pulse));
        });

        squash = Vector2.one;
        SetFlash(Color.white);
    }

    // -------------------------------------------------------- yardımcı dönüşümler

    /// <summary>Rakibin gövdesinin önünde durulacak yatay mesafe.</summary>
    float ReachTowards(FighterVisual target)
    {
        // The horizontal world distance is converted into the rig parent's space, the same space
        // as rigOffset. Example: a full distance of 900 with size multipliers 1 and 1.2 leaves 900
        // − 288 = 612. Fighters already closer than the stop distance get 0, and the sign keeps
        // the direction.
        var worldDelta = new Vector3(target.rig.position.x - rig.position.x, 0f, 0f);
        float full = rig.parent.InverseTransformVector(worldDelta).x;
        float dist = Mathf.Abs(full) - MeleeStopDistance * Mathf.Max(sizeMul, target.sizeMul);
        return Mathf.Max(0f, dist) * Mathf.Sign(full);
    }

    // -------------------------------------------------------- ok / kılıç efekti

    IEnumerator FireArrow(FighterVisual target)
    {
        var go = new GameObject("Arrow", typeof(RectTransform), typeof(Image));
        go.transform.SetParent(effectsLayer, false);
        var img = go.GetComponent<Image>();
        img.sprite = arrowSprite;
        img.raycastTarget = false;
        img.SetNativeSize();
        var rt = (RectTransform)go.transform;
        // The arrow is mirrored by facing like the fighter and drawn at 0.8 scale.
        rt.localScale = new Vector3(facing * 0.8f, 0.8f, 1f);

        Vector3 from = weapon.position;
        Vector3 to = target.ChestWorld() + new Vector3(0f, Random.Range(-20f, 20f), 0f);

        // Arc height is 50 local units converted to world units through the arrow's lossy scale.
        float arc = 50f * rt.lossyScale.y;
        Vector3 prev = from;

        yield return Tween(0.3f, k =>
        {
            Vector3 p = Vector3.Lerp(from, to, k) + Vector3.up * Mathf.Sin(k * Mathf.PI) * arc;
            Vector3 d = p - prev;
            // The arrow points along its frame-to-frame motion. The angle is computed on the
            // mirrored X and flipped back by facing, because the sprite's X scale is already
            // mirrored. Tiny moves are skipped so the angle doesn't jump.
            if (d.sqrMagnitude > 0.01f)
                rt.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(d.y, d.x * facing) * Mathf.Rad2Deg * facing);
            rt.position = p;
            prev = p;
        });

        // Tween's final step places the arrow exactly on the target before it is removed.
        Destroy(go);
    }

    void Slash(FighterVisual target, bool big)
    {
        if (!slashSprite || !effectsLayer) return;

        var go = new GameObject("Slash", typeof(RectTransform), typeof(Image));
        go.transform.SetParent(effectsLayer, false);
        var img = go.GetComponent<Image>();
        img.sprite = slashSprite;
        img.raycastTarget = false;
        img.SetNativeSize();
        var rt = (RectTransform)go.transform;
        rt.position = target.ChestWorld();
        // A random tilt, mirrored by facing, makes repeated slashes look different.
        rt.localEulerAngles = new Vector3(0f, 0f, Random.Range(-30f, 10f) * facing);

        StartCoroutine(SlashRoutine(rt, img, big ? 1.3f : 0.95f));
    }

    /// <summary>
    /// Runs on unscaled time, unlike Tween. Over 0.2 s the scale grows from 0.7 to 1.2 times size
    /// and alpha fades from 1 to 0; a big slash goes from 0.91 to 1.56. The loop stops if the
    /// object is destroyed elsewhere.
    /// </summary>
    static IEnumerator SlashRoutine(RectTransform rt, Image img, float size)
    {
        float t = 0f;
        while (t < 0.2f && rt)
        {
            t += Time.unscaledDeltaTime;
            float k = t / 0.2f;
            rt.localScale = new Vector3(size * (0.7f + 0.5f * k), size * (0.7f + 0.5f * k), 1f);
            img.color = new Color(1f, 1f, 0.9f, 1f - k);
            yield return null;
        }
        if (rt) Destroy(rt.gameObject);
    }

    void Dust(float amount)
    {
        // Count is round(6 × amount): 0.5 gives 3, 1.2 gives 7 and 2.2 gives 13. The last argument
        // is clamped to 0.6..1.8.
        if (UIParticles.I)
            UIParticles.I.Dust(rig.TransformPoint(Vector3.zero), Mathf.RoundToInt(6f * amount), Mathf.Clamp(amount, 0.6f, 1.8f));
    }

    public void PlayHit(int damage, bool crit, bool blocked)
    {
        StartCoroutine(HitRoutine(crit));

        // A crit wins over a block. All three popups are damage numbers, so they are hidden when
        // that setting is off.
        if (crit) Popup("KRİTİK! -" + damage, new Color(1f, 0.85f, 0.2f), 42, true);
        else if (blocked) Popup("-" + damage + " BLOK", new Color(0.6f, 0.85f, 1f), 30, true);
        else Popup("-" + damage, new Color(1f, 0.3f, 0.25f), 36, true);
    }

    public void PlayBleed(int damage)
    {
        Popup("-" + damage + " KANAMA", new Color(0.85f, 0.15f, 0.15f), 26, true);
        // Blood is thrown to the side opposite the facing direction.
        if (UIParticles.I) UIParticles.I.Blood(ChestWorld(), -facing, 6);
        if (AudioManager.I) AudioManager.I.Play(AudioManager.I.bleed, 0.6f, 0.06f, 1f);
        StartCoroutine(FlashRoutine(new Color(1f, 0.55f, 0.55f), 0.2f));
    }

    public void PlayMiss()
    {
        Popup("ISKA!", Color.white, 32, false);
        StartCoroutine(DodgeRoutine());
    }

    /// <summary>
    /// Leans back and slides 40 units away in 0.12 s, then returns over 0.25 s.
    /// </summary>
    IEnumerator DodgeRoutine()
    {
        yield return Tween(0.12f, k =>
        {
            rigAngle = facing * 12f * k;
            rigOffset = new Vector2(-facing * 40f * Ease(k), 0f);
        });
        yield return Tween(0.25f, k =>
        {
            rigAngle = facing * 12f * (1f - k);
            rigOffset = new Vector2(-facing * 40f * (1f - Ease(k)), 0f);
        });
        rigAngle = 0f;
        rigOffset = Vector2.zero;
    }

    IEnumerator HitRoutine(bool crit)
    {
        // The red flash lasts only the 0.07 s knockback phase.
        SetFlash(new Color(1f, 0.4f, 0.4f));

        // A crit knocks the fighter back 38 units instead of 22.
        float kb = crit ? 38f : 22f;
        yield return Tween(0.07f, k =>
        {
            rigOffset = new Vector2(-facing * kb * k, 0f);
            squash = new Vector2(1f - 0.08f * k, 1f + 0.06f * k);
            rigAngle = facing * 6f * k;
        });

        SetFlash(Color.white);

        yield return Tween(0.22f, k =>
        {
            rigOffset = new Vector2(-facing * kb * (1f - k), 0f);
            squash = Vector2.Lerp(new Vector2(0.92f, 1.06f), Vector2.one, k);
            rigAngle = facing * 6f * (1f - k);
        });

        rigOffset = Vector2.zero;
        rigAngle = 0f;
        squash = Vector2.one;
    }

    IEnumerator FlashRoutine(Color c, float dur)
    {
        SetFlash(c);
        yield return new WaitForSeconds(dur);
        SetFlash(Color.white);
    }

    // ----------------------------------------------------- ÖLÜM / ZAFER

    public IEnumerator DeathRoutine()
    {
        // Setting dead first stops Update's breathing and arm sway and enlarges the shadow.
        // Nothing here clears it, so the fighter stays dead until ResetPose.
        dead = true;
        defending = false;
        stunned = false;

        var au = AudioManager.I;

        yield return Tween(0.55f, k =>
        {
            // Using k² makes the fall start slowly and speed up, ending at 84 degrees. The final
            // pose is not reset, so the body rests 50 units back and the grey tint remains.
            rigAngle = Mathf.Lerp(0f, 84f * facing, k * k);
            rigOffset = new Vector2(-facing * 50f * Ease(k), Mathf.Sin(k * Mathf.PI) * 30f);
            armAnim = Mathf.Lerp(0f, 40f, k);
        });

        if (au) au.Play(au.fall, 0.9f, 0.08f, 1f);
        if (UIParticles.I) UIParticles.I.Dust(rig.TransformPoint(new Vector3(0, 180, 0)), 14, 1.6f);
        SetFlash(new Color(0.78f, 0.78f, 0.78f));
    }

    public void Celebrate()
    {
        StartCoroutine(CelebrateRoutine());
        Popup("ZAFER!", new Color(1f, 0.85f, 0.2f), 40, false);
    }

    IEnumerator CelebrateRoutine()
    {
        // The arm rises to 120 degrees, then sways during three 0.28 s hops. armAnim is not reset,
        // so the arm stays raised at the end.
        yield return Tween(0.3f, k => armAnim = Mathf.Lerp(0f, 120f, Ease(k)));
        for (int i = 0; i < 3; i++)
        {
            yield return Tween(0.28f, k =>
            {
                rigOffset = new Vector2(0f, Mathf.Sin(k * Mathf.PI) * 36f);
                armAnim = 120f + Mathf.Sin(k * Mathf.PI) * 15f;
            });
        }
        rigOffset = Vector2.zero;
    }

    // -------------------------------------------------------- konum/renk/yazı

    public Vector3 ChestWorld() { return rig.TransformPoint(ChestLocal); }
    public Vector3 HeadWorld() { return rig.TransformPoint(HeadLocal); }

    void SetFlash(Color c)
    {
        flashTint = c;
        ApplyTint();
    }

    /// <summary>
    /// Images with no stored base use white. Alpha comes from the base alone, never from the flash.
    /// </summary>
    void ApplyTint()
    {
        if (tintables == null) return;
        foreach (var img in tintables)
        {
            if (!img) continue;
            Color b = baseColors.TryGetValue(img, out var c) ? c : Color.white;
            // Example: base (0.8, 0.6, 0.5) with flash (1, 0.4, 0.4) gives (0.8, 0.24, 0.2).
            img.color = new Color(b.r * flashTint.r, b.g * flashTint.g, b.b * flashTint.b, b.a);
        }
    }

    IEnumerator Squash(Vector2 to, float dur)
    {
        // Snaps to the given squash at once, then eases back to normal.
        yield return Tween(dur, k => squash = Vector2.Lerp(to, Vector2.one, k));
        squash = Vector2.one;
    }

    public void Popup(string text, Color color, int size, bool isNumber)
    {
        if (!effectsLayer || !popupFont) return;
        // Number popups are dropped entirely when the damage-number setting is off.
        if (isNumber && !GameSettings.damageNumbers) return;

        var go = new GameObject("Popup", typeof(RectTransform), typeof(Text), typeof(Outline));
        go.transform.SetParent(effectsLayer, false);

        var t = go.GetComponent<Text>();
        t.text = text;
        t.font = popupFont;
        t.fontSize = size;
        t.fontStyle = FontStyle.Bold;
        t.color = color;
        t.alignment = TextAnchor.MiddleCenter;
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        t.raycastTarget = false;

        var o = go.GetComponent<Outline>();
        o.effectColor = new Color(0f, 0f, 0f, 0.9f);
        o.effectDistance = new Vector2(2.5f, -2.5f);

        var rt = (RectTransform)go.transform;
        // The box is wide and overflow is allowed, so long labels aren't wrapped or clipped.
        rt.sizeDelta = new Vector2(500f, 70f);
        rt.position = HeadWorld();
        // Placed at the head, then jittered up to 30 units sideways so stacked popups don't
        // overlap exactly.
        rt.anchoredPosition += new Vector2(Random.Range(-30f, 30f), 0f);

        StartCoroutine(PopupRoutine(rt, t));
    }

    /// <summary>
    /// Over 1.1 s of unscaled time, the popup scales from 0.4 to 1.25 in the first 12%, settles to
    /// 1 by 27%, and rises 80 units with easing. Alpha stays full until 65% and then fades; at k =
    /// 0.825 it is 0.5.
    /// </summary>
    static IEnumerator PopupRoutine(RectTransform rt, Text t)
    {
        Vector2 start = rt.anchoredPosition;
        Color c = t.color;
        float dur = 1.1f;
        float time = 0f;
        while (time < dur && rt)
        {
            time += Time.unscaledDeltaTime;
            float k = time / dur;
            float s = k < 0.12f ? Mathf.Lerp(0.4f, 1.25f, k / 0.12f) : Mathf.Lerp(1.25f, 1f, Mathf.Clamp01((k - 0.12f) / 0.15f));
            rt.localScale = new Vector3(s, s, 1f);
            rt.anchoredPosition = start + new Vector2(0f, 80f * Ease(k));
            t.color = new Color(c.r, c.g, c.b, 1f - Mathf.Max(0f, (k - 0.65f) / 0.35f));
            yield return null;
        }
        if (rt) Destroy(rt.gameObject);
    }

    /// <summary>
    /// Quadratic ease-out: fast at first, slow at the end. Ease(0.5) = 0.75.
    /// </summary>
    static float Ease(float k) { return 1f - (1f - k) * (1f - k); }

    /// <summary>
    /// Calls step with progress from 0 to 1 once per frame on scaled time, so it freezes when time
    /// scale is 0. The closing step(1) makes sure the exact end value lands. With dur ≤ 0 only
    /// step(1) runs and no frame passes.
    /// </summary>
    static IEnumerator Tween(float dur, System.Action<float> step)
    {
        float t = 0f;
        while (t < dur)
        {
            t += Time.deltaTime;
            step(Mathf.Clamp01(t / dur));
            yield return null;
        }
        step(1f);
    }
}
