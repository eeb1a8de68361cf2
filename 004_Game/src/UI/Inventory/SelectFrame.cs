/*
 * Animated highlight frame placed over the selected slot. SetUp with true moves the frame to a
 * world position, brings it to the front among its siblings and fires the "selected" trigger;
 * SetUp with false hides it. Awake only logs a warning when the Animator or RectTransform is
 * missing.
 */
using UnityEngine;

namespace UI.Inventory
{
	public class SelectFrame : MonoBehaviour
	{
		private const string HIGHLIGHT_TRIGGER = "selected";

		private Animator highlightAnimator;
		private RectTransform goRectTransform;

		private void Awake()
		{
			highlightAnimator = GetComponent<Animator>();
			if (highlightAnimator == null)
			{
				Debug.LogWarning("There is no Animator component on highlight frame object!");
			}

			goRectTransform = GetComponent<RectTransform>();
			if (goRectTransform == null)
			{
				Debug.LogWarning("There is no RectTransform component on highlight frame object!");
			}
		}

		public void SetUp(bool isEnabled, Vector3 newPos = new Vector3())
		{
			if (isEnabled)
			{
				// A repeated call for the same position while the frame is already shown returns
				// early, so the highlight animation does not restart.
				if (gameObject.activeSelf && newPos == transform.position)
				{
					return;
				}

				gameObject.SetActive(true);
				transform.position = newPos;
				goRectTransform.SetAsLastSibling();
				highlightAnimator.SetTrigger(HIGHLIGHT_TRIGGER);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
