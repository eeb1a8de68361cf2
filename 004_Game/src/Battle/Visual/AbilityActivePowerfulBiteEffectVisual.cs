/*
 * When executed, attaches this effect object through PlaceObjectInSelf, resets its local scale to
 * one and destroys it after iconEffectLifeTime seconds. Delay only exposes the serialized delay.
 */
using UnityEngine;

namespace Battle.Visual
{
  public class AbilityActivePowerfulBiteEffectVisual : AbilityActiveVisual
  {
    [SerializeField] float delay = 1f;
    [SerializeField] float iconEffectLifeTime = 1f;

    public float Delay
    {
      get
      {
        return delay;
      }
    }

    public HeroIcon CasterIcon { get; set; }

    public override void Execute(bool isEnemy)
    {
      base.Execute(isEnemy);
      PlaceObjectInSelf(gameObject);
      gameObject.transform.localScale = Vector3.one;
      Object.Destroy(gameObject, iconEffectLifeTime);
    }
  }
}
