/*
 * Debug trigger for ability visuals. After SetupForHero, and only for a non-enemy hero, pressing
 * on this object loads the visual for the hero's class, aims it from this object's position and
 * executes it. Wizard heroes get the fireball visual and Warrior heroes the energy rush; other
 * classes only log a warning. Each spawned visual is destroyed when it raises its deactivation
 * event.
 */
using System;
using UnityEngine.EventSystems;

namespace Battle.Visual
{
    public class TestAbilityExecutor: UnityEngine.MonoBehaviour, IPointerDownHandler
    {
        private const string PATH_TO_ABILITIES_VISUALS = "abilitiesVisuals";

        private bool setupDone;
        private Hero selfHero;
        private bool selfIsEnemy;

        void IPointerDownHandler.OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (this.setupDone && !this.selfIsEnemy)
            {
                switch (this.selfHero.Class)
                {
                    case Match3.Mechanics.Common.HeroClass.Wizard:
                        this.ExecuteFireball();
                        break;
                    case Match3.Mechanics.Common.HeroClass.Warrior:
                        this.ExecuteEnergyRush();
                        break;
                    default:
                        Debug.LogWarning("No ability visual for this hero");
                        break;
                }
            }
        }

        public void SetupForHero(Hero hero, bool isEnemy)
        {
            this.selfHero = hero;
            this.selfIsEnemy = isEnemy;

            this.setupDone = true;
        }

        /// <summary>
        /// Loads every asset of type T in the resources folder and instantiates the first one; it
        /// returns null when none are found.
        /// </summary>
        private T LoadAbility<T>() where T : UnityEngine.Object
        {
            var visuals = UnityEngine.Resources.LoadAll<T>(PATH_TO_ABILITIES_VISUALS);
            T ability = default(T);
            if (visuals != null && visuals.Length > 0)
            {
                ability = Instantiate<T>(visuals[0]);
            }
            return ability;
        }

        private void ExecuteFireball()
        {
            var fireball = LoadAbility<AbilityActiveFireballVisual>();
            fireball.OnDeactivateEvent += this.OnDeactivateEvent;

            fireball.StartPoint = this.transform.position;
            // Sends the fireball to x 0 and to a y of 7 or -7 on the side opposite its start,
            // keeping this object's z.
            fireball.EndPoint = new UnityEngine.Vector3(0, fireball.StartPoint.y > 0 ? -7.0F : 7.0F, this.transform.position.z);

            fireball.Execute(this.selfIsEnemy);
        }

        private void ExecuteEnergyRush()
        {
            var energyRush = LoadAbility<AbilityActiveEnergyRushVisual>();
            energyRush.OnDeactivateEvent += this.OnDeactivateEvent;

            energyRush.Point = this.transform.position;

            energyRush.Execute(this.selfIsEnemy);
        }

        /// <summary>
        /// Unsubscribes before destroying so the handler does not stay attached to the destroyed
        /// visual.
        /// </summary>
        private void OnDeactivateEvent(AbilityVisual ability)
        {
            ability.OnDeactivateEvent -= this.OnDeactivateEvent;
            Destroy(ability.gameObject);
        }
    }
}
