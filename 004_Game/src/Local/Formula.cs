/*
 * Formula subclasses compute a single float from the settings' coefficients and from context
 * objects: the hero's progress, the battle hero and player, the local player and an item. Each
 * subclass overrides Calc, and Value or ValueInt runs it again on every read, so results follow
 * live state such as the current level or the shared battle data in FormulaApi. Many subclasses
 * carry type-name attributes that tie a settings Type string to the class. The coefficient helpers
 * read the settings' Coefs array by index, with optional fallbacks for indexes outside it.
 */
using System;
using UnityEngine;
using Game.Battle;
using Game.Settings;

namespace Local
{
	/// <summary>
	/// Base for every formula. It stores the construction context as given, and subclasses read
	/// only the pieces they need, so a context object may be null when a given formula ignores it.
	/// </summary>
	public abstract class Formula : IBaseOwner
	{
		protected FormulaSettings baseFormula;
		protected HeroProgress hero;
		protected Hero battleHero;
		protected Player battlePlayer;
		protected PlayerProgress localPlayer;
		protected ItemProgress localItem;

		/// <summary>
		/// Runs on each read of Value and ValueInt; nothing is cached between reads.
		/// </summary>
		protected abstract float Calc();

		public Formula(FormulaSettings baseFormula, 
									 HeroProgress hero, 
									 Hero battleHero, 
									 Player battlePlayer, 
									 PlayerProgress localPlayer = null, 
									 ItemProgress  localItem   = null)
		{
			this.baseFormula	  = baseFormula;
			this.hero				    = hero;
			this.battleHero			= battleHero;
			this.battlePlayer		= battlePlayer;
			this.localPlayer		= localPlayer;
			this.localItem		  = localItem;
		}

		/// <summary>
		/// Exposes the settings through IBaseOwner as an untyped object.
		/// </summary>
		object IBaseOwner.BaseObject
		{
			get { return baseFormula; }
		}

		public FormulaSettings Settings
		{
			get { return baseFormula; }
		}

		public float Value
		{
			get { return Calc(); }
		}

		public int ValueInt
		{
			// Mathf.RoundToInt rounds halves to the even neighbour, so 2.5 gives 2 and 3.5 gives
			// 4.
			get { return Mathf.RoundToInt(Calc()); }
		}

		/// <summary>
		/// Converts the entry with Convert.ToSingle, so both numeric and parsable string entries
		/// work. An index outside Coefs throws.
		/// </summary>
		protected float GetFloatCoef(int index)
		{
			return Convert.ToSingle(baseFormula.Coefs[index]);
		}

		protected string GetStringCoef(int index)
		{
			return Convert.ToString(baseFormula.Coefs[index]);
		}

		/// <summary>
		/// Returns defaultValue for any index outside 0..Length-1. For example, with two
		/// coefficients, index 2 or -1 yields the default.
		/// </summary>
		protected float GetFloatCoef(int index, float defaultValue)
		{
			if (baseFormula.Coefs.Length > index && index > -1)
				return Convert.ToSingle(baseFormula.Coefs[index]);

			return defaultValue;
		}

		/// <summary>
		/// Uses the same bounds rule as the float overload and returns defaultValue when the index
		/// is out of range.
		/// </summary>
		protected string GetStringCoef(int index, string defaultValue)
		{
			if (baseFormula.Coefs.Length > index && index > -1)
				return Convert.ToString(baseFormula.Coefs[index]);

			return defaultValue;
		}
	}

	/// <summary>
	/// Scales the hero's base attack by coefficient 0, so hero must be set.
	/// </summary>
	public class FormulaDamageWarrior1 : Formula
	{
		public FormulaDamageWarrior1(FormulaSettings baseFormula,
											 HeroProgress hero, 
											 Hero battleHero, 
											 Player battlePlayer, 
											 PlayerProgress localPlayer = null, 
											 ItemProgress  localItem   = null) :
			base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

			protected override float Calc()
			{
				return GetFloatCoef(0) * hero.Settings.BaseAttack;
			}
		}
		
