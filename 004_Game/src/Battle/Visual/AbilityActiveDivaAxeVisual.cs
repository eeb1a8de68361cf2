/*
 * Reuses the axe flight behaviour unchanged under its own type name.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveDivaAxeVisual : AbilityActiveAxeVisual
    {
    }
}
