/*
 * For each multiplier widget, finds an Effect whose ImageFileName matches the widget icon's sprite
 * name, ignoring case. It adds up the formula values of the player's full hero sets with that
 * effect type and writes the sum into the widget's text. A PanelEffectsFormatSettings entry with
 * the same image name overrides the effect's own format.
 */
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;

public sealed class InfoSetMultipliers : MonoBehaviour
{
    [SerializeField]
    private GameObject[] multipliers;

    private void Awake()
    {
        foreach (var multiplierImage in multipliers)
        {
            if (multiplierImage == null)
            {
                continue;
            }

            // Takes the second Image found on this object and its children, with the object's own
            // Image first if it has one.
            var imageIcon = multiplierImage.GetComponentsInChildren<Image>()[1];
            if (imageIcon == null)
            {
                continue;
            }

            Text multiplierText = multiplierImage.GetComponentInChildren<Text>();
            if (multiplierText == null)
            {
                continue;
            }

            // Effect lookup compares lowercase file and sprite names, so "Fire" and "fire" match.
            Game.Settings.Effect effect = MultitonBehaviour<object, Game.Settings.Effect>.AllInstances.FirstOrDefault(e => e.ImageFileName.ToLower().Equals(imageIcon.sprite.name.ToLower()));

            // считает какое максимальное кол-во параметров от можно набрать от полных наборов
            int multiplierTotalValue = Local.PlayerProgress.Instance.SetsOfHeroes
                .Where(s => s.settings.Effect.EffectType.Equals(effect.EffectType)) // все наборы с данным демиджером
                .Select(set => new { set, isFull = set.Heroes.All(hero => Local.PlayerProgress.Instance.HeroesInSquadAndCollection.Any(h => h.Settings.Id == hero)) }) // все наборы сортируются на заполненные и нет
                .Where(a => a.isFull)
                .Select(a => FormulaManager.GetFormula(a.set.settings.Effect.ValueFormula, Local.PlayerProgress.Instance.GetPlayersHeroById(a.set.settings.Heroes.FirstOrDefault()), null, null, Local.PlayerProgress.Instance, null).ValueInt)
                .Sum();

            // отформатировать параметры по формату UI или дефолтному сеттингу
            Game.Settings.PanelEffectsFormatSettings previewFormat = MultitonBehaviour<object, Game.Settings.PanelEffectsFormatSettings>.AllInstances.FirstOrDefault(e => e.ImageFileName.ToLower().Equals(imageIcon.sprite.name.ToLower()));
            // Example: with the format "+{0}%" and a total of 15, the text becomes "+15%".
            string format = previewFormat != null ? previewFormat.Formatting : effect.Formatting;
            multiplierText.text = string.Format(format, multiplierTotalValue);
        }
    }
}
