/*
 * Defines the colour palettes and name lists for gladiator appearance and builds GladiatorLook
 * values from them: a fixed default for the player, and random looks for enemies, bosses and the
 * player. Each look field is an index into one of these arrays, so every colour array and its name
 * array must stay the same length and in the same order. DecoColor picks the colour of the helmet
 * decoration from the helm style, using the hair or plume arrays.
 */
using UnityEngine;

/// <summary>Karakter yaratma/varyasyon seçenekleri — kaynaklarda tek doğruluk burası.</summary>
public static class LookPalette
{
    /// <summary>
    /// RandomEnemy draws skins only from indices 0 to 5, so skins 6 to 9 never appear on random
    /// looks.
    /// </summary>
    public const int NaturalSkins = 6; // skin dizisinin ilk altısı: natürel tenler

    public static GladiatorLook DefaultPlayer
    {
        // Each read builds a new instance, so callers can change the result freely.
        get { return new GladiatorLook { skin = 1, cloth = 0, metal = 0, helm = (int)HelmStyle.Galea, plume = 1, hair = 0, beard = false }; }
    }

    public static GladiatorLook RandomEnemy(bool boss)
    {
        // Bosses have a fixed cloth 5, metal 3, Murmillo helm and plume 1; only skin, hair and beard
        // vary.
        if (boss)
            return new GladiatorLook
            {
                skin = Random.Range(0, NaturalSkins), cloth = 5, metal = 3, helm = (int)HelmStyle.Murmillo, plume = 1,
                hair = Random.Range(0, Hairs.Length), beard = Random.value < 0.5f
            };
        return new GladiatorLook
        {
            skin = Random.Range(0, NaturalSkins), cloth = Random.Range(0, Cloths.Length),
            metal = Random.Range(0, 3) == 0 ? 4 : Random.Range(0, 3),
            helm = Random.Range(0, HelmNames.Length), plume = Random.Range(0, Plumes.Length),
            hair = Random.Range(0, Hairs.Length), beard = Random.value < 0.45f
        };
    }

    /// <summary>Rastgele bir oyuncu görünümü.</summary>
    public static GladiatorLook RandomPlayer() { return RandomEnemy(false); }

    /// <summary>Zırhtan bağımsız "kuyruk/boynuz/tüy" rengi.</summary>
    public static Color DecoColor(GladiatorLook l, out bool visible)
    {
        switch ((HelmStyle)l.helm)
        {
            case HelmStyle.Horned: visible = true; return Color.white;
            // With no helm, the decoration takes the hair colour, so l.hair must be a valid Hairs
            // index here.
            case HelmStyle.None:   visible = true; return Hairs[l.hair];
            default:               visible = l.plume > 0; // 0 = Yok
                // The plume index is clamped before it is used, but visibility comes from the raw
                // value, so plume 0 hides the decoration.
                return Plumes[Mathf.Clamp(l.plume, 0, Plumes.Length - 1)];
        }
    }

    // ------------------------------------------------------------- paletler
    private static Color C(int r, int g, int b) { return new Color(r / 255f, g / 255f, b / 255f); }

    public static readonly Color[] Skins = {
        C(240,200,168), C(224,168,120), C(196,140,96), C(160,108,70), C(118,78,52), C(84,56,38),
        C(111,191,90), C(122,168,224), C(170,170,176), C(200,110,90)
    };
    public static readonly string[] SkinNames = { "Açık", "Buğday", "Esmer", "Bronz", "Koyu", "Abanoz", "Ork Yeşili", "Buz Mavisi", "Taş Grisi", "Kızıl" };

    public static readonly Color[] Cloths = {
        C(184,40,42), C(40,90,170), C(47,107,58), C(224,176,48), C(90,42,122),
        C(60,60,60), C(235,230,215), C(210,110,40), C(30,130,130), C(120,70,40)
    };
    public static readonly string[] ClothNames = { "Kızıl", "Lacivert", "Orman", "Altın Sarısı", "Mor", "Kömür", "Keten", "Turuncu", "Deniz", "Kahve" };

    public static readonly Color[] Metals = { C(201,162,74), C(110,115,122), C(176,186,196), C(236,196,70), C(70,66,76) };
    public static readonly string[] MetalNames = { "Bronz", "Demir", "Çelik", "Altın", "Kara Demir" };

    public static readonly string[] HelmNames = { "Galea", "Murmillo", "Barbar", "Miğfersiz" };
    /// <summary>
    /// Kept parallel to HelmNames, so the same index gives both the label and the id.
    /// </summary>
    public static readonly string[] HelmIds = { "galea", "murmillo", "horned", "none" };

    public static readonly Color[] Plumes = {
        Color.clear, C(214,47,47), C(43,111,214), C(240,240,240), C(30,30,30), C(240,190,40), C(60,170,70), C(150,60,190), C(240,120,30)
    };
    public static readonly string[] PlumeNames = { "Yok", "Kırmızı", "Mavi", "Beyaz", "Siyah", "Altın", "Yeşil", "Mor", "Turuncu" };

    public static readonly Color[] Hairs = { C(58,36,20), C(20,13,8), C(160,90,32), C(220,190,120), C(140,140,140), C(140,40,30) };
    public static readonly string[] HairNames = { "Kahve", "Siyah", "Kızıl", "Sarı", "Kır", "Bakır" };
}
