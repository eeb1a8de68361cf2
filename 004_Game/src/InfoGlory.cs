/*
 * Shows glory progress toward the next rank on the slider and in text, plus an icon for the next
 * rank's reward. Awake first hides every reward icon and the rarity frame. If the player is below
 * the last rank, it shows exactly one icon for Rank[Grade + 1].Reward, chosen by a fixed priority.
 * At the last rank no icon is shown, and the text comes from a localization key instead of
 * numbers.
 */
using System.Linq;
using UnityEngine;
using Game.Common;
using Game.Settings;

[RequireComponent(typeof(UnityEngine.UI.Slider))]
public sealed class InfoGlory : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Text gloryProgressText;
    [SerializeField] private UnityEngine.UI.Image coinsPackIcon;
    [SerializeField] private UnityEngine.UI.Image gemIcon;
    [SerializeField] private UnityEngine.UI.Image heroesSquadSlotIcon;
    [SerializeField] private UnityEngine.UI.Image itemIcon;
    [SerializeField] private UnityEngine.UI.Image heroIcon;
    [SerializeField] private UnityEngine.UI.Image emptyIcon;

    [SerializeField] private GameObject rarityRoot;
    [SerializeField] private GameObject[] rarities;

    private void Awake()
    {
        var playerProgress = Local.PlayerProgress.Instance;

        // Fraction of target glory reached, with 0 when the target is not positive so there is no
        // division by zero. Example: 150 of 600 gives 0.25.
        GetComponent<UnityEngine.UI.Slider>().normalizedValue = playerProgress.TargetGlory > 0 ? (float)playerProgress.Glory / (float)playerProgress.TargetGlory : 0.0f;

        coinsPackIcon.gameObject.SetActive(false);
        gemIcon.gameObject.SetActive(false);
        heroesSquadSlotIcon.gameObject.SetActive(false);
        itemIcon.gameObject.SetActive(false);
        heroIcon.gameObject.SetActive(false);
        emptyIcon.gameObject.SetActive(false);

        RaritySetEnabled(false);

        // Grade indexes Rank, and the last index counts as max. Example: with five ranks, Grade 4
        // is max, while Grade 3 shows the reward of Rank[4].
        var isMax = playerProgress.Grade >= SingletonBehaviour<PlayerSettings>.Instance.Rank.Length - 1;
        if (isMax == false)
        {
            var reward = SingletonBehaviour<PlayerSettings>.Instance.Rank[playerProgress.Grade + 1].Reward;
            if (reward == null)
            {
                emptyIcon.gameObject.SetActive(true);
            }
            else if (reward.Gold > 0)
            {
                coinsPackIcon.gameObject.SetActive(true);
            }
            else if (reward.Diamond > 0)
            {
                gemIcon.gameObject.SetActive(true);
            }
            else if (reward.Items != null && reward.Items.Length > 0)
            {
                // The rarity frame and the image come from the first item only, even when the
                // reward holds several items.
                RaritySetEnabled(true, reward.Items.First().Rarity);
                itemIcon.gameObject.SetActive(true);
                itemIcon.sprite = GameObjectsImagesUtils.LoadItemImage(reward.Items.FirstOrDefault());
            }
            else if (reward.Heroes != null && reward.Heroes.Length > 0)
            {
                RaritySetEnabled(true, reward.Heroes.First().Rarity);
                heroIcon.gameObject.SetActive(true);
                heroIcon.sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(reward.Heroes.FirstOrDefault(), null, GameObjectsImagesUtils.HeroImageType.Icon);
            }
            else if(reward.SquadSlots > 0)
            {
                heroesSquadSlotIcon.gameObject.SetActive(true);
            }
            else
            {
                emptyIcon.gameObject.SetActive(true);
            }
        }

        if (gloryProgressText != null)
        {
            if (isMax)
            {
                Localization.Localizer.LocalizeAndShow(gloryProgressText, "full rang");
            }
            else
            {
                gloryProgressText.text = string.Format("{0}/{1}", playerProgress.Glory, playerProgress.TargetGlory);
            }
        }
    }

    /// <summary>
    /// With enable false only the root is hidden. With true the root is shown, every frame is
    /// hidden, and one of the first four frames is turned on by rarity; a rarity outside these four
    /// cases leaves all frames hidden.
    /// </summary>
    private void RaritySetEnabled(bool enable, Game.Settings.Rarity rarity = Game.Settings.Rarity.Common)
    {
        if (!enable)
        {
            rarityRoot.SetActive(false);
            return;
        }

        rarityRoot.SetActive(true);
        foreach (var item in rarities)
        {
            item.SetActive(false);
        }

        switch (rarity)
        {
            case Rarity.Common:
                rarities[0].SetActive(true);
                break;
            case Rarity.Rare:
                rarities[1].SetActive(true);
                break;
            case Rarity.Epic:
                rarities[2].SetActive(true);
                break;
            case Rarity.Legendary:
                rarities[3].SetActive(true);
                break;
        }
    }
}
