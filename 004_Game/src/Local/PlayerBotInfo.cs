/*
 * Read-only bot opponent data: name, defaulting to "Bot", grade, rank, heroes' progress and flag
 * type, with no setters in this class.
 */
using Game.Common;
using Game.Settings;
using Match3;
using UnityEngine;

namespace Local
{
	public class PlayerBotInfo
	{
		public string Name
		{
			get { return name; }
		}

		public int Grade
		{
			get { return grade; }
		}

		public int Rank
		{
			get { return rank; }
		}

		public HeroProgress[] Heroes
		{
			get { return heroes; }
		}

		public BotFlagType Flag
		{
			get { return flagType; }
		}

		private string name = "Bot";
		private int grade;
		private int rank;
		private HeroProgress[] heroes;
		private BotFlagType flagType;
	}
}
