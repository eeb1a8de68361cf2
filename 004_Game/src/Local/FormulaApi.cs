/*
 * Holds shared battle state that formulas read: the last combination, the last damage, the most
 * recently destroyed runes, time-over results and which hero classes made handmade combos. It also
 * provides live counts taken from the session's field. Battle code writes these values, and Reset
 * clears most of them between uses.
 */
using System.Collections.Generic;
using Match3.Common;
using Match3.Mechanics;
using Match3.Runes;
using Game.Battle;

namespace Local
{
	public static class FormulaApi
	{	
		public static int PlayerRank
		{
			get 
			{
				Debug.LogWarning("FormulaApi.PlayerRank() is not implemented");
				return PlayerProgress.Instance.Rank;
			}
		}
				
		public static Combination LastCombo
		{
			set 
			{ 
				// A handmade combination adds its class to the accumulated flags before it becomes
				// the last combo; a null value just clears the last combo.
				if (value!=null && value.Handmade)
				{
					AddHandmadeCombo(value.Class);
				}

				lastCombo = value; 
			}
			
			get { return lastCombo; }
		}
				
		public static int BonusCount
		{
			get 
			{
				int count = 0;

				// Scans every cell of the current session's field on each call and counts the
				// occupied bonus cells.
				foreach (Match3.Field.Cell cell in SingletonBehaviour<Session>.Instance.Field.Cells)
					if (!cell.IsEmpty && cell.IsBonus)
						count++;
									
				return count;
			}
		}
				
		public static int SuperCount
		{
			get 
			{
				int count = 0;

				foreach (Match3.Field.Cell cell in SingletonBehaviour<Session>.Instance.Field.Cells)
					if (!cell.IsEmpty && cell.IsSuper)
						count++;
									
				return count;
			}
		}
		
		public static HealthManager.DamageInfo LastDamage
		{
			get {return lastDamage;}
			set {lastDamage = value;}
		}

		public static List<Match3.Runes.Rune> DestroyedRunes
		{
			get {return destroyedRunes;}
		}

		public static int LastLocalTimeOverDamage
		{
			get;
			set;
		}

		public static int LastEnemyTimeOverDamage
		{
			get;
			set;
		}

		public static Player LastPlayerTimeOver
		{
			get;
			set;
		}

		public static int GetRunesCount (HeroClass runeClass)
		{
			return SingletonBehaviour<Session>.Instance.Field.RunesCount(runeClass, true); 
		}

		public static int GetBonusCount (HeroClass runeClass)
		{
			return SingletonBehaviour<Session>.Instance.Field.RunesCount<RuneBonus>(runeClass, true); 
		}

		public static bool GetHandmadeCombo (HeroClass @class)
		{
			return handmadeCombos.Contains(@class); 
		}

		public static void SetDestroyedRunes(IEnumerable<Match3.Runes.Rune> runes)
		{
			// The list is refilled in place, so the object returned by DestroyedRunes stays the
			// same across calls.
			destroyedRunes.Clear();
			destroyedRunes.AddRange(runes);
		}

		public static void AddHandmadeCombo(HeroClass @class)
		{
			// Classes accumulate as bit flags until Reset.
			handmadeCombos |= @class;
		}

		/// <summary>
		/// Leaves the three time-over properties unchanged.
		/// </summary>
		public static void Reset()
		{
			lastCombo = null;
			lastDamage = null;
			destroyedRunes.Clear();
			handmadeCombos = HeroClass.None;
		}
		
		private static Combination lastCombo = null;
		private static HealthManager.DamageInfo lastDamage = null;
		private static List<Match3.Runes.Rune> destroyedRunes = new List<Match3.Runes.Rune>(50);
		private static HeroClass handmadeCombos = HeroClass.None;

	}
}
