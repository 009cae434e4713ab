/*
 * Runs the character creation panel. Open resets the look to the default and clears the name, each
 * Prev/Next button steps one look field with wraparound, and every change goes through Changed,
 * which refreshes the labels, updates the combat preview and plays a toggle sound. Confirm hands
 * the cleaned name and the look to GameFlow to begin a career, and Back cancels through GameFlow.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Karekter yaratma: ad + görünüm. Seçimler önizlemeye anlık yansır.
/// </summary>
public class CharacterCreator : MonoBehaviour
{
    public GameFlow flow;
    public CombatManager combat;
    public CanvasGroup group;

    public InputField nameField;
    public Text skinValue, clothValue, helmValue, metalValue, plumeValue, hairValue, beardValue;

    /// <summary>
    /// The working copy that the buttons edit; Confirm passes it to BeginCareer.
    /// </summary>
    GladiatorLook look;

    public void Open()
    {
        look = LookPalette.DefaultPlayer;
        nameField.text = "";
        Fade.Show(group, 0.22f);
        Refresh();
    }

    public void Close() => Fade.Hide(group, 0.18f);

    void Refresh()
    {
        // Each label reads its name array at the field's current index, and the Prev/Next methods
        // keep each field within the length of the array they wrap on.
        skinValue.text = LookPalette.SkinNames[look.skin];
        clothValue.text = LookPalette.ClothNames[look.cloth];
        helmValue.text = LookPalette.HelmNames[look.helm];
        metalValue.text = LookPalette.MetalNames[look.metal];
        // A horned helm or no helm shows a dash for the plume, but look.plume keeps its value.
        plumeValue.text = (HelmStyle)look.helm == HelmStyle.Horned || (HelmStyle)look.helm == HelmStyle.None ? "—" : LookPalette.PlumeNames[look.plume];
        hairValue.text = LookPalette.HairNames[look.hair];
        beardValue.text = look.beard ? "Var" : "Yok";
        combat.PreviewLook(look);
    }

    /// <summary>
    /// Keeps a step in range even below zero: Wrap(-1, 5) gives ((-1 % 5) + 5) % 5 = 4, so stepping
    /// back from the first entry lands on the last.
    /// </summary>
    static int Wrap(int v, int count) => ((v % count) + count) % count;

    void Changed()
    {
        Refresh();
        if (AudioManager.I) AudioManager.I.Play(AudioManager.I.uiToggle, 0.5f, 0.02f);
    }

    public void PrevSkin() { look.skin = Wrap(look.skin - 1, LookPalette.Skins.Length); Changed(); }
    public void NextSkin() { look.skin = Wrap(look.skin + 1, LookPalette.Skins.Length); Changed(); }
    public void PrevCloth() { look.cloth = Wrap(look.cloth - 1, LookPalette.Cloths.Length); Changed(); }
    public void NextCloth() { look.cloth = Wrap(look.cloth + 1, LookPalette.Cloths.Length); Changed(); }
    public void PrevHelm() { look.helm = Wrap(look.helm - 1, LookPalette.HelmNames.Length); Changed(); }
    public void NextHelm() { look.helm = Wrap(look.helm + 1, LookPalette.HelmNames.Length); Changed(); }
    public void PrevMetal() { look.metal = Wrap(look.metal - 1, LookPalette.Metals.Length); Changed(); }
    public void NextMetal() { look.metal = Wrap(look.metal + 1, LookPalette.Metals.Length); Changed(); }
    public void PrevPlume() { look.plume = Wrap(look.plume - 1, LookPalette.Plumes.Length); Changed(); }
    public void NextPlume() { look.plume = Wrap(look.plume + 1, LookPalette.Plumes.Length); Changed(); }
    public void PrevHair() { look.hair = Wrap(look.hair - 1, LookPalette.Hairs.Length); Changed(); }
    public void NextHair() { look.hair = Wrap(look.hair + 1, LookPalette.Hairs.Length); Changed(); }
    public void ToggleBeard() { look.beard = !look.beard; Changed(); }

    public void Randomize()
    {
        look = LookPalette.RandomPlayer();
        Changed();
    }

    public void Confirm()
    {
        string n = nameField.text.Trim();
        // A blank or whitespace-only name becomes the default, and longer names are cut to 14
        // characters.
        if (string.IsNullOrEmpty(n)) n = "Gladyatör";
        if (n.Length > 14) n = n.Substring(0, 14);
        flow.BeginCareer(n, look);
    }

    public void Back() => flow.CancelCreator();
}