	/// <summary>
	/// Returns coefficient 0 as a constant; the class is registered under two type names.
	/// </summary>
	[ClassByType("FORMULA1")]
	[ClassByType("CONST_VALUE")]
	public class FormulaValue : Formula
	{
		public FormulaValue(FormulaSettings baseFormula,
											 HeroProgress hero, 
											 Hero battleHero, 
											 Player battlePlayer, 
											 PlayerProgress localPlayer = null, 
											 ItemProgress  localItem   = null) :
			base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			return GetFloatCoef(0);
		}
	}
	
	[ClassByType("HEROES_SET_RARITY_DEPENDING_VALUE")]
	public class FormulaRarityDependingValue : Formula
	{
		public FormulaRarityDependingValue(FormulaSettings baseFormula,
											 HeroProgress hero, 
											 Hero battleHero, 
											 Player battlePlayer, 
											 PlayerProgress localPlayer = null, 
											 ItemProgress  localItem   = null) :
			base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		/// <summary>
		/// Finds the set that contains the hero, gets that set's rarity from the local player, and
		/// uses the rarity index as the coefficient index. For example, with coefficients 1, 2 and
		/// 3, an index of 2 gives 3.
		/// </summary>
		protected override float Calc()
		{
			if (localPlayer!=null && hero != null)
			{
				SetOfHeroesSettings set = localPlayer.GetHeroSetOfHeroes(hero.Settings).settings;
				Rarity rarity = localPlayer.GetHeroesSetRarity(set);
				int index = RarityInfo<HeroSettings>.GetRarityIndex(rarity);

				if (index < baseFormula.Coefs.Length)
					return GetFloatCoef(index);
			}

			// A missing player or hero, or a rarity index past the last coefficient, falls back to
			// coefficient 0.
			return GetFloatCoef(0);
		}
	}

	public class FormulaMultishot : Formula
	{
		public FormulaMultishot(FormulaSettings baseFormula,
											 HeroProgress hero, 
											 Hero battleHero, 
											 Player battlePlayer, 
											 PlayerProgress localPlayer = null, 
											 ItemProgress  localItem   = null) :
			base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Multiplies coefficient 0 by the field's count of ranger runes, read through
			// FormulaApi from the current session.
			return GetFloatCoef(0) * FormulaApi.GetRunesCount(Match3.Common.HeroClass.Ranger);
		}
	}
	
	public class FormulaAttack : Formula
	{
		public FormulaAttack(FormulaSettings baseFormula,
											 HeroProgress hero, 
											 Hero battleHero, 
											 Player battlePlayer, 
											 PlayerProgress localPlayer = null, 
											 ItemProgress  localItem   = null) :
			base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Returns the hero's base attack with no coefficient applied.
			return hero.Settings.BaseAttack;
		}
	}
	
	[ClassByType("MANA_GAIN_COMBO")]
	public class FormulaManaForRunes : Formula
	{
		public FormulaManaForRunes(FormulaSettings baseFormula,
											   HeroProgress hero, 
											   Hero battleHero, 
											   Player battlePlayer, 
											   PlayerProgress localPlayer = null, 
											   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Gives five mana per rune in the last combination and ignores the coefficients. A
			// combo of 4 gives 20, and no combo gives 0.
			return FormulaApi.LastCombo != null ? (FormulaApi.LastCombo.Length * 5) : 0;
		}
	}

	[ClassByType("MANA_GAIN")]
	public class FormulaManaForDestroyedRunes : Formula
	{
		public FormulaManaForDestroyedRunes(FormulaSettings baseFormula,
													 HeroProgress hero, 
													 Hero battleHero, 
													 Player battlePlayer, 
													 PlayerProgress localPlayer = null, 
													 ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Without a hero there is no class to match, so the result is no mana.
			if (hero==null) return 0;

			Match3.Common.HeroClass heroClass = hero.Settings.Class;
			int count = 0;

			// Gives five mana per destroyed rune of the hero's class; three matching runes out of
			// seven give 15.
			foreach(Match3.Runes.Rune rune in FormulaApi.DestroyedRunes)
				if (rune.Class == heroClass) count++;

			return count * 5;
		}
	}

	[ClassByType("BY_LEVEL")]
	[ClassByType("LEVEL_EXP")]
	public class FormulaByLevel : Formula
	{
		public FormulaByLevel(FormulaSettings baseFormula,
											   HeroProgress hero, 
											   Hero battleHero, 
											   Player battlePlayer, 
											   PlayerProgress localPlayer = null, 
											   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// With an empty coefficient list, the clamp below would produce an invalid index, so
			// the method returns 0 with a warning instead.
			if (baseFormula.Coefs.Length == 0)
			{
				Debug.LogWarningF("Неожиданное поведение: Coefs.Length = \"{0}\"", baseFormula.Coefs.Length, hero);

				return 0.0f;
			}

			int level  = (hero != null) ? hero.CurrentLevel : 0;

			// The level picks the coefficient and is clamped to the last one. With five
			// coefficients, level 7 uses index 4, and a missing hero uses index 0.
			return GetFloatCoef(Mathf.Clamp(level, 0, baseFormula.Coefs.Length - 1));
		}
	}

	[ClassByType("WINSTRICK_DAMAGE")]
	public class WinstrickDamageFormula : Formula
	{
		public WinstrickDamageFormula(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			if (baseFormula.Coefs.Length == 0)
			{
				Debug.LogWarningF("Неожиданное поведение: Coefs.Length = \"{0}\"", baseFormula.Coefs.Length, hero);

				return 0.0f;
			}

			// Uses the local player's winstreak step when there is one, and otherwise reads it
			// from the battle player's Info. The step is clamped to the coefficient range, like a
			// level.
			int level  = (localPlayer ?? battlePlayer.Info).WinstreakStep;
			return GetFloatCoef(Mathf.Clamp(level, 0, baseFormula.Coefs.Length - 1));
		}
	}
	
	[ClassByType("PLAYER_GLORY")]
	public class FormulaGlory : Formula
	{
		public FormulaGlory(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Without a local player it logs a warning and returns a fixed fallback instead of a
			// table value.
			if (localPlayer == null)
			{
				Debug.LogWarning("FormulaGlory.localPlayer == null");
				return 100500.0f;
			}
			
			// Grades collected index the coefficient table, clamped to its last entry.
			int level  = localPlayer.GradesCollected;
			return GetFloatCoef(Mathf.Clamp(level, 0, baseFormula.Coefs.Length - 1));
		}
	}
	
	[ClassByType("PLAYER_GRADE")]
	public class FormulaGrade : Formula
	{
		public FormulaGrade(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			if (localPlayer == null)
			{
				Debug.LogWarning("FormulaGrade.localPlayer == null");
				return 100500.0f;
			}
			
			// The player's rank indexes the table, clamped the same way.
			int level  = localPlayer.Rank;
			return GetFloatCoef(Mathf.Clamp(level, 0, baseFormula.Coefs.Length - 1));
		}
	}

	[ClassByType("PLAYER_BY_GRADES_COLLECTED")]
	public class FormulaPlayerTitle : Formula
	{
		public FormulaPlayerTitle(FormulaSettings baseFormula,
												   HeroProgress hero, 
												   Hero battleHero, 
												   Player battlePlayer, 
												   PlayerProgress localPlayer = null, 
												   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Unlike the glory and grade formulas, a missing player yields 0 here.
			if (localPlayer == null)
			{
				Debug.LogWarning("FormulaPlayerTitle.localPlayer == null");
				return 0.0f;
			}
			
			return GetFloatCoef(Mathf.Clamp(localPlayer.GradesCollected, 0, baseFormula.Coefs.Length - 1));
		}
	}	
	
	public class FormulaAbilityEffectiveness : Formula
	{
		public FormulaAbilityEffectiveness(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Always returns 1, whatever the settings hold.
			return 1.0f;
		}
	}	

	public class FormulaAdditionalDamageHealth : Formula
	{
		public FormulaAdditionalDamageHealth(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Grows as the battle player loses health: at a normalized health of 0.25 it returns
			// 0.75.
			return 1.0f - battlePlayer.NormalizedHealth;
		}
	}	

	public class FormulaAdditionalDamageMana : Formula
	{
		public FormulaAdditionalDamageMana(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Works the same way for the battle hero's mana: at 0.4 of max mana it returns 0.6.
			return 1.0f - battleHero.NormalizedMana;
		}
	}	

	public class FormulaAdditionalDamageCoef : Formula
	{
		public FormulaAdditionalDamageCoef(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Scales the last recorded damage, so FormulaApi.LastDamage must be set;
			// FormulaApi.Reset clears it to null.
			return GetFloatCoef(0) * FormulaApi.LastDamage.Value;
		}
	}	

	public class FormulaSetMana : Formula
	{
		public FormulaSetMana(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Returns the amount that brings mana to the fraction of maximum given by coefficient
			// 0. Max 100, coefficient 0.5 and mana 20 give 30, and mana above the target gives a
			// negative amount.
			return battleHero.ManaMax * GetFloatCoef(0) - battleHero.Mana;
		}
	}	

	public class FormulaCurrentManaCalc : Formula
	{
		public FormulaCurrentManaCalc(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Multiplies the battle hero's current mana by coefficient 0.
			return battleHero.Mana * GetFloatCoef(0);
		}
	}	
	
	[ClassByType ("TIME_OVER_DAMAGE_1")]
	public class FormulaTimeOverDamage1 : Formula
	{
		public FormulaTimeOverDamage1(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Uses the health of the player who last ran out of time, scaled by coefficient 0.
			return FormulaApi.LastPlayerTimeOver.Health * GetFloatCoef(0);
		}
	}

	[ClassByType ("TIME_OVER_DAMAGE_2")]
	public class FormulaTimeOverDamage2 : Formula
	{
		public FormulaTimeOverDamage2(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{ }

		protected override float Calc()
		{
			// Asks the session whether that player is local, then scales the matching stored
			// time-over damage (local or enemy) by coefficient 0.
			return (SingletonBehaviour<Game.Battle.Session>.Instance.GetPlayerType(FormulaApi.LastPlayerTimeOver) == Game.Battle.Session.PlayerType.Local ?
							FormulaApi.LastLocalTimeOverDamage : FormulaApi.LastEnemyTimeOverDamage) * GetFloatCoef(0);
		}
	}

	[ClassByType("GET_ITEM_VALUE")]
	public class FormulaItemValue : Formula
	{
		public FormulaItemValue(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{
			// A missing item is only logged; the object is still built, and Calc then returns 0.
			if (localItem == null)
				Debug.LogError("FormulaItemValue.localItem is null");
		}

		protected override float Calc()
		{
			return localItem != null ? localItem.CurrentValue : 0;
		}
	}

	[ClassByType("GET_ITEM_VALUE_BY_ID")]
	public class FormulaItemValueByKey : Formula
	{
		public FormulaItemValueByKey(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{
			if (localItem == null)
				Debug.LogError("FormulaItemValueByKey.localItem is null");

			// Coefficient 0 must be a string key. This check only logs, so Calc repeats it before
			// reading.
			if (baseFormula.Coefs == null || baseFormula.Coefs.Length < 1 || !(baseFormula.Coefs[0] is string))
				Debug.LogError("FormulaItemValueByKey.Coefs is not valid");
		}

		protected override float Calc()
		{
			// Looks up the item value named by coefficient 0, or returns 0 when the item or key is
			// missing or the key is not a string.
			return localItem != null && baseFormula.Coefs != null && baseFormula.Coefs.Length > 0 && baseFormula.Coefs[0] is string ? localItem.GetValue(GetStringCoef(0)) : 0;
		}
	}
	
	[ClassByType("ITEM_VALUE_MULTIPLY")]
	public class FormulaItemValueMultiply : Formula
	{
		public FormulaItemValueMultiply(FormulaSettings baseFormula,
													   HeroProgress hero, 
													   Hero battleHero, 
													   Player battlePlayer, 
													   PlayerProgress localPlayer = null, 
													   ItemProgress  localItem   = null) :
					base(baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem)
		{
			if (localItem == null)
				Debug.LogError("FormulaItemValueMultiply.localItem is null");
		}

		protected override float Calc()
		{
			// Coefficient 0 defaults to 1 when absent, so an item value of 12 stays 12 with no
			// coefficients and becomes 24 with coefficient 2.
			return localItem != null ? localItem.CurrentValue * GetFloatCoef(0, 1) : 0;
		}
	}
}
