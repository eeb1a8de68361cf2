namespace Battle
{

	//Информация о том, кого Оглушили
	public class StunArgs : AbilityMechanicsArgs
	{
		private Hero target;
		/// <summary>
		/// Args for STUN, carrying only the stunned hero.
		/// </summary>
		public StunArgs(Hero target) : base (AbilityMechanicsArgs.Type.STUN)
		{
			this.target = target;
		}
		
		// кого оглушили
		public Hero Target
		{
			get { return target; }
		}
	}
}
