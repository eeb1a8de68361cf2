/*
 * Draws count minus one separators spaced evenly between two fixed end separators, dividing the
 * meter into count parts.
 */
using UnityEngine;
using Elsarex.Framework;

namespace UI.HeroInfo
{
	public class ManaMeter : MonoCached
	{
		[SerializeField]
		private RectTransform separatorPrefab;


		[SerializeField]
		private RectTransform firstSeparator;


		[SerializeField]
		private RectTransform lastSeparator;


		public void Build(int count)
		{
			if (count <= 0)
			{
				Debug.LogError("Build failed : Argument 'count' has invalid value.");

				return;
			}

			for (int i = 1; i < count; ++i)
			{
				// Positions are world-space fractions i/count of the span, so count 4 puts
				// separators at a quarter, half and three quarters. Separators from earlier calls
				// are not removed.
				Vector3 localPosition = firstSeparator.position + (lastSeparator.position - firstSeparator.position) *
					((float)i / (float)count);

				RectTransform separator = Instantiate(separatorPrefab);

				if (separator == null)
				{
					Debug.LogWarning("Build failed : Instantiate(separatorPrefab) returned null");

					return;
				}

				separator.SetParent(transform);
				separator.position = localPosition;
				separator.localScale = Vector3.one;
			}
		}
	}
}
