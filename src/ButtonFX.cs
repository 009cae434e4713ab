/*
 * Scales a UI button toward a target size set by pointer events and plays hover and click sounds
 * through AudioManager. Each effect depends on the attached Selectable being interactable, and a
 * missing Selectable counts as interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Bütün arayüz butonlarına aynı his: dokununca yumuşakça büyür, basıp bırakınca çıtlar,
/// ve asla "devre dışıyken" büyümez (hover'dan önce kontrol edilir). Legacy UI Event System ile çalışır.
/// </summary>
public class ButtonFX : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public float hoverScale = 1.06f;
    public bool silent;

    Selectable selectable;
    bool hovered;
    float target = 1f, current = 1f;

    void Awake()
    {
        selectable = GetComponent<Selectable>();
    }

    void OnDisable()
    {
        hovered = false;
        // Resetting on disable makes a button hidden during a hover or press come back at normal
        // size.
        target = current = 1f;
        transform.localScale = Vector3.one;
    }

    bool Interactable => selectable == null || selectable.IsInteractable();

    void Update()
    {
        if (!Interactable && target > 1f) target = 1f;
        // Each frame closes a share of the gap equal to sixteen times the frame time, so the
        // easing speed depends on frame rate.
        current = Mathf.Lerp(current, target, Time.unscaledDeltaTime * 16f);
        transform.localScale = new Vector3(current, current, 1f);
    }

    public void OnPointerEnter(PointerEventData e)
    {
        // The hover is recorded even when the button is not interactable, so a release after it
        // becomes interactable can restore the hover size.
        hovered = true;
        if (!Interactable) return;
        target = hoverScale;
        if (!silent && AudioManager.I) AudioManager.I.Hover();
    }

    public void OnPointerExit(PointerEventData e) { hovered = false; target = 1f; }
    public void OnPointerDown(PointerEventData e) { if (Interactable) target = 0.94f; }
    public void OnPointerUp(PointerEventData e) { target = hovered && Interactable ? hoverScale : 1f; }
    public void OnPointerClick(PointerEventData e) { if (Interactable && !silent && AudioManager.I) AudioManager.I.Click(); }
}
