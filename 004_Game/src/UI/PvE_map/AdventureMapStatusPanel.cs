/*
 * Shows progress toward unlocking the next PvE area. It compares stars gained against stars
 * needed, and battles completed against all battles in the opened non-tutorial areas up to the
 * current one, each with a checkbox that stays dim until its goal is met. Build stores its
 * arguments in fields because the reward icon click handler reads them later to open the unlock
 * window or a hero info window. When isOnMap is false, the icons ignore clicks.
 */
namespace UI.PvE_map
{
    using UnityEngine;
    using UnityEngine.UI;

    public class AdventureMapStatusPanel : MonoBehaviour
    {
        [SerializeField]
        private float inactiveCheckboxAlpha = 0.25f;

        [SerializeField]
        private Text starsStatsLabel;

        [SerializeField]
        private Text battlesStatsLabel;

        [SerializeField]
        private Image starsStatsCheckboxImage;

        [SerializeField]
        private Image battlesStatsCheckboxImage;

        [SerializeField]
        private AdventureMapRewardIcon reward1;

        [SerializeField]
        private AdventureMapRewardIcon reward2;

        private Local.Area nextAreaInfo;

        private Local.Area currentAreaInfo;

        private int actualStarsCount;

        private int needStarsCount;

        private bool isOnMap;

        public void Build(int actualStarsCount, int needStarsCount, Local.Area nextAreaInfo,
            Local.Area currentAreaInfo, bool isOnMap)
        {
            // Without a current area, the panel is left exactly as it was.
            if (currentAreaInfo == null)
            {
                return;
            }

            // Stars over the target are capped so the label never exceeds the goal: 12 of 10 shows
            // 10/10.
            actualStarsCount = Mathf.Min(actualStarsCount, needStarsCount);

            this.nextAreaInfo = nextAreaInfo;
            this.currentAreaInfo = currentAreaInfo;
            this.actualStarsCount = actualStarsCount;
            this.needStarsCount = needStarsCount;
            this.isOnMap = isOnMap;

            var completedCount = 0;
            var battlesCount = 0;

            // Areas are walked in index order, and each opened non-tutorial area adds every battle
            // of its first point's instance. The walk ends after the current area is counted, or
            // at the first unopened area. With A and B opened and B current, only A and B add
            // battles.
            for (int idx = 0; idx < SingletonBehaviour<Local.AreaSystem>.Instance.Count; idx++)
            {
                var area = SingletonBehaviour<Local.AreaSystem>.Instance.GetByIndex(idx);
                if (!area.IsTutorial && area.IsOpenedArea)
                {
                    var instance = area.GetPointByIndex(0).Instance;
                    for (var i = 0; i < instance.Count; ++i)
                    {
                        var battleInfo = instance.GetBattleInfo(i);
                        battlesCount++;

                        if (battleInfo.IsCompleted)
                            completedCount++;
                    }
                }

                if (!area.IsOpenedArea || currentAreaInfo.Id == area.Id)
                {
                    break;
                }
            }

            // With no battles to report, the whole panel is hidden.
            if (battlesCount < 1)
            {
                gameObject.SetActive(false);
                return;
            }

            bool isStarsCompleted = actualStarsCount >= needStarsCount;
            bool isBattlesCompleted = completedCount >= battlesCount;
            bool isCompleted = isStarsCompleted && isBattlesCompleted;

            SetImageAlpha(starsStatsCheckboxImage, isStarsCompleted ? 1f : inactiveCheckboxAlpha);
            SetImageAlpha(battlesStatsCheckboxImage, isBattlesCompleted ? 1f : inactiveCheckboxAlpha);

            starsStatsLabel.text = $"{actualStarsCount}/{needStarsCount}";
            battlesStatsLabel.text = $"{completedCount}/{battlesCount}";

            // The first icon shows the current area's first reward if it has one. The second
            // always gets no reward, so its click takes the next-area path.
            reward1.Build(currentAreaInfo.GetRewardsCount() > 0 ? currentAreaInfo.GetRewardByIndex(0) : null,
                isCompleted, OnRewardIconClick);
            reward2.Build(null,
                isCompleted, OnRewardIconClick);
        }

        private void OnRewardIconClick(AdventureMapRewardIcon icon)
        {
            // Clicks are dropped during a state switch and off the map, which includes the copy
            // inside UnlockNewAreaWindow built with isOnMap false.
            if (!isOnMap || (StateManager.IsSwitching))
            {
                return;
            }

            // An icon without a reward leads to unlocking the next area, or to a notice that no
            // further area exists.
            if (icon.ShowedReward == null)
            {
                if (nextAreaInfo != null)
                {
                    var unlockNewAreaWindow =
                        Instantiate(WindowPrefabs.Instance.unlockNewAreaWindow);
                    if (unlockNewAreaWindow != null)
                    {
                        unlockNewAreaWindow.Build(actualStarsCount, needStarsCount, nextAreaInfo, currentAreaInfo);
                    }
                }
                else
                {
                    var dialog = Instantiate(WindowPrefabs.Instance.universalConfirmWindowPrefab);
                    dialog.ShowNoMoreArea();
                }
            }
            else
            {
                Game.Settings.HeroSettings heroSettings = null;
                // Picks the first non-null hero of the reward; a reward without heroes opens
                // nothing.
                foreach (var item in icon.ShowedReward.HeroesConverted)
                {
                    if (item == null) continue;

                    heroSettings = item;

                    if (heroSettings != null) break;
                }

                if (heroSettings != null)
                {
                    var heroInfoWindow = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
                    heroInfoWindow.OverrideWindowSortingOrder(5);

                    heroInfoWindow.Build(heroSettings,
                        new Local.HeroProgress(heroSettings, Local.PlayerProgress.Instance), 
                        false);
                    heroInfoWindow.SetUpReceivingState(Localization.Localizer.Instance.Localize("ok"));
                }

            }
        }

        /// <summary>
        /// Only the alpha changes; the colour channels stay as they were.
        /// </summary>
        private void SetImageAlpha(Image image, float alpha)
        {
            var rgba = image.color;
            rgba.a = alpha;
            image.color = rgba;
        }
    }
}
