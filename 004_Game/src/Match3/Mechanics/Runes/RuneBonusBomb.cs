using Match3.Mechanics.Common;
using Match3.Mechanics.Field;

namespace Match3.Mechanics.Runes {
    /// <summary>
    /// Бонус "Бомба" при взрыве уничтожает квадрат 3х3 в месте своего вызова.
    /// </summary>
    public sealed class RuneBonusBomb : RuneBonus {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="radius">Радиус поражения</param>
        /// <param name="class">Класс бонуса</param>
        /// <param name="field">Игровое поле</param>
        internal RuneBonusBomb(int radius, HeroClass @class, Field.Field field) : base(@class, field) {
            Radius = radius;
        }

        /// <summary>
        /// Радиус поражения (в ячейках)
        /// </summary>
        public int Radius { get; private set; }

        /// <summary>
        /// Активировать как бонус
        /// </summary>
        protected override void OnActivate() {
            // The blast is centred on the bonus's own cell, spreads Radius cells along no fixed
            // axis, and runs before the cell is cleared.
            Field.Destroy(Cell, false, Axis.Undefined, Radius);
        }
    }
}
