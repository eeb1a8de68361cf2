/*
 * Shows a buff icon by animation. Set assigns the effect sprite, points AnimatorsCooperation
 * behaviours at the given effect icon animator and DestroyAtEnd behaviours at this animator's
 * object, then fires the show trigger. It also starts a coroutine that passes the target's world
 * position to the animator.
 */
using UnityEngine;
using System.Collections;

namespace Game.Battle.Visual
{
	public sealed class BuffIcon : MonoBehaviour
	{
		[SerializeField] Animator animator = null;
		[SerializeField] string showTrigger = "show";
		[SerializeField] string xParameter = string.Empty;
		[SerializeField] string yParameter = string.Empty;
		[SerializeField] UnityEngine.UI.Image image = null;

		bool applyTargetPositionImmidiate;

		public void Set(HeroesIconsManager.IconEffectVisualType type, Animator effectIconAnimator, Transform targetPosition, bool applyTargetPositionImmidiate = false)
		{
			image.sprite = HeroesIconsManager.Instance.GetEffectIconByEffectIconType(type);
			this.applyTargetPositionImmidiate = applyTargetPositionImmidiate;

			{
				var behaviours = animator.GetBehaviours<AnimatorsCooperation>();
				foreach (var behaviour in behaviours)
					behaviour.AnotherAnimator = effectIconAnimator;
			}

			{
				var behaviours = animator.GetBehaviours<DestroyAtEnd>();
				foreach (var behaviour in behaviours)
					behaviour.GameObject = animator.gameObject;
			}

			StartCoroutine(SetPosition(targetPosition));
			animator.SetTrigger(showTrigger);
		}

		IEnumerator SetPosition(Transform targetPosition)
		{
			// The target position is read one frame after Set, not at the time of the call.
			yield return null;

			var position = targetPosition.position;
			animator.SetFloat(xParameter, position.x);
			animator.SetFloat(yParameter, position.y);

			// Without the flag, only the animator parameters carry the position.
			if (applyTargetPositionImmidiate)
				transform.position = position;
		}
	}
}
