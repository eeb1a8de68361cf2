using UnityEngine;
using UnityEngine.UI;
using Localization;

/// <summary>
/// Клиппинг заднего фона для вывода соседних карт
/// </summary>
public class HubHUD : MonoBehaviour
{
	[SerializeField]
	private RectTransform[] elements;

	private void Awake()
	{
		// Null entries are skipped; each clone sits at this object's center.
		for (int i = 0, l = elements.Length; i < l; i++)
		{
			if (elements[i] == null) continue;
			var clone = Instantiate(elements[i]) as RectTransform;
			clone.SetParent(transform, false);
			clone.localPosition = Vector3.zero;
		}
	}
}
