/*
 * Plays the game built by GameScene as a player would, one text command at a time. The constructor
 * resets the engine loop, builds the scene, activates its root so every Awake runs, and waits out
 * the boot time frame by frame, which also runs every Start. Run splits a line into verb and
 * argument; pointer, slider, typing and key commands act on controls found by name only when
 * Reachable finds them on screen, and one frame passes after each. Show walks the canvas and turns
 * what is visible into text. The hovered button is the one piece of state carried from one command
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The engine's part at run time: the scene activated (every Awake, then Start), frames of 1/60 s,
/// and the player's pointer and keys, one command a line.
/// </summary>
public class PlayerSession
{
    /// <summary>
    /// Wait turns seconds into a count of these frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;
    /// <summary>The opening fade runs before the first command, as a player waits for the title.</summary>
    public const float BootTime = 1.5f;

    public readonly GameScene scene;
    public bool Quit { get; private set; }
    Button hovered;

    public PlayerSession()
    {
        EngineLoop.Reset();
        // Hooked before the scene is built, so a quit raised at any point, even during the boot
        // wait, ends the session.
        Application.quitting += () => Quit = true;
        scene = GameScene.Build();
        // Activation wakes every behaviour under the root; their Start comes with the first frame
        // of the wait below.
        scene.root.SetActive(true);
        Wait(BootTime);
    }

    public void Frame() { EngineLoop.Frame(FrameTime); }

    public void Wait(float seconds)
    {
        // Frames are rounded to the nearest count: 1.5 s gives 90 frames, 0.01 s gives 1 and 0.005
        // s gives none. It stops early once the game has quit.
        for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0 && !Quit; i--) Frame();
    }

    /// <summary>Acts on one command; what it returns is what the player is told.</summary>
    public string Run(string line)
    {
        line = line.TrimEnd('\r');
        string trimmed = line.Trim();
        // Blank lines and lines starting with # do nothing and say nothing.
        if (trimmed.Length == 0 || trimmed.StartsWith("#")) return "";
        int space = trimmed.IndexOf(' ');
        string verb = space < 0 ? trimmed : trimmed.Substring(0, space);
        // Only the first space splits: "slide SettingsPanel.SetMaster 0.4" gives verb slide and
        // argument "SettingsPanel.SetMaster 0.4".
        string arg = space < 0 ? "" : trimmed.Substring(space + 1).Trim();
        switch (verb)
        {
            case "click": return Act(() => Click(arg));
            case "hover": return Act(() => Hover(arg));
            case "slide": return Act(() => SlideTo(arg));
            // Type reads the raw line rather than arg, so spaces inside and at the end of the text
            // survive.
            case "type": return Act(() => Type(TypedText(line)));
            case "key": return Act(() => Key(arg));
            case "wait":
                // Invariant culture keeps the decimal point a dot; a negative or unreadable number
                // is refused and no frame passes.
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0f)
                    return "wait: give the seconds, e.g. wait 2\n";
                Wait(s);
                return "";
            case "show": return Show();
            default: return "unknown command: " + verb + " (click, hover, slide, type, key, wait, show)\n";
        }
    }

    /// <summary>A command is acted on at the next frame.</summary>
    string Act(Func<string> action)
    {
        // The action runs first and one frame follows, so Update and coroutines see its effect
        // before the next command; a non-empty message gets a newline.
        string said = action();
        Frame();
        return said.Length > 0 ? said + "\n" : "";
    }

    // ------------------------------------------------------------------ pointer

    string Click(string name)
    {
        var b = Find(name, out string why);
        if (b == null) return why;
        // Any earlier hover ends first; then the button's handlers get enter, down, up and click
        // in that order, onClick fires only if the button is interactable, and exit always comes
        // last, so the pointer never stays on a clicked button.
        LeaveHover();
        var e = new PointerEventData();
        Send<IPointerEnterHandler>(b, h => h.OnPointerEnter(e));
        Send<IPointerDownHandler>(b, h => h.OnPointerDown(e));
        Send<IPointerUpHandler>(b, h => h.OnPointerUp(e));
        Send<IPointerClickHandler>(b, h => h.OnPointerClick(e));
        bool enabled = b.IsInteractable();
        if (enabled) b.onClick.Invoke();
        Send<IPointerExitHandler>(b, h => h.OnPointerExit(e));
        return enabled ? "" : name + " is disabled";
    }

    string Hover(string name)
    {
        var b = Find(name, out string why);
        if (b == null) return why;
        LeaveHover();
        hovered = b;
        Send<IPointerEnterHandler>(b, h => h.OnPointerEnter(new PointerEventData()));
        return "";
    }

    /// <summary>The pointer stays on a hovered button until the next click, hover or slide.</summary>
    void LeaveHover()
    {
        // The bool test also treats a destroyed hovered button as none.
        if (hovered) Send<IPointerExitHandler>(hovered, h => h.OnPointerExit(new PointerEventData()));
        hovered = null;
    }

    string SlideTo(string arg)
    {
        var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
            return "slide: give a slider and a value, e.g. slide SettingsPanel.SetMaster 0.4";
        var s = scene.sliders.Find(x => x.name == parts[0]);
        if (s == null) return "no slider named " + parts[0];
        if (!Reachable(s.transform)) return parts[0] + " is not on screen";
        LeaveHover();
        // A reachable slider that is not interactable keeps its value, and nothing is reported.
        if (s.IsInteractable()) s.value = v;
        return "";
    }

    /// <summary>Everything after "type" and one space, as typed.</summary>
    static string TypedText(string line)
    {
        // With "type  Ali" the rest is "  Ali", and dropping one space leaves " Ali".
        string rest = line.Substring(line.IndexOf("type", StringComparison.Ordinal) + 4);
        return rest.StartsWith(" ") ? rest.Substring(1) : rest;
    }

    string Type(string text)
    {
        if (!Reachable(scene.nameField.transform)) return "there is no text field on screen";
        // The text is set directly, with no per-key events.
        scene.nameField.text = text;
        return "";
    }

    string Key(string name)
    {
        var kb = Keyboard.current;
        KeyControl k = null;
        if (name == "escape") k = kb.escapeKey;
        else if (name == "space") k = kb.spaceKey;
        else if (name.Length == 1 && name[0] >= '1' && name[0] <= '6')
            k = new[] { kb.digit1Key, kb.digit2Key, kb.digit3Key, kb.digit4Key, kb.digit5Key, kb.digit6Key }[name[0] - '1'];
        else if (name.Length == 7 && name.StartsWith("numpad") && name[6] >= '1' && name[6] <= '5')
            k = new[] { kb.numpad1Key, kb.numpad2Key, kb.numpad3Key, kb.numpad4Key, kb.numpad5Key }[name[6] - '1'];
        if (k == null) return "unknown key: " + name + " (escape, space, 1-6, numpad1-numpad5)";
        k.Press();
        return "";
    }

    /// <summary>The first button of that name that the pointer can reach.</summary>
    Button Find(string name, out string why)
    {
        var named = scene.buttons.FindAll(b => b.name == name);
        // The message is set before the search and only matters when nothing reachable is found.
        why = named.Count == 0 ? "no button named " + name : name + " is not on screen or is covered";
        return named.Find(b => Reachable(b.transform));
    }

    /// <summary>
    /// Active, every CanvasGroup above it lets raycasts through, and no panel drawn above it that
    /// blocks raycasts holds its centre.
    /// </summary>
    bool Reachable(Transform t)
    {
        // Fails at once if the object is inactive or any CanvasGroup on it or above it has
        // blocksRaycasts off.
        if (!t.gameObject.activeInHierarchy || !Blocks(t)) return false;
        var corners = new Vector3[4];
        ((RectTransform)t).GetWorldCorners(corners);
        // Corners 0 and 2 are opposite corners, so their mean is the centre.
        Vector3 centre = (corners[0] + corners[2]) * 0.5f;
        // own is the index of the panel holding t, or -1 for things outside every panel, such as
        // the world, in which case every panel is tested. Only later panels can cover: a HUD
        // button is covered when the Title panel is active, blocks raycasts and its rect holds the
        // button's centre.
        int own = scene.panels.FindIndex(p => IsAncestor(p.transform, t));
        for (int i = own + 1; i < scene.panels.Count; i++)
        {
            var p = scene.panels[i];
            if (!p.gameObject.activeInHierarchy || !Blocks(p.transform)) continue;
            var local = p.transform.InverseTransformPoint(centre);
            if (((RectTransform)p.transform).rect.Contains(local)) return false;
        }
        return true;
    }

    static bool Blocks(Transform t)
    {
        for (; t != null; t = t.parent)
            foreach (var g in t.GetComponents<CanvasGroup>())
                if (!g.blocksRaycasts) return false;
        return true;
    }

    static bool IsAncestor(Transform a, Transform t)
    {
        for (; t != null; t = t.parent) if (t == a) return true;
        return false;
    }

    static void Send<T>(Button b, Action<T> call)
    {
        foreach (var h in b.GetComponents<T>()) call(h);
    }

    // ------------------------------------------------------------------ show

    /// <summary>What a player would see, as text.</summary>
    public string Show()
    {
        var sb = new StringBuilder();
        sb.Append("== ").Append(Time.unscaledTime.ToString("0.0", CultureInfo.InvariantCulture)).Append(" s ==\n");
        Walk(scene.canvas, false, sb);
        // Each looping source that is playing is listed; the one playing crowdAmbience is labelled
        // ambience, any other music.
        foreach (var s in scene.audio.GetComponents<AudioSource>())
            if (s.loop && s.isPlaying)
                sb.Append(s.clip == scene.audio.crowdAmbience ? "ambience " : "music ").Append(s.clip.name).Append(' ')
                  .Append(s.volume.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
        sb.Append("time scale ").Append(Time.timeScale.ToString("0.##", CultureInfo.InvariantCulture)).Append('\n');
        return sb.ToString();
    }

    /// <summary>Panels below 0.5 alpha are hidden; a group between 0.25 and 0.5 shows as dim.</summary>
    void Walk(Transform t, bool dim, StringBuilder sb)
    {
        // Alpha of 0.25 or less hides the node and everything under it; above that up to 0.5 marks
        // it and its children dim, so 0.4 shows dim and 0.2 shows nothing.
        if (!t.gameObject.activeInHierarchy) return;
        foreach (var g in t.GetComponents<CanvasGroup>())
        {
            if (g.alpha <= 0.25f) return;
            if (g.alpha <= 0.5f) dim = true;
        }
        string mark = dim ? " (dim)" : "";
        var button = t.GetComponent<Button>();
        var bar = t.GetComponent<BarView>();
        var text = t.GetComponent<Text>();
        // A button prints as one line with its child labels and its subtree is not walked further;
        // a bar likewise prints only its label text.
        if (button)
        {
            sb.Append("[").Append(t.name).Append("] ").Append(button.IsInteractable() ? "on" : "off");
            foreach (var label in LabelsOf(t)) sb.Append("  ").Append(label);
            sb.Append(mark).Append('\n');
            return;
        }
        if (bar)
        {
            sb.Append("bar ").Append(t.name).Append(": ").Append(bar.label.text).Append(mark).Append('\n');
            return;
        }
        // A text shows only when enabled and its alpha is above 0.1.
        string plain = text && text.enabled && text.color.a > 0.1f ? Plain(text.text) : "";
        if (plain.Length > 0) sb.Append(t.name).Append(": ").Append(plain).Append(mark).Append('\n');
        for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), dim, sb);
    }

    static IEnumerable<string> LabelsOf(Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            var text = t.GetChild(i).GetComponent<Text>();
            string plain = text ? Plain(text.text) : "";
            if (plain.Length > 0) yield return plain;
        }
    }

    /// <summary>Rich-text tags dropped and lines joined, as the player reads it.</summary>
    static string Plain(string s)
    {
        // "<b>Hit</b>\nMiss" becomes "Hit | Miss".
        return Regex.Replace(s ?? "", "<[^>]*>", "").Replace("\n", " | ").Trim();
    }
}
