/*
 * Counts completed battles against all battles in non-tutorial areas, writes both numbers into the
 * Text's {0} and {1} placeholders, and sets the slider to their ratio.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class InfoInstancesCount : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Slider slider;

    private void Awake()
    {
        var areas = SingletonBehaviour<Local.AreaSystem>.Instance;
        int passedCount = 0;
        int totalCount = 0;
        for (int areaIndex = 0, areaCount = areas.Count; areaIndex < areaCount; ++areaIndex)
        {
            var area = areas.GetByIndex(areaIndex);
            if (area.IsTutorial)
            {
                continue;
            }

            // Only the instance at each area's first point is counted.
            var instance = area.GetPointByIndex(0).Instance;
            for (int battleIndex = 0, battleCount = instance.Count; battleIndex < battleCount; ++battleIndex)
            {
                var battleInfo = instance.GetBattleInfo(battleIndex);
                if (battleInfo.IsCompleted)
                {
                    ++passedCount;
                }
                ++totalCount;
            }
        }

        var text = GetComponent<UnityEngine.UI.Text>();
        text.text = string.Format(text.text, passedCount, totalCount);

        if (slider != null)
            slider.normalizedValue = (float)passedCount / totalCount;
    }
}
