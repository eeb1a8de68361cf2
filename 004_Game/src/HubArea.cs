/*
 * Sets up one area of the hub map from its id. Initialize looks the area up and checks its inputs.
 * It then either hands the shadow's children to cloudsParent and removes the instance buttons, or
 * removes the shadow, moves the buttons onto mapTransform and renames the object. The Area
 * property resolves the same id lazily.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class HubArea : MonoBehaviour 
{
	[SerializeField]
	private Image mapImage;
	[SerializeField]
	private HubInstanceButton instanceButtonPrefab;
	[SerializeField]
	private int id = -1;
	[SerializeField]
	private GameObject shadow;

	private const string TEXTURES_PATH = "hubTextures/";

	private const string NAME_FORMAT = "Area(id = {0}) - {1}";
	private const string NAME_FORMAT_INST = "Instance(id = {0}) - {1}";

	private const string WARN_ID = "HubArea(name = {0}) has invalid id = {1}";
	private const string WARN_IMAGE = "HubArea(name = {0}; id = {1}).mapImage is null";
	private const string WARN_TRANFORM = "HubArea(name = {0}; id = {1}).mapTransform is null";
	private const string WARN_TEXTURE = "HubArea(name = {0}; id = {1}) - texture \"{2}\" not found";
	private const string WARN_PREFAB = "HubArea(name = {0}; id = {1}).instanceButtonPrefab is null";

    private Local.Area area;

	private bool isInitialized;

	public Local.Area Area
	{
		get
		{
			// The lookup repeats on every read for as long as the result is null.
			if (area == null) area = Local.AreaSystem.Instance.GetById(id);
			return area;
		}
	}

	public void Initialize(Transform mapTransform, Transform cloudsParent)
	{
		// Overwrites any value cached by Area, even with null.
		area = Local.AreaSystem.Instance.GetById(id);

		if (area == null)
		{
			Debug.LogWarningF(WARN_ID, name, id);
			return;
		}

		if (mapTransform == null)
		{
			Debug.LogWarningF(WARN_TRANFORM, name, id);
			return;
		}
		
		if (instanceButtonPrefab == null)
		{
			Debug.LogWarningF(WARN_PREFAB, name, id);
			return;
		}

		// Set only after all three checks pass, and it stays set even when the area then turns out
		// invalid.
		isInitialized = true;

		//not valid isn't opened
		if (!area.IsValid)
		{
			return;
		}

		//area doesn't contain PvE instances - disable it
		if (!area.IsOpenedArea || !GameActivities.Current.PvE)
		{
			// The loop below takes child 0 each time because reparenting removes it from shadow;
			// passing true for worldPositionStays keeps the clouds where they were.
			if (shadow != null)
			{
				while (shadow.transform.childCount > 0) shadow.transform.GetChild(0).SetParent(cloudsParent, true);
			}

			foreach (var button in GetComponentsInChildren<HubInstanceButton>())
			{
				Destroy(button.gameObject);
			}
		}
		else
		{
			if (shadow != null)
			{
				Destroy(shadow);
			}

			foreach (var button in GetComponentsInChildren<HubInstanceButton>())
			{
				button.transform.SetParent(mapTransform, true);
			}

			// For example, Id 3 with Title Forest gives "Area(id = 3) - Forest".
			name = string.Format(NAME_FORMAT, area.Id, area.Title);
		}
	}
}
