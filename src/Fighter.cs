/*
 * Holds one combatant's stats and status effects. Setup resets all of them for a new fight, and
 * both damage methods lower health without letting it go below zero.
 */
using UnityEngine;

public class Fighter : MonoBehaviour
{
    public string fighterName = "Gladyatör";
    public FighterVisual visual;
    public WeaponDef weapon;

    [HideInInspector] public int maxHealth;
    [HideInInspector] public int maxEnergy;
    [HideInInspector] public int health;
    [HideInInspector] public int energy;
    [HideInInspector] public float armor;
    [HideInInspector] public float damageMultiplier = 1f;
    [HideInInspector] public bool isDefending;
    [HideInInspector] public bool isStunned;
    [HideInInspector] public int bleedTurns;
    [HideInInspector] public int bleedDamage;
    [HideInInspector] public bool enraged;

    public void Setup(string name, int hp, int en, float dmgMult, float armorRatio, WeaponDef w)
    {
        fighterName = name;
        maxHealth = hp; maxEnergy = en;
        health = hp; energy = en;
        damageMultiplier = dmgMult;
        armor = armorRatio;
        weapon = w;
        isDefending = false; isStunned = false;
        bleedTurns = 0; bleedDamage = 0; enraged = false;
    }

    /// <summary>
    /// Defending cuts a hit to 40%, or to 75% if the hit pierces, and armor then scales the rest.
    /// For example, 20 piercing damage against a defender with 0.25 armor gives 20 × 0.75 × 0.75 =
    /// 11.25, which rounds to 11. A hit always deals at least 1.
    /// </summary>
    public int TakeDamage(int amount, bool pierce)
    {
        float mult = isDefending ? (pierce ? 0.75f : 0.4f) : 1f;
        int dmg = Mathf.Max(1, Mathf.RoundToInt(amount * mult * (1f - armor)));
        health = Mathf.Max(0, health - dmg);
        return dmg;
    }

    /// <summary>
    /// Bleed is capped at the remaining health. The turn counter drops on every call, even when no
    /// damage is dealt.
    /// </summary>
    public int TakeBleed()
    {
        int d = Mathf.Min(bleedDamage, health);
        health -= d;
        bleedTurns--;
        return d;
    }

    public bool IsAlive() { return health > 0; }
}
