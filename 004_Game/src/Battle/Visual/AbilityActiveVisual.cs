/*
 * Adds no members to AbilityVisual; the volley of arrows effect visual extends it.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveVisual : AbilityVisual
    {
    }
}
