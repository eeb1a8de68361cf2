/*
 * Base of all battle effects. EffectFactory creates a subclass and calls Initialize, which stores
 * the base data, owner hero, owner player and mechanics before OnInitialize runs. Apply delegates
 * to the subclass's OnApply and raises the static OnActivateEffect event when OnApply succeeds or
 * the caller forces it. Helper methods send damage and healing to HealthManager with the owner's
 * side as source, scale damage by the owner's modifiers, and register buff entries on heroes or
 * players unless the effect came from an item. Cancel is an empty hook that subclasses override to
 * undo their changes.
 */
using System;

namespace Battle
{
    // базовый класс для всех эффектов, срабатывающих по условиям из AbilityMechanics
    public abstract class Effect : ICancellable
    {
        // событие об активации эффекта
        public static event Action<Effect> OnActivateEffect = a => { };

        // параметры данного эффекта из базы
        protected Base.Effect effect;
        
        // герои на которых действует эффект
        protected Hero heroOwner;
        
        // игроки, чьи герои получат эффект
        protected Player playerOwner;

        // соостветствующий машанику срабатывания
        protected AbilityMechanics ability;

        // если эффект вызван активацией предмета, здесь будет ItemProgress предмета
        protected Local.ItemProgress item;

        // тип применения эффекта (атака, пассивка и.т.д.)
        public abstract EffectType GetEffectType();

        // информация для бота - какой тип способности у этого эффекта
        public abstract BotAdvLogic.HeroAbility BotHelperAbilityType {get;}

        // метод, отрабатывающий при срабатывании эффекта
        protected abstract bool OnApply(AbilityMechanicsArgs args);

        /// <summary>
        /// Continuous mechanics report their Turns count; any other mechanics, or none, gives 0.
        /// </summary>
        int ICancellable.GetTurnsCount()
        {
            if (Ability != null && Ability is ActiveContinuousMechanics)
            {
                return (Ability as ActiveContinuousMechanics).Turns;
            }

            return 0;
        }

        // ответ на запрос отмены
        public virtual void Cancel()
        {
        }

        // наносит ли эффект урон
        public virtual bool IsDamageEffect
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Selects which of the owner's modifier pairs ModifyDamageValue applies: hero damage,
        /// ability damage or periodic damage.
        /// </summary>
        protected enum EffectDamage
		{
			Hero,
			Ability,
			Periodic
		}

        #region Getters

        // параметры данного эффекта из базы
        public Base.Effect BaseEffect
        {
            get { return effect; }
        }

        // герой, на котором действует эффект
        public Hero HeroOwner
        {
            get { return heroOwner; }
        }

        // игрок, чьи герои получат эффект
        public Player PlayerOwner
        {
            get { return playerOwner; }
        }

        // соствествующий механизм срабатывания
        public AbilityMechanics Ability
        {
            get { return ability; }
        }

        #endregion

        // выставить предмет
        public void SetItem(Local.ItemProgress item)
        {
            // Set after Initialize for item-triggered effects; it adds the item to GetFormula's
            // context and turns off buff registration.
            this.item = item;
        }

        // логика срабатывания эффекта
        public bool Apply(AbilityMechanicsArgs args, bool forceExecuteOnActivateEvent)
        {
            // OnApply always runs first, so a forced event still executes the effect's logic;
            // false means OnApply failed and no event was forced.
            if (OnApply(args) || forceExecuteOnActivateEvent)
            {
                // The event is initialized with an empty lambda, so it is invoked here without a
                // null check.
                OnActivateEffect(this);
                
                return true;
            }

            return false;
        }

        // инициализация входных данных эффекта для удобства
        public void Initialize(Base.Effect baseEffect, Hero hero, Player playerOwner, AbilityMechanics ability)
        {
            // Fields are set before OnInitialize so overrides can read them; GetFormula and the
            // damage helpers rely on them as well.
            this.effect = baseEffect;
            this.heroOwner = hero;
            this.playerOwner = playerOwner;
            this.ability = ability;

            OnInitialize();
        }

