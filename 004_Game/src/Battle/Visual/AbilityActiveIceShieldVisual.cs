/*
 * Shows an ice-shield visual: cyclone, dust-puff and snowfall objects at the caster, or at Point
 * when no caster is set, and a scaled shield on each affected hero. Only the shields' animations
 * are grabbed and played. After animationTotalTime seconds every container is destroyed and the
 * visual deactivates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Visual
{
  public class AbilityActiveIceShieldVisual : AbilityActiveIdleVisual
  {
    [SerializeField] protected Transform cyclonPrefab;
    [SerializeField] protected Transform dustPuffPrefab;
    [SerializeField] protected Transform shieldPrefab;
    [SerializeField] protected Transform snowFallPrefab;
    [SerializeField] protected float animationTotalTime = 3;
    [SerializeField] protected float shieldsShowDelay = 2;
    /// <summary>
    /// Shield instances are scaled in x and y by the inverse of this value, so the default 4 gives
    /// 0.25.
    /// </summary>
    [SerializeField] protected float shieldPrefabBaseAnimationScale = 4;

    AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

    public HeroIcon CasterHero { get; set; }
    public List<HeroIcon> AffectedHeroes { get; set; }

    protected override void OnShow()
    {
      base.OnShow();
      enabled = true;

      if (CasterHero != null)
      {
        // The caster's position replaces any Point set from outside.
        Point = CasterHero.Position;
      }

      Vector3 position = Point;
      position.z += depthOffset;
      var item = BuildContainer(position, cyclonPrefab);
      item = BuildContainer(position, dustPuffPrefab);
      item = BuildContainer(position, snowFallPrefab);

      // A null list skips all shields, and null entries in the list are skipped one by one.
      if (AffectedHeroes != null)
      {
        float shieldsScale = 1.0f / shieldPrefabBaseAnimationScale;
        Vector3 heroShieldScale = new Vector3(shieldsScale, shieldsScale, 1);
        foreach (var hero in AffectedHeroes)
        {
          if (hero != null)
          {
            position = hero.Position;
            // Shields should appear on top of the unit avatar, that's why "2" is subtracted.
            position.z += depthOffset - 2;
            var shieldInstance = BuildContainer(position, shieldPrefab, true);
            shieldInstance.localScale = heroShieldScale;
            grabber.GrabAnimationsFromObject(shieldInstance.gameObject);
          }
        }
      }
      grabber.PlayGrabbedAnimations(this, 1);

      StartCoroutine(
        InvokeActionAfterDelay(animationTotalTime,
          () => {
            DestroyContainers();
            OnDeactivate();
          }
        )
      );
    }
  }
}
