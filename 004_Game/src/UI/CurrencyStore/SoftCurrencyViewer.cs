/*
 * Keeps a Text showing the player's Gold count. Start writes the value directly. Each Update that
 * sees a different value restarts an eased count from the number currently displayed to the new
 * one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.CurrencyStore
{
	[RequireComponent(typeof(Text))]
	public class SoftCurrencyViewer : MonoBehaviour
	{
		public Text Text { get; private set; }

		private int lastValue;

		void Start ()
		{
			Text = GetComponent<Text>();

			if (Local.PlayerProgress.Instance != null )
				Text.text = (lastValue = Local.PlayerProgress.Instance.Gold).ToString();
		}
		void Update ()
		{
			if (Local.PlayerProgress.Instance != null)
			{
				int value = Local.PlayerProgress.Instance.Gold;
				if (value != lastValue)
				{
					StopAllCoroutines();
					// Parsing the displayed text lets an interrupted count continue from the
					// number on screen.
					StartCoroutine(Animation(int.Parse(Text.text), lastValue = value));
				}
			}
		}

		IEnumerator Animation(int from, int to)
		{
			float time = 0;
			while (time <= 1f)
			{
				// Cosine easing over one second of unscaled time gives a factor of 0 at the start,
				// 0.5 at half a second and 1 at the end.
				Text.text = Mathf.RoundToInt(Mathf.Lerp(from, to,
					(1 - Mathf.Cos(Mathf.Clamp01(time) * Mathf.PI)) * 0.5f)).ToString();

				time += Time.unscaledDeltaTime;
				yield return null;
			}
			Text.text = to.ToString();
		}
	}
}
