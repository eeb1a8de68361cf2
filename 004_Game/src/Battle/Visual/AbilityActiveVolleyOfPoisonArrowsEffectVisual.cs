/*
 * Reuses the volley of arrows effect visual with no added members.
 */
namespace Battle.Visual
{
    public class AbilityActiveVolleyOfPoisonArrowsEffectVisual : AbilityActiveVolleyOfArrowsEffectVisual
    {
    }
}
