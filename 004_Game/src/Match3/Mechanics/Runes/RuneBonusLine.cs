using Match3.Mechanics.Common;

namespace Match3.Mechanics.Runes {
    /// <summary>
    /// Бонус "Ракета" при взрыве уничтожает одну линию Х или Y, в зависимости от взаимного расположения
    /// (по горизонтали или по вертикали).
    /// </summary>
    public sealed class RuneBonusLine : RuneBonus {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="axis">Ось разрушения бомбы (горизонтальная или вертикальная)</param>
        /// <param name="class">Класс бонуса</param>
        /// <param name="field">Игровое поле</param>
        internal RuneBonusLine(Axis axis, HeroClass @class, Field.Field field) : base(@class, field) {
            Axis = axis;
        }

        /// <summary>
        /// Ось разрушения бомнбы (горизонтальная или вертикальная)
        /// </summary>
        public Axis Axis { get; private set; }

        /// <summary>
        /// Активировать как бонус
        /// </summary>
        protected override void OnActivate() {
            // The blast runs along the set axis from the bonus's own cell, with a radius of 0.
            Field.Destroy(Cell, false, Axis, 0);
        }
    }
}
