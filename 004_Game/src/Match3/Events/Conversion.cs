/*
 * Immutable event payload describing runes converted around a center cell, with a flag telling
 * whether they are destroyed afterwards. Both constructors turn a null rune collection into an
 * empty array, so Runes is never null.
 */
using System.Collections.Generic;
using Match3.Field;
using Match3.Runes;

namespace Match3.Events
{
    public sealed class Conversion
    {
        internal Conversion(Cell center, bool destroyAfterConvertion, List<Runes.Rune> runes)
            : this(center, destroyAfterConvertion, runes != null ? runes.ToArray() : null)
        {
        }

        internal Conversion(Cell center, bool destroyAfterConvertion, params Runes.Rune[] runes)
        {
            Center = center;
            DestroyAfterConvertion = destroyAfterConvertion;
            Runes = runes ?? new Runes.Rune[0];
        }

        public Cell Center { get; private set; }

        public Runes.Rune[] Runes { get; private set; }

        public bool DestroyAfterConvertion { get; private set; }
    }
}