        // метод, отработывающий при срабатывании Initialize
        protected virtual void OnInitialize()
        {
        }

        #region Обращения к внешним системам

        // нанесение урона
        protected void DamageEnemy(int value, HealthManager.DamageType type, EffectDamage effectDamage)
        {
            // Our side is the source and its enemy the target; the value is first scaled by the
            // owner's modifiers of the chosen kind and sent with the bool true.
            Game.PlayerType ourPlayerType = Game.Instance.GetPlayerType(playerOwner);
            value = ModifyDamageValue(value, effectDamage);
            HealthManager.Instance.Add(new HealthManager.DamageInfo(type, value, ourPlayerType, Game.Instance.GetEnemyOf(ourPlayerType), true, new System.Collections.Generic.List<Hero>() {heroOwner}) );
        }

        // нанесение урона не изменяемое другими эффектами
        protected void DamageEnemyImmutable(int value, HealthManager.DamageType type)
        {
            Game.PlayerType ourPlayerType = Game.Instance.GetPlayerType(playerOwner);
            // Same routing as DamageEnemy, but with no owner modifiers and the bool false.
            HealthManager.Instance.Add(new HealthManager.DamageInfo(type, value, ourPlayerType, Game.Instance.GetEnemyOf(ourPlayerType), false, new System.Collections.Generic.List<Hero>() {heroOwner}) );
        }

        protected void DamageSelf(int value, HealthManager.DamageType type, EffectDamage effectDamage)
        {
            Game.PlayerType ourPlayerType = Game.Instance.GetPlayerType(playerOwner);
            value = ModifyDamageValue(value, effectDamage);
            // Source and target are both our own side, so this damages the owner's team after
            // modifier scaling.
            HealthManager.Instance.Add(new HealthManager.DamageInfo(type, value, ourPlayerType, ourPlayerType, true, new System.Collections.Generic.List<Hero>() {heroOwner}) );
        }

        protected void DamageSelfImmutable(int value, HealthManager.DamageType type)
        {
            Game.PlayerType ourPlayerType = Game.Instance.GetPlayerType(playerOwner);
            HealthManager.Instance.Add(new HealthManager.DamageInfo(type, value, ourPlayerType, ourPlayerType, false, new System.Collections.Generic.List<Hero>() {heroOwner}) );
        }

        // модификация наносимого урона
        protected int ModifyDamageValue(int value, EffectDamage effectDamage)
		{
			// Example: 100 with Ability goes through ModifierAbilityDamage and
			// ModifierAbilityDamagePersent; an enum value outside the three cases falls through
			// and returns 100 unchanged.
			switch (effectDamage) 
			{
			case EffectDamage.Hero:
				return ModifyDamageValue(value);
			case EffectDamage.Ability:
				return ModifyAbilityDamageValue(value);
			case EffectDamage.Periodic:
				return ModifyPeriodicDamageValue(value);
			}
			
			return value;
		}
		
		/// <summary>
		/// These three overloads read heroOwner's flat and percent modifier pairs, so they need a
		/// non-null owner hero.
		/// </summary>
		protected int ModifyDamageValue(int value)
		{
			return Modifier.Modify(value, heroOwner.ModifierDamage, heroOwner.ModifierDamagePersent);
		}
		
		protected int ModifyAbilityDamageValue(int value)
		{
			return Modifier.Modify(value, heroOwner.ModifierAbilityDamage, heroOwner.ModifierAbilityDamagePersent);
		}
		
		protected int ModifyPeriodicDamageValue(int value)
		{
			return Modifier.Modify(value, heroOwner.ModifierPeriodicDamage, heroOwner.ModifierPeriodicDamagePersent);
		}

