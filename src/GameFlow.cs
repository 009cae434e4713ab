/*
 * Drives the top-level screen flow as a four-state machine: title, character creator, arena and
 * shop. Start loads settings and progress, hides every overlay, and then Boot shows the title
 * behind an opaque fader that fades out. Each move into or out of the arena runs as a coroutine:
 * it makes the fader opaque, swaps screens while they are covered, then fades back in. While it
 * runs, the transitioning flag and fader.blocksRaycasts stop clicks and other transitions from
 * starting. Every yes/no question shares one confirm panel, whose pending action waits in
 * confirmAction until ConfirmYes or ConfirmNo clears it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// Oyunun üst akışı: başlangıç menüsü → karakter yaratma → arena → dükkân.
/// Akışın tamamı bir state-machine gibi ilerler; ekranlar Fade ile kaybolur/gelir.
/// </summary>
public class GameFlow : MonoBehaviour
{
    /// <summary>
    /// The current state decides which keys HandleKeys reacts to, whether Pause may run and whether
    /// the logo pulses. It is always set before or as the matching screen appears.
    /// </summary>
    private enum State { Title, Creator, Arena, Shop }

    public CombatManager combat;
    public ShopManager shop;
    public SettingsPanel settings;
    public CharacterCreator creator;
    [Header("Ekranlar")]
    public CanvasGroup fader;
    public CanvasGroup titleGroup;
    public CanvasGroup menuDim;
    public RectTransform logo;
    public RectTransform titleMenu;
    public Button continueButton;
    public Text saveInfoText;
    public CanvasGroup pauseGroup;
    public CanvasGroup howToGroup;
    public CanvasGroup creditsGroup;
    public CanvasGroup statsGroup;
    public Text statsText;
    public CanvasGroup confirmGroup;
    public Text confirmText;

    private State state;
    /// <summary>
    /// Only one question can be pending at a time; a new AskConfirm replaces any action that was
    /// still waiting.
    /// </summary>
    private System.Action confirmAction;
    /// <summary>
    /// Set for the whole run of EnterArena, NextFightRoutine and QuitToTitleRoutine. OnContinue,
    /// StartNextFight and QuitToTitle return early while it is true.
    /// </summary>
    private bool transitioning;
    /// <summary>
    /// The menu's resting position is captured in Start, before TitleIntro offsets it, and every
    /// intro slides the menu back to this point.
    /// </summary>
    private Vector2 menuBase;

    void Start()
    {
        menuBase = titleMenu.anchoredPosition;
        // Settings and progress must be loaded before they are applied and before GoTitle reads
        // PlayerProgress.HasSave.
        GameSettings.Load();
        PlayerProgress.Load();
        GameSettings.ApplyDisplay();
        GameSettings.ApplyAll();
        // The combat HUD is hidden along with the menu overlays, so no screen from a previous
        // session shows at boot.
        foreach (var g in new[] { titleGroup, pauseGroup, howToGroup, creditsGroup, statsGroup, confirmGroup, combat.hud })
            Fade.HideInstant(g);
        Fade.HideInstant(settings.group);
        Fade.HideInstant(creator.group);
        shop.Hide();
        // Ekran karanlıktan açılarak gelir.
        Fade.ShowInstant(fader);
        StartCoroutine(Boot());
    }

    private IEnumerator Boot()
    {
        GoTitle();
        // The wait uses real time, so it still ends when the game's time scale is zero.
        yield return new WaitForSecondsRealtime(0.25f);
        yield return Fade.To(fader, 0, 1.0f);
        // Clicks reach the menu only after the fade-out has finished.
        fader.blocksRaycasts = false;
    }

    private void GoTitle()
    {
        state = State.Title;
        // Clears the pause and combat flags a fight may have left set, then refreshes time so the
        // menu runs at normal speed.
        TimeFx.paused = false; TimeFx.inCombat = false; TimeFx.Refresh();
        combat.ShowShowcase();
        Fade.HideInstant(combat.hud);
        shop.Hide();
        Fade.ShowInstant(menuDim);
        Fade.Show(titleGroup, 0.4f);
        StartCoroutine(TitleIntro());
        // Continue is clickable only when a save exists, and the info line stays empty otherwise.
        continueButton.interactable = PlayerProgress.HasSave;
        saveInfoText.text = PlayerProgress.HasSave
            ? PlayerProgress.playerName + "  •  " + PlayerProgress.RankName + "  •  " +
              PlayerProgress.wins + " galibiyet  •  " + PlayerProgress.coins + " altın"
            : "";
        if (AudioManager.I)
        {
            AudioManager.I.PlayMusic(AudioManager.I.menuMusic, 1.5f);
            AudioManager.I.SetAmbience(0.55f);
        }
    }

    private IEnumerator TitleIntro()
    {
        float t = 0f;
        while (t < 0.7f)
        {
            t += Time.unscaledDeltaTime;
            float a = Mathf.Clamp01(t / 0.7f);
            // Cubic ease-out. At t = 0.35 s, a = 0.5 and e = 1 − 0.125 = 0.875, which gives a logo
            // scale of about 0.96 and a menu offset of −7.5.
            float e = 1 - (1 - a) * (1 - a) * (1 - a);
            logo.localScale = Vector3.one * Mathf.Lerp(0.7f, 1f, e);
            titleMenu.anchoredPosition = menuBase + new Vector2(0, -60f * (1 - e));
            yield return null;
        }
        titleMenu.anchoredPosition = menuBase;
    }

    void Update()
    {
        // Logo nefes alıyor (sadece başlık ekranında).
        if (state == State.Title && logo)
        {
            // The pulse swings between 0.985 and 1.015, with a period of about 3.9 seconds of real
            // time.
            float pulse = 1f + 0.015f * Mathf.Sin(Time.unscaledTime * 1.6f);
            // The pulse only applies once the title group is almost fully opaque, so it does not
            // start while the group is still fading in.
            if (titleGroup.alpha > 0.99f)
                logo.localScale = new Vector3(pulse, pulse, 1f);
        }
        HandleKeys();
    }

    private void HandleKeys()
    {
        var kb = Keyboard.current;
        // With no keyboard present, no key handling happens at all.
        if (kb == null) return;
        if (kb.escapeKey.wasPressedThisFrame)
        {
            // Escape closes one layer per press, in this order: confirm panel, settings, info
            // panels, then pause toggle in the arena or cancel in the creator. On the title or in
            // the shop with nothing open, it does nothing.
            if (IsOpen(confirmGroup)) { ConfirmNo(); return; }
            if (settings.IsOpen) { settings.Close(); return; }
            if (IsOpen(howToGroup) || IsOpen(creditsGroup) || IsOpen(statsGroup)) { CloseInfo(); return; }
            if (state == State.Arena) { if (TimeFx.paused) Resume(); else Pause(); return; }
            if (state == State.Creator) { CancelCreator(); return; }
        }
        // Arenada yedek kısayollar: 1-6
        if (state == State.Arena && !TimeFx.paused && !AnyOverlayOpen())
        {
            // Keys 1 to 6 map to move indices 0 to 5, and space also triggers index 5. The else-if
            // chain fires at most one move per frame, and the lowest index wins.
            if (kb.digit1Key.wasPressedThisFrame || kb.numpad1Key.wasPressedThisFrame) combat.KeyMove(0);
            else if (kb.digit2Key.wasPressedThisFrame || kb.numpad2Key.wasPressedThisFrame) combat.KeyMove(1);
            else if (kb.digit3Key.wasPressedThisFrame || kb.numpad3Key.wasPressedThisFrame) combat.KeyMove(2);
            else if (kb.digit4Key.wasPressedThisFrame || kb.numpad4Key.wasPressedThisFrame) combat.KeyMove(3);
            else if (kb.digit5Key.wasPressedThisFrame || kb.numpad5Key.wasPressedThisFrame) combat.KeyMove(4);
            else if (kb.digit6Key.wasPressedThisFrame || kb.spaceKey.wasPressedThisFrame) combat.KeyMove(5);
        }
    }

    /// <summary>
    /// A group counts as open once its alpha passes one half, so a panel halfway through fading
    /// already counts. A null group counts as closed.
    /// </summary>
    private static bool IsOpen(CanvasGroup g) { return g && g.alpha > 0.5f; }

    private bool AnyOverlayOpen()
    {
        return IsOpen(confirmGroup) || settings.IsOpen || IsOpen(howToGroup) ||
               IsOpen(creditsGroup) || IsOpen(statsGroup) || IsOpen(pauseGroup);
    }

    // ---------------------------------------------------------------- menü
    public void OnContinue()
    {
        if (!PlayerProgress.HasSave || transitioning) return;
        StartCoroutine(EnterArena());
    }

    public void OnNewGame()
    {
        // The confirm prompt only appears when there is progress to lose; otherwise the creator
        // opens at once.
        if (PlayerProgress.HasSave)
            AskConfirm("Yeni bir kariyer başlatılsın mı?\nMevcut ilerlemen silinecek.",
                       OpenCreator);
        else OpenCreator();
    }

    private void OpenCreator()
    {
        state = State.Creator;
        Fade.Hide(titleGroup, 0.18f);
        creator.Open();
    }

    /// <summary>Karakter yaratımından başlık menüsüne geri dön.</summary>
    public void CancelCreator()
    {
        creator.Close();
        // The saved look goes back to the preview, because cancelling the creator leaves
        // PlayerProgress.look unchanged.
        combat.PreviewLook(PlayerProgress.look);
        state = State.Title;
        Fade.Show(titleGroup, 0.22f);
    }

    /// <summary>CharacterCreator'ın Confirm'i buradan çağırır.</summary>
    public void BeginCareer(string playerName, GladiatorLook look)
    {
        // The old save is deleted before the new name and look are stored and the progress is
        // reset.
        PlayerProgress.DeleteSave();
        PlayerProgress.playerName = playerName;
        PlayerProgress.look = look;
        PlayerProgress.ResetAll(true);
        creator.Close();
        StartCoroutine(EnterArena());
    }

    private IEnumerator EnterArena()
    {
        transitioning = true;
        fader.blocksRaycasts = true;
        yield return Fade.To(fader, 1, 0.35f);
        // Screens are swapped only while the fader is fully opaque, so the player never sees the
        // switch.
        Fade.HideInstant(titleGroup);
        Fade.HideInstant(menuDim);
        Fade.ShowInstant(combat.hud);
        // State becomes Arena before StartFight runs, so arena keys and Pause work from the
        // fight's first frame.
        state = State.Arena;
        combat.StartFight();
        yield return Fade.To(fader, 0, 0.45f);
        fader.blocksRaycasts = false;
        transitioning = false;
    }

    public void OnSettings() { OpenSettings(); }
    public void OnHowTo()    { Fade.Show(howToGroup, 0.22f); }
    public void OnCredits()  { Fade.Show(creditsGroup, 0.22f); }

    public void OnStats()
    {
        // The <b> and <size> tags only render if statsText has rich text enabled.
        statsText.text =
            "<b>" + PlayerProgress.playerName + "</b>   —   " + PlayerProgress.RankName + "\n" +
            "<size=18>" + PlayerProgress.NextRankInfo + "</size>\n\n" +
            "Galibiyet:  <b>" + PlayerProgress.wins + "</b>          Yenilgi:  <b>" + PlayerProgress.losses + "</b>\n" +
            "En uzun seri:  <b>" + PlayerProgress.bestStreak + "</b>          Şu anki seri:  <b>" + PlayerProgress.streak + "</b>\n" +
            "Devrilen şampiyon:  <b>" + PlayerProgress.bossesDefeated + "</b>\n" +
            "Toplam altın:  <b>" + PlayerProgress.totalGold + "</b>          Toplam hasar:  <b>" + PlayerProgress.totalDamage + "</b>\n" +
            "Kritik vuruş:  <b>" + PlayerProgress.criticalHits + "</b>          Özel hamle:  <b>" + PlayerProgress.specialMoves + "</b>";
        Fade.Show(statsGroup, 0.22f);
    }

    public void CloseInfo()
    {
        // All three info panels are hidden whichever one is open, so one call covers Escape and
        // every close button.
        Fade.Hide(howToGroup, 0.18f);
        Fade.Hide(creditsGroup, 0.18f);
        Fade.Hide(statsGroup, 0.18f);
    }

    public void OnQuit()
    {
        AskConfirm("Oyundan çıkılsın mı?", QuitApp);
    }

    private static void QuitApp()
    {
        Application.Quit();
    }

    // ---------------------------------------------------------------- ayarlar/duraklatma
    private void OpenSettings()
    {
        // Duraklatmadan geliyorsak pause'u gizleyip ayarları aç.
        if (IsOpen(pauseGroup)) Fade.Hide(pauseGroup, 0.18f);
        settings.Open();
    }

    /// <summary>SettingsPanel kapanınca çağırır; duraklatmadaysak pause'u geri göster.</summary>
    public void OnSettingsClosed()
    {
        // The pause panel comes back only if the game is still paused. When settings were opened
        // from the title, nothing reappears.
        if (TimeFx.paused) Fade.Show(pauseGroup, 0.22f);
    }

    // ---------------------------------------------------------------- dövüş/dükkân
    /// <summary>CombatManager çağırır.</summary>
    public void OnFightEnded(string header)
    {
        // In the Shop state, HandleKeys ignores Escape and the move keys.
        state = State.Shop;
        if (AudioManager.I)
        {
            AudioManager.I.PlayMusic(AudioManager.I.shopMusic, 1.5f);
            AudioManager.I.SetAmbience(0.35f);
        }
        Fade.Hide(combat.hud, 0.3f);
        shop.Show(header);
    }

    public void StartNextFight()
    {
        if (transitioning) return;
        StartCoroutine(NextFightRoutine());
    }

    private IEnumerator NextFightRoutine()
    {
        transitioning = true;
        fader.blocksRaycasts = true;
        // This follows the same covered swap as EnterArena, but starts from the shop and uses
        // slightly shorter fades.
        yield return Fade.To(fader, 1, 0.3f);
        shop.Hide();
        Fade.ShowInstant(combat.hud);
        state = State.Arena;
        combat.StartFight();
        yield return Fade.To(fader, 0, 0.4f);
        fader.blocksRaycasts = false;
        transitioning = false;
    }

    // ---------------------------------------------------------------- duraklatma
    public void Pause()
    {
        // Pause works only during a fight and only once; repeated calls while paused do nothing.
        if (state != State.Arena || TimeFx.paused) return;
        TimeFx.paused = true;
        TimeFx.Refresh();
        Fade.Show(pauseGroup, 0.15f);
        if (Tooltip.I) Tooltip.I.Hide();
    }

    public void Resume()
    {
        if (!TimeFx.paused) return;
        TimeFx.paused = false;
        TimeFx.Refresh();
        Fade.Hide(pauseGroup, 0.12f);
    }

    public void OnPauseSettings() { OpenSettings(); }

    public void OnPauseToMenu()
    {
        AskConfirm("Ana menüye dönülsün mü?\nBu dövüş sayılmayacak (ilerlemen kayıtlı).",
                   QuitToTitle);
    }

    public void QuitToTitle()
    {
        if (transitioning) return;
        StartCoroutine(QuitToTitleRoutine());
    }

    private IEnumerator QuitToTitleRoutine()
    {
        transitioning = true;
        fader.blocksRaycasts = true;
        yield return Fade.To(fader, 1, 0.35f);
        // The fight is abandoned while the screen is covered. The pause flag is cleared before
        // GoTitle, which refreshes time again.
        combat.AbandonFight();
        Fade.HideInstant(pauseGroup);
        TimeFx.paused = false;
        GoTitle();
        yield return Fade.To(fader, 0, 0.5f);
        fader.blocksRaycasts = false;
        transitioning = false;
    }

    // ---------------------------------------------------------------- onay
    private void AskConfirm(string message, System.Action onYes)
    {
        confirmText.text = message;
        confirmAction = onYes;
        Fade.Show(confirmGroup, 0.15f);
    }

    public void ConfirmYes()
    {
        Fade.Hide(confirmGroup, 0.1f);
        // The action is copied and cleared before it runs. That way, an action that opens a new
        // question keeps its own pending action.
        var a = confirmAction;
        confirmAction = null;
        if (a != null) a();
    }

    public void ConfirmNo()
    {
        // Dropping the action without running it means a later ConfirmYes cannot fire a stale
        // choice.
        confirmAction = null;
        Fade.Hide(confirmGroup, 0.1f);
    }
}
