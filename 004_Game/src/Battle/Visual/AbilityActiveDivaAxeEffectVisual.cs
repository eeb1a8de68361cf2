/*
 * Reuses the axe effect behaviour unchanged under its own type name.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveDivaAxeEffectVisual : AbilityActiveAxeEffectVisual
    {
    }
}
