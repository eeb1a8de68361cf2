/*
 * Shows an inspiration effect and hands out mana. When shown, it builds a crowd effect near Point,
 * an optional caster effect and one effect on every squad hero, and plays their grabbed
 * animations. After a short delay it gives each affected hero its mana, and after animationLength
 * it removes everything. All timed work runs on a coroutine host object created here and destroyed
 * at the end. AffectedHeroes and Mana are read as parallel lists, and AllSquadHeroes must be set
 * before showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Battle.Visual
{
    public class AbilityActiveInspiration : AbilityActiveIdleVisual
    {
        [SerializeField]
        private Vector2 dudesOffset = new Vector2(0, 0);
        
        [SerializeField]
        private Vector2 affectedEffectOffset = new Vector2(0, 0);
        
        [SerializeField]
        private Transform dudesPrefab;
        
        [SerializeField]
        private Transform casterEffectPrefab;
        
        [SerializeField]
        private Transform affectedEffectPrefab;

        [SerializeField]
        private float delayBeforeTakeMana = 0.2f;
        
        [SerializeField]
        private float animationLength = 5;

        private AbilityActiveVisual.CoroutineHost coroutiner;

        private Transform dudes;
        
        private Transform casterEffect;

        private AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();
        
        public List<HeroIcon> AffectedHeroes { get; set; }
        
        public List<HeroIcon> AllSquadHeroes { get; set; }
        
        public List<int> Mana { get; set; }

        protected override void OnShow()
        {
            base.OnShow();
            
            // Point itself is shifted by depthOffset, so every later build that uses Point shares
            // that depth.
            Vector3 temp = Point;
            temp.z += depthOffset;
            Point = temp;
            
            var coroutinerObj = new GameObject("coroutiner");
            coroutiner = coroutinerObj.AddComponent<CoroutineHost>();

            PlaceObjectInSelf(coroutinerObj, true);

            dudes = BuildContainer(Point, dudesPrefab, false);
            dudes.position += new Vector3(dudesOffset.x, dudesOffset.y, 0);
            grabber.GrabAnimationsFromObject(dudes.gameObject, true);
            var canvas = dudes.gameObject.GetComponentInChildren<Canvas>();
            // Overriding sorting lets the crowd's nested canvas use its own sort order instead of
            // its parent's.
            if (canvas != null)
            {
                canvas.overrideSorting = true;
            }

            if(casterEffectPrefab != null)
            {
                casterEffect = BuildContainer(Point, casterEffectPrefab, false);
                grabber.GrabAnimationsFromObject(casterEffect.gameObject, true);
            }
            
            // There is no null check here, so every entry must be a hero. Each gets its effect
            // shifted by affectedEffectOffset in x and y and by depthOffset in z.
            foreach (var allSquadHero in AllSquadHeroes)
            {
                temp = allSquadHero.Position;
                temp.x += affectedEffectOffset.x;
                temp.y += affectedEffectOffset.y;
                temp.z += depthOffset;
                var container = BuildContainer(temp, affectedEffectPrefab, true);
                grabber.GrabAnimationsFromObject(container.gameObject, true);
            }

            grabber.PlayGrabbedAnimations(coroutiner);

            coroutiner.StartCoroutine(TakeMana());
            coroutiner.StartCoroutine(DeactivateWithDelay(animationLength));
        }

        private IEnumerator TakeMana()
        {
            yield return new WaitForSeconds(delayBeforeTakeMana);

            // Mana[index] goes to AffectedHeroes[index], so Mana needs at least as many entries as
            // AffectedHeroes. For example, Mana [10, 5] gives the first hero 10 and the second 5.
            for (int index = 0, cnt = AffectedHeroes.Count; index < cnt; index++)
            {
                AffectedHeroes[index].ReceiveMana(Mana[index]);
            }
            
        }


        /// <summary>
        /// Counts down once per frame. After removing the containers and deactivating, it destroys
        /// the host object that runs it.
        /// </summary>
        private IEnumerator DeactivateWithDelay(float delay)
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
