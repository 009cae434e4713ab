using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Tooltip singleton: anchored from button world corners, flipped when near the top, clamped inside parent.</summary>
public class Tooltip : MonoBehaviour
{
    public static Tooltip I;
    public CanvasGroup group;
    public RectTransform box;
    public Text text;

    void Awake()
    {
        I = this;
        // Never blocks raycasts, so the box cannot steal the pointer from the trigger under it.
        group.alpha = 0;
        group.blocksRaycasts = false;
    }

    public void Show(string content, RectTransform anchor)
    {
        if (string.IsNullOrEmpty(content)) return;
        text.text = content;

        var c = new Vector3[4];
        anchor.GetWorldCorners(c);
        // c[1] is the anchor's top-left corner. Anchors whose top is above 60% of the screen
        // height get the box placed below them.
        bool above = c[1].y > Screen.height * 0.6f;          // near top -> show below
        // Pivot at the top edge makes the box hang downward from its position. Pivot at the bottom
        // makes it grow upward.
        box.pivot = new Vector2(0.5f, above ? 1 : 0);
        box.position = above ? (c[0] + c[3]) * 0.5f : (c[1] + c[2]) * 0.5f;
        // Leaves a 14-unit gap between the anchor and the box.
        box.anchoredPosition += new Vector2(0, above ? -14 : 14);

        // Clamp horizontally inside the parent rect.
        var parentRect = (RectTransform)box.parent;
        // Floored at 0 so a box wider than its parent gets centred instead of an inverted clamp
        // range. Keeps an 8-unit margin from the parent's edges.
        float halfW = Mathf.Max(0, parentRect.rect.width * 0.5f - box.rect.width * 0.5f - 8);
        var ap = box.anchoredPosition; ap.x = Mathf.Clamp(ap.x, -halfW, halfW); box.anchoredPosition = ap;

        group.alpha = 1;
    }

    public void Hide() => group.alpha = 0;
}

/// <summary>Attach to any UI object to show its content as a tooltip on hover.</summary>
public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [TextArea] public string content;

    public void OnPointerEnter(PointerEventData e) { if (Tooltip.I) Tooltip.I.Show(content, (RectTransform)transform); }
    public void OnPointerExit(PointerEventData e) { if (Tooltip.I) Tooltip.I.Hide(); }
    /// <summary>
    /// Hidden on disable so the tooltip is not left showing when its object is turned off while
    /// hovered.
    /// </summary>
    void OnDisable() { if (Tooltip.I) Tooltip.I.Hide(); }
}
