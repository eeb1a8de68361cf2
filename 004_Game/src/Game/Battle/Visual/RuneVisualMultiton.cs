/*
 * Holds the RuneVisual paired with a Rune through the MultitonBehaviour base, and lets that visual
 * be swapped after construction.
 */
using Match3.Runes;
namespace Game.Battle.Visual
{
    public sealed class RuneVisualMultiton : MultitonBehaviour<Rune, RuneVisualMultiton>
    {
        private RuneVisual rune;
        public RuneVisualMultiton(RuneVisual rune)
        {
            this.rune = rune;
        }
        public RuneVisual Rune => rune;
        public void ReplaceVisual(RuneVisual newRuneVisual)
        {
            rune = newRuneVisual;
        }
    }
}
