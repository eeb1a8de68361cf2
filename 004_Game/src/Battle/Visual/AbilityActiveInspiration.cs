/*
 * Shows an inspiration visual: dudes and a caster effect at Point, and an effect on every hero of
 * the squad, with all their animations grabbed and played together. Playback and both timers run
 * on a helper GameObject that carries a private Coroutiner component; it is placed under this
 * object and destroyed at the end. After delayBeforeTakeMana seconds, each entry of AffectedHeroes
 * receives the Mana amount at the same index. After animationLength seconds, the containers are
 * destroyed and the visual deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Visual
{
  public class AbilityActiveInspiration : AbilityActiveIdleVisual
  {
    [SerializeField] Transform dudesPrefab;
    [SerializeField] Transform casterEffectPrefab;
    [SerializeField] Transform affectedEffectPrefab;
    [SerializeField] Vector2 dudesOffset = new Vector2(0, 0);
    [SerializeField] Vector2 affectedEffectOffset = new Vector2(0, 0);
    [SerializeField] float delayBeforeTakeMana = 0.2f;
    [SerializeField] float animationLength = 5f;

    AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
    MonoBehaviour coroutiner;
    Transform dudes;
    Transform casterEffect;

    public List<HeroIcon> AffectedHeroes { get; set; }
    public List<HeroIcon> AllSquadHeroes { get; set; }
    public List<int> Mana { get; set; }

    protected override void OnShow()
    {
      base.OnShow();

      Vector3 position = Point;
      position.z += this.depthOffset;
      // Point keeps the depth offset, so the dudes and the caster effect are built at that depth.
      Point = position;

      GameObject coroutinerHolder = new GameObject("coroutiner");
      coroutiner = coroutinerHolder.AddComponent<Coroutiner>();
      PlaceObjectInSelf(coroutinerHolder);

      dudes = BuildContainer(Point, dudesPrefab);
      dudes.position += new Vector3(dudesOffset.x, dudesOffset.y);
      grabber.GrabAnimationsFromObject(dudes.gameObject);

      casterEffect = BuildContainer(Point, casterEffectPrefab);
      grabber.GrabAnimationsFromObject(casterEffect.gameObject);

      // Effects go on AllSquadHeroes, while mana goes only to AffectedHeroes.
      foreach (var hero in AllSquadHeroes)
      {
        position = hero.Position;
        position.x += affectedEffectOffset.x;
        position.y += affectedEffectOffset.y;
        position.z += depthOffset;
        var affectedEffect = BuildContainer(position, affectedEffectPrefab, true);
        grabber.GrabAnimationsFromObject(affectedEffect.gameObject);
      }
      grabber.PlayGrabbedAnimations(coroutiner);
      // These run on the helper rather than on this component, so they end when the helper is
      // destroyed.
      coroutiner.StartCoroutine(TakeMana());
      coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
    }

    private class Coroutiner : MonoBehaviour { }

    IEnumerator TakeMana()
    {
      yield return new WaitForSeconds(delayBeforeTakeMana);
      // Mana is indexed by AffectedHeroes' count, so it must hold at least that many entries.
      for (int i = 0, l = AffectedHeroes.Count; i < l; i++)
      {
        AffectedHeroes[i].ReceiveMana(Mana[i]);
      }
    }

    IEnumerator DeactivateWithDelay(float delay)
    {
      while (delay > 0)
      {
        delay -= Time.deltaTime;
        yield return null;
      }
      DestroyContainers();
      OnDeactivate();
      Object.Destroy(coroutiner.gameObject);
    }
  }
}
