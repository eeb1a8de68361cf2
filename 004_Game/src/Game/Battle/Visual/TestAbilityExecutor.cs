/*
 * Plays a fireball or energy-rush visual from this object's position when it is pressed, chosen by
 * the class of the hero given to SetupForHero. Presses before setup, or on an enemy hero, are
 * ignored. Each spawned visual is destroyed when it raises OnDeactivateEvent.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using Match3.Common;

namespace Game.Battle.Visual
{
	public class TestAbilityExecutor : MonoBehaviour, IPointerDownHandler
	{
		private const string PATH_TO_ABILITIES_VISUALS = "abilitiesVisuals";

		private bool setupDone = false;
		private Hero selfHero;
		private bool selfIsEnemy;

		public void SetupForHero(Hero hero, bool isEnemy)
		{
			selfHero = hero;
			selfIsEnemy = isEnemy;
			setupDone = true;
		}
		
		void IPointerDownHandler.OnPointerDown(PointerEventData eventData) 
		{
			if (!setupDone || selfIsEnemy == true)
				return;
			
			switch (selfHero.Class) {
				case HeroClass.Wizard: 
					ExecuteFireball ();
					break;

				case HeroClass.Warrior:
					ExecuteEnergyRush ();
					break;

				default:
					Debug.LogWarning("No ability visual for this hero");
					break;
			}
		}

		private T LoadAbility <T> () where T : UnityEngine.Object 
		{
			// Loads every asset of type T in the abilitiesVisuals resource folder but instantiates
			// only the first. Returns null when none exist.
			var abilitiesVisuals = Resources.LoadAll<T>(PATH_TO_ABILITIES_VISUALS);
			T ability = null;

			if (abilitiesVisuals != null && abilitiesVisuals.Length > 0) {
				ability = Instantiate(abilitiesVisuals[0]);
			}

			return ability;
		}

		private void ExecuteFireball() 
		{
			var fireballVisual = LoadAbility<AbilityActiveFireballVisual>();
            fireballVisual.OnDeactivateEvent += this.OnDeactivateEvent;

			fireballVisual.StartPoint = this.transform.position;
			// Aims toward y = -7 when starting above zero and toward y = 7 otherwise; x is always
			// 0.
			fireballVisual.EndPoint = new Vector3(selfIsEnemy ? 0f : 0f, fireballVisual.StartPoint.y > 0 ? -7f : 7f, this.transform.position.z);
			fireballVisual.Execute(selfIsEnemy);

			
		}

		private void ExecuteEnergyRush() 
		{
			var energyRushVisual = LoadAbility<AbilityActiveEnergyRushVisual>();
            energyRushVisual.OnDeactivateEvent += this.OnDeactivateEvent;

			energyRushVisual.Point = this.transform.position;
			energyRushVisual.Execute(selfIsEnemy);

		}

        private void OnDeactivateEvent(AbilityVisual ability)
        {
			// Unsubscribes before destroying, so the handler is not left attached to a destroyed
			// visual.
			ability.OnDeactivateEvent -= this.OnDeactivateEvent;
			Destroy(ability.gameObject);
		}

	}
}
