/*
 * Icon kinds numbered 0 to 13. They do not line up with EffectType, so casting EffectType.Stun (2)
 * gives Shield.
 */
namespace Game.Settings {
    public enum EffectsIcons {
        ManaAdd = 0,
        ManaSub = 1,
        Shield = 2,
        BrokenShield = 3,
        DamageAdd = 4,
        DamageSub = 5,
        ManaRestore = 6,
        AbilitiesBlock = 7,
        ExpAdd = 8,
        HealthAdd = 9,
        ArmorDamage = 10,
        Sword = 11,
        BloodBleeding = 12,
        PoisonBleeding = 13
    }
}
