/*
 * Holds one tutorial rune chance per hero class, kept in a multiton keyed by the class field; the
 * chance defaults to one.
 */
using UnityEngine;
using Match3.Mechanics.Common;

namespace Base
{
	public sealed class RuneTutorialChances : MultitonBehaviour<HeroClass, RuneTutorialChances>
	{
		public const int DEFAULT_CHANCE = 1;

		private int id;
		[MultitoneId]
		private HeroClass @class;
		private int chance = DEFAULT_CHANCE;

		public HeroClass Class { get { return @class; } }
		public int Chance { get { return chance; } }
	}
}
