/*
 * Watches the game's sound, particles, popups, screen shake and tweens frame by frame while fights
 * are played. The properties read live scene state: AudioSources on the audio object, Text and
 * Image components under the effect and particle layers, and the crowd layers' positions. Each
 * test sets GameTest.everyFrame to a closure that ORs short-lived effects into flags, because they
 * appear and vanish within a turn, then asserts once the turn or fight is over.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FeedbackTests : GameTest
{
    /// <summary>
    /// Re-read on every access, so each check sees the sources as they are now.
    /// </summary>
    AudioSource[] Sources { get { return Scene.audio.GetComponents<AudioSource>(); } }
    /// <summary>
    /// The first looping, playing source that is not the crowd loop; First throws if no music is
    /// playing.
    /// </summary>
    AudioSource Music { get { return Sources.First(s => s.loop && s.isPlaying && s.clip != Scene.audio.crowdAmbience); } }
    AudioSource Ambience { get { return Sources.First(s => s.loop && s.clip == Scene.audio.crowdAmbience); } }
    /// <summary>
    /// Playing sources with no clip assigned are counted as the effect pool; a hover or click
    /// should raise this count.
    /// </summary>
    int PoolPlaying { get { return Sources.Count(s => s.clip == null && s.isPlaying); } }

    /// <summary>
    /// Every Text under the effects layer at any depth, where damage and victory popups appear.
    /// </summary>
    Text[] Popups { get { return Below<Text>(Combat.effectsLayer); } }
    Image[] Particles { get { return Below<Image>(Scene.particles.transform); } }
    /// <summary>
    /// Blood is a strong red with almost no green or blue: (0.8, 0.05, 0.05) counts, (0.8, 0.2,
    /// 0.05) does not.
    /// </summary>
    static bool IsBlood(Color c) { return c.r > 0.5f && c.g < 0.1f && c.b < 0.1f; }
    /// <summary>
    /// Sparks have red of exactly 1 and green of 0.6 or more, a warm yellow or orange.
    /// </summary>
    static bool IsSpark(Color c) { return c.r == 1f && c.g >= 0.6f && c.b < 0.65f; }
    /// <summary>
    /// Damage popups start with a minus sign or the critical-hit word; popups such as "ZAFER!" do
    /// not count.
    /// </summary>
    static bool IsNumber(Text t) { return t.text.StartsWith("-") || t.text.StartsWith("KRİTİK"); }
    /// <summary>
    /// Collects T from the children of t and then, recursively, from their children, depth first;
    /// components on t itself are left out.
    /// </summary>
    static T[] Below<T>(Transform t)
    {
        return Enumerable.Range(0, t.childCount).SelectMany(i => t.GetChild(i).GetComponents<T>().Concat(Below<T>(t.GetChild(i)))).ToArray();
    }

    /// <summary>The crowd's bounce phase folded into 0 to π/2, whatever its height: layer B runs 1.6 ahead, so the layers rise by |sin| and about |cos| of it.</summary>
    float CrowdPhase() { return Mathf.Atan2(Scene.crowd.layerA.anchoredPosition.y - 330f, Scene.crowd.layerB.anchoredPosition.y - 250f); }

    /// <summary>
    /// Buttons are named after the method they call, such as "GameFlow.OnNewGame".
    /// </summary>
    Button ButtonNamed(string name) { return Scene.buttons.First(b => b.name == name); }

    [Fact]
    public void Sound_MusicPerScreen_Ambience_Cheer_StingerDucks_EffectsThroughPool()
    {
        Start();
        Assert.Equal("menuMusic", Music.clip.name);
        // Ambience on the title screen runs at 0.55 of its arena level, about 0.16 against 0.32 ×
        // 0.9 ≈ 0.29, compared to two decimals.
        Assert.Equal(0.55f * 0.32f * 0.9f, Ambience.volume, 2);
        Run("click GameFlow.OnNewGame", "type Maximus", "click CharacterCreator.Confirm", "wait 0.8");
        // Checked 0.8 s after Confirm, while the cheer on entering the arena still plays.
        Assert.Contains(Sources, s => s.clip == Scene.audio.crowdCheerSmall && s.isPlaying);
        Run("wait 5");
        Assert.Equal("battleMusic", Music.clip.name);
        Assert.Equal(0.32f * 0.9f, Ambience.volume, 2);

        int playing = PoolPlaying;
        // Hovering a button plays one sound through the pool.
        Run("hover CombatManager.OnCharge");
        Assert.Equal(playing + 1, PoolPlaying);

        float lowest = 1f;
        // Tracks the lowest music volume over every frame that EndFight's turns play.
        everyFrame = () => lowest = Mathf.Min(lowest, Music.volume);
        EndFight(false);
        // The bound is half of 0.8 × 0.55, that is 0.22.
        Assert.True(lowest < 0.8f * 0.55f * 0.5f, "the defeat stinger did not duck the music");
        Run("wait 1.5");
        Assert.Equal("shopMusic", Music.clip.name);
        Run("click ShopManager.OnStartFight", "wait 3");
        Assert.Equal("battleMusic", Music.clip.name);
        // The next fight, started while the shop music still fades in, keeps its own music.
        EndFight(false);
        Run("click ShopManager.OnStartFight", "wait 3");
        Assert.Equal("battleMusic", Music.clip.name);
    }

    [Fact]
    public void Hit_PopupsParticlesShakeHitStopBars_EndSlowsAndCelebrates()
    {
        Start();
        Run("wait 120");
        NewCareer();
        // Each flag is set on any frame its effect shows and never cleared, so brief effects are
        // still caught.
        bool number = false, blood = false, sparks = false, shake = false, punch = false, hitStop = false, ghost = false, barShake = false, crowd = false;
        everyFrame = () =>
        {
            number |= Popups.Any(IsNumber);
            blood |= Particles.Any(i => i.gameObject.activeSelf && IsBlood(i.color));
            sparks |= Particles.Any(i => i.gameObject.activeSelf && IsSpark(i.color));
            shake |= Scene.juice.world.anchoredPosition.sqrMagnitude > 0f;
            punch |= Scene.juice.world.localScale.x > 1.001f;
            hitStop |= Time.timeScale < 0.1f;
            ghost |= Combat.enemyHealth.ghost.fillAmount > Combat.enemyHealth.fill.fillAmount;
            // 600 is the bar's resting x; any other value means it is shaking.
            barShake |= Combat.enemyHealth.shakeTarget.anchoredPosition.x != 600f;
            // 330 is crowd layer A's resting height, the same offset CrowdPhase uses; half a unit
            // above it counts as a bounce.
            crowd |= Scene.crowd.layerA.anchoredPosition.y > 330.5f;
        };
        // Attacks for up to ten turns until one hit lands, refilling the player's health each turn
        // so the enemy cannot end the fight first.
        for (int i = 0; i < 10 && Combat.enemy.health == Combat.enemy.maxHealth; i++)
        {
            Combat.player.health = Combat.player.maxHealth;
            Turn("click CombatManager.OnQuickAttack");
        }
        Assert.True(number && blood && sparks && shake && punch && hitStop && ghost && barShake && crowd,
            $"number {number} blood {blood} sparks {sparks} shake {shake} punch {punch} hitStop {hitStop} ghost {ghost} bar {barShake} crowd {crowd}");

        bool slow = false, banner = false, celebrate = false, petals = false, coins = false, motes = false;
        // crowdPhase starts from the current frame, so the first compared step is a real
        // frame-to-frame change.
        float crowdPhase = CrowdPhase(), crowdJump = 0f;
        everyFrame = () =>
        {
            float phase = CrowdPhase();
            crowdJump = Mathf.Max(crowdJump, Mathf.Abs(phase - crowdPhase));
            crowdPhase = phase;
            petals |= Particles.Any(i => i.gameObject.activeSelf && i.sprite == Scene.particles.petal);
            coins |= Particles.Any(i => i.gameObject.activeSelf && i.sprite == Scene.particles.coin);
            motes |= Particles.Any(i => i.gameObject.activeSelf && i.sprite == Scene.particles.dot && i.color.g > 0.9f);
            // Victory slows time to exactly a quarter.
            slow |= Time.timeScale == 0.25f;
            banner |= Scene.banner.title.text == "ZAFER!" && Scene.banner.group.alpha > 0.5f;
            celebrate |= Popups.Any(t => t.text == "ZAFER!");
        };
        EndFight(true);
        Assert.True(slow && banner && celebrate && petals && coins && motes,
            $"slow {slow} banner {banner} celebrate {celebrate} petals {petals} coins {coins} motes {motes}");
        // The beaten enemy's rig ends rotated past 80 degrees either way.
        Assert.True(Mathf.Abs(Combat.enemy.visual.rig.localEulerAngles.z) > 80f);
        // The cheering crowd bounces smoothly: its phase moves at most 14 × 1/60 a frame, and frames are two apart at most here.
        Assert.True(crowdJump < 0.6f, "the crowd jittered by " + crowdJump);
    }

    [Fact]
    public void Settings_TurnOffDamageNumbersBloodAndShake()
    {
        Start();
        // Each toggle is flipped once from its default.
        Run("click GameFlow.OnSettings", "wait 0.5", "click SettingsPanel.ToggleNumbers", "click SettingsPanel.ToggleBlood",
            "click SettingsPanel.ToggleShake", "click SettingsPanel.Close", "wait 0.5");
        NewCareer();
        bool number = false, blood = false, moved = false;
        everyFrame = () =>
        {
            number |= Popups.Any(IsNumber);
            blood |= Particles.Any(i => i.gameObject.activeSelf && IsBlood(i.color));
            moved |= Scene.juice.world.anchoredPosition.sqrMagnitude > 0f || Scene.juice.world.localScale.x != 1f;
        };
        for (int i = 0; i < 10 && Combat.enemy.health == Combat.enemy.maxHealth; i++)
        {
            Combat.player.health = Combat.player.maxHealth;
            Turn("click CombatManager.OnQuickAttack");
        }
        // Proves hits landed, so the false flags below mean the effects were off rather than never
        // triggered.
        Assert.True(Combat.enemy.health < Combat.enemy.maxHealth);
        Assert.False(number);
        Assert.False(blood);
        // moved covers both the shake offset and the punch scale.
        Assert.False(moved);
    }

    [Fact]
    public void Buttons_GrowOnlyWhenInteractable_PressShrinks_ClickSounds()
    {
        Start();
        Transform newGame = ButtonNamed("GameFlow.OnNewGame").transform, cont = ButtonNamed("GameFlow.OnContinue").transform;
        Run("hover GameFlow.OnNewGame", "wait 0.5");
        // A hover eases the scale up; the half-second wait lets it pass 1.05.
        Assert.True(newGame.localScale.x > 1.05f);
        Run("hover GameFlow.OnContinue", "wait 0.5");
        // With no save Continue is disabled, so it stays at 1, and New Game eases back once the
        // pointer leaves it.
        Assert.Equal(1f, cont.localScale.x, 2);
        Assert.Equal(1f, newGame.localScale.x, 2);

        // The press handlers are called directly with null event data.
        newGame.GetComponent<ButtonFX>().OnPointerDown(null);
        Run("wait 0.5");
        Assert.True(newGame.localScale.x < 0.95f);
        newGame.GetComponent<ButtonFX>().OnPointerUp(null);

        Run("wait 3");
        // Three seconds let earlier sounds finish, so the count starts from zero.
        Assert.Equal(0, PoolPlaying);
        Run("click GameFlow.OnHowTo");
        Assert.Equal(2, PoolPlaying);
    }

    [Fact]
    public void Tooltips_ShowOnHover_HideOnExitPauseAndTurnStart()
    {
        Start();
        NewCareer();
        Run("hover CombatManager.OnQuickAttack", "wait 0.1");
        Assert.Contains("tooltipText: Hızlı Saldırı | 5-10 hasar, %12 kritik", Show());
        // The tooltip box sits more than 30 units above the hovered button.
        Assert.True(Scene.tooltip.box.position.y > ButtonNamed("CombatManager.OnQuickAttack").transform.position.y + 30f);
        Run("hover CombatManager.SelectSpear", "wait 0.1");
        Assert.Contains("tooltipText: Mızrak  5-9 hasar | Savunmayı deler, yüksek kritik. | Dükkanda: 40 altın", Show());
        // The Pause button has no tooltip, and moving onto it hides the last one.
        Run("hover GameFlow.Pause", "wait 0.1");
        Assert.DoesNotContain("tooltipText", Show());

        Run("hover CombatManager.OnCharge");
        // Starting a turn hides the tooltip even while the pointer stays on Charge.
        Turn("key 3");
        Assert.DoesNotContain("tooltipText", Show());
        Run("hover CombatManager.OnDefend", "wait 0.1");
        Assert.Contains("tooltipText: Savun", Show());
        // Pausing with Escape hides it as well.
        Run("key escape", "wait 0.1");
        Assert.DoesNotContain("tooltipText", Show());
    }
}
