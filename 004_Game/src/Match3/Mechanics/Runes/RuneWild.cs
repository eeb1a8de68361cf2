/*
 * Colored rune created with HeroClass.None, whose new Class property exposes a public setter over
 * the base value.
 */
using Match3.Mechanics.Common;
using Match3.Mechanics.Field;

namespace Match3.Mechanics.Runes
{
	public sealed class RuneWild : RuneColored
	{
		public new HeroClass Class {
			get => base.Class;
			set => base.Class = value;
		}

		internal RuneWild(Field.Field field) : base(HeroClass.None, field)
		{

		}
	}
}
