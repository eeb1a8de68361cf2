/*
 * Shows a visual that gives mana to heroes: an icon and bubbles over the caster, then for each
 * affected hero a bottle beside the caster plus mana and mana-effect objects on that hero, chosen
 * by horizontal distance. All spawned animations are collected in one grabber and started
 * together, and a hero receives its mana when its bottle animation ends. After animationTime
 * seconds the containers are destroyed and the visual deactivates. Mana is read by the same index
 * as AffectedHeroes, so it needs at least as many entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Visual
{
  public class AbilityActiveHourOfGloryVisual : AbilityActiveIdleVisual
  {
    [SerializeField] Transform iconPrefab;
    [SerializeField] Transform iconBabblesPrefab;
    [SerializeField] Transform bottleNearPrefab;
    [SerializeField] Transform bottleMiddlePrefab;
    [SerializeField] Transform bottleFarPrefab;
    [SerializeField] Transform manaNearPrefab;
    [SerializeField] Transform manaMiddlePrefab;
    [SerializeField] Transform manaFarPrefab;
    [SerializeField] Transform manaEffectNearPrefab;
    [SerializeField] Transform manaEffectMiddlePrefab;
    [SerializeField] Transform manaEffectFarPrefab;
    /// <summary>
    /// Horizontal offset of the bottle from the caster, with its sign flipped toward the hero's
    /// side: with -4, a hero on the right gets the bottle at caster x + 4 and a hero on the left
    /// gets it at caster x - 4.
    /// </summary>
    [SerializeField] float originalIconPositionX = -4f;
    /// <summary>
    /// Both thresholds are strict: a horizontal distance of exactly 5 picks the middle prefabs, and
    /// exactly 2.5 picks the near ones.
    /// </summary>
    [SerializeField] float farDistanceLimit = 5f;
    [SerializeField] float middleDistanceLimit = 2.5f;
    [SerializeField] float animationsOffset = -1f;
    [SerializeField] float animationTime = 4f;

    AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

    public HeroIcon CasterHero { get; set; }

    public List<HeroIcon> AffectedHeroes { get; set; }
    public List<int> Mana { get; set; }

    protected override void OnShow()
    {
      base.OnShow();
      if(CasterHero == null)
      {
        Debug.LogWarning("Ability visual HourOfGlory CasterHero is NULL");
        return;
      }
      var position = AbilityVisual.PositionOfHeroIcon(CasterHero);
      position.z += depthOffset;
      var item = BuildContainer(position, iconPrefab, true);
      grabber.GrabAnimationsFromObject(item.gameObject);
      item = BuildContainer(position, iconBabblesPrefab, true);
      grabber.GrabAnimationsFromObject(item.gameObject);

      for (int i = 0; i < AffectedHeroes.Count; i++)
      {
        var heroIcon = AffectedHeroes[i];
        var manaReceive = Mana[i];
        // Bottles.
        var heroPosition = AbilityVisual.PositionOfHeroIcon(heroIcon);
        heroPosition.z += depthOffset;
        // Only x is compared, and d keeps its sign for the mirroring below. Example: caster x 0
        // and hero x -3 give distance 3, which is above 2.5 but not above 5, so the middle prefabs
        // are used.
        var d = heroPosition.x - position.x;
        var distance = Mathf.Abs(d);
        Transform bottlePrefab = null;
        Transform manaPrefab = null;
        Transform manaEffectPrefab = null;
        if (distance > farDistanceLimit)
        {
          bottlePrefab = bottleFarPrefab;
          manaPrefab = manaFarPrefab;
          manaEffectPrefab = manaEffectFarPrefab;
        }
        else if (distance > middleDistanceLimit)
        {
          bottlePrefab = bottleMiddlePrefab;
          manaPrefab = manaMiddlePrefab;
          manaEffectPrefab = manaEffectMiddlePrefab;
        }
        else
        {
          bottlePrefab = bottleNearPrefab;
          manaPrefab = manaNearPrefab;
          manaEffectPrefab = manaEffectNearPrefab;
        }
        bottlePrefab = BuildContainer(new Vector3(position.x - (d < 0 ? -originalIconPositionX : originalIconPositionX), position.y, position.z), bottlePrefab, true);
        // A negative x scale mirrors the bottle when the hero lies to the left of the caster.
        if (d < 0)
          bottlePrefab.localScale = new Vector3(-1, 1, 1);
        grabber.GrabAnimationsFromObject(bottlePrefab.gameObject);
        // Setup mana receive actions on animation end events.
        var animators = bottlePrefab.gameObject.GetComponentsInChildren<Animator>(false);
        // Only the first animator carrying an AnimatorStateEndListener gets the handler, so each
        // hero receives its mana once. heroIcon and manaReceive are declared inside the loop, so
        // every closure keeps its own hero and amount.
        foreach (Animator animator in animators)
        {
          var animatorStateEndBehaviour = animator.GetBehaviour<AnimatorStateEndListener>();
          if (animatorStateEndBehaviour != null)
          {
            animatorStateEndBehaviour.OnStateEnd += () =>
            {
              heroIcon.ReceiveMana(manaReceive);
            };
            break;
          }
        }
        // Mana.
        var mana = BuildContainer(heroPosition, manaPrefab, true);
        grabber.GrabAnimationsFromObject(mana.gameObject);
        // Mana effects.
        var manaEffect = BuildContainer(heroPosition, manaEffectPrefab, true);
        grabber.GrabAnimationsFromObject(manaEffect.gameObject);
      }

      grabber.PlayGrabbedAnimations(this, 1, animationsOffset);

      StartCoroutine(
        InvokeActionAfterDelay(animationTime,
          () => {
            DestroyContainers();
            OnDeactivate();
          }
        )
      );
    }
  }
}
