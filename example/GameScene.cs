/*
 * Builds the game's whole UI hierarchy in code and returns one GameScene whose fields point at
 * every manager, panel, button and slider. Make first creates a root object and keeps it inactive,
 * so no behaviour added under it wakes until the caller activates that root. It then adds the
 * manager components, links them to each other, and builds the parts in the order they are drawn.
 * Each full-screen panel goes through Panel, which appends it to panels, and each button and
 * slider is recorded as it is made so callers can find it by object name. Buttons and sliders are
 * bound by reflection to the method their name spells.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the engine's scene file would hold, built in code under an inactive root: the canvas (centred
/// on the stand-in screen, so world positions are screen pixels), the panels in draw order, every
/// component with its fields filled and every button bound as the scene's onClick would be. Art, sound
/// and the font are blank placeholders.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Kept inactive by Make; the managers and the canvas hang under it, so one SetActive(true) on
    /// it wakes the whole scene.
    /// </summary>
    public GameObject root;
    public GameFlow flow;
    public CombatManager combat;
    public ShopManager shop;
    public SettingsPanel settings;
    public CharacterCreator creator;
    public AudioManager audio;
    public Juice juice;
    public UIParticles particles;
    public CrowdBounce crowd;
    public Tooltip tooltip;
    public Banner banner;
    public RectTransform canvas;
    public InputField nameField;

    /// <summary>Full-screen panels in draw order; a later one that blocks raycasts covers the earlier ones.</summary>
    public readonly List<CanvasGroup> panels = new List<CanvasGroup>();
    /// <summary>
    /// Every button made by Btn, in creation order, including those with no listener; names can
    /// repeat, since each of the three InfoPanels adds its own GameFlow.CloseInfo.
    /// </summary>
    public readonly List<Button> buttons = new List<Button>();
    /// <summary>
    /// Every slider made by Slide; each is named "SettingsPanel." plus its method.
    /// </summary>
    public readonly List<Slider> sliders = new List<Slider>();

    /// <summary>
    /// One placeholder font shared by every Label and by the fighters' popups; it has to exist
    /// before the first Label is made.
    /// </summary>
    Font font;

    /// <summary>
    /// Make runs inside Build, so callers only ever get a fully wired scene.
    /// </summary>
    public static GameScene Build()
    {
        var scene = new GameScene();
        scene.Make();
        return scene;
    }

    void Make()
    {
        root = new GameObject("Scene", typeof(RectTransform));
        // Deactivated before anything is added: AddComponent wakes a behaviour only when its
        // object is active in the hierarchy, so every Awake is held back until all the fields
        // below have been filled.
        root.SetActive(false);
        font = new Font("Placeholder");
        // 1920 by 1080 with its centre at 960, 540; the world node, every Panel and the flash all
        // take this full size.
        canvas = Node("Canvas", root.transform, 960f, 540f, 1920f, 1080f);

        // Managers are plain child objects of the root, outside the canvas; none of them draws or
        // is added to panels.
        flow = Manager<GameFlow>();
        combat = Manager<CombatManager>();
        shop = Manager<ShopManager>();
        settings = Manager<SettingsPanel>();
        creator = Manager<CharacterCreator>();
        audio = Manager<AudioManager>();
        juice = Manager<Juice>();
        crowd = Manager<CrowdBounce>();
        // Done as soon as the AudioManager exists, so its clip fields are filled long before it
        // can wake.
        FillClips(audio);
        // The managers reach each other only through these fields, so every cross-reference they
        // need is set here.
        flow.combat = combat; flow.shop = shop; flow.settings = settings; flow.creator = creator;
        combat.flow = flow;
        shop.flow = flow; shop.combat = combat;
        settings.flow = flow;
        creator.flow = flow; creator.combat = combat;

        // From here on, call order is draw order: each Panel call appends to panels, giving HUD,
        // MenuDim, Title, Creator, Shop, HowTo, Credits, Stats, Pause, Settings, Confirm, Banner,
        // Tooltip and last the Fader. A panel made later that blocks raycasts covers every panel
        // made before it.
        MakeWorld();
        MakeHud();
        flow.menuDim = Panel("MenuDim");
        MakeTitle();
        MakeCreator();
        MakeShop();
        flow.howToGroup = InfoPanel("HowTo", "NASIL OYNANIR\n" +
            "Sırayla dövüşürsün: bir hamle seç, sonra rakip oynar.\n" +
            "1 Hızlı Saldırı   2 Güçlü Saldırı   3 Şarj Ol   4 Savun   5 Coştur\n" +
            "6 ya da Boşluk: Özel hamle (coşku 100 olunca)\n" +
            "Esc: duraklat / geri\n" +
            "Kazandığın altınla dükkânda güçlen, yeni silahlar al.");
        flow.creditsGroup = InfoPanel("Credits", "EMEĞİ GEÇENLER\nTasarım ve kod: oyunun geliştiricileri\nSes ve görsel: yer tutucular");
        // Stats is given an empty text, so InfoPanel adds no label; statsText is made here instead
        // and handed to flow.
        flow.statsGroup = InfoPanel("Stats", "");
        flow.statsText = Label("statsText", flow.statsGroup.transform, 0f, 100f);
        MakePause();
        MakeSettings();
        MakeConfirm();
        MakeBanner();
        MakeTooltip();
        // Made last so it draws over every other panel; only its image colour is set here.
        flow.fader = Panel("Fader");
        flow.fader.GetComponent<Image>().color = Color.black;
    }

    // ------------------------------------------------------------------ parts

    void MakeWorld()
    {
        // The world is a plain node, not a Panel, so it is not in panels and never counts as
        // covering anything.
        var world = Node("World", canvas, 0f, 0f, 1920f, 1080f);
        juice.world = world;
        // The back layer is made first, so the front layer, made after it and lower down, draws
        // over it.
        crowd.layerA = Art("CrowdBack", world, 0f, 330f, 1920f, 200f).rectTransform;
        crowd.layerB = Art("CrowdFront", world, 0f, 250f, 1920f, 200f).rectTransform;
        // The two fighters stand mirrored at x = -420 and 420, with facing 1 for the player and -1
        // for the enemy.
        combat.player = Fighter("Player", world, -420f, 1);
        combat.enemy = Fighter("Enemy", world, 420f, -1);
        var effects = Node("Effects", world, 0f, 0f, 1920f, 1080f);
        combat.effectsLayer = effects;
        // Both fighters and the combat manager share one effects node, made after the fighters so
        // effects draw over them.
        combat.player.visual.effectsLayer = effects;
        combat.enemy.visual.effectsLayer = effects;
        particles = Node("UIParticles", effects, 0f, 0f, 1920f, 1080f).gameObject.AddComponent<UIParticles>();
        // Each public Sprite field of UIParticles gets a 16 by 16 blank named after the field, so
        // a new Sprite field there is filled without touching this code; fields of other types are
        // left alone.
        foreach (var f in typeof(UIParticles).GetFields())
            if (f.FieldType == typeof(Sprite)) f.SetValue(particles, Blank(f.Name, 16, 16));
        // A full-screen image over the world but outside panels; it starts clear and takes no
        // raycasts, so clicks pass through it.
        juice.flash = Art("Flash", canvas, 0f, 0f, 1920f, 1080f);
        juice.flash.color = Color.clear;
        juice.flash.raycastTarget = false;
    }

    /// <summary>
    /// Builds one fighter at x on the stage line y = -260: a 300 by 500 node carrying Fighter and
    /// FighterVisual, a Rig child holding body and arm, and body parts layered by creation order
    /// (skin, cloth, fixed, beard, helm). Each part is a blank image that a FighterVisual field
    /// points at.
    /// </summary>
    Fighter Fighter(string name, Transform parent, float x, int facing)
    {
        var node = Node(name, parent, x, -260f, 300f, 500f);
        var fighter = node.gameObject.AddComponent<Fighter>();
        var v = node.gameObject.AddComponent<FighterVisual>();
        fighter.visual = v;
        v.facing = facing;
        v.shadow = Art("Shadow", node, 0f, 0f, 200f, 40f).rectTransform;
        v.rig = Node("Rig", node, 0f, 0f, 300f, 500f);
        v.body = Node("Body", v.rig, 0f, 240f, 200f, 300f);
        v.bodySkin = Art("BodySkin", v.body, 0f, 0f, 200f, 300f);
        v.bodyCloth = Art("BodyCloth", v.body, 0f, -60f, 200f, 120f);
        v.bodyFixed = Art("BodyFixed", v.body, 0f, 0f, 200f, 300f);
        v.bodyBeard = Art("BodyBeard", v.body, 0f, 110f, 80f, 40f);
        v.helmMetal = Art("HelmMetal", v.body, 0f, 140f, 120f, 100f);
        v.helmDeco = Art("HelmDeco", v.body, 0f, 190f, 80f, 60f);
        // The arm is a sibling of the body under the rig and made after it, so it draws in front;
        // fist and weapon both sit at its end, y = -110.
        v.arm = Node("Arm", v.rig, 60f, 300f, 60f, 200f);
        v.armSkin = Art("ArmSkin", v.arm, 0f, -50f, 50f, 160f);
        v.armStrap = Art("ArmStrap", v.arm, 0f, -20f, 50f, 30f);
        v.armMetal = Art("ArmMetal", v.arm, 0f, 20f, 60f, 60f);
        v.fistImage = Art("Fist", v.arm, 0f, -110f, 40f, 40f);
        v.weapon = Node("Weapon", v.arm, 0f, -110f, 40f, 160f);
        // The weapon node gets its Image added directly, since it was made with Node rather than
        // Art.
        v.weaponImage = v.weapon.gameObject.AddComponent<Image>();
        v.stars = Art("Stars", v.rig, 0f, 430f, 120f, 40f).rectTransform;
        // Four blank variants each, named helmMetal0 to helmMetal3 and helmDeco0 to helmDeco3.
        v.helmMetalSprites = Blanks("helmMetal", 4, 120, 100);
        v.helmDecoSprites = Blanks("helmDeco", 4, 80, 60);
        v.popupFont = font;
        v.arrowSprite = Blank("arrow", 90, 12);
        v.slashSprite = Blank("slash", 160, 160);
        return fighter;
    }

    void MakeHud()
    {
        var hud = Panel("HUD").transform;
        // combat.hud is the HUD panel's own CanvasGroup; every HUD part below is a child of that
        // panel.
        combat.hud = hud.GetComponent<CanvasGroup>();
        combat.playerNameText = Label("playerNameText", hud, -600f, 500f);
        combat.playerRankText = Label("playerRankText", hud, -600f, 370f);
        combat.playerStatusText = Label("playerStatusText", hud, -600f, 330f);
        combat.playerHealth = Bar("playerHealth", hud, -600f, 450f);
        combat.playerEnergy = Bar("playerEnergy", hud, -600f, 410f);
        combat.enemyNameText = Label("enemyNameText", hud, 600f, 500f);
        combat.enemyTitleText = Label("enemyTitleText", hud, 600f, 370f);
        combat.enemyStatusText = Label("enemyStatusText", hud, 600f, 330f);
        combat.enemyHealth = Bar("enemyHealth", hud, 600f, 450f);
        combat.enemyEnergy = Bar("enemyEnergy", hud, 600f, 410f);
        combat.levelText = Label("levelText", hud, 0f, 500f);
        combat.hypeBar = Bar("hypeBar", hud, 0f, 440f);
        combat.turnText = Label("turnText", hud, 0f, 300f);
        combat.logText = Label("logText", hud, 0f, -300f);
        combat.coinIcon = Art("coinIcon", hud, 760f, 500f, 40f, 40f).rectTransform;
        combat.coinText = Label("coinText", hud, 820f, 500f, "0");
        // Named GameFlow.Pause and bound to flow, though it sits on the HUD.
        Btn(flow, "Pause", hud, 880f, 440f);

        // Slot i calls moves[i] on combat; the buttons run left to right at x = -800 + 210 i, that
        // is -800, -590, -380, -170 and 40.
        string[] moves = { "OnQuickAttack", "OnPowerAttack", "OnCharge", "OnDefend", "OnTaunt" };
        combat.actionButtons = new Button[5];
        combat.actionLabels = new Text[5];
        combat.actionTips = new TooltipTrigger[5];
        for (int i = 0; i < 5; i++)
        {
            var b = Btn(combat, moves[i], hud, -800f + 210f * i, -470f);
            combat.actionButtons[i] = b;
            // Each action button gets a centred label child and a TooltipTrigger, both stored at
            // the same index as the button.
            combat.actionLabels[i] = Label("label", b.transform, 0f, 0f);
            combat.actionTips[i] = b.gameObject.AddComponent<TooltipTrigger>();
        }
        combat.specialButton = Btn(combat, "OnSpecial", hud, 300f, -470f);
        // The glow is a child of the special button that takes no raycasts, so clicks still land
        // on the button.
        combat.specialGlow = Art("specialGlow", combat.specialButton.transform, 0f, 0f, 220f, 80f);
        combat.specialGlow.raycastTarget = false;

        string[] weapons = { "SelectSword", "SelectSpear", "SelectAxe", "SelectBow", "SelectMace" };
        combat.weaponButtons = new Button[5];
        combat.weaponButtonIcons = new Image[5];
        combat.weaponTips = new TooltipTrigger[5];
        combat.weaponSprites = new Sprite[5];
        for (int i = 0; i < 5; i++)
        {
            // Narrow 90-wide buttons at x = 480 + 100 i, from 480 to 880, each bound to a Select
            // method on combat.
            var b = Btn(combat, weapons[i], hud, 480f + 100f * i, -380f, 90f);
            combat.weaponButtons[i] = b;
            combat.weaponButtonIcons[i] = Art("icon", b.transform, 0f, 0f, 40f, 40f);
            combat.weaponTips[i] = b.gameObject.AddComponent<TooltipTrigger>();
            // Slot i pairs the i-th Select method with the id of the i-th WeaponDatabase entry, so
            // that list needs at least five entries in the same order.
            combat.weaponSprites[i] = Blank(WeaponDatabase.All[i].id, 40, 160);
        }
    }

    void MakeTitle()
    {
        var title = Panel("Title").transform;
        flow.titleGroup = title.GetComponent<CanvasGroup>();
        flow.logo = Art("logo", title, 0f, 320f, 600f, 200f).rectTransform;
        flow.titleMenu = Node("titleMenu", title, 0f, -60f, 400f, 600f);
        // Seven buttons stacked 80 apart from y = 240 down to -240; the first, OnContinue, is also
        // kept as continueButton.
        string[] items = { "OnContinue", "OnNewGame", "OnSettings", "OnHowTo", "OnCredits", "OnStats", "OnQuit" };
        for (int i = 0; i < items.Length; i++)
        {
            var b = Btn(flow, items[i], flow.titleMenu, 0f, 240f - 80f * i);
            if (i == 0) flow.continueButton = b;
        }
        flow.saveInfoText = Label("saveInfoText", title, 0f, -480f);
    }

    void MakeCreator()
    {
        var panel = Panel("Creator").transform;
        creator.group = panel.GetComponent<CanvasGroup>();
        // Stored both on the creator and on the scene, where the type command reaches it.
        nameField = Node("nameField", panel, 0f, 420f, 400f, 60f).gameObject.AddComponent<InputField>();
        creator.nameField = nameField;
        // Each Row adds PrevX and NextX buttons bound to creator and returns the value label
        // between them.
        creator.skinValue = Row(creator, "Skin", panel, 300f);
        creator.clothValue = Row(creator, "Cloth", panel, 220f);
        creator.helmValue = Row(creator, "Helm", panel, 140f);
        creator.metalValue = Row(creator, "Metal", panel, 60f);
        creator.plumeValue = Row(creator, "Plume", panel, -20f);
        creator.hairValue = Row(creator, "Hair", panel, -100f);
        Btn(creator, "ToggleBeard", panel, -250f, -180f);
        creator.beardValue = Label("beardValue", panel, 0f, -180f);
        Btn(creator, "Randomize", panel, -250f, -300f);
        Btn(creator, "Confirm", panel, 250f, -420f);
        Btn(creator, "Back", panel, -250f, -420f);
    }

    void MakeShop()
    {
        var panel = Panel("Shop").transform;
        shop.group = panel.GetComponent<CanvasGroup>();
        shop.headerText = Label("headerText", panel, 0f, 460f);
        shop.coinText = Label("coinText", panel, 760f, 460f);
        shop.nextFightText = Label("nextFightText", panel, 0f, 390f);
        shop.rankText = Label("rankText", panel, 0f, 340f);
        shop.attackButton = Btn(shop, "BuyAttack", panel, -450f, 200f, 400f);
        shop.attackLabel = Label("label", shop.attackButton.transform, 0f, 0f);
        shop.healthButton = Btn(shop, "BuyHealth", panel, -450f, 100f, 400f);
        shop.healthLabel = Label("label", shop.healthButton.transform, 0f, 0f);
        shop.energyButton = Btn(shop, "BuyEnergy", panel, -450f, 0f, 400f);
        shop.energyLabel = Label("label", shop.energyButton.transform, 0f, 0f);
        shop.armorButton = Btn(shop, "BuyArmor", panel, -450f, -100f, 400f);
        shop.armorLabel = Label("label", shop.armorButton.transform, 0f, 0f);

        // Index 0 is null because the sword slot gets no handler; buys[i] lines up with weapon
        // slot i.
        string[] buys = { null, "BuySpear", "BuyAxe", "BuyBow", "BuyMace" };
        shop.weaponButtons = new Button[5];
        shop.weaponLabels = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            // Slot 0 is the sword, which is never sold: a plain slot with no handler.
            var b = i == 0 ? Btn(null, "ShopManager.SwordSlot", panel, 450f, 200f, 400f)
                           : Btn(shop, buys[i], panel, 450f, 200f - 100f * i, 400f);
            // Slots step down 100 from y = 200; slot 0's label carries its fixed text and the
            // others start empty.
            shop.weaponButtons[i] = b;
            shop.weaponLabels[i] = Label("label", b.transform, 0f, 0f, i == 0 ? "Kılıç  • SENDE •" : "");
        }
        // Slot 0 is also made non-interactable, so it shows as off and ignores clicks.
        shop.weaponButtons[0].interactable = false;
        Btn(shop, "OnStartFight", panel, 450f, -420f);
        Btn(shop, "OnMainMenu", panel, -450f, -420f);
    }

    /// <summary>
    /// Returns the panel's CanvasGroup; an empty text adds no label, and each info panel gets its
    /// own close button bound to flow.CloseInfo at the bottom.
    /// </summary>
    CanvasGroup InfoPanel(string name, string text)
    {
        var panel = Panel(name);
        if (text.Length > 0) Label(name + "Text", panel.transform, 0f, 100f, text);
        Btn(flow, "CloseInfo", panel.transform, 0f, -420f);
        return panel;
    }

    void MakePause()
    {
        var panel = Panel("Pause");
        // All three pause buttons call flow; the title text is fixed.
        flow.pauseGroup = panel;
        Label("pauseTitle", panel.transform, 0f, 250f, "DURAKLATILDI");
        Btn(flow, "Resume", panel.transform, 0f, 100f);
        Btn(flow, "OnPauseSettings", panel.transform, 0f, 0f);
        Btn(flow, "OnPauseToMenu", panel.transform, 0f, -100f);
    }

    void MakeSettings()
    {
        var panel = Panel("Settings").transform;
        settings.group = panel.GetComponent<CanvasGroup>();
        settings.displayModeValue = Row(settings, "DisplayMode", panel, 400f);
        settings.resolutionValue = Row(settings, "Resolution", panel, 320f);
        Btn(settings, "ToggleVsync", panel, -250f, 240f);
        settings.vsyncValue = Label("vsyncValue", panel, 0f, 240f);
        // The fps row gets a CanvasGroup of its own, so this one row can be dimmed or blocked
        // apart from the rest; its Prev and Next buttons sit at y = 0 inside it, which is 160 on
        // the panel.
        var fpsRow = Node("fpsRow", panel, 0f, 160f, 800f, 70f);
        settings.fpsRow = fpsRow.gameObject.AddComponent<CanvasGroup>();
        settings.fpsValue = Row(settings, "Fps", fpsRow, 0f);
        // Sliders sit at y = 80, 0 and -80, each with its value label at x = 250 beside it.
        settings.masterSlider = Slide("SetMaster", panel, 80f);
        settings.masterValue = Label("masterValue", panel, 250f, 80f);
        settings.musicSlider = Slide("SetMusic", panel, 0f);
        settings.musicValue = Label("musicValue", panel, 250f, 0f);
        settings.sfxSlider = Slide("SetSfx", panel, -80f);
        settings.sfxValue = Label("sfxValue", panel, 250f, -80f);
        settings.speedValue = Row(settings, "Speed", panel, -160f);
        // Three toggles share the row y = -240, each with its value label 200 to its right.
        Btn(settings, "ToggleShake", panel, -500f, -240f);
        settings.shakeValue = Label("shakeValue", panel, -300f, -240f);
        Btn(settings, "ToggleBlood", panel, 0f, -240f);
        settings.bloodValue = Label("bloodValue", panel, 200f, -240f);
        Btn(settings, "ToggleNumbers", panel, 500f, -240f);
        settings.numbersValue = Label("numbersValue", panel, 700f, -240f);
        Btn(settings, "ResetDefaults", panel, -250f, -420f);
        Btn(settings, "Close", panel, 250f, -420f);
    }

    void MakeConfirm()
    {
        var panel = Panel("Confirm");
        flow.confirmGroup = panel;
        flow.confirmText = Label("confirmText", panel.transform, 0f, 100f);
        Btn(flow, "ConfirmYes", panel.transform, -150f, -100f);
        Btn(flow, "ConfirmNo", panel.transform, 150f, -100f);
    }

    void MakeBanner()
    {
        var panel = Panel("Banner");
        // Banner, like Tooltip below, lives on its panel's own object, so its group is the
        // CanvasGroup of the very panel it sits on.
        banner = panel.gameObject.AddComponent<Banner>();
        banner.group = panel;
        banner.body = Node("body", panel.transform, 0f, 100f, 1920f, 200f);
        banner.title = Label("bannerTitle", banner.body, 0f, 30f);
        banner.subtitle = Label("bannerSubtitle", banner.body, 0f, -40f);
        combat.banner = banner;
    }

    void MakeTooltip()
    {
        var panel = Panel("Tooltip");
        tooltip = panel.gameObject.AddComponent<Tooltip>();
        tooltip.group = panel;
        // The tooltip text is a child of the box, so moving the box carries the text with it.
        tooltip.box = Art("box", panel.transform, 0f, 0f, 380f, 110f).rectTransform;
        tooltip.text = Label("tooltipText", tooltip.box, 0f, 0f);
    }

    // ---------------------------------------------------------------- helpers

    T Manager<T>() where T : Component
    {
        // A plain object, not a RectTransform, parented to the root with worldPositionStays false;
        // the component's type name becomes the object name.
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(root.transform, false);
        return go.AddComponent<T>();
    }

    static RectTransform Node(string name, Transform parent, float x, float y, float w, float h)
    {
        // Passing RectTransform to the constructor makes the transform a RectTransform, which the
        // cast needs; SetParent with false keeps the local position and size set next.
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rt.SetParent(parent, false);
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static Image Art(string name, Transform parent, float x, float y, float w, float h)
    {
        return Node(name, parent, x, y, w, h).gameObject.AddComponent<Image>();
    }

    CanvasGroup Panel(string name)
    {
        // A full-screen image on the canvas with a CanvasGroup; its place in panels is its place
        // in the draw and cover order.
        var image = Art(name, canvas, 0f, 0f, 1920f, 1080f);
        var group = image.gameObject.AddComponent<CanvasGroup>();
        panels.Add(group);
        return group;
    }

    Text Label(string name, Transform parent, float x, float y, string text = "")
    {
        // Every label is 600 by 60 with the shared font; text defaults to empty.
        var t = Node(name, parent, x, y, 600f, 60f).gameObject.AddComponent<Text>();
        t.font = font;
        t.text = text;
        return t;
    }

    /// <summary>A button named Component.Method, bound to that method, with the scene's ButtonFX.</summary>
    Button Btn(MonoBehaviour target, string method, Transform parent, float x, float y, float w = 200f)
    {
        // With a target the name is its type name, a dot and the method, e.g.
        // "CombatManager.OnQuickAttack"; with null the method string is the whole name, as for
        // "ShopManager.SwordSlot". The test uses the engine's bool conversion, so a destroyed
        // target also counts as none.
        string name = target ? target.GetType().Name + "." + method : method;
        var b = Art(name, parent, x, y, w, 60f).gameObject.AddComponent<Button>();
        b.gameObject.AddComponent<ButtonFX>();
        // CreateDelegate binds to an instance method of that name on the target that takes no
        // argument and returns void; if there is none it throws, so a misspelt name fails while
        // the scene is built rather than on a click.
        if (target) b.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method));
        buttons.Add(b);
        return b;
    }

    /// <summary>Prev and Next buttons of one option around its value text.</summary>
    Text Row(MonoBehaviour target, string option, Transform parent, float y)
    {
        Btn(target, "Prev" + option, parent, -250f, y);
        Btn(target, "Next" + option, parent, 250f, y);
        // The value label takes the option with its first letter lowered plus "Value":
        // "DisplayMode" gives displayModeValue.
        return Label(char.ToLower(option[0]) + option.Substring(1) + "Value", parent, 0f, y);
    }

    Slider Slide(string method, Transform parent, float y)
    {
        // Named with the same Type.Method pattern as buttons and always bound to settings, so the
        // method must be a SettingsPanel method taking one float.
        var s = Art("SettingsPanel." + method, parent, -100f, y, 400f, 30f).gameObject.AddComponent<Slider>();
        s.onValueChanged.AddListener((UnityAction<float>)Delegate.CreateDelegate(typeof(UnityAction<float>), settings, method));
        sliders.Add(s);
        return s;
    }

    BarView Bar(string name, Transform parent, float x, float y)
    {
        // Ghost, fill and label are made in that order, so the fill draws over the ghost and the
        // label over both; the bar node itself is the shake target.
        var node = Art(name, parent, x, y, 400f, 30f).rectTransform;
        var bar = node.gameObject.AddComponent<BarView>();
        bar.ghost = Art("ghost", node, 0f, 0f, 400f, 30f);
        bar.fill = Art("fill", node, 0f, 0f, 400f, 30f);
        bar.label = Label("label", node, 0f, 0f);
        bar.shakeTarget = node;
        return bar;
    }

    static Sprite Blank(string name, int w, int h)
    {
        // A blank texture of the given size, with the pivot at its centre.
        var s = Sprite.Create(new Texture2D(w, h), new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    static Sprite[] Blanks(string name, int count, int w, int h)
    {
        var list = new Sprite[count];
        for (int i = 0; i < count; i++) list[i] = Blank(name + i, w, h);
        return list;
    }

    /// <summary>Every clip field gets a blank clip of three seconds named after it; arrays get two.</summary>
    static void FillClips(AudioManager audio)
    {
        foreach (FieldInfo f in typeof(AudioManager).GetFields())
        {
            if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, Clip(f.Name));
            else if (f.FieldType == typeof(AudioClip[])) f.SetValue(audio, new[] { Clip(f.Name + "1"), Clip(f.Name + "2") });
        }
    }

    /// <summary>
    /// 44100 * 3 samples on one channel at 44100 Hz make three seconds; false means the clip is not
    /// streamed.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100 * 3, 1, 44100, false); }
}
