/*
 * Runs the volley-of-arrows effect's Execute, then sets local scale to one, replacing whatever
 * scale that step left.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityActiveDragonEffectVisual : AbilityActiveVolleyOfArrowsEffectVisual
    {
        public override void Execute(bool isEnemy)
        {
            base.Execute(isEnemy);

            transform.localScale = Vector3.one;
        }
    }
}
