/*
 * Per-hero-class rune chance set in the inspector, one instance per HeroClass keyed by the field
 * marked MultitoneId. Chance defaults to DEFAULT_CHANCE (1).
 */
using Match3.Common;
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public class RuneBaseChance : MultitonBehaviour<HeroClass, RuneBaseChance>
	{
		public const int DEFAULT_CHANCE = 1;

		[UnityEngine.SerializeField] private int id;
		[SerializeField, MultitoneId] private HeroClass @class;
		[SerializeField] private int chance = DEFAULT_CHANCE;

		public HeroClass Class { get { return @class; } }
		public int Chance { get { return chance; } }
	}
}
