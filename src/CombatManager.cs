/*
 * Runs a turn-based arena duel between the player's fighter and a generated opponent, and keeps
 * the HUD in step with it. StartFight builds both fighters from PlayerProgress and the fight
 * level, then IntroRoutine unlocks input. Each button or key goes through TryPlayerMove into
 * TurnRoutine, which plays the player's move and then an AI-chosen enemy move, checking bleed and
 * stun before each one. Damage is resolved in animation callbacks by ResolveHit, which also feeds
 * the shared hype meter that unlocks the special move and raises the end-of-fight payout. The
 * busy, combatOver and inFight flags gate all input, and CheckEnd hands control to
 * EndFightRoutine, which pays coins, saves progress and reports back to GameFlow.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// ============================================================
//  MAÇ YÖNETİCİSİ
//  Sırayla tur sistemi: oyuncu bir hareket seçer, sonra rakip.
//  Seyirci Coşkusu sistemi: coşku dolunca özel hamle açılır,
//  maç sonu ödülü de coşkuyla artar.
//  Kanama, sersemleme, öfke; hepsi HUD'da durum metniyle.
// ============================================================
public class CombatManager : MonoBehaviour
{
    /// <summary>
    /// A regular opponent gets a random title from EnemyTitles followed by a random name from this
    /// list; a boss gets only the bare name.
    /// </summary>
    static readonly string[] EnemyNames = { "Brutus", "Maximus", "Crassus", "Gaius", "Lucius", "Draco", "Titus", "Marcus", "Varro", "Kaeso", "Spurius", "Flamma" };
    static readonly string[] EnemyTitles = { "Kasap", "Korkusuz", "Demir Yumruk", "Kanlı", "Dev", "Sessiz", "Boğa", "Kurt", "Çılgın", "Yenilmez", "Taş Kafa", "Kara" };
    static readonly string[] BossNames = { "Arenanın Şampiyonu", "İmparatorun Kılıcı", "Kum Fırtınası", "Ölümsüz", "Kanlı Taç" };
    /// <summary>
    /// Picks one boss epithet for every five levels. Level 5 gives index 0 and level 10 gives index
    /// 1, levels below 5 clamp to 0, and the modulo wraps the list, so level 30 is back at index 0.
    /// </summary>
    string BossTitle { get { return BossNames[Mathf.Max(0, fightLevel / 5 - 1) % BossNames.Length]; } }

    [Header("Dovuscular")]
    public Fighter player;
    public Fighter enemy;
    public GameFlow flow;

    [Header("HUD")]
    public CanvasGroup hud;
    public BarView playerHealth, playerEnergy;
    public BarView enemyHealth, enemyEnergy;
    public BarView hypeBar;
    public Text playerNameText;
    public Text playerRankText;
    public Text enemyNameText, enemyTitleText;
    public Text levelText, coinText;
    public Text logText, turnText;
    public Text playerStatusText, enemyStatusText;
    public Banner banner;
    public RectTransform effectsLayer;
    public RectTransform coinIcon;

    [Header("Butonlar")]
    public Button[] actionButtons;
    public Text[] actionLabels;
    public TooltipTrigger[] actionTips;
    public Button specialButton;
    public Image specialGlow;
    public Button[] weaponButtons;
    public Image[] weaponButtonIcons;
    public TooltipTrigger[] weaponTips;

    [Header("Gorseller")]
    public Sprite[] weaponSprites;

    /// <summary>
    /// The enum order is an index contract: KeyMove casts 0–5 straight to it, and actionLabels and
    /// actionTips use 0–4 for the first five moves.
    /// </summary>
    public enum Move { QuickAttack, PowerAttack, Charge, Defend, Taunt, Special }

    /// <summary>
    /// A power attack costs 1.8 times the weapon's energy cost and stretches its damage range by
    /// 1.5 at the low end and 1.8 at the high end, so a 4–8 weapon becomes 6–14.
    /// </summary>
    const float PowerEnergyMult = 1.8f;
    const float PowerMinMult = 1.5f, PowerMaxMult = 1.8f;
    const int ChargeAmount = 18;
    const int TauntEnergy = 6;
    /// <summary>
    /// Serves two roles: it is the miss chance on every normal attack, and it is the extra amount a
    /// boss adds to the fifth Setup argument.
    /// </summary>
    const float MissChance = 0.08f;
    const float BossSize = 1.14f;

    /// <summary>
    /// Set when a fight ends or is abandoned, and also for the menu showcase. Together with busy it
    /// blocks both moves and weapon changes.
    /// </summary>
    bool combatOver;
    /// <summary>
    /// Stays true while an intro, a turn or the ending plays, so any input made during those
    /// animations is dropped.
    /// </summary>
    bool busy;
    bool inFight;

    /// <summary>
    /// Crowd hype, kept in 0–100 by AddHype. Reaching 100 unlocks the special move, and the value
    /// at the end scales the coin bonus.
    /// </summary>
    int hype;
    /// <summary>
    /// Makes the "hype ready" log and sounds fire only once per fill. It is cleared when the
    /// special spends the hype.
    /// </summary>
    bool hypeAnnounced;

    int fightLevel;
    bool fightIsBoss;
    /// <summary>
    /// The coin count currently on screen. Update moves it toward PlayerProgress.coins, so rewards
    /// tick up instead of jumping.
    /// </summary>
    int coinDisplay;

    public bool InFight { get { return inFight; } }
    /// <summary>
    /// Stays true after a fight has ended, so callers treat the end sequence and the menu as
    /// non-interactive.
    /// </summary>
    public bool Busy { get { return busy || combatOver; } }

    // ----------------------------------------------------------------
    // Ana menü vitrini
    // ----------------------------------------------------------------
    public void ShowShowcase()
    {
        // Stages a fixed 50/50 preview duel for the main menu: the player in their own look and
        // equipped weapon, facing a boss-sized opponent with a mace. Leaving combatOver true stops
        // every move and weapon button from acting on this pose.
        StopAllCoroutines();
        inFight = false;
        combatOver = true;
        busy = false;
        ClearEffects();
        TimeFx.inCombat = false;
        if (Juice.I) Juice.I.ResetTime();
        if (banner) banner.Hide();

        WeaponDef pw = WeaponDatabase.Get(PlayerProgress.equippedWeaponId);
        player.Setup(PlayerProgress.playerName, 50, 50, 1f, 0f, pw);
        player.visual.ResetPose();
        player.visual.SetSize(1f);
        player.visual.ApplyLook(PlayerProgress.look);
        player.visual.SetWeapon(pw, WeaponSprite(pw));

        WeaponDef ew = WeaponDatabase.Get("mace");
        enemy.Setup("Şampiyon", 50, 50, 1f, 0f, ew);
        enemy.visual.ResetPose();
        enemy.visual.SetSize(BossSize);
        enemy.visual.ApplyLook(LookPalette.RandomEnemy(true));
        enemy.visual.SetWeapon(ew, WeaponSprite(ew));
    }

    public void PreviewLook(GladiatorLook look)
    {
        // Only restyles the player's visual; fighter stats and the saved look are untouched.
        player.visual.ApplyLook(look);
    }

    // ----------------------------------------------------------------
    // Savaşı başlat
    // ----------------------------------------------------------------
    public void StartFight()
    {
        // Coroutines are stopped first, so an intro or ending left over from an earlier fight
        // cannot change the flags after this reset.
        StopAllCoroutines();
        ClearEffects();
        if (Juice.I) Juice.I.ResetTime();
        combatOver = false;
        // busy stays true until IntroRoutine finishes its banners and enables input.
        busy = true;
        inFight = true;
        TimeFx.inCombat = true;
        TimeFx.Refresh();

        hype = 0;
        hypeAnnounced = false;

        WeaponDef pw = WeaponDatabase.Get(PlayerProgress.equippedWeaponId);
        player.Setup(PlayerProgress.playerName,
            PlayerProgress.MaxHealth, PlayerProgress.MaxEnergy,
            PlayerProgress.DamageMultiplier, PlayerProgress.Armor, pw);

        fightLevel = PlayerProgress.EnemyLevel;
        fightIsBoss = PlayerProgress.IsBossLevel(fightLevel);
        WeaponDef ew = PickEnemyWeapon(fightLevel, fightIsBoss);
        string name = fightIsBoss
            ? EnemyNames[Random.Range(0, EnemyNames.Length)]
            : EnemyTitles[Random.Range(0, EnemyTitles.Length)] + " " + EnemyNames[Random.Range(0, EnemyNames.Length)];
        float bossF = fightIsBoss ? 1f : 0f;
        // Enemy stats grow linearly with level, and bosses get extra health, extra damage and a
        // larger fifth Setup value. For a level 5 boss: health (40+40)×1.35 = 108, energy 50+20 =
        // 70, damage multiplier 1.12×1.05 = 1.176, fifth value min(0.35, 0.12+0.08) = 0.2. A level
        // 1 regular enemy gets 40, 50, 0.8 and 0.
        enemy.Setup(name,
            Mathf.RoundToInt((40 + 10 * (fightLevel - 1)) * (1f + 0.35f * bossF)),
            50 + 5 * (fightLevel - 1),
            (0.8f + 0.08f * (fightLevel - 1)) * (1f + 0.05f * bossF),
            Mathf.Min(0.35f, 0.03f * (fightLevel - 1) + MissChance * bossF), ew);

        player.visual.ResetPose();
        player.visual.SetSize(1f);
        player.visual.ApplyLook(PlayerProgress.look);
        player.visual.SetWeapon(pw, WeaponSprite(pw));
        enemy.visual.ResetPose();
        enemy.visual.SetSize(fightIsBoss ? BossSize : 1f);
        enemy.visual.ApplyLook(LookPalette.RandomEnemy(fightIsBoss));
        enemy.visual.SetWeapon(ew, WeaponSprite(ew));

        // Coins are snapshotted here because RefreshHud skips the coin text while inFight is true,
        // and this leaves Update nothing to count up at fight start.
        coinDisplay = PlayerProgress.coins;
        RefreshHud(true);
        SetButtonsInteractable(false);
        SetTurnText("");
        StartCoroutine(IntroRoutine());
    }

    static WeaponDef PickEnemyWeapon(int level, bool boss)
    {
        // Random.Range with integer bounds excludes the upper bound. Bosses therefore draw from
        // every weapon except index 0, while regular enemies are limited to the first `level`
        // weapons: level 1 always gets index 0, and level 3 gets one of indices 0–2.
        if (boss) return WeaponDatabase.All[Random.Range(1, WeaponDatabase.All.Count)];
        int max = Mathf.Clamp(level, 1, WeaponDatabase.All.Count);
        return WeaponDatabase.All[Random.Range(0, max)];
    }

    IEnumerator IntroRoutine()
    {
        AudioManager au = AudioManager.I;
        if (au)
        {
            au.PlayMusic(fightIsBoss ? au.bossMusic : au.battleMusic, 1.2f);
            au.SetAmbience(1f);
        }
        if (fightIsBoss)
        {
            if (au) au.Stinger(au.bossIntro, 0.9f);
            Log("Şampiyon arenaya çıkıyor: " + enemy.fighterName + "!");
            yield return banner.Show("ŞAMPİYON MAÇI", enemy.fighterName + " — " + BossTitle,
                1.8f, new Color(1f, 0.82f, 0.3f));
        }
        else
        {
            if (au) au.Cheer(false, 2.5f);
            Log("Seviye " + fightLevel + ": " + enemy.fighterName + " (" + enemy.weapon.displayName + ") arenaya çıktı!");
            yield return banner.Show("SEVİYE " + fightLevel, enemy.fighterName, 1f, Color.white);
        }
        if (au) au.Play(au.gong, 0.8f, 0.02f, 0.8f);
        if (Juice.I) Juice.I.Shake(6f, 0.25f);
        yield return banner.Show("DÖVÜŞ!", null, 0.35f, new Color(1f, 0.85f, 0.3f));
        busy = false;
        SetButtonsInteractable(true);
        SetTurnText("SIRA SENDE");
    }

    WeaponDef WeaponOf(int i) { return WeaponDatabase.All[i]; }
    /// <summary>
    /// weaponSprites must be in the same order as WeaponDatabase, because each sprite is looked up
    /// by its weapon's database index.
    /// </summary>
    Sprite WeaponSprite(WeaponDef w) { return weaponSprites[WeaponDatabase.IndexOf(w.id)]; }

    void ClearEffects()
    {
        if (UIParticles.I) UIParticles.I.Clear();
        if (!effectsLayer) return;
        for (int i = effectsLayer.childCount - 1; i >= 0; i--)
        {
            Transform c = effectsLayer.GetChild(i);
            if (c.GetComponent<UIParticles>() == null) Destroy(c.gameObject);
        }
    }

    // ----------------------------------------------------------------
    // Oyuncu hareketi
    // ----------------------------------------------------------------
    public void AbandonFight()
    {
        // Stops the running turn and restores normal time without paying rewards or saving.
        // Fighter visuals and effects are left as they are.
        StopAllCoroutines();
        inFight = false;
        combatOver = true;
        busy = false;
        if (Juice.I) Juice.I.ResetTime();
        TimeFx.inCombat = false;
        TimeFx.Refresh();
    }

    public void OnQuickAttack() { TryPlayerMove(Move.QuickAttack); }
    public void OnPowerAttack() { TryPlayerMove(Move.PowerAttack); }
    public void OnCharge() { TryPlayerMove(Move.Charge); }
    public void OnDefend() { TryPlayerMove(Move.Defend); }
    public void OnTaunt() { TryPlayerMove(Move.Taunt); }
    public void OnSpecial() { TryPlayerMove(Move.Special); }

    public void KeyMove(int index)
    {
        // Keys follow the Move order, so 5 is Special; any index outside 0–5 is ignored.
        if (index >= 0 && index <= 5) TryPlayerMove((Move)index);
    }

    void TryPlayerMove(Move m)
    {
        // Checks run in this order: the wrong state is ignored silently, then the special's 100
        // hype requirement, then energy. Only the two attacks cost energy here; the special is
        // paid for with hype.
        if (busy || combatOver || !inFight) return;
        if (m == Move.Special && hype < 100) { Log("Özel hamle için seyirciyi coştur! (Coşku: %" + hype + ")"); return; }
        if (!CanAfford(player, m))
        {
            Log("Yeterli enerjin yok! Şarj ol.");
            player.visual.Popup("ENERJİ YOK", new Color(0.6f, 0.75f, 1f), 24, false);
            return;
        }
        StartCoroutine(TurnRoutine(m));
    }

    IEnumerator TurnRoutine(Move playerMove)
    {
        busy = true;
        SetButtonsInteractable(false);
        SetTurnText("");
        if (Tooltip.I) Tooltip.I.Hide();

        yield return TickBleed(player);
        if (CheckEnd()) yield break;

        if (player.isStunned)
        {
            player.isStunned = false;
            player.visual.SetStunned(false);
            Log("Sersemlemiştin, turunu kaybettin!");
            yield return new WaitForSeconds(0.7f);
        }
        else
        {
            yield return PerformMove(player, enemy, playerMove);
        }
        if (CheckEnd()) yield break;

        SetTurnText("RAKİP HAMLE YAPIYOR...");
        yield return new WaitForSeconds(0.45f);

        yield return TickBleed(enemy);
        if (CheckEnd()) yield break;

        if (enemy.isStunned)
        {
            enemy.isStunned = false;
            enemy.visual.SetStunned(false);
            Log(enemy.fighterName + " sersemlemişti, turunu kaybetti!");
            yield return new WaitForSeconds(0.7f);
        }
        else
        {
            yield return PerformMove(enemy, player, ChooseEnemyMove());
        }
        if (CheckEnd()) yield break;

        busy = false;
        SetButtonsInteractable(true);
        SetTurnText("SIRA SENDE");
    }

    IEnumerator TickBleed(Fighter f)
    {
        // Skips fighters with no bleed turns left; otherwise applies one tick through TakeBleed
        // and refreshes bars and status before a short pause.
        if (f.bleedTurns <= 0) yield break;
        int dmg = f.TakeBleed();
        f.visual.PlayBleed(dmg);
        Log(f.fighterName + " kan kaybediyor: -" + dmg);
        RefreshBars();
        RefreshStatus();
        yield return new WaitForSeconds(0.45f);
    }

    IEnumerator PerformMove(Fighter a, Fighter d, Move m)
    {
        // A fighter's defence is dropped at the start of its own next move, so Defend protects
        // through exactly one opponent turn.
        a.isDefending = false;
        a.visual.SetDefending(false);
        WeaponDef w = a.weapon;
        bool isPlayer = a == player;

        switch (m)
        {
            case Move.QuickAttack:
            case Move.PowerAttack:
            {
                bool power = m == Move.PowerAttack;
                // Energy is paid before the animation starts. The damage range is fixed now, but
                // ResolveHit runs from the animation callback, so damage lands at the impact
                // frame.
                a.energy -= EnergyCost(w, power);
                int min = power ? Mathf.RoundToInt(w.minDamage * PowerMinMult) : w.minDamage;
                int max = power ? Mathf.RoundToInt(w.maxDamage * PowerMaxMult) : w.maxDamage;
                Log(a.fighterName + " " + w.displayName.ToLower() + " ile " + (power ? "güçlü bir darbe indiriyor!" : "saldırıyor!"));
                RefreshBars();
                yield return a.visual.AttackRoutine(d.visual, w.ranged, power, () => ResolveHit(a, d, min, max, w.critChance, MissChance, power, false));
                break;
            }
            case Move.Special:
            {
                // Hype is spent before the hit, and ResolveHit gives no hype for specials, so the
                // meter restarts from 0. The special rolls 1.6–2.4 times the weapon's maximum
                // damage (maxDamage 10 gives 16–24), has a 40% crit chance, never misses, and is
                // passed to TakeDamage like a piercing hit.
                hype = 0;
                hypeAnnounced = false;
                PlayerProgress.specialMoves++;
                RefreshHype();
                Log("GLADYATÖR ÖFKESİ! " + a.fighterName + " seyircinin coşkusuyla saldırıyor!");
                if (AudioManager.I) AudioManager.I.Chant(4f);
                int min = Mathf.RoundToInt(w.maxDamage * 1.6f);
                int max = Mathf.RoundToInt(w.maxDamage * 2.4f);
                yield return a.visual.SpecialRoutine(d.visual, w.ranged, () => ResolveHit(a, d, min, max, 0.4f, 0f, true, true));
                break;
            }
            case Move.Charge:
            {
                // Energy gains are capped at maxEnergy: Charge adds 18 and Taunt adds 6.
                a.energy = Mathf.Min(a.maxEnergy, a.energy + ChargeAmount);
                Log(a.fighterName + " nefeslenip enerji topladı.");
                RefreshBars();
                yield return a.visual.ChargeRoutine(ChargeAmount);
                break;
            }
            case Move.Defend:
            {
                a.isDefending = true;
                a.visual.SetDefending(true);
                Log(a.fighterName + " savunmaya geçti.");
                yield return new WaitForSeconds(0.45f);
                break;
            }
            case Move.Taunt:
            {
                a.energy = Mathf.Min(a.maxEnergy, a.energy + TauntEnergy);
                if (AudioManager.I) AudioManager.I.Cheer(isPlayer, 3f);
                // Taunt works differently for each side. The player's taunt adds 25 hype but
                // enrages the opponent; the enemy's taunt enrages itself and removes 10 hype. Rage
                // adds 25% to that fighter's next landed hit.
                if (isPlayer)
                {
                    AddHype(25);
                    d.enraged = true;
                    Log("Seyirci çılgına döndü! Ama " + d.fighterName + " öfkelendi...");
                }
                else
                {
                    a.enraged = true;
                    AddHype(-10);
                    Log(a.fighterName + " seyirciyi kışkırtıyor! Öfkesi kabardı.");
                }
                RefreshBars();
                yield return a.visual.TauntRoutine();
                break;
            }
        }
        RefreshBars();
        RefreshStatus();
    }

    void ResolveHit(Fighter a, Fighter d, int min, int max, float critChance, float missChance, bool heavy, bool special)
    {
        WeaponDef w = a.weapon;
        bool isPlayer = a == player;
        AudioManager au = AudioManager.I;
        UIParticles fx = UIParticles.I;
        Juice juice = Juice.I;
        int facing = a.visual.facing;

        if (Random.value < missChance)
        {
            d.visual.PlayMiss();
            Log(a.fighterName + " ıskaladı!");
            if (au) au.Play(au.whoosh, 0.5f, 0.08f, 1.3f);
            if (isPlayer) AddHype(-6);
            return;
        }

        int dmg = Random.Range(min, max + 1);
        bool crit = Random.value < critChance;
        if (crit) dmg *= 2;
        float mult = a.damageMultiplier;
        if (a.enraged) { mult *= 1.25f; a.enraged = false; }
        dmg = Mathf.RoundToInt(dmg * mult);
        // Defence is read before TakeDamage is called, so sounds, particles and the log show the
        // state the hit met. Piercing weapons and the special count as unblocked in every check
        // below.
        bool wasDef = d.isDefending;
        int dealt = d.TakeDamage(dmg, w.pierce || special);
        d.visual.PlayHit(dealt, crit, wasDef && !(w.pierce || special));

        Vector3 p = d.visual.ChestWorld();
        bool heavyWeapon = w.id == "axe" || w.id == "mace";
        if (au)
        {
            if (wasDef && !w.pierce && !special) au.Play(au.block, 0.9f, 0.08f, 1f);
            else au.Play(au.hitFlesh, 0.9f, 0.08f, 1f);
            if (heavyWeapon || special) au.Play(au.hitHeavy, 0.7f, 0.08f, 1f);
            if (crit) au.Play(au.hitMetal, 0.8f, 0.08f, 1f);
            if (w.ranged) au.Play(au.slice, 0.4f, 0.08f, 1f);
        }
        if (fx)
        {
            if (wasDef && !w.pierce && !special) fx.Sparks(p, facing, 16);
            else
            {
                fx.Blood(p, facing, crit || special ? 18 : 10);
                fx.Sparks(p, facing, crit ? 12 : 5);
            }
        }
        if (juice)
        {
            bool big = crit || special;
            // Feedback comes in tiers, from special down through crit and heavy to a quick hit:
            // hit-stop of 0.16, 0.11, 0.07 or 0.05 seconds, with shake and punch scaled in the
            // same order.
            juice.HitStop(special ? 0.16f : big ? 0.11f : heavy ? 0.07f : 0.05f);
            juice.Shake(special ? 26f : big ? 16f : heavy ? 10f : 6f, special ? 0.45f : 0.28f);
            juice.Punch(special ? 0.06f : big ? 0.035f : 0.012f);
            if (big) juice.Flash(new Color(1f, 1f, 1f, special ? 0.45f : 0.3f), 0.18f);
        }

        Log(a.fighterName + " " + dealt + " hasar verdi!" + (crit ? " KRİTİK VURUŞ!" : "") + (wasDef && !w.pierce && !special ? " (blokladı)" : ""));

        // Player hits add 8 hype for a quick attack or 12 for a power attack, plus 15 on a crit,
        // so a power crit adds 27; specials add nothing. Each enemy hit removes 3.
        if (isPlayer)
        {
            PlayerProgress.totalDamage += dealt;
            if (crit) PlayerProgress.criticalHits++;
            if (!special) AddHype((heavy ? 12 : 8) + (crit ? 15 : 0));
            if (crit && au) au.Cheer(false, 2f);
        }
        else AddHype(-3);

        // Status effects are rolled only if the defender survives, and the special doubles both
        // chances. A new bleed resets to 3 turns of max(2, round(maxDamage × 0.3 × multiplier))
        // damage each; maxDamage 10 at multiplier 1 gives 3 per tick.
        if (d.IsAlive())
        {
            float bleed = special ? w.bleedChance * 2f : w.bleedChance;
            float stun = special ? w.stunChance * 2f : w.stunChance;
            if (Random.value < bleed)
            {
                d.bleedTurns = 3;
                d.bleedDamage = Mathf.Max(2, Mathf.RoundToInt(w.maxDamage * 0.3f * a.damageMultiplier));
                d.visual.Popup("KANIYOR!", new Color(0.9f, 0.2f, 0.2f), 26, false);
            }
            if (Random.value < stun)
            {
                d.isStunned = true;
                d.visual.SetStunned(true);
            }
        }

        if (special && au) au.Cheer(true, 4f);
        RefreshBars();
        RefreshStatus();
    }

    // ----------------------------------------------------------------
    // Rakip yapay zekası
    // ----------------------------------------------------------------
    Move ChooseEnemyMove()
    {
        // The AI picks moves at random with weights, and grows more aggressive with level: scaling
        // is 0 at level 1 and reaches 1 at level 11 and above.
        WeaponDef w = enemy.weapon;
        // Without energy for a quick attack, the enemy recovers: a taunt 15% of the time,
        // otherwise a charge.
        if (enemy.energy < EnergyCost(w, false))
            return Random.value < 0.15f ? Move.Taunt : Move.Charge;

        float scaling = Mathf.Clamp01((fightLevel - 1) / 10f);
        bool lowHp = enemy.health < enemy.maxHealth * 0.3f;
        bool canPower = enemy.energy >= EnergyCost(w, true);
        int powerMax = Mathf.RoundToInt(w.maxDamage * PowerMaxMult * enemy.damageMultiplier);

        // Tries to finish the player when a power attack's top damage could kill. At level 6
        // (scaling 0.5) this happens 65% of the time.
        if (canPower && player.health <= powerMax && Random.value < 0.4f + 0.5f * scaling)
            return Move.PowerAttack;

        // Against a defending player, the enemy usually skips attacking and builds energy instead.
        if (player.isDefending && Random.value < 0.3f + 0.4f * scaling)
            return Random.value < 0.25f ? Move.Taunt : Move.Charge;

        // Remaining choices come from one roll r. A low-health enemy defends if r is below 0.25.
        // Otherwise: a quick attack below 0.45, a power attack in the next powerChance band
        // (0.45–0.63 at level 1) if affordable, a charge below 0.86, a taunt below 0.93, and a
        // defend above that. A power roll the enemy cannot afford falls into the charge band.
        float powerChance = 0.18f + 0.14f * scaling;
        float r = Random.value;
        if (lowHp && r < 0.25f) return Move.Defend;
        if (r < 0.45f) return Move.QuickAttack;
        if (r < 0.45f + powerChance && canPower) return Move.PowerAttack;
        if (r < 0.86f) return Move.Charge;
        if (r < 0.93f) return Move.Taunt;
        return Move.Defend;
    }

    static int EnergyCost(WeaponDef w, bool power)
    {
        // The power cost is rounded: energyCost 10 gives 18, and energyCost 7 gives 13.
        return power ? Mathf.RoundToInt(w.energyCost * PowerEnergyMult) : w.energyCost;
    }

    static bool CanAfford(Fighter f, Move m)
    {
        // Charge, Defend, Taunt and Special always pass this check; Special is gated by hype in
        // TryPlayerMove instead.
        if (m == Move.QuickAttack) return f.energy >= EnergyCost(f.weapon, false);
        if (m == Move.PowerAttack) return f.energy >= EnergyCost(f.weapon, true);
        return true;
    }

    // ----------------------------------------------------------------
    // Coşku
    // ----------------------------------------------------------------
    void AddHype(int amount)
    {
        hype = Mathf.Clamp(hype + amount, 0, 100);
        RefreshHype();
        // Announces only once per fill, even if later hype gains keep it at 100.
        if (hype >= 100 && !hypeAnnounced)
        {
            hypeAnnounced = true;
            Log("SEYİRCİ COŞTU! ÖZEL HAMLE hazır! (6 / Boşluk)");
            if (AudioManager.I) { AudioManager.I.Play(AudioManager.I.hypeReady, 0.8f); AudioManager.I.Chant(4f); }
        }
    }

    void RefreshHype()
    {
        if (hypeBar) hypeBar.Set(hype, 100, false);
        bool ready = hype >= 100;
        // The special button needs both full hype and an open player turn, so it is re-evaluated
        // whenever hype or the turn state changes.
        if (specialButton) specialButton.interactable = ready && !busy && !combatOver && inFight;
    }

    void Update()
    {
        if (specialGlow)
        {
            // While the special is ready, the glow pulses in alpha between 0.1 and 0.8. Using
            // unscaledTime keeps the pulse independent of Time.timeScale.
            float a = hype >= 100 && inFight && !combatOver
                ? 0.45f + 0.35f * Mathf.Sin(Time.unscaledTime * 6f) : 0f;
            specialGlow.color = new Color(1f, 0.75f, 0.2f, a);
        }

        if (coinText && coinDisplay != PlayerProgress.coins)
        {
            // Moves about 1/12 of the remaining gap each frame, at least 1 and never past the
            // target: a gap of 50 moves by 4, a gap of 5 by 1.
            int diff = PlayerProgress.coins - coinDisplay;
            int step = Mathf.Max(1, Mathf.Abs(diff) / 12);
            coinDisplay += diff > 0 ? Mathf.Min(step, diff) : -Mathf.Min(step, -diff);
            coinText.text = coinDisplay.ToString();
        }
    }

    // ----------------------------------------------------------------
    // Maç sonu
    // ----------------------------------------------------------------
    bool CheckEnd()
    {
        // Enemy death is checked first, so if both fighters are down at once the fight counts as
        // won. Because this starts EndFightRoutine, any caller that gets true must stop its own
        // routine.
        if (!enemy.IsAlive()) { StartCoroutine(EndFightRoutine(true)); return true; }
        if (!player.IsAlive()) { StartCoroutine(EndFightRoutine(false)); return true; }
        return false;
    }

    IEnumerator EndFightRoutine(bool won)
    {
        // combatOver is set first so no move can start while the death animation, rewards and
        // banners play.
        combatOver = true;
        SetButtonsInteractable(false);
        SetTurnText("");

        AudioManager au = AudioManager.I;
        Fighter loser = won ? enemy : player;
        Fighter winner = won ? player : enemy;

        if (Juice.I) { Juice.I.SlowMo(0.25f, 0.7f); Juice.I.Punch(0.06f); }
        if (au) au.Cheer(true, 5f);
        yield return loser.visual.DeathRoutine();
        winner.visual.Celebrate();
        // A realtime wait, so this pause is not stretched if slow motion lowers the time scale.
        yield return new WaitForSecondsRealtime(0.4f);

        // The rank is captured before wins is incremented, so a rank-up can be detected
        // afterwards.
        int rankBefore = PlayerProgress.RankIndex(PlayerProgress.wins);
        string header;
        if (won)
        {
            // The reward is 20 plus 8 per level, times 2.5 for a boss, plus up to 50% more from
            // hype. For a level 5 boss at hype 60: 60 becomes 150, the bonus is round(150 × 0.5 ×
            // 0.6) = 45, for a total of 195.
            int reward = 20 + 8 * fightLevel;
            if (fightIsBoss) reward = Mathf.RoundToInt(reward * 2.5f);
            int hypeBonus = Mathf.RoundToInt(reward * 0.5f * hype / 100f);
            int total = reward + hypeBonus;
            PlayerProgress.coins += total;
            PlayerProgress.totalGold += total;
            PlayerProgress.wins++;
            PlayerProgress.streak++;
            PlayerProgress.bestStreak = Mathf.Max(PlayerProgress.bestStreak, PlayerProgress.streak);
            if (fightIsBoss) PlayerProgress.bossesDefeated++;
            header = "ZAFER! +" + total + " altın" + (hypeBonus > 0 ? "  (seyirci bonusu +" + hypeBonus + ")" : "");
            Log(enemy.fighterName + " yenildi! +" + total + " altın");
            if (au) au.Stinger(fightIsBoss ? au.bossVictory : au.victory, 0.9f);
            if (UIParticles.I)
            {
                UIParticles.I.Coins(enemy.visual.ChestWorld(), 18);
                UIParticles.I.Petals(45);
            }
            if (au) au.Play(au.coin, 0.8f, 0.08f, 1f);
            yield return banner.Show(fightIsBoss ? "ŞAMPİYON DEVRİLDİ!" : "ZAFER!", "+" + total + " altın", 1.4f, new Color(1f, 0.85f, 0.3f));
        }
        else
        {
            // A loss pays 6 plus 3 per level plus up to 10 from hype, and resets the streak. Level
            // 5 at hype 50 gives 6+15+5 = 26.
            int consolation = 6 + 3 * fightLevel + Mathf.RoundToInt(10f * hype / 100f);
            PlayerProgress.coins += consolation;
            PlayerProgress.totalGold += consolation;
            PlayerProgress.losses++;
            PlayerProgress.streak = 0;
            header = "YENİLDİN... Seyirci teselli için +" + consolation + " altın attı.";
            Log(enemy.fighterName + " seni yendi.");
            if (au) au.Stinger(au.defeat, 0.9f);
            if (UIParticles.I) UIParticles.I.Coins(player.visual.ChestWorld(), 6);
            yield return banner.Show("YENİLDİN", "Kum seni yuttu... ama ölmedin.  +" + consolation + " altın", 1.4f, new Color(0.9f, 0.3f, 0.25f));
        }

        // Progress is saved before the rank banner and the GameFlow callback run.
        PlayerProgress.Save();
        RefreshHud(false);

        if (PlayerProgress.RankIndex(PlayerProgress.wins) > rankBefore)
        {
            if (au) au.Stinger(au.rankUp, 0.9f);
            yield return banner.Show("YENİ RÜTBE", PlayerProgress.RankName, 1.4f, new Color(1f, 0.85f, 0.3f));
        }

        // inFight stays true through the rank-up banner; the flags clear only just before GameFlow
        // receives the result header.
        inFight = false;
        TimeFx.inCombat = false;
        TimeFx.Refresh();
        busy = false;
        if (flow) flow.OnFightEnded(header);
    }

    // ----------------------------------------------------------------
    // Silah kuşanma
    // ----------------------------------------------------------------
    public void SelectSword() { SelectWeapon("sword"); }
    public void SelectSpear() { SelectWeapon("spear"); }
    public void SelectAxe() { SelectWeapon("axe"); }
    public void SelectBow() { SelectWeapon("bow"); }
    public void SelectMace() { SelectWeapon("mace"); }

    public void SelectWeapon(string id)
    {
        // ShowShowcase, AbandonFight and EndFightRoutine all leave combatOver true, so after any
        // of them this works only on the player's turn in a running fight. Unowned weapons and the
        // already equipped weapon are ignored.
        if (busy || combatOver) return;
        if (!PlayerProgress.Owns(id)) return;
        if (player.weapon != null && player.weapon.id == id) return;
        PlayerProgress.equippedWeaponId = id;
        // Saves the choice right away and swaps the live fighter's weapon, so the next move in the
        // current fight uses it.
        PlayerProgress.Save();
        player.weapon = WeaponDatabase.Get(id);
        player.visual.SetWeapon(player.weapon, WeaponSprite(player.weapon));
        if (AudioManager.I) AudioManager.I.Play(AudioManager.I.equip, 0.7f, 0.08f, 1f);
        RefreshHud();
        Log(player.weapon.displayName + " kuşandın. " + player.weapon.perk);
    }

    // ----------------------------------------------------------------
    // Arayüz güncelleme
    // ----------------------------------------------------------------
    public void RefreshHud(bool instantBars = false)
    {
        // Redraws everything derived from the fighters and PlayerProgress. instantBars is passed
        // on to the bars so they skip their animation at fight start.
        RefreshBars(instantBars);
        RefreshHype();
        RefreshStatus();

        if (playerNameText) playerNameText.text = player.fighterName.ToUpper();
        if (playerRankText) playerRankText.text = PlayerProgress.RankName;
        if (enemyNameText) enemyNameText.text = enemy.fighterName.ToUpper();
        if (enemyTitleText) enemyTitleText.text = fightIsBoss ? BossTitle : "Seviye " + fightLevel;
        if (levelText) levelText.text = fightIsBoss ? "ŞAMPİYON MAÇI" : "SEVİYE " + PlayerProgress.EnemyLevel;
        // Outside a fight the coin text snaps straight to the balance; during a fight Update
        // animates it instead.
        if (coinText && !inFight) { coinDisplay = PlayerProgress.coins; coinText.text = coinDisplay.ToString(); }

        WeaponDef w = player.weapon;
        // Labels and tips assume at least five entries in Move order; if there are fewer, this
        // whole block is skipped.
        if (w != null && actionLabels != null && actionLabels.Length >= 5)
        {
            // These ranges include the player's damage multiplier, unlike the weapon tips further
            // down, which show raw weapon ranges.
            int min = Mathf.RoundToInt(w.minDamage * player.damageMultiplier);
            int max = Mathf.RoundToInt(w.maxDamage * player.damageMultiplier);
            actionLabels[0].text = "Hızlı Saldırı\n<size=13>" + EnergyCost(w, false) + " enerji  [1]</size>";
            actionLabels[1].text = "Güçlü Saldırı\n<size=13>" + EnergyCost(w, true) + " enerji  [2]</size>";
            actionLabels[2].text = "Şarj Ol\n<size=13>+" + ChargeAmount + " enerji  [3]</size>";
            actionLabels[3].text = "Savun\n<size=13>hasar %60 az  [4]</size>";
            actionLabels[4].text = "Coştur\n<size=13>+25 coşku  [5]</size>";

            if (actionTips != null && actionTips.Length >= 5)
            {
                actionTips[0].content = "<b>Hızlı Saldırı</b>\n" + min + "-" + max + " hasar, %" +
                    Mathf.RoundToInt(w.critChance * 100f) + " kritik";
                actionTips[1].content = "<b>Güçlü Saldırı</b>\n" +
                    Mathf.RoundToInt(min * PowerMinMult) + "-" + Mathf.RoundToInt(max * PowerMaxMult) +
                    " hasar. Daha çok enerji, daha çok coşku.";
                actionTips[2].content = "<b>Şarj Ol</b>\nNefeslen, +" + ChargeAmount + " enerji topla.";
                actionTips[3].content = "<b>Savun</b>\nSıradaki darbeden %60 az hasar al. (Mızrak ve yay savunmayı deler.)";
                actionTips[4].content = "<b>Coştur</b>\nSeyirciyi coştur: +25 coşku, +" + TauntEnergy + " enerji.\nAma rakip öfkelenir: sıradaki darbesi +%25!";
            }
        }

        if (weaponButtons == null) return;
        // Weapon buttons are matched to WeaponDatabase.All by index, and only up to the shorter of
        // the two lists.
        for (int i = 0; i < weaponButtons.Length && i < WeaponDatabase.All.Count; i++)
        {
            WeaponDef wd = WeaponOf(i);
            bool owned = PlayerProgress.Owns(wd.id);
            bool equipped = wd.id == PlayerProgress.equippedWeaponId;
            weaponButtons[i].interactable = owned;
            Image bg = weaponButtons[i].GetComponent<Image>();
            if (bg) bg.color = equipped ? new Color(1f, 0.8f, 0.3f) : (owned ? Color.white : new Color(0.55f, 0.55f, 0.55f));
            if (weaponButtonIcons != null && i < weaponButtonIcons.Length)
                weaponButtonIcons[i].color = owned ? Color.white : new Color(0.75f, 0.7f, 0.62f, 0.35f);
            if (weaponTips != null && i < weaponTips.Length)
                weaponTips[i].content = "<b>" + wd.displayName + "</b>  " + wd.minDamage + "-" + wd.maxDamage + " hasar\n" + wd.perk +
                    (owned ? "" : "\n<color=#ffcf5a>Dükkanda: " + wd.price + " altın</color>");
        }
    }

    void RefreshBars(bool instant = false)
    {
        if (playerHealth) playerHealth.Set(player.health, player.maxHealth, instant);
        if (playerEnergy) playerEnergy.Set(player.energy, player.maxEnergy, instant);
        if (enemyHealth) enemyHealth.Set(enemy.health, enemy.maxHealth, instant);
        if (enemyEnergy) enemyEnergy.Set(enemy.energy, enemy.maxEnergy, instant);
    }

    void RefreshStatus()
    {
        if (playerStatusText) playerStatusText.text = StatusOf(player);
        if (enemyStatusText) enemyStatusText.text = StatusOf(enemy);
    }

    static string StatusOf(Fighter f)
    {
        // Builds the colored status line in a fixed order. Trim drops the trailing spaces left
        // when a later tag is absent.
        string s = "";
        if (f.bleedTurns > 0) s += "<color=#ff5a5a>KANAMA " + f.bleedTurns + "</color>   ";
        if (f.isStunned) s += "<color=#ffd84a>SERSEM</color>   ";
        if (f.enraged) s += "<color=#ff9a3a>ÖFKELİ</color>   ";
        if (f.isDefending) s += "<color=#8fd0ff>SAVUNMADA</color>";
        return s.Trim();
    }

    void SetButtonsInteractable(bool state)
    {
        if (actionButtons != null)
            foreach (Button b in actionButtons) if (b) b.interactable = state;
        // Ends with RefreshHype because the special button depends on hype, busy and combatOver,
        // not on the state passed in here.
        RefreshHype();
    }

    void SetTurnText(string s) { if (turnText) turnText.text = s; }
    void Log(string msg) { if (logText) logText.text = msg; }
}
