/*
 * On start, holds a scroll view at its top with zero velocity for a set time, then restores its
 * inertia.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HeroInfo
{
	public class WindowScrollFix : MonoBehaviour 
	{
		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private float delay = 0.8f;

		protected void Start()
		{
			StartCoroutine(FixScrollVelocityOnShow());
		}

		private IEnumerator FixScrollVelocityOnShow()
		{
			if (scrollRect == null)
			{
				yield break;
			}

			var scrollInertia = scrollRect.inertia;
			// Inertia stays off during the hold, and each frame pins the content until delay
			// seconds, 0.8 by default, have passed.
			scrollRect.inertia = false;
			var time = delay;
			while(time > 0)
			{
				scrollRect.velocity = Vector2.zero;
				scrollRect.verticalNormalizedPosition = 1f;
				time = time - Time.deltaTime;
				yield return null;
			}

			scrollRect.inertia = scrollInertia;
		}
	}
}
