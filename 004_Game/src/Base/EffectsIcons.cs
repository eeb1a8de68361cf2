/*
 * Icon identifiers numbered from 0 in listed order, ManaAdd being 0 and PoisonBleeding 13.
 * Inserting or reordering members changes these numbers.
 */
namespace Base
{
    public enum EffectsIcons
    {
        ManaAdd,
        ManaSub,
        Shield,
        BrokenShield,
        DamageAdd,
        DamageSub,
        ManaRestore,
        AbilitiesBlock,
        ExpAdd,
        HealthAdd,
        ArmorDamage,
        Sword,
        BloodBleeding,
        PoisonBleeding
    }

}
