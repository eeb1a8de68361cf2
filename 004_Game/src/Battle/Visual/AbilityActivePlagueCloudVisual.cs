/*
 * Throws a barrel along the point-to-point path. Prepare places a boom at EndPoint and a glow at
 * StartPoint; the barrel stays hidden until FlyStart and then follows each Fly position. At FlyEnd
 * the base deactivates, a skull and skull particles are placed on each affected hero, and endTime
 * seconds later all containers are destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle.Visual
{
  public class AbilityActivePlagueCloudVisual : AbilityActiveP2PVisual
  {
    [SerializeField] Transform barrelPrefab;
    [SerializeField] Transform skullPrefab;
    [SerializeField] Transform skullParticlesPrefab;
    [SerializeField] Transform boomPrefab;
    [SerializeField] Transform iconGlowPrefab;
    [SerializeField] float endTime = 5f;
    [SerializeField] float damageLifeTime = 1f;

    Transform barrel;
    Transform boom;

    public List<HeroIcon> AffectedHeroes { get; set; }

    protected override void Prepare()
    {
      base.Prepare();

      var position = StartPoint;
      position.z += depthOffset;
      StartPoint = position;

      position = EndPoint;
      position.z += depthOffset;
      EndPoint = position;

      // This runs after the depth shift, so the boom uses the shifted EndPoint. It is parented to
      // this object's parent and destroyed after damageLifeTime.
      CreateDamage();
      BuildContainer(StartPoint, iconGlowPrefab);

      barrel = BuildContainer(StartPoint, barrelPrefab);
      barrel.gameObject.SetActive(false);
    }

    protected override void FlyStart()
    {
      base.FlyStart();
      barrel.gameObject.SetActive(true);
    }

    protected override void Fly(Vector3 position)
    {
      base.Fly(position);
      barrel.position = position;
    }

    protected override void FlyEnd()
    {
      base.FlyEnd();
      // AffectedHeroes must be set before the flight ends.
      foreach (var hero in AffectedHeroes)
      {
        BuildContainer(hero.Position, skullPrefab);
        BuildContainer(hero.Position, skullParticlesPrefab);
      }
      StartCoroutine(this.DelayDestroy());
    }

    IEnumerator DelayDestroy()
    {
      float delay = endTime;
      while (delay > 0)
      {
        delay -= Time.deltaTime;
        yield return null;
      }
      DestroyContainers();
    }

    /// <summary>
    /// On cancel, the barrel snaps to EndPoint and the usual end still runs, so the skulls still
    /// appear.
    /// </summary>
    protected override void OnEffectCancel()
    {
      base.OnEffectCancel();
      Fly(EndPoint);
      FlyEnd();
    }

    void CreateDamage()
    {
      boom = Instantiate(boomPrefab) as Transform;
      boom.SetParent(transform.parent, false);
      boom.position = EndPoint;
      Destroy(boom.gameObject, damageLifeTime);
    }
  }
}
