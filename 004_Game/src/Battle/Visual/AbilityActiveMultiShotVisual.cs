/*
 * Flies an arrow along the base class's point-to-point path and spawns a damage effect at the
 * target when the flight ends. Execute moves both points 10 units in z and shortens the path by
 * offset, so the arrow stops short while the damage appears at the real target. After flyEndDelay
 * the arrow is released and the visual deactivates, unless a newer shot has replaced the arrow in
 * the meantime.
 */
using UnityEngine;

using System.Collections;

namespace Battle.Visual
{
  public class AbilityActiveMultiShotVisual : AbilityActiveP2PVisual
  {
    [SerializeField] GameObject arrowPrefab;
    [SerializeField] GameObject damagePrefab;
    [SerializeField] float shotDelay = 0.1f;
    [SerializeField] float damageLifeTime = 1f;
    [SerializeField] float offset;
    [SerializeField] float flyEndDelay = 0.2f;

    GameObject arrow;
    GameObject damage;
    Vector3 damagePoint = Vector3.zero;

    public float ShotDelay
    {
      get
      {
        return shotDelay;
      }
    }

    public override void Execute(bool isEnemy)
    {
      base.Execute(isEnemy);
      var pos = StartPoint;
      pos.z -= 10;
      StartPoint = pos;

      pos = EndPoint;
      pos.z -= 10;
      EndPoint = pos;

      damagePoint = EndPoint;

      // Only x and y are shortened, because of the Vector2 conversion. Example: start (0,0), end
      // (10,0) and offset 2 move EndPoint to (8,0), while damagePoint stays at (10,0).
      Vector2 direction = (EndPoint - StartPoint).normalized * offset;
      EndPoint -= (Vector3)direction;
    }

    protected override void Prepare()
    {
      base.Prepare();
    }

    void CreateDamage()
    {
      damage = Instantiate(damagePrefab) as GameObject;
      damage.transform.SetParent(transform.parent, false);
      damage.transform.position = damagePoint;
      Destroy(damage, damageLifeTime);
    }

    protected override void FlyStart()
    {
      base.FlyStart();

      arrow = Instantiate(arrowPrefab, Vector3.zero, Quaternion.identity) as GameObject;
      arrow.transform.SetParent(transform, false);

      transform.position = StartPoint;
      // The arrow was parented with local placement, so it sits at this transform's origin and
      // follows this position and rotation toward EndPoint.
      transform.rotation = Quaternion2DHelper.RotationWithDirection(EndPoint - StartPoint, -Mathf.PI/2);

      var particles = arrow.GetComponentsInChildren<ParticleSystem>(true);
      // The search includes inactive systems. The prefab needs at least one, and only the first is
      // activated, played and then cleared at the end of the frame.
      var ps = particles[0];
      ps.gameObject.SetActive(true);
      ps.Play();
      Coroutiner.StartCoroutine( RemoveParticles(ps) );
    }

    IEnumerator RemoveParticles( ParticleSystem ps ) {
      yield return new WaitForEndOfFrame();
      ps.Clear();
    }

    protected override void Fly(Vector3 position)
    {
      base.Fly(position);
      transform.position = position;

    }

    protected override void FlyEnd()
    {
      CreateDamage();
      Coroutiner.StartCoroutine(FlyEndPostActions());
    }

    IEnumerator FlyEndPostActions()
    {
      var shot = arrow;
      yield return new WaitForSeconds(flyEndDelay);
      // A later FlyStart replaces arrow during the wait, and the newer shot then owns release and
      // deactivation.
      if (arrow != shot)
        yield break;
      ReleaseArrow();
      OnDeactivate();
    }

    void ReleaseArrow()
    {
      if (arrow == null)
        return;
      var dontDestroy = arrow.GetComponentsInChildren<ParticleSystemAutoDestroy>();
      foreach (var o in dontDestroy)
      {
        var ps = o.GetComponent<ParticleSystem>();
        if (ps != null)
        {
          ps.Stop();
          ps.loop = false;
        }
        PlaceObjectInSelf(o);
      }
      Destroy(arrow);
      arrow = null;
    }

    protected override void OnEffectCancel()
    {
      base.OnEffectCancel();
      Fly(EndPoint);
      CreateDamage();
      ReleaseArrow();
    }
  }
}
