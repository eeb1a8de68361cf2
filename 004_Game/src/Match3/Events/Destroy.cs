/*
 * Immutable event payload listing runes destroyed around a center cell. A null list or array
 * becomes an empty array, so Runes is never null.
 */
using System.Collections.Generic;
using Match3.Field;
using Match3.Runes;

namespace Match3.Events
{
    public sealed class Destroy
    {
        internal Destroy(Cell center, List<Runes.Rune> runes)
            : this(center, runes != null ? runes.ToArray() : null)
        {
        }

        internal Destroy(Cell center, params Runes.Rune[] runes)
        {
            Center = center;
            Runes = runes ?? new Runes.Rune[0];
        }
        
        public Cell Center { get; private set; }

        public Runes.Rune[] Runes { get; private set; }
    }
}
