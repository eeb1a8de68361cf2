/*
 * Checks a condition whenever an event of the configured type arrives. It asks who is the active
 * player and how many runes of a configured kind and color are on the session field. If both
 * checks pass, it applies the effects with FinishTurnArgs. Both checks read the Session singleton
 * when the event arrives, so the session's field and active player must be set up before such
 * events come in. The rune count is taken from scratch by scanning the whole field on every check.
 */
using Match3.Common;
using Match3.Field;
using Match3.Runes;

using Game.Common;
using Game.Settings;

namespace Game.Battle
{
	public class CountRunesOnFieldMechanics : AbilityMechanics
	{
		private Game.Settings.CountRunesOnFieldMechanics	info;



		public CountRunesOnFieldMechanics(Game.Settings.CountRunesOnFieldMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
			if (_event.EventType != info.Event || !IsActivePlayerExpected || !RuneAmountMatches) return;

			ApplyForEachEffect ( new FinishTurnArgs () );
		}
		/// <summary>
		/// ANY always passes. MY_PLAYER needs the session's active player to be the owner's player.
		/// Any other value needs the active player to be someone else, because the two comparisons
		/// are then checked for being equal.
		/// </summary>
		private bool IsActivePlayerExpected
		{
			get
			{
				if (Game.Settings.AbilityMechanics.Collector.ANY == info.ActivePlayer) return true;

				return (Game.Settings.AbilityMechanics.Collector.MY_PLAYER == info.ActivePlayer) == 
					(SingletonBehaviour<Session>.Instance.ActivePlayer == Owner.Owner);
			}
		}
		/// <summary>
		/// Each non-empty cell is tested with Equals and counted. The total is then compared with
		/// info.Amount using the configured comparison. A comparison type not listed in the switch
		/// yields false.
		/// </summary>
		private bool RuneAmountMatches
		{
			get
			{
				int countRunes = 0;
				var field = SingletonBehaviour<Session>.Instance.Field;
				field.ForEachNotEmptyCell ( delegate (Match3.Field.Cell cell)
					{ if (Equals (cell.Rune, info.RuneColor, info.Rune)) countRunes++; } );

				switch (info.Compare)
				{
					case Game.Settings.AbilityMechanics.CompareType.NOT_EQUAL:
						return countRunes != info.Amount;
					case Game.Settings.AbilityMechanics.CompareType.EQUAL:
						return countRunes == info.Amount;
					case Game.Settings.AbilityMechanics.CompareType.LESS:
						return countRunes < info.Amount;
					case Game.Settings.AbilityMechanics.CompareType.LESS_OR_EQUAL:
						return countRunes <= info.Amount;
					case Game.Settings.AbilityMechanics.CompareType.GREATER:
						return countRunes > info.Amount;
					case Game.Settings.AbilityMechanics.CompareType.GREATER_OR_EQUAL:
						return countRunes >= info.Amount;
				}

				return false;
			}
		}
		/// <summary>
		/// The type tests run in a fixed order, and the first that matches decides the rune's kind.
		/// Super runes match only CLEANUP, and only when they are cleanup runes; their color is
		/// ignored. Bonus runes must have the configured color: line bonuses match HORIZONTAL or
		/// VERTICAL by their axis, and bombs match EXPLOSION. Wild runes match WILD whatever their
		/// color. Plain colored runes need both SIMPLE and the configured color.
		/// </summary>
		private bool Equals (Rune rune, HeroClass runeColor, Game.Settings.AbilityMechanics.RuneType runeType)
		{
			if (rune is RuneSuper)
			{
				if (rune is RuneSuperCleanUp) return runeType == Game.Settings.AbilityMechanics.RuneType.CLEANUP;
				else return false;
			}

			if (rune is RuneBonus)
			{
				if (rune.Class != runeColor) return false;
				if (rune is RuneBonusLine)
				{
					if ( ((RuneBonusLine)rune).Axis == Axis.Horizontal) return runeType == Game.Settings.AbilityMechanics.RuneType.HORIZONTAL;
					else return runeType == Game.Settings.AbilityMechanics.RuneType.VERTICAL;
				}

				if (rune is Match3.Runes.RuneBonusBomb) return runeType == Game.Settings.AbilityMechanics.RuneType.EXPLOSION;
				else return false;
			}

			if (rune is RuneWild) return runeType == Game.Settings.AbilityMechanics.RuneType.WILD;
			if (rune is RuneColored) return runeType == Game.Settings.AbilityMechanics.RuneType.SIMPLE && runeColor == rune.Class;
			return false;
		}
	}
}
