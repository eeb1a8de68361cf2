/*
 * Shows one reward as a tappable icon with a checked mark. Build stores the reward, the checked
 * flag and a click callback, then picks the icon from the reward's heroes before its items. A tap
 * on an unchecked icon hands this icon to the callback.
 */
using System;
using Local;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdventureMapRewardIcon : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Image rewardIcon;

    [SerializeField]
    private Image checkedIcon;

    private bool isChecked;

    private Action<AdventureMapRewardIcon> onClick;

    public Reward ShowedReward { get; private set; } 

    public void Build(Reward reward, bool isChecked, Action<AdventureMapRewardIcon> onClick)
    {
        this.isChecked = isChecked;
        this.onClick = onClick;
        ShowedReward = reward;
        // The first non-null hero whose icon loads wins, and items are tried only when no hero
        // icon was found; a null reward, or no loadable image, clears the sprite.
        if (rewardIcon != null)
        {
            Sprite icon = null;
            if (reward != null)
            {
                foreach (var heroSettings in reward.HeroesConverted)
                {
                    if (heroSettings != null)
                    {
                        icon = GameObjectsImagesUtils.LoadHeroIcon(heroSettings);
                        if (icon != null)
                            break;
                    }
                }
                if (icon == null)
                {
                    foreach (var item in reward.Items)
                    {
                        if (item != null)
                        {
                            icon = GameObjectsImagesUtils.LoadItemImage(item);
                            if (icon != null)
                                break;
                        }
                    }
                }
            }
            rewardIcon.sprite = icon;
        }

        if (checkedIcon != null)
            checkedIcon.gameObject.SetActive(isChecked);
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Checked icons ignore taps, and without a callback the tap is dropped.
        if (isChecked)
            return;
        if (onClick != null)
            onClick(this);
    }
}
