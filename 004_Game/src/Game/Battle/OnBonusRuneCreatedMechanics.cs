/*
 * Sorts a rune into one configured rune type and reports whether that type is listed in
 * info.Types. Event handling is left entirely to the base class.
 */
using System;
using Game.Settings;
using Match3.Runes;
using Match3.Common;

namespace Game.Battle
{
	public class OnBonusRuneCreatedMechanics : AbilityMechanics
	{
		private Game.Settings.OnBonusRuneCreatedMechanics	info;



		public OnBonusRuneCreatedMechanics(Game.Settings.OnBonusRuneCreatedMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
		}
		/// <summary>
		/// Color plays no part here. A super rune that is not a cleanup rune, a bonus rune that is
		/// neither a line nor a bomb, and any unrecognised rune all return false before the lookup.
		/// </summary>
		private bool Matches (Rune rune)
		{
			Game.Settings.AbilityMechanics.RuneType runeType;
			if (rune is RuneSuper)
			{
				if (rune is RuneSuperCleanUp) runeType = Game.Settings.AbilityMechanics.RuneType.CLEANUP;
				else return false;
			}
			else if (rune is RuneBonus)
			{
				if (rune is RuneBonusLine)
				{
					if ( ((RuneBonusLine)rune).Axis == Axis.Horizontal) runeType = Game.Settings.AbilityMechanics.RuneType.HORIZONTAL;
					else runeType = Game.Settings.AbilityMechanics.RuneType.VERTICAL;
				}
				else if (rune is Match3.Runes.RuneBonusBomb) runeType = Game.Settings.AbilityMechanics.RuneType.EXPLOSION;
				else return false;
			}
			else if (rune is RuneWild) runeType = Game.Settings.AbilityMechanics.RuneType.WILD;
			else if (rune is RuneColored) runeType = Game.Settings.AbilityMechanics.RuneType.SIMPLE;
			else return false;

			// A horizontal line bonus checked against Types {HORIZONTAL, WILD} is found at index
			// 0, so it matches. An empty Types array never matches.
			return Array.IndexOf ( info.Types, runeType ) > -1;
		}
	}
}
