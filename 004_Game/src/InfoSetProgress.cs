/*
 * Shows how many hero sets are complete against how many exist, as text and on a slider.
 */
using System.Linq;
using Game.Common;
using Local;
using UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public sealed class InfoSetProgress : MonoBehaviour
{
    [SerializeField]
    private Slider slider;

    /// <summary>
    /// The total skips sets that contain a hero id of 0. The obtained count applies IsHeroSetFull
    /// to every set, then the Text's format string gets both numbers.
    /// </summary>
    private void Awake()
    {
        // Количество сетов всего
        int totalCount = PlayerProgress.Instance.SetsOfHeroes
            .Where(heroesSet => !heroesSet.settings.Heroes.Any(id => id == 0))
            .Count();
        // Количество сетов где каждый из 3 героев есть
        int obtainedCount = PlayerProgress.Instance.SetsOfHeroes
            .Select(heroesSet => PlayerProgress.Instance.IsHeroSetFull(heroesSet))
            .Where(x => x)
            .Count();

        var text = GetComponent<UnityEngine.UI.Text>();
        text.text = string.Format(text.text, obtainedCount, totalCount);

        if (slider != null)
            slider.normalizedValue = (float)obtainedCount / totalCount;
    }
}
