/*
 * Reuses the volley-of-arrows flight behaviour unchanged under its own type name.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveDragonVisual : AbilityActiveVolleyOfArrowsVisual
    {
    }
}
