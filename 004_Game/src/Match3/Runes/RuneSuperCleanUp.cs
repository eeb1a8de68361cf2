/*
 * A special rune that, when it is activated, picks the coloured rune nearest to its own cell and
 * clears by that rune's class. ChooseActivationRune makes the pick, and OnActivate then asks the
 * field to destroy from this rune's cell with the chosen class. A wild target is destroyed first,
 * and a class drawn at random from the coloured runes on the field is used in its place.
 */
using System;
using System.Collections.Generic;

using Match3.Field;
using Match3.Common;

namespace Match3.Runes
{
    public sealed class RuneSuperCleanUp : RuneSuper
    {
        internal RuneSuperCleanUp(Field.Field field)
            : base(field)
        {
        }

        protected override Rune ChooseActivationRune()
        {
            var cells = new List<Cell>(this.Field.Width * this.Field.Height);
            this.Field.ForEachRune<RuneColored>(rune =>
            {
                cells.Add(rune.Cell);
            }, true);
            var cellX = Cell.X;
            var cellY = Cell.Y;
            // Sorts by Manhattan distance from this rune. For example, with this rune at (2,3), a
            // rune at (4,1) scores 2+2=4 and one at (2,5) scores 2. List.Sort is unstable, so
            // which of two equally near runes comes first is not fixed.
            cells.Sort((a, b) => (System.Math.Abs(a.X - cellX) + System.Math.Abs(a.Y - cellY)).CompareTo(System.Math.Abs(b.X - cellX) + System.Math.Abs(b.Y - cellY)));
            // Null when the field holds no coloured runes.
            return cells.Count > 0 ? cells[0].Rune : null;
        }

        protected override void OnActivate()
        {
            var targetClass = this.ActivationRune.Class;
            if (this.ActivationRune is RuneWild)
            {
                this.Field.Destroy(this.ActivationRune.Cell);
                targetClass = this.RandomClass;
            }

            this.Field.Destroy(this.Cell, true, targetClass);
        }

        private HeroClass RandomClass
        {
            get
            {
                var cells = new List<Cell>(this.Field.Width * this.Field.Height);
                this.Field.ForEachRune<RuneColored>(rune =>
                {
                    cells.Add(rune.Cell);
                }, true);
                // Each coloured cell is equally likely, so a class is picked in proportion to how
                // many cells it holds. With no coloured runes this gives HeroClass.None.
                return cells.Count > 0 ? cells[this.Field.Random.Range(0, cells.Count)].Class : HeroClass.None;
            }
        }
    }
}
