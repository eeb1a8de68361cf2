using Match3.Mechanics.Common;
using Match3.Mechanics.Field;

namespace Match3.Mechanics.Runes {
    /// <summary>
    /// Бонусные камни
    /// </summary>
    public abstract class RuneBonus : RuneColored, IRuneActivatable {
        /// <summary>
        /// Истина если активирован
        /// </summary>
        private bool activated;
        /// <summary>
        /// Вызвать колбэк активации бонуса
        /// </summary>
        protected abstract void OnActivate();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="class">Класс бонуса</param>
        /// <param name="field">Игровое поле</param>
        internal RuneBonus(Common.HeroClass @class, Field.Field field) : base(@class, field) {
            (this as IRuneActivatable).ActivateOnDestroy = true;
        }

        #region IRuneActivatable

        /// <summary>
        /// При удалении камня
        /// </summary>
        bool IRuneActivatable.ActivateOnDestroy { get; set; }

        #endregion

        /// <summary>
        /// При удалении вызвать активацию, после чего позвать базовый обработчик удаления
        /// </summary>
        protected override void OnDestroy() {
            // A bonus goes off once only; a repeated destroy during the same blast returns before
            // the base handler runs.
            if ((this as IRuneActivatable).ActivateOnDestroy) {
                if (activated) {
                    return;
                }
                // The flag is set before OnActivate, so a blast that reaches this stone again does
                // not recurse.
                activated = true;
                OnActivate();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Кастомный тип, для пользовательского просмотра
        /// </summary>
        /// <returns>Строковое представление камня</returns>
        public override string ToString() {
            // The type name without its RuneBonus prefix, e.g. RuneBonusBomb gives "Bomb".
            return GetType().Name.Remove(0, typeof(RuneBonus).Name.Length) + " (" + Class.ToFlagsString() + ")";
        }
    }
}
