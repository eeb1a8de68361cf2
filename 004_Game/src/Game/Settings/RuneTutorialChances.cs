/*
 * Per-hero-class rune chances for the tutorial, kept as a separate multiton keyed by the class
 * field. Chance defaults to 1.
 */
using Match3.Common;
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public sealed class RuneTutorialChances : MultitonBehaviour<HeroClass, RuneTutorialChances>
	{
		public const int DEFAULT_CHANCE = 1;

		[SerializeField] private int id;
		[SerializeField, MultitoneId] private HeroClass @class;
		[SerializeField] private int chance = DEFAULT_CHANCE;

		public HeroClass Class { get { return @class; } }
		public int Chance { get { return chance; } }
	}
}
