using System.Collections.Generic;
using Match3.Field;
using Match3.Runes;

namespace Match3.Events
{
    public sealed class Destroy
    {
        internal Destroy(Cell center, List<Rune> runes)
            : this(center, runes != null ? runes.ToArray() : null)
        {
        }

        internal Destroy(Cell center, params Rune[] runes)
        {
            Center = center;
            Runes = runes ?? new Rune[0];
        }
        
        public Cell Center { get; private set; }

        public Rune[] Runes { get; private set; }
    }
}
