/*
 * Argument-free args whose only content is the BATTLE_CRY tag.
 */
namespace Battle
{
	public class BattleCryArgs : AbilityMechanicsArgs
	{
		public BattleCryArgs() : base(AbilityMechanicsArgs.Type.BATTLE_CRY)
		{

		}
	}
}
