/*
 * Formula whose Calc uses none of the battle arguments passed to the base and returns the hero
 * settings' BaseDefense.
 */
namespace Local
{
    public class FormulaDefense : Formula
    {
        public FormulaDefense(Game.Settings.FormulaSettings baseFormula, HeroProgress hero, Game.Battle.Hero battleHero, Game.Battle.Player battlePlayer, PlayerProgress localPlayer = null, ItemProgress localItem = null) :
            base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
        {
        }

        protected override float Calc()
        {
            return hero.Settings.BaseDefense;
        }
    }
}
