/*
 * Turns formula settings into a live Formula: the settings' Type string selects a subclass from a
 * cache built once on first use, and that subclass is created by reflection.
 */
using System;
using System.Collections.Generic;
using Game.Battle;
using Game.Settings;
using Local;

public static class FormulaManager 
{
	private static Dictionary<string, System.Type> typeCache = ClassByTypeAttribute.GetEffectInherits (typeof(Formula));

	public static Local.Formula GetFormula(FormulaSettings baseFormula, HeroProgress hero = null, Hero battleHero = null, Player battlePlayer = null, PlayerProgress localPlayer = null, ItemProgress  localItem   = null)
	{
		System.Type formulaClass;

		if (baseFormula == null)
		{
			Debug.LogErrorF("FormulaManager.GetFormula(null) returns null");
			return null;
		}

		if (!typeCache.ContainsKey(baseFormula.Type))
		{
			Debug.LogErrorF("FormulaManager.GetFormula({0}) returns null", baseFormula.Type);
			return null;
		}

		formulaClass = typeCache[baseFormula.Type];

		// Arguments are passed by position, so every registered subclass needs a constructor that
		// takes these six values in this order.
		return (Formula)Activator.CreateInstance(formulaClass, new object[] { baseFormula, hero, battleHero, battlePlayer, localPlayer, localItem });
	}
}
