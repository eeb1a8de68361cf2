using Match3.Mechanics.Common;
using Match3.Mechanics.Field;

namespace Match3.Mechanics.Runes {
    /// <summary>
    /// Базовый класс камня
    /// </summary>
    public abstract class Rune {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="field">Ссылка на изначальное игровое поле</param>
        internal Rune(Field.Field field) {
            Field = field;
            Cell = null;
            Class = HeroClass.None;
        }

        /// <summary>
        /// Игровое поле
        /// </summary>
        public Field.Field Field { get; private set; }

        /// <summary>
        /// Ячейка в которой лежит камень или null если камня нет в игровом поле
        /// </summary>
        public Cell Cell { get; internal set; }
        /// <summary>
        /// Принадлежность к классу
        /// </summary>
        public HeroClass Class { get; protected set; }

        /// <summary>
        /// Может ли камень сменить местоположение
        /// </summary>
        public virtual bool IsMovable {  get { return true; } }
        /// <summary>
        /// Может ли камень быть уничтожен
        /// </summary>
        public virtual bool Destroyable { get { return true; } }

        /// <summary>
        /// Истина если метка удаления была поставлена для камня но не камень был удалён
        /// </summary>
        internal bool IsMarked { set; get; }
        /// <summary>
        /// Истина если камень был удалён
        /// </summary>
        public bool IsDestroyed { get; private set; }
        /// <summary>
        /// Истина если камень был уничточен или в процессе его уничтожения
        /// (в этом случае внешний код не должен обращаться к камню и его ассет обнулен, т.е. камень это нуль пойнтер)
        /// </summary>
        internal bool IsDestroyedOrMarked { get { return IsDestroyed || IsMarked; } }

        /// <summary>
        /// Уничтожение камня
        /// </summary>
        internal void Destroy() {
            // Stones that cannot be destroyed, or are already destroyed, are ignored, so repeated
            // calls are harmless.
            if (!Destroyable || IsDestroyed) {
                return;
            }

            // The flag is set before OnDestroy so a chain of blasts reaching this stone again
            // stops here.
            IsDestroyed = true;
            OnDestroy();
            // The event is sent while Cell is still set, so listeners get the cell the stone was
            // in.
            Field.Events.Send(Events.Rune.Type.Destroy, Cell, null);
            if (null != Cell) {
                // Both links are cleared so the cell reads as empty and the stone is off the
                // board.
                Cell.Rune = null;
                Cell = null;
            }
        }

        /// <summary>
        /// Колбэк при уничтожении камня
        /// </summary>
        protected virtual void OnDestroy() {
        }

        /// <summary>
        /// Кастомный тип, для пользовательского просмотра
        /// </summary>
        /// <returns>Строковое представление камня</returns>
        public override string ToString() {
            return GetType().Name.Remove(0, typeof(Rune).Name.Length) + " (" + Class.ToFlagsString() + ")";
        }
    }

    /// <summary>
    /// Класс цветного камня
    /// </summary>
    public class RuneColored : Rune {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="class">Класс</param>
        /// <param name="field">Игровое поле</param>
        internal RuneColored(HeroClass @class, Field.Field field) : base(field) {
            Class = @class;
        }
    }
}
