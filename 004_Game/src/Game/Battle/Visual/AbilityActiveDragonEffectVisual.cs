/*
 * Runs the volley-of-arrows effect's Execute, then sets this object's local scale to (1,1,1),
 * replacing whatever scale the base left.
 */
using UnityEngine;

namespace Game.Battle.Visual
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
