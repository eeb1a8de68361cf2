/*
 * A map button for one game instance. Its sprite set follows the instance's state (locked, opened
 * or completed), and pointer down and up swap between the pressed and normal sprites. A click on
 * an opened instance either opens the info window prefab or switches to the Map state. The
 * instance comes from SetInstance or, in Awake, from a non-negative id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Localization;

using UI.InstanceInfo;

public class HubInstanceButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	[Serializable]
	private struct Sprites
	{
		[SerializeField]
		public Sprite normal;
		[SerializeField]
		public Sprite pressed;
		[SerializeField]
		public bool showLabel;
	}

	[SerializeField]
	private Sprites locked;
	[SerializeField]
	private Sprites opened;
	[SerializeField]
	private Sprites completed;

	[SerializeField]
	private Text label;
	[SerializeField]
	private Image labelSprite;
	[SerializeField]
	private int id = -1;

	[SerializeField]
	private InstanceInfoWindow instanceInfoPrefab;

	[NonSerialized]
	private Sprites current;

	private Image image;
	private Local.Instance instance;

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		SetSprite(true);
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		SetSprite(false);
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if (instance != null && instance.IsOpened)
		{
			if (instanceInfoPrefab != null)
			{
				GameObject.Instantiate(instanceInfoPrefab).Show(instance);
			}
			else
			{
				TempStateMapWithMap.SetCurrentInstance(instance);
				StateManager.SetState(StateManager.State.Map);
			}
		}
	}

	public void SetInstance(Local.Instance instance)
	{
		this.instance = instance;

		if (instance != null && label != null)
		{
			Localizer.LocalizeAndShow(label, instance.Title);
		}

		Refresh();
	}

	public void Refresh()
	{
		// Completion is checked only for opened instances; a null or unopened instance shows the
		// locked set.
		if (instance == null ||
			!instance.IsOpened)
		{
			current = locked;
		}
		else if (instance.IsCompleted)
		{
			current = completed;
		}
		else
		{
			current = opened;
		}
		
		SetSprite(false);
	}

	void Awake()
	{
		image = GetComponent<Image>();
		// An id of -1 or lower leaves the button without an instance until SetInstance is called.
		if (id > -1) SetInstance( Local.InstancesSystem.Instance.GetById(id) );
	}
	
	private void SetSprite(bool pressed)
	{
		if (image != null)
		{
			image.sprite = pressed ? current.pressed : current.normal;
			// The pivot follows the sprite's own pivot, so SetNativeSize resizes around the same
			// point.
			image.rectTransform.pivot = GetPivot(image.sprite);
			image.SetNativeSize();
		}

		//HACK: делаем проверку каждый раз, потому что отсоединённый бротой объект не определяет
		//то, что вышестоящий родитель поменял активность.
		if (label != null)
		{
			label.enabled = current.showLabel;
		}

        if (labelSprite != null)
        {
            labelSprite.enabled = current.showLabel;
        }
	}

	private Vector2 GetPivot(Sprite sprite)
	{
		Bounds bounds = sprite.bounds;
		Vector2 center = -bounds.center;
		Vector2 size = bounds.size;
		// Example: bounds centre (0.5, 0) and size (2, 2) give pivot (0.25, 0.5), which is where
		// the sprite's origin lies within its rectangle.
		return new Vector2(center.x / size.x + 0.5f, center.y / size.y + 0.5f);
	}
}
