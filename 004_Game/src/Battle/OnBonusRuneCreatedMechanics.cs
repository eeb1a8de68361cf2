/*
 * Classifies runes by kind against its configured Types list. OnEvent defers to the base handler.
 */
using System;

namespace Battle
{
    public class OnBonusRuneCreatedMechanics : AbilityMechanics
    {
        private Base.OnBonusRuneCreatedMechanics info;
        public OnBonusRuneCreatedMechanics(Base.OnBonusRuneCreatedMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);
        }

        /// <summary>
        /// Maps a rune to one RuneType, testing super, bonus, wild and colored kinds in that order.
        /// It returns false for super or bonus kinds that have no type. Color is not considered.
        /// </summary>
        private bool Matches(Match3.Mechanics.Runes.Rune rune)
        {
            Base.AbilityMechanics.RuneType runeType;
            if (rune is Match3.Mechanics.Runes.RuneSuper)
            {
                if (rune is Match3.Mechanics.Runes.RuneSuperCleanUp)
                {
                    runeType = Base.AbilityMechanics.RuneType.CLEANUP;
                }
                else
                {
                    return false;
                }
            }
            else if (rune is Match3.Mechanics.Runes.RuneBonus)
            {
                if (rune is Match3.Mechanics.Runes.RuneBonusLine)
                {
                    if ((rune as Match3.Mechanics.Runes.RuneBonusLine).Axis ==
                        Match3.Mechanics.Common.Axis.Horizontal)
                    {
                        runeType = Base.AbilityMechanics.RuneType.HORIZONTAL;
                    }
                    else
                    {
                        runeType = Base.AbilityMechanics.RuneType.VERTICAL;
                    }
                }
                else if (rune is Match3.Mechanics.Runes.RuneBonusBomb)
                {
                    runeType = Base.AbilityMechanics.RuneType.EXPLOSION;
                }
                else
                {
                    return false;
                }
            }
            else if (rune is Match3.Mechanics.Runes.RuneWild)
            {
                runeType = Base.AbilityMechanics.RuneType.WILD;
            }
            else if (rune is Match3.Mechanics.Runes.RuneColored)
            {
                runeType = Base.AbilityMechanics.RuneType.SIMPLE;
            }
            else
            {
                return false;
            }

            // Array.IndexOf returns -1 when the type is absent. For example, Types of HORIZONTAL
            // and EXPLOSION accept a bomb but reject a wild rune.
            return Array.IndexOf(info.Types, runeType) > -1;
        }
    }
}
