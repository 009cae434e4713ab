/*
 * Runs the between-fight shop. Refresh redraws coins, the next opponent, rank, the four upgrade
 * rows and the weapon rows from PlayerProgress, and enables only what the player can afford. Each
 * Buy handler spends through PlayerProgress.TrySpend and raises a level or adds a weapon only when
 * that spend succeeds. Bought then saves progress, plays feedback, and redraws both the shop and
 * the combat HUD. The last two handlers pass control back to GameFlow.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    public GameFlow flow;
    public CombatManager combat;
    public CanvasGroup group;
    public Text headerText;
    public Text coinText, nextFightText, rankText;

    [Header("Yukseltmeler")]
    public Button attackButton, healthButton, energyButton, armorButton;
    public Text attackLabel, healthLabel, energyLabel, armorLabel;

    [Header("Silahlar (WeaponDatabase.All sirasinda; 0 = kilic, satilmaz)")]
    public Button[] weaponButtons;
    public Text[] weaponLabels;

    public bool IsOpen => group && group.alpha > 0.5f;

    public void Show(string header)
    {
        Fade.Show(group, 0.22f);
        if (headerText) headerText.text = header;
        Refresh();
    }

    public void Hide() => Fade.HideInstant(group);

    public void Refresh()
    {
        if (coinText) coinText.text = PlayerProgress.coins.ToString();
        int enemyLevel = PlayerProgress.EnemyLevel;
        if (nextFightText)
        {
            bool boss = PlayerProgress.IsBossLevel(enemyLevel);
            nextFightText.text = boss
                ? "<color=#9b2a12><b>Sıradaki: ŞAMPİYON MAÇI (Seviye " + enemyLevel + ")</b></color>"
                : "Sıradaki rakip: Seviye " + enemyLevel + "   •   "
                  + "Şampiyona " + ((5 - enemyLevel % 5) % 5) + " maç";
        }
        if (rankText) rankText.text = "Rütbe: " + PlayerProgress.RankName + "  —  " + PlayerProgress.NextRankInfo;

        SetItem(attackButton, attackLabel, "Saldırı Gücü +%15  <size=14>(Sv " + PlayerProgress.attackLevel + ")</size>", PlayerProgress.AttackPrice);
        SetItem(healthButton, healthLabel, "Can +15  <size=14>(şu an " + PlayerProgress.MaxHealth + ")</size>", PlayerProgress.HealthPrice);
        SetItem(energyButton, energyLabel, "Enerji +15  <size=14>(şu an " + PlayerProgress.MaxEnergy + ")</size>", PlayerProgress.EnergyPrice);
        // The armor row is marked maxed once Armor reaches its 0.5 cap, which disables its button
        // no matter how many coins the player has.
        SetItem(armorButton, armorLabel, "Zırh +%6  <size=14>(şu an %" + Mathf.RoundToInt(PlayerProgress.Armor * 100f) + ")</size>", PlayerProgress.ArmorPrice, PlayerProgress.Armor >= 0.5f);

        // Starts at index 1, so the first button and label are never changed. It stops at
        // whichever is shorter, the buttons array or the weapon list.
        for (int i = 1; i < weaponButtons.Length && i < WeaponDatabase.All.Count; i++)
        {
            var weapon = WeaponDatabase.All[i];
            bool owned = PlayerProgress.Owns(weapon.id);
            string info = "<size=13>" + weapon.minDamage + "-" + weapon.maxDamage + " • " + weapon.perk + "</size>";
            if (owned)
            {
                weaponLabels[i].text = weapon.displayName + "  <color=#2f7a2f>• SENDE •</color>\n" + info;
                // Owned weapons stay listed but cannot be bought again.
                weaponButtons[i].interactable = false;
            }
            else
            {
                weaponLabels[i].text = weapon.displayName + "  <color=#8a5a10>" + weapon.price + " altın</color>\n" + info;
                weaponButtons[i].interactable = PlayerProgress.coins >= weapon.price;
            }
        }
    }

    static void SetItem(Button b, Text label, string title, int price, bool maxed = false)
    {
        label.text = title + "\n<size=15><color=#8a5a10>" + (maxed ? "MAKSİMUM" : price + " altın") + "</color></size>";
        b.interactable = !maxed && PlayerProgress.coins >= price;
    }

    public void BuyAttack() { if (PlayerProgress.TrySpend(PlayerProgress.AttackPrice)) { PlayerProgress.attackLevel++; Bought(attackButton); } }
    public void BuyHealth() { if (PlayerProgress.TrySpend(PlayerProgress.HealthPrice)) { PlayerProgress.healthLevel++; Bought(healthButton); } }
    public void BuyEnergy() { if (PlayerProgress.TrySpend(PlayerProgress.EnergyPrice)) { PlayerProgress.energyLevel++; Bought(energyButton); } }
    /// <summary>
    /// Checks the armor cap before spending, so no coins are taken once armor is maxed.
    /// </summary>
    public void BuyArmor() { if (PlayerProgress.Armor < 0.5f && PlayerProgress.TrySpend(PlayerProgress.ArmorPrice)) { PlayerProgress.armorLevel++; Bought(armorButton); } }

    public void BuySpear() => BuyWeapon("spear", 1);
    public void BuyAxe() => BuyWeapon("axe", 2);
    public void BuyBow() => BuyWeapon("bow", 3);
    public void BuyMace() => BuyWeapon("mace", 4);
    /// <summary>
    /// index picks the button in weaponButtons, which Bought uses only as the starting point for
    /// the coin effect.
    /// </summary>
    void BuyWeapon(string id, int index)
    {
        var weapon = WeaponDatabase.Get(id);
        // Owned weapons are rejected before any coins are spent.
        if (PlayerProgress.Owns(id) || !PlayerProgress.TrySpend(weapon.price)) return;
        PlayerProgress.AddWeapon(id);
        // A newly bought weapon is equipped right away.
        PlayerProgress.equippedWeaponId = id;
        if (AudioManager.I) AudioManager.I.Play(AudioManager.I.equip, 0.7f, 0.08f, 1f);
        Bought(weaponButtons[index]);
    }

    void Bought(Button source)
    {
        PlayerProgress.Save();
        if (AudioManager.I) { AudioManager.I.Play(AudioManager.I.coin, 0.8f, 0.08f, 1f); AudioManager.I.Play(AudioManager.I.buy, 0.6f, 0.06f, 1f); }
        if (UIParticles.I && source) UIParticles.I.Coins(source.transform.position, 8);
        // Redraws after saving, so prices, levels and button states reflect the new balance. The
        // combat HUD is redrawn next.
        Refresh();
        combat.RefreshHud(false);
    }

    public void OnStartFight() => flow.StartNextFight();
    public void OnMainMenu() => flow.QuitToTitle();
}
