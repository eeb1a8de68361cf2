/*
 * Defines the generic base for board obstacle settings, where each subclass passes itself as
 * TypeName to SingletonBehaviour and reports a fixed RuneEnvironmentType. Also defines the block
 * obstacle with durability and destroy flags.
 */
using Match3;
using UnityEngine;

namespace Base
{
	public abstract class RuneEnvironment<TypeName> : SingletonBehaviour<TypeName>
		where TypeName : class
	{
		protected RuneEnvironment()
		{ }

		public abstract RuneEnvironmentType Type
		{
			get;
		}
	}

	public class RuneEnvironmentBlock : RuneEnvironment<RuneEnvironmentBlock>
	{
		public enum DestroyType
		{
			Combo = 1,
			Bonus = 2,
			Super = 4,
			/// <summary>
			/// All is -1, so every bit is set and All &amp; Bonus gives 2, matching any single
			/// flag. Combo, Bonus and Super are the separate bits 1, 2 and 4.
			/// </summary>
			All   = -1
		}

		/// <summary>
		/// Durability starts at 10 and the destroy flags start at All.
		/// </summary>
		private int durability = 10;
		private DestroyType type = DestroyType.All;
		

		public int Durability
		{
			get { return durability; }
		}

        public DestroyType DestroyFlags
        {
            get { return type; }
        }

		public override RuneEnvironmentType Type
		{
			get { return RuneEnvironmentType.Block; }
		}
	}
}
