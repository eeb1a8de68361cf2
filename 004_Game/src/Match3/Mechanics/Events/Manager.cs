using Match3.Mechanics.Field;
using Match3.Mechanics.Mechanics;
using Match3.Mechanics.Runes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Match3.Mechanics.Events
{
    /// <summary>
    /// Событие. Руна создана, удалена, выбрана или любое другое действие над руной.
    /// </summary>
    public sealed class Rune
    {
        /// <summary>
        /// Вид действия.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Values are explicit, so renumbering changes what listeners and any stored codes
            /// receive.
            /// </summary>
            CreateInstance = 1,
            DestroyInstance = 2,
            Emergence = 3,
            Select = 4,
            UnSelect = 5,
            Move = 6,
            Destroy = 7,
            Combination = 8,
            Conversion = 9,
            Fall = 10,
            AdjacentDestroy = 11    // разрушение полоской
        }

        #region Public Interface

        /// <summary>
        /// Вид действия.
        /// </summary>
        public Type ActionType { get; private set; }

        /// <summary>
        /// Ячейка, на которой произошло действие.
        /// </summary>
        public Cell Cell { get; private set; }

        /// <summary>
        /// Вторая ячейка. Используется для действия перемещения.
        /// </summary>
        public Cell SecondCell { get; private set; }

        #endregion

        #region Internal Interface

        /// <summary>
        /// SecondCell stays null for actions that involve one cell; Move uses both.
        /// </summary>
        internal Rune(Type type, Cell cell, Cell secondCell = null)
        {
            ActionType = type;
            Cell = cell;
            SecondCell = secondCell;
        }

        #endregion
    }

    /// <summary>
    /// Событие. Группа ячеек преобразована в бонусные. После комбинаций или супер бонуса. Родственные типы у ячеек не меняются, 
    /// кроме случаев, когда метод трансформации группы задан явно.
    /// </summary>
    public sealed class Conversion
    {
        #region Public Interface

        /// <summary>
        /// Центр.
        /// </summary>
        public Cell Center { get; private set; }

        /// <summary>
        /// Массив рун, которые были преобразованы.
        /// </summary>
        public Runes.Rune[] Runes { get; private set; }

        /// <summary>
        /// Нужно ли выполнять действие Destroy для готовой группы рун.
        /// </summary>
        public bool DestroyAfterConvertion { get; private set; }

        #endregion

        #region Internal Interface

        /// <summary>
        /// A null list becomes an empty array through the params overload.
        /// </summary>
        internal Conversion(Cell center, bool destroyAfterConvertion, List<Runes.Rune> runes) : this(center, destroyAfterConvertion, runes == null ? null : runes.ToArray()) { }

        internal Conversion(Cell center, bool destroyAfterConvertion, params Runes.Rune[] runes) 
        { 
            Center = center; 
            DestroyAfterConvertion = destroyAfterConvertion;
            // Runes is never null; listeners can iterate it without checking.
            this.Runes = runes ?? new Runes.Rune[0]; 
        }

        #endregion
    }

    /// <summary>
    /// Событие. Группа рун разрушается. 
    /// </summary>
    public sealed class Destroy
    {
        #region Public Interface

        /// <summary>
        /// Центр группы.
        /// </summary>
        public Cell Center { get; private set; }

        /// <summary>
        /// Массив рун, которые разрушены.
        /// </summary>
        public Runes.Rune[] Runes { get; private set; }

        #endregion

        #region Internal Interface

        internal Destroy(Cell center, List<Runes.Rune> runes) : this(center, runes == null ? null : runes.ToArray()) { }

        /// <summary>
        /// Same null handling as Conversion: a missing list becomes an empty array.
        /// </summary>
        internal Destroy(Cell center, params Runes.Rune[] runes)
        {
            Center = center;
            this.Runes = runes ?? new Runes.Rune[0];
        }

        #endregion
    }

    /// <summary>
    /// Обработчик игровых событий.
    /// </summary>
    public sealed class Manager
    {
        #region Internal Interface

        /// <summary>
        /// Only code in this assembly can create the manager, so listeners subscribe to one shared
        /// instance.
        /// </summary>
        internal Manager() { }

        #endregion

        #region Public Interface

        /// <summary>
        /// Отправка события.
        /// </summary>
        public void Send(Rune.Type eventType, Cell cell, Cell secondCell = null) { if (cell != null) Send(new Rune(eventType, cell, secondCell)); }

        /// <summary>
        /// Отправка события.
        /// </summary>
        internal void Send(Rune action) { if (action != null)  Rune(action); }

        /// <summary>
        /// Отправка события.
        /// </summary>
        internal void Send(Combination action) { if (action != null) Combination(action); }

        /// <summary>
        /// Отправка события.
        /// </summary>
        internal void Send(Conversion action) { if (action != null) Converted(action); }

        /// <summary>
        /// Отправка события.
        /// </summary>
        internal void Send(Destroy action) { if (action != null) Destroyed(action); }

        /// <summary>
        /// Отправка события.
        /// </summary>
        internal void Send(Avalanche action) { Avalanche(action); }

        /// <summary>
        /// Событие руны: созданы, удалены, выбраны и т.д. 
        /// </summary>
        public event Action<Rune> Rune = (a) => { };

        /// <summary>
        /// Событие Combination
        /// </summary>
        public event Action<Combination> Combination = (a) => { };

        /// <summary>
        /// Событие Conversion
        /// </summary>
        public event Action<Conversion> Converted = (a) => { };

        /// <summary>
        /// Событие Destroy
        /// </summary>
        public event Action<Destroy> Destroyed = (a) => { };

        /// <summary>
        /// Событие Avalanche
        /// </summary>
        public event Action<Avalanche> Avalanche = (a) => { };

        #endregion
    }
}
