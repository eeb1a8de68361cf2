/*
 * Holds the radius of the super overflow rune, defaulting to 2.
 */
using Match3;
using UnityEngine;

namespace Base
{
	public class RuneSuperOverflow : SingletonBehaviour<RuneSuperOverflow>
	{
		private int radius = 2;

		public int Radius
		{
			get { return radius; }
		}
	}
}
