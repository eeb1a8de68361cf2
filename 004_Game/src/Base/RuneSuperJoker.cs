/*
 * Holds the count setting for the super joker rune, defaulting to 15.
 */
using Match3;
using UnityEngine;

namespace Base
{
	public class RuneSuperJoker : SingletonBehaviour<RuneSuperJoker>
	{
		private int count = 15;

		public int Count
		{
			get { return count; }
		}
	}
}
