/*
 * Fills the Text's own format string with heroes obtained and total heroes, and sets the slider to
 * their ratio.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public sealed class InfoHeroesCount : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Slider slider;

    private void Awake()
    {
        // The total counts heroes whose EarnType is not None and whose id equals the player's
        // current-rarity hero id for that hero.
        var heroes = MultitonBehaviour<object, Game.Settings.HeroSettings>.AllInstances.Where(hero => hero.EarnType != Game.Settings.EarnType.None && hero.Id == Local.PlayerProgress.Instance.GetCurrentRarityHeroId(hero.Id)).ToArray();

		var playerHeroes = Local.PlayerProgress.Instance.HeroesInSquadAndCollection.Select(hero => hero.Settings);
        
        int obtainedCount = 0;
        int totalCount = heroes.Count();

        // Each hero in the squad and the collection whose settings are in that list adds one, so
        // repeated settings are counted each time.
        foreach (var hero in playerHeroes)
        {
            if(heroes.Contains(hero))
            {
                ++obtainedCount;
            }
        }

        var text = GetComponent<UnityEngine.UI.Text>();
        text.text = string.Format(text.text, obtainedCount, totalCount);

        if (slider != null)
            slider.normalizedValue = (float)obtainedCount / totalCount;
    }
}
