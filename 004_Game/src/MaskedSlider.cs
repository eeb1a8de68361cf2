/*
 * Drives a horizontal bar by sliding a mask and a bar in opposite directions inside this
 * RectTransform, with an optional "value / max" label. Progress is stored as a 0–1 fraction, and
 * IntValue and MaxValue convert it to and from integers. The MaxValue, Progress and Inverse
 * setters call UpdateProgress to reposition both transforms. Inverse also mirrors the mask's
 * horizontal scale.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public sealed class MaskedSlider : MonoBehaviour {

	[SerializeField] private RectTransform mask;
	[SerializeField] private RectTransform bar;
	[SerializeField] private bool inverse;
	[SerializeField] private Text text;
	[SerializeField, Range(0.0f, 1.0f)] private float progress;
	[SerializeField] private int maxValue = 100;
	[SerializeField] private float spriteScale = 1.0f;

	public int MaxValue {
		get { return maxValue; }
		set {
			maxValue = Mathf.Max(0, value);
			UpdateProgress();
		}
	}

	public int IntValue {
		get { return Mathf.RoundToInt(Progress * MaxValue); }
		// Example: a value of 30 with max 120 stores progress 0.25, and reading IntValue rounds
		// 0.25 * 120 back to 30.
		set { Progress = (float)Mathf.Clamp(value, 0, MaxValue) / (float)MaxValue; }
	}

	public float Progress {
		get { return progress; }
		set {
			progress = Mathf.Clamp01(value);
			UpdateProgress();
		}
	}

	public Vector3 EdgePosition {
		get {
			Vector3 direction = inverse ? Vector3.left : Vector3.right;
			return mask.localPosition + (mask.sizeDelta.x / 2.0f) * direction;
		}
	}

	public bool Inverse {
		get { return inverse; }
		set {
			inverse = value;
			UpdateProgress();
			mask.localScale = new Vector3(inverse ? spriteScale : -spriteScale, spriteScale, 1.0f);
		}
	}

	private void Awake()
	{
		Inverse = inverse;
	}

	private void UpdateProgress()
	{
		if (mask == null || bar == null) {
			return;
		}

		progress = Mathf.Clamp01(progress);

		RectTransform rectTransform = GetComponent<RectTransform>();
		Vector2 size = rectTransform.sizeDelta;
		mask.sizeDelta = size;
		bar.sizeDelta = size;

		float inverseValue = inverse ? -1.0f : 1.0f;

		Vector3 position = mask.localPosition;
		// With width 200 and progress 0.25, the mask moves to x -150 and the bar to x +150. Both
		// signs flip when inverse is set.
		position.x = -size.x * (1.0f - progress) * inverseValue;
		position.y = 0.0f;
		mask.localPosition = position;

		position = bar.localPosition;
		position.x = size.x * (1.0f - progress) * inverseValue;
		position.y = 0.0f;
		bar.localPosition = position;

		if (text != null) {
			text.text = string.Format("{0} / {1}", IntValue, maxValue);
		}
	}
}
