/*
 * When executed, attaches this effect object through PlaceObjectInSelfUI and destroys it after
 * iconEffectLifeTime seconds. Delay only exposes the serialized delay for reading.
 */
using UnityEngine;

namespace Battle.Visual
{
  public class AbilityActiveMultiShotEffectVisual : AbilityActiveVisual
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
      PlaceObjectInSelfUI(gameObject);
      Object.Destroy(gameObject, iconEffectLifeTime);
    }
  }
}
