/*
 * Formula for maximum mana: base mana plus 50 per hero level, with a negative level counted as 0,
 * so base 100 at level 3 gives 250.
 */
using Match3;

namespace Local
{
    public class FormulaManaMax : Formula
    {
        public FormulaManaMax(Base.FormulaSettings baseFormula, HeroProgress hero, Battle.Hero battleHero, Battle.Player battlePlayer, PlayerProgress localPlayer = null, ItemProgress localItem = null) :
            base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
        {
        }

        protected override float Calc()
        {
            return hero.BaseHero.BaseMana + Mathf.Max(hero.CurrentLevel, 0) * 50;
        }
    }
}
