/*
 * Event hub for the match-3 field, where each Send overload forwards one payload type to its
 * matching event. Every event starts with an empty handler, so Invoke works with no subscribers.
 */
using Match3.Field;
using Match3.Mechanics;

namespace Match3.Events
{
    public sealed class Manager
    {
        public event System.Action<Rune> Rune = delegate { };
        public event System.Action<Combination> Combination = delegate { };
        public event System.Action<Conversion> Converted = delegate { };
        public event System.Action<Destroy> Destroyed = delegate { };
        public event System.Action<Avalanche> Avalanche = delegate { };

        internal Manager() { }

        /// <summary>
        /// Builds a Rune event only when cell is non-null; secondCell may stay null.
        /// </summary>
        public void Send(Rune.Type eventType, Cell cell, Cell secondCell = null)
        {
            if (cell != null)
            {
                Send(new Rune(eventType, cell, secondCell));
            }
        }

        internal void Send(Rune action)
        {
            if (action != null)
            {
                Rune.Invoke(action);
            }
        }

        internal void Send(Combination action)
        {
            if (action != null)
            {
                Combination.Invoke(action);
            }
        }

        internal void Send(Conversion action)
        {
            if (action != null)
            {
                Converted.Invoke(action);
            }
        }

        internal void Send(Destroy action)
        {
            if (action != null)
            {
                Destroyed.Invoke(action);
            }
        }

        /// <summary>
        /// Unlike the other overloads this one has no null check, so handlers can receive null.
        /// </summary>
        internal void Send(Avalanche action)
        {
            Avalanche.Invoke(action);
        }
    }
}
