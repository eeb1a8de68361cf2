/*
 * Clicking this object spawns a new language settings window from the shared window prefab
 * registry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UI;

public class LanguageWindowShower : MonoBehaviour, IPointerClickHandler
{
	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		Instantiate(WindowPrefabs.Instance.languageSettingsPrefab);
	}
}
