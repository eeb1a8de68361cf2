/*
 * Shows a bonus rune's activation: the rune stays at zero scale until it is destroyed, then builds
 * its effect from a prefab, tints sprites and particles to the hero class, plays the grabbed
 * animations and a sound, and removes itself after a fixed time. The bomb and line subclasses
 * override the sound key and the emergence and destroy durations.
 */
namespace Game.Battle.Visual
{
    using System.Collections;
    using Match3.Common;
    using Match3.Runes;
    using UnityEngine;

    public class RuneBonusVisual : RuneVisual
    {
        [SerializeField]
        protected Transform visualPrefab;
        [SerializeField]
        protected Material[] particlesColorMaterials;

        protected Transform visual;

        [SerializeField]
        protected Match3.Common.Axis axis = Match3.Common.Axis.Vertical;
        public Match3.Common.Axis RuneAxis
        {
            get { return axis; }
            set { axis = value; }
        }
        [SerializeField]
        protected Vector3 iconOffset = Vector3.zero;

        protected AnimatorUtilityGrabber grabber = new AnimatorUtilityGrabber();

        protected virtual string ActivationSound
        {
            get { return "combat_activate_bonus"; }
        }

        /// <summary>
        /// Skips base.Awake and only calls Initialize, which hides the rune at zero scale; since
        /// PlayEmergence does nothing, the rune stays hidden until DestroyAnimation scales it to
        /// one.
        /// </summary>
        protected override void Awake()
        {
            this.Initialize();
        }

        protected override void Initialize()
        {
            this.transform.localScale = Vector3.zero;
        }

        public override void PlayEmergence(Vector3 position, float delay = 0)
        {
        }

        protected override void PlayDestroyInternal(object destroyer, int distanceFromCenter)
        {
            this.StartCoroutine(this.DestroyAnimation(destroyer, distanceFromCenter));
        }

        protected IEnumerator DestroyAnimation(object destroyer, int distanceFromCenter)
        {
            yield return new WaitForSeconds(this.GetPreDestroyDuration(destroyer, distanceFromCenter));

            // The effect prefab is created only at activation, parented with worldPositionStays
            // false so it keeps its prefab-local placement; the grabber then collects animations
            // from the whole object, the new effect included.
            this.visual = Instantiate(this.visualPrefab);
            this.visual.SetParent(this.transform, false);
            this.grabber.GrabAnimationsFromObject(this.gameObject, true, 0f);

            var iconVisual = this.visual.gameObject.GetComponent<RuneBonusLineIconVisual>();

            if (iconVisual != null)
            {
                var icon = iconVisual.IconRoot;
                if (icon != null)
                {
                    float angle = 0;
                    // A horizontal axis turns the icon 90 degrees; vertical or any other value
                    // leaves it at 0.
                    switch (this.axis)
                    {
                        case Match3.Common.Axis.Horizontal:
                            angle = 90;
                            break;
                        default:
                            angle = 0;
                            break;
                    }
                    icon.localRotation = Quaternion2DHelper.RotationWithDegrees(angle);
                    icon.localPosition = this.iconOffset;
                }
            }


            var replacers = this.gameObject.GetComponentsInChildren<RunesSpritesReplacer>(true);

            foreach (var i in replacers)
            {
                i.ApplyReplace(this.HeroClass);
            }


            var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var i in particles)
            {
                var rnd = i.GetComponent<Renderer>() as ParticleSystemRenderer;
                if (rnd != null)
                {
                    int index = 0;
                    // Maps the hero class to a material slot, for example Berserk to 2 and Thief
                    // to 4, with every other class using slot 0, so particlesColorMaterials needs
                    // at least five entries.
                    switch (this.HeroClass)
                    {
                        case Match3.Common.HeroClass.Ranger:
                            index = 1;
                            break;
                        case Match3.Common.HeroClass.Berserk:
                            index = 2;
                            break;
                        case Match3.Common.HeroClass.Warrior:
                            index = 3;
                            break;
                        case Match3.Common.HeroClass.Thief:
                            index = 4;
                            break;
                        default:
                            index = 0;
                            break;
                    }
                    rnd.material = this.particlesColorMaterials[index];
                }
            }

            // One frame passes before the grabbed animations play and another before scaling to
            // one, so the effect appears already running.
            yield return null;

            this.grabber.PlayGrabbedAnimations(this, 1f, -1f, 0f);

            Sounds.PlaySound(this.ActivationSound, 1f, 0.35f);

            yield return null;

            this.transform.localScale = Vector3.one;

            // The object is destroyed outright after 4 seconds rather than pooled.
            yield return new WaitForSeconds(4f);

            Destroy(this.gameObject);
        }
    }
}
