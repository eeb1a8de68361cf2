/*
 * Drives one status effect icon through its animator triggers. Set picks the sprite for the effect
 * type and lets DestroyAtEnd behaviours remove the animator's object. Each other method fires one
 * trigger, and SetTurn also updates the turn count text.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Game.Battle.Visual
{
	public sealed class EffectIcon : MonoBehaviour
	{
		[SerializeField] Animator animator = null;
		[SerializeField] string showTrigger = "show";
		[SerializeField] string activateTrigger = "activate";
		[SerializeField] string bonusTrigger = "bonus";
		[SerializeField] string hideTrigger = "hide";
		[SerializeField] string turnTrigger = "turn";
		[SerializeField] string bonusOutTrigger = "bonus_out";

		[SerializeField] Image image = null;
		[SerializeField] Text text = null;
		[SerializeField] Text bonusSignText = null;
		[SerializeField] Text bonusText = null;


		public HeroesIconsManager.IconEffectVisualType IconType { get; set; }
		public Animator Animator { get { return animator; } }
		public int Value { get; set; }
		public int NewValue { get; set; }

		public void Set(HeroesIconsManager.IconEffectVisualType type)
		{
			IconType = type;
			image.sprite = HeroesIconsManager.Instance.GetEffectIconByEffectIconType(type);
			{
				var behaviours = animator.GetBehaviours<DestroyAtEnd>();
				foreach (var behaviour in behaviours)
					behaviour.GameObject = animator.gameObject;
			}

			switch (type)
			{
				case HeroesIconsManager.IconEffectVisualType.Bleeding:
				case HeroesIconsManager.IconEffectVisualType.Poison:
				case HeroesIconsManager.IconEffectVisualType.Stun:
					break;
			}
		}

		public void SetActivate()
		{
			animator.SetTrigger(activateTrigger);
		}

		public void SetBonus(int value)
		{
			// Values of 0 and above fire the bonus trigger, while -1 and below fire bonus_out.
			animator.SetTrigger(value > -1 ? bonusTrigger : bonusOutTrigger);

		}

		public void SetTurn(int turns)
		{
			// Zero or negative turns change neither the text nor the animator.
			if (turns < 1)
				return;

			// Turns are halved and rounded up for display: 5 shows 3, 4 shows 2, 1 shows 1.
			turns = Mathf.CeilToInt((float)turns * 0.5f);
			if (text != null)
				text.text = turns.ToString();

			animator.SetTrigger(turnTrigger);
		}

		public void Hide()
		{
			animator.SetTrigger(hideTrigger);
		}
	}
}
