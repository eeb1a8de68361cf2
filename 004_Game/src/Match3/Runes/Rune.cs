/*
 * Base rune with its field, a back-reference to its cell and a class, plus a one-time destroy
 * sequence that subclasses extend through OnDestroy. RuneColored only adds a constructor that sets
 * the class.
 */
using Match3.Common;
using Match3.Events;
using Match3.Field;

namespace Match3.Runes
{
    // rune is a part of the colored combination or a special one
    public abstract class Rune
    {
        internal Rune(Field.Field field)
        {
            Field = field;
            Cell = null;
            Class = HeroClass.None;
        }

        public Field.Field Field { get; private set; }

        /// <summary>
        /// Destroy clears both this link and the cell's Rune.
        /// </summary>
        public Cell Cell { get; internal set; }

        // rune's class
        public HeroClass Class { get; protected set; }

        // is rune movable
        public virtual bool IsMovable { get { return true; } }

        public virtual bool Destroyable { get { return true; } }

        /// <summary>
        /// A temporary flag that Mechanics.Destroy sets and clears around destruction;
        /// IsDestroyedOrMarked combines it with IsDestroyed.
        /// </summary>
        internal bool IsMarked { get; set; }

        public bool IsDestroyed { get; private set; }

        internal bool IsDestroyedOrMarked { get { return IsDestroyed || IsMarked; } }

        /// <summary>
        /// Runs at most once, and only for destroyable runes. OnDestroy runs while Cell still
        /// points at the rune's cell, so subclass effects can use that position. The destroy event
        /// carries the same cell, and only after it are rune and cell unlinked.
        /// </summary>
        internal void Destroy()
        {
            if (Destroyable && !IsDestroyed)
            {
                IsDestroyed = true;
                OnDestroy();
                Field.Events.Send(Events.Rune.Type.Destroy, Cell);
                if (Cell != null)
                {
                    Cell.Rune = null;
                    Cell = null;
                }
            }
        }

        protected virtual void OnDestroy()
        {
        }

        public override string ToString()
        {
            // Strips the length of "Rune" from the type name, so RuneColored prints as "Colored"
            // followed by its class flags.
            return GetType().Name.Remove(0, typeof(Rune).Name.Length) + " (" + Class.ToFlagsString() + ")";
        }
    }

    public class RuneColored : Rune
    {
        internal RuneColored(HeroClass @class, Field.Field field) : base(field)
        {
            Class = @class;
        }
    }
}
