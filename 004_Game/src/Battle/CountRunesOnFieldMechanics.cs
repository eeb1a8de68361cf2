/*
 * Checks the board when the configured event arrives. First the active player must match the
 * configured collector. Then it counts the field cells whose rune matches the configured color and
 * type, and compares the count with Amount using the configured operator. When both checks pass,
 * it applies its effects with FinishTurnArgs. It has no duration and can fire on every matching
 * event.
 */
namespace Battle
{
    public class CountRunesOnFieldMechanics : AbilityMechanics
    {
        private Base.CountRunesOnFieldMechanics info;

        public CountRunesOnFieldMechanics(Base.CountRunesOnFieldMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);
            if (@event.EventType != info.Event)
            {
                return;
            }

            // The player check runs first, so the field is scanned only when it passes.
            if (!IsActivePlayerExpected)
            {
                return;
            }

            if (!RuneAmountMatches)
            {
                return;
            }

            ApplyForEachEffect(new FinishTurnArgs());
        }

        private bool IsActivePlayerExpected
        {
            get
            {
                switch (info.ActivePlayer)
                {
                    case Base.AbilityMechanics.Collector.ANYONE:
                        return true;
                    case Base.AbilityMechanics.Collector.MY_PLAYER:
                        return Game.Instance.ActivePlayer == Owner.Owner;
                    case Base.AbilityMechanics.Collector.ENEMY_PLAYER:
                    default:
                        // Any value other than ANYONE and MY_PLAYER, including ENEMY_PLAYER, needs
                        // the active player to be someone other than the owner's player.
                        return Game.Instance.ActivePlayer != Owner.Owner;
                }
            }
        }

        private bool RuneAmountMatches
        {
            get
            {
                int countRunes = 0;
                Game.Instance.Field.ForEachNotEmptyCell(cell =>
                {
                    if (Equals(cell.Rune, info.RuneColor, info.Rune))
                    {
                        countRunes++;
                    }
                });
                // With Compare LESS and Amount 3, two matching runes give true and three give
                // false. An operator not listed here gives false.
                switch (info.Compare)
                {
                    case Base.AbilityMechanics.CompareType.NOT_EQUAL:
                        return countRunes != info.Amount;
                    case Base.AbilityMechanics.CompareType.EQUAL:
                        return countRunes == info.Amount;
                    case Base.AbilityMechanics.CompareType.LESS:
                        return countRunes < info.Amount;
                    case Base.AbilityMechanics.CompareType.LESS_OR_EQUAL:
                        return countRunes <= info.Amount;
                    case Base.AbilityMechanics.CompareType.GREATER:
                        return countRunes > info.Amount;
                    case Base.AbilityMechanics.CompareType.GREATER_OR_EQUAL:
                        return countRunes >= info.Amount;
                }

                return false;
            }
        }

        /// <summary>
        /// Classifies a rune by its runtime type, checking super, bonus, wild and colored runes in
        /// that order. A rune is judged only by the first branch its type falls into.
        /// </summary>
        private bool Equals(Match3.Mechanics.Runes.Rune rune, Match3.Mechanics.Common.HeroClass runeColor,
            Base.AbilityMechanics.RuneType runeType)
        {
            // A super rune matches only CLEANUP, and only when it is a cleanup super rune. Its
            // color is not checked.
            if (rune is Match3.Mechanics.Runes.RuneSuper)
            {
                if (rune is Match3.Mechanics.Runes.RuneSuperCleanUp)
                {
                    if (runeType == Base.AbilityMechanics.RuneType.CLEANUP)
                        return true;
                }

                return false;
            }

            if (rune is Match3.Mechanics.Runes.RuneBonus)
            {
                // A bonus rune of another color fails before its kind is examined.
                if (rune.Class != runeColor)
                {
                    return false;
                }

                // A line bonus matches HORIZONTAL or VERTICAL according to its axis, and a bomb
                // matches EXPLOSION. Any other bonus kind matches nothing.
                if (rune is Match3.Mechanics.Runes.RuneBonusLine)
                {
                    if ((rune as Match3.Mechanics.Runes.RuneBonusLine).Axis ==
                        Match3.Mechanics.Common.Axis.Horizontal)
                    {
                        if (runeType == Base.AbilityMechanics.RuneType.HORIZONTAL)
                            return true;
                    }
                    else
                    {
                        if (runeType == Base.AbilityMechanics.RuneType.VERTICAL)
                            return true;
                    }

                    return false;
                }
                if (rune is Match3.Mechanics.Runes.RuneBonusBomb)
                {
                    if (runeType == Base.AbilityMechanics.RuneType.EXPLOSION)
                        return true;
                }

                return false;
            }

            // A wild rune matches WILD whatever runeColor is.
            if (rune is Match3.Mechanics.Runes.RuneWild)
            {
                if (runeType == Base.AbilityMechanics.RuneType.WILD)
                    return true;
                return false;
            }

            if (rune is Match3.Mechanics.Runes.RuneColored)
            {
                // A plain colored rune needs both the SIMPLE type and the same class.
                if (runeType == Base.AbilityMechanics.RuneType.SIMPLE && runeColor == rune.Class)
                    return true;
                return false;
            }

            return false;
        }
    }
}
