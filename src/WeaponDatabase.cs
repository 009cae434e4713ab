using System.Collections.Generic;

/// <summary>
/// Chances and flags left unset in the catalogue default to 0 or false, meaning the weapon lacks
/// that effect.
/// </summary>
public class WeaponDef
{
    public string id;
    public string displayName;
    public int minDamage;
    public int maxDamage;
    public int energyCost;
    /// <summary>Chance (0-1) an attack is a critical hit.</summary>
    public float critChance;
    /// <summary>Chance (0-1) an attack stuns the target.</summary>
    public float stunChance;
    /// <summary>Chance (0-1) an attack causes bleeding.</summary>
    public float bleedChance;
    /// <summary>Attacks pierce the opponent's defense.</summary>
    public bool pierce;
    /// <summary>The attack hits from range.</summary>
    public bool ranged;
    public int price;
    /// <summary>Pose of the weapon in the gladiator's hand (degrees).</summary>
    public float holdAngle;
    public string perk;

    public WeaponDef() { }
}

/// <summary>
/// Weapon catalog. Each one has its own stat profile and perk.
/// </summary>
public static class WeaponDatabase
{
    /// <summary>
    /// Order matters. Entry 0 is the fallback for both Get and IndexOf, and it is the free starting
    /// weapon.
    /// </summary>
    public static readonly List<WeaponDef> All = new List<WeaponDef>
    {
        new WeaponDef { id = "sword", displayName = "Kılıç", price = 0,   minDamage = 5,  maxDamage = 10, energyCost = 10,
            critChance = .12f, bleedChance = .10f, holdAngle = -25f, perk = "Dengeli. Hafif kanatma şansı." },
        new WeaponDef { id = "spear", displayName = "Mızrak", price = 40,  minDamage = 5,  maxDamage = 9,  energyCost = 8,
            critChance = .25f, pierce = true,                 holdAngle = -70f, perk = "Savunmayı deler, yüksek kritik." },
        new WeaponDef { id = "axe",   displayName = "Balta",  price = 70,  minDamage = 9,  maxDamage = 16, energyCost = 15,
            critChance = .10f, bleedChance = .35f,            holdAngle = -20f, perk = "Ağır vuruş, sık kanatır." },
        new WeaponDef { id = "bow",   displayName = "Yay",    price = 90,  minDamage = 7,  maxDamage = 12, energyCost = 12,
            critChance = .18f, pierce = true, ranged = true,  holdAngle = 0f,   perk = "Uzaktan vurur, savunmayı deler." },
        new WeaponDef { id = "mace",  displayName = "Topuz",  price = 120, minDamage = 11, maxDamage = 18, energyCost = 18,
            critChance = .06f, stunChance = .25f,             holdAngle = -20f, perk = "En ağır darbe, sersemletir." },
    };

    public static WeaponDef Get(string id)
    {
        // An unknown or null id returns the first entry instead of null.
        foreach (var w in All) if (w.id == id) return w;
        return All[0];
    }

    public static int IndexOf(string id)
    {
        // An unknown id gives 0, the same fallback Get uses, so the two stay consistent.
        for (int i = 0; i < All.Count; i++) if (All[i].id == id) return i;
        return 0;
    }
}

[System.Serializable]
public struct GladiatorLook
{
    public int skin;
    public int cloth;
    public int metal;
    public int helm;      // see HelmStyle
    public int plume;
    public int hair;
    public bool beard;
}

/// <summary>
/// The numeric values are what GladiatorLook.helm stores, so they must not be renumbered.
/// </summary>
public enum HelmStyle { Galea = 0, Murmillo = 1, Horned = 2, None = 3 }
