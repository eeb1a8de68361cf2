/*
 * Args for the ABILITY_ACTIVATED trigger carrying a Simple, Buff or Debuff kind, which
 * Effect.AddBuff and RemoveBuff use to pick the positive or negative list.
 */
namespace Battle
{
	// используется с механизмом срабатывания ABILITY_ACTIVATED, сообщает об активации способности
	public class OnActivateAbilityArgs : AbilityMechanicsArgs
	{
		public enum AbilityType
		{
			Simple,
			Buff,
			Debuff
		}
		
		private AbilityType abilityType;
		
		public OnActivateAbilityArgs() : base(AbilityMechanicsArgs.Type.ABILITY_ACTIVATED)
		{
			abilityType = AbilityType.Simple;
		}
		
		/// <summary>
		/// true gives Debuff and false gives Buff; Simple comes only from the parameterless
		/// constructor.
		/// </summary>
		public OnActivateAbilityArgs(bool isNegative) : base(AbilityMechanicsArgs.Type.ABILITY_ACTIVATED)
		{
			abilityType = isNegative ? AbilityType.Debuff : AbilityType.Buff;
		}
		
		public AbilityType Type
		{
			get
			{
				return abilityType;
			}
		}
	}
}
