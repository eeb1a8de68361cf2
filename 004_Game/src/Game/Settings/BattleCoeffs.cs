/*
 * Holds battle-wide tuning numbers as a singleton with read-only getters.
 * ChangeDamageMultiplierEffect reads AttackPositiveLimit and AttackNegativeLimit through
 * SingletonBehaviour<BattleCoeffs>.Instance and passes them to FitToLimit.
 */
using UnityEngine;
using Match3.Runes;

namespace Game.Settings
{
	public sealed class BattleCoeffs : SingletonBehaviour<BattleCoeffs>
	{
		/// <summary>
		/// All fields are readonly, so nothing can change them once the instance is constructed.
		/// </summary>
		private readonly float[] bleedingEffectCoeffs;
		private readonly float commonEffectCoeff;
		private readonly int defencePositiveLimit;
		private readonly int attackNegativeLimit;
		private readonly int attackPositiveLimit;
		private readonly int manaPositiveLimit;
		private readonly int manaNegativeLimit;
		private readonly int blockLimit;

		public float[] BleedingEffectCoeffs { get { return bleedingEffectCoeffs; } }
		public float CommonEffectCoeff { get { return commonEffectCoeff; } }


		public int DefencePositiveLimit { get { return defencePositiveLimit; } }
		public int AttackPositiveLimit { get { return attackPositiveLimit; } }
		public int AttackNegativeLimit { get { return attackNegativeLimit; } }
		public int ManaPositiveLimit { get { return manaPositiveLimit; } }
		public int ManaNegativeLimit { get { return manaNegativeLimit; } }
		public int BlockLimit { get { return blockLimit; } }
	}
}
