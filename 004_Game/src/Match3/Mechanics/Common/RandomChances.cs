/*
 * Picks elements at random in proportion to integer weights. Records sit in a linked list in
 * insertion order, each holding its weight and its start offset, which is the running sum of all
 * earlier weights. maxChance holds the total, and a dictionary maps each element to its list node.
 * AddOrChange and Remove keep the offsets and the total consistent, so GetElement can walk the
 * list against one random draw.
 */
using System;
using System.Collections.Generic;

namespace Match3.Mechanics.Common
{
    /// <summary>
    /// Элементы с шансом появиться. Можно определить случайный элемент с учетом его Chance.
    /// </summary>
    sealed internal class RandomChances<Type>
    {
        #region Teypes

        sealed private class Record
        {
            #region Public Interface

            public Record(int chance, Type element) { this.chance = chance; this.element = element; }

            #endregion

            #region Private Accessors

            public int Position { get { return position; } set { position = value; } }
            public int Chance { get { return chance; } set { chance = value; } }
            public Type Element { get { return element; } }

            #endregion

            #region Private Fields

            private int position = 0;
            private Type element = default(Type);
            private int chance = 1;

            #endregion
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Элементов для заполнения нет.
        /// </summary>
        public bool IsEmpty { get { return elements.Count < 1; } }

        /// <summary>
        /// Получить случайный элемент с учетом его Chance.
        /// </summary>
        public Type GetElement(GameRandom gameRandom)
        {
            // With weights 3, 5, 2 the offsets are 0, 3, 8 and maxChance is 10; a draw of 6 first
            // meets a larger offset at the third record, so the second record is returned.
            var randNumber = gameRandom.Range(0, maxChance);

            for (var cell = records.First; cell != null; cell=cell.Next)
            {
                if (randNumber < cell.Value.Position)
                {
                    return cell.Previous.Value.Element;
                }
            }

            // No later offset exceeded the draw, for example 9 in that case, so the draw lies in
            // the last record's span.
            return records.Last.Value.Element;
        }

        /// <summary>
        /// Удалить все заполнения.
        /// </summary>
        public void Clear()
        {
            records.Clear();
            elements.Clear();
            maxChance = 0;
        }

        /// <summary>
        /// Добавить элемент или изменить Chance для существующего.
        /// </summary>
        public void AddOrChange(int chance, Type element)
        {
            if (!elements.ContainsKey(element))
            {
                var cell = records.AddLast(new Record(chance, element));
                var prevCell = cell.Previous;
                if (prevCell != null)
                {
                    // A new record starts where the previous one ends.
                    cell.Value.Position = prevCell.Value.Position + prevCell.Value.Chance;
                }
                else
                {
                    cell.Value.Position = 0;
                }

                elements.Add(element, cell);
                maxChance += chance;
            }
            else
            {
                var current = elements[element];
                var cell = current;
                
                // The total shifts by the weight difference: changing a weight from 5 to 1 takes a
                // total of 10 to 6.
                maxChance += chance - current.Value.Chance;
                current.Value.Chance = chance;

                // Each following record is re-anchored to the end of the one before it, so with
                // offset 3 and new weight 1 the next offset becomes 4.
                while ((cell=cell.Next)!=null)
                {
                    cell.Value.Position = current.Value.Position + current.Value.Chance;
                    current = cell;
                }
            }
        }

        /// <summary>
        /// Удалить элемент из заполнений.
        /// </summary>
        public void Remove(Type element)
        {
            if (elements.ContainsKey(element))
            {
                // Removing the only element resets everything through Clear.
                if (elements.Count < 2) Clear();
                else
                {
                    var cell = elements[element];
                    var current = cell;
                    var chance = cell.Value.Chance;

                    while ((current = current.Next) != null)
                    {
                        // Later records slide down by the removed weight: removing weight 5 at
                        // offset 3 moves offset 8 to 3.
                        current.Value.Position -= chance;
                    }

                    maxChance -= chance;
                    records.Remove(cell);
                    elements.Remove(element);
                }
            }                
        }

        #endregion

        #region Private Fields

        private int maxChance = 0;
        private LinkedList<Record> records = new LinkedList<Record>();
        private Dictionary<Type, LinkedListNode<Record>> elements = new Dictionary<Type,LinkedListNode<Record>>();

        #endregion
    }
}
