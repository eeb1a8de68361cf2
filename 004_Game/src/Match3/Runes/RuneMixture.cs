/*
 * Fuses two special runes into one. The constructor checks the pair; for a valid pair it removes
 * both runes from their cells without activating them, places the mixture in the second rune's
 * cell and applies the combined effect at once. Super plus super calls Field.DestroyAll; super
 * plus bonus calls Field.Convert with the bonus's class and a factory for that kind of bonus; two
 * bonuses call Field.Destroy with a larger reach. Any other pair only sets IsValid to false.
 */
using Match3.Common;
using Match3.Events;
using Match3.Field;

namespace Match3.Runes
{
    public sealed class RuneMixture : Rune
    {
        internal RuneMixture(Rune first, Rune second, Field.Field field)
            : base(field)
        {
            IsValid = true;
            // Captured before Mix runs, because Mix() clears the second rune's Cell.
            TargetCell = second.Cell;
            Mix(First = first, Second = second);
        }

        public Rune First { get; private set; }

        public Rune Second { get; private set; }

        internal bool IsValid { get; private set; }

        private Cell TargetCell { get; set; }

        private void Mix(Rune a, Rune b)
        {
            if (a == null || b == null)
            {
                IsValid = false;
                return;
            }

            // Puts the super rune in a whenever it is paired with a bonus, so one branch covers
            // both orders.
            if (b is RuneSuper && a is RuneBonus)
            {
                var tmp = a;
                a = b;
                b = tmp;
            }

            // A super with a plain colored rune is invalid here; Mechanics handles that pair as a
            // super activation after swapping.
            if (a is RuneSuper)
            {
                if (b is RuneSuper)
                    Mix(a as RuneSuper, b as RuneSuper);
                else if (b is RuneBonus)
                    Mix(a as RuneSuper, b as RuneBonus);
                else
                    IsValid = false;
            }
            else if (a is RuneBonus && b is RuneBonus)
                Mix(a as RuneBonus, b as RuneBonus);
            else
                IsValid = false;
        }

        private void Mix(RuneBonus a, RuneBonus b)
        {
            if (a is RuneBonusBomb)
            {
                if (b is RuneBonusBomb)
                    Mix(a as RuneBonusBomb, b as RuneBonusBomb);
                else if (b is RuneBonusLine)
                    Mix(a as RuneBonusBomb, b as RuneBonusLine);
                else
                    IsValid = false;
            }
            else if (a is RuneBonusLine)
            {
                // Line plus bomb is passed on as bomb plus line, so both orders reach one handler.
                if (b is RuneBonusBomb)
                    Mix(b as RuneBonusBomb, a as RuneBonusLine);
                else if (b is RuneBonusLine)
                    Mix(a as RuneBonusLine, b as RuneBonusLine);
                else
                    IsValid = false;
            }
            else
                IsValid = false;
        }

        private void Mix(RuneSuper a, RuneBonus b)
        {
            if (b is RuneBonusBomb)
                Mix(a, b as RuneBonusBomb);
            else if (b is RuneBonusLine)
                Mix(a, b as RuneBonusLine);
            else
                IsValid = false;
        }

        private void Mix(RuneSuper a, RuneSuper b)
        {
            Mix();
            Field.DestroyAll(Cell, false);
        }

        private void Mix(RuneSuper a, RuneBonusBomb b)
        {
            Mix();
            // Each new bomb copies b's Radius and class.
            Field.Convert(Cell, true, true, b.Class, cell => new RuneBonusBomb(b.Radius, b.Class, Field));
        }

        private void Mix(RuneSuper a, RuneBonusLine b)
        {
            Mix();
            // The axis is drawn for each created rune: Horizontal when Field.Random.Range(0, 2)
            // returns 0, Vertical otherwise.
            Field.Convert(Cell, true, true, b.Class, cell => new RuneBonusLine(Field.Random.Range(0, 2) == 0 ? Axis.Horizontal : Axis.Vertical, b.Class, Field));
        }

        private void Mix(RuneBonusBomb a, RuneBonusBomb b)
        {
            Mix();
            // Example: two bombs of radius 1 destroy with radius 2 around the mixture's cell.
            Field.Destroy(Cell, false, Axis.None, a.Radius + b.Radius);
        }

        private void Mix(RuneBonusBomb a, RuneBonusLine b)
        {
            Mix();
            // Clears along both axes, widened by the bomb's radius.
            Field.Destroy(Cell, false, Axis.Both, a.Radius);
        }

        private void Mix(RuneBonusLine a, RuneBonusLine b)
        {
            Mix();
            Field.Destroy(Cell, false, Axis.Both, 0);
        }


        /// <summary>
        /// The first step of every valid mix. It unlinks both runes from their cells without
        /// calling Destroy, so they send no destroy event, and with ActivateOnDestroy off they fire
        /// no effect of their own. It then spawns the mixture at TargetCell and sends a Conversion
        /// event.
        /// </summary>
        private void Mix()
        {
            if (First != null)
            {
                First.Cell.Rune = null;
                First.Cell = null;
                if (First is IRuneActivatable)
                    (First as IRuneActivatable).ActivateOnDestroy = false;
            }
            if (Second != null)
            {
                Second.Cell.Rune = null;
                Second.Cell = null;
                if (Second is IRuneActivatable)
                    (Second as IRuneActivatable).ActivateOnDestroy = false;
            }

            Field.SpawnRune(this, TargetCell, true);

            Field.Events.Send(new Conversion(Cell, true, First, Second));
        }

        public override string ToString()
        {
            if (!IsValid)
                return "Mixture (Invalid)";
            return "Mixture (" + First.ToString() + " + " + Second.ToString() + ")";
        }
    }
}