        // нанесение лечения
        protected void HealEnemy(int value, HealthManager.HealType type)
        {
            Game.PlayerType ourPlayerType = Game.Instance.GetPlayerType(playerOwner);
            // Heals the enemy side with our side as source; unlike damage, heal values get no
            // modifier scaling.
            HealthManager.Instance.Add(new HealthManager.HealInfo(type, value, ourPlayerType, Game.Instance.GetEnemyOf(ourPlayerType), true, new System.Collections.Generic.List<Hero>() {heroOwner}) );
        }

        // лечение себя
        protected void HealSelf(int value, HealthManager.HealType type)
        {
            Game.PlayerType ourPlayerType = Game.Instance.GetPlayerType(playerOwner);
            HealthManager.Instance.Add(new HealthManager.HealInfo(type, value, ourPlayerType, ourPlayerType, true, new System.Collections.Generic.List<Hero>() {heroOwner}) );
        }

        // добавление маны
        
        protected void AddManaToHeroMutable(int mana, Hero hero)
        {
            // Adds mana through the hero's modifier-aware method, tagged as passive-ability mana;
            // AddManaToHeroImmutable makes the identical call.
            hero.AddManaForRunesWithModifiers(mana, Actions.ManaEventInitiator.PassiveAbility, 1);
        }

        protected void AddManaToHeroImmutable(int mana, Hero hero)
        {
            hero.AddManaForRunesWithModifiers(mana, Actions.ManaEventInitiator.PassiveAbility, 1);
        }


        #endregion

        #region Баффы

        // добавить баффы, дебаффы
        protected void AddBuff(Hero hero, OnActivateAbilityArgs.AbilityType type)
        {
            // Item-driven effects never register buff entries, a null hero is ignored, and the
            // Simple type adds nothing.
            if (hero == null || item != null)
            {
                return;
            }
            
            switch (type)
            {
                case OnActivateAbilityArgs.AbilityType.Buff:
                    hero.AddPositive(this);
                    break;
                case OnActivateAbilityArgs.AbilityType.Debuff:
                    hero.AddNegative(this);
                    break;
            }
        }
        
        // удалить баффы, дебаффы
        protected void RemoveBuff(Hero hero, OnActivateAbilityArgs.AbilityType type)
        {
            // Mirrors AddBuff, so removal is skipped under the same conditions and an item effect
            // has nothing to remove.
            if (hero == null || item != null)
            {
                return;
            }
            
            switch (type)
            {
                case OnActivateAbilityArgs.AbilityType.Buff:
                    hero.RemovePositive(this);
                    break;
                case OnActivateAbilityArgs.AbilityType.Debuff:
                    hero.RemoveNegative(this);
                    break;
            }
            
        }

        // добавить баффы, дебаффы
        protected void AddBuff(Player player, OnActivateAbilityArgs.AbilityType type)
        {
            // Player-level variant with the same item and null rules as the hero overloads.
            if (player == null || item != null)
            {
                return;
            }
            
            switch (type)
            {
                case OnActivateAbilityArgs.AbilityType.Buff:
                    player.AddPositive(this);
                    break;
                case OnActivateAbilityArgs.AbilityType.Debuff:
                    player.AddNegative(this);
                    break;
            }
        }
        
        // удалить баффы, дебаффы
        protected void RemoveBuff(Player player, OnActivateAbilityArgs.AbilityType type)
        {
            if (player == null || item != null)
            {
                return;
            }
            
            switch (type)
            {
                case OnActivateAbilityArgs.AbilityType.Buff:
                    player.RemovePositive(this);
                    break;
                case OnActivateAbilityArgs.AbilityType.Debuff:
                    player.RemoveNegative(this);
                    break;
            }
            
        }
        #endregion

        // получить формулу
        protected Local.Formula GetFormula(Base.FormulaSettings baseFormula)
		{
			// The formula context is the owner hero's info, the hero, the player and any item;
			// with no owner hero the info is passed as null.
			return FormulaManager.GetFormula(baseFormula, heroOwner != null ? heroOwner.Info : null, heroOwner, playerOwner, null, item);
		}
    }
}
