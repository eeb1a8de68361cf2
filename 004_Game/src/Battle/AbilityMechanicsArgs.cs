namespace Battle
{
	// базовый класс для аргументов всех механизмов срабатывания эффектов
	public abstract class AbilityMechanicsArgs 
	{
		//добавляем тип аргументов механизма срабатывания для расширяемости
		public enum Type
		{
			BATTLE_CRY,
			DEAL_DAMAGE,
			STUN,
			NOT_ENOUGH_RUNES,
			RUNES_DESTROYED,
			ABILITY_ACTIVATED,
			COMBINATION_COLLECTED,
			MANA_PERCENTAGE,
			BATTLE_START,
			MANA_ADDED,
			BLEEDING,
			PASSIVE_TURN,
			BONUS_RUNE_CREATED,
			START_TURN,
			HP_LEVEL,
			FINISH_TURN,
			CHARGE_ON_RUNE_DESTRUCTION,
			ITEM_EQUIPPED,
			ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT,
			MANA_CHANGED
		}

		/// <summary>
		/// Defaults to ABILITY_ACTIVATED, but the only constructor always overwrites it, so every
		/// instance carries the type its subclass passes in.
		/// </summary>
		private Type type = Type.ABILITY_ACTIVATED;

		public AbilityMechanicsArgs(Type type)
		{
			this.type = type;
		}

		// тип аргументов механизма срабатывания
		public Type ArgsType
		{
			// Lets a handler check the kind of trigger cheaply before casting args to a concrete
			// subclass.
			get { return type; }
		}
	}
}
