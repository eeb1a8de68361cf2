/*
 * Defines battle-side Effect subclasses, each tagged with a ClassByType key and paired with a Base
 * settings type of the same name, which it reads through effect or BaseEffect and evaluates with
 * GetFormula. Each reports a display category through GetEffectType and a bot hint through
 * BotHelperAbilityType, and does its work in OnApply. Effects that shift modifiers (multiplied
 * damage, shield, mana block, mana for runes, stun) remember what they added, so Cancel subtracts
 * the same amount and removes the buff they added. Heal, damage, mana, block, cleansing, max HP
 * and experience effects do not override Cancel. Modifiers are kept as Positive and Negative
 * counters, and negative amounts are stored in them as magnitudes.
 */
using System;
using System.Collections.Generic;
using Base;
using Base.Args;
using BotAdvLogic;
using Match3;
using Match3.Mechanics.Common;

namespace Battle
{
    [Base.ClassByType("DEAL_DAMAGE_PROPORTIONAL_TO_MANA_LEVEL")]
    public class DealDamageProportionalToOwnerManaEffect : Effect
    {
        public DealDamageProportionalToOwnerManaEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Damage;
            }
        }

        /// <summary>
        /// Scales the damage last recorded on the opponent by the owner's mana fill, rounded to the
        /// nearest integer. For example, LastDamage 40 with Mana 30 of ManaMax 60 gives 40 * 30 /
        /// 60 = 20 extra ability damage dealt to the enemy.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            int receivedEnemyGameDamage = SingletonBehaviour<Game>.Instance.GetEnemyOf(playerOwner).LastDamage;
            int addDamageValue = Mathf.RoundToInt((float)receivedEnemyGameDamage * (float)heroOwner.Mana / (float)heroOwner.ManaMax);
            DamageEnemy(addDamageValue, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
            return true;
        }
    }

    [Base.ClassByType("MULTIPLY_COMBINATION_DAMAGE")]
    public class MultipleCombinationDamageEffect : Effect
    {
        /// <summary>
        /// Signed percent currently added to the owner's ability-damage modifier; zero means there
        /// is nothing for Cancel to undo.
        /// </summary>
        public int lastValue = 0;
        private OnActivateAbilityArgs activateArgs = null;

        public MultipleCombinationDamageEffect() : base()
        {
        }

        /// <summary>
        /// The category follows the applied value, so it reads Other before OnApply and after
        /// Cancel.
        /// </summary>
        public override EffectType GetEffectType()
        {
            if (lastValue > 0)
                return EffectType.DamageUp;
            if (lastValue < 0)
                return EffectType.DamageDown;
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.DamageBuff;
            }
        }

        protected int DamagePercentsValue
        {
            get
            {
                return GetFormula((effect as Base.MultipleCombinationDamageEffect).Multiplier).ValueInt;
            }
        }

        /// <summary>
        /// Only MANA_PERCENTAGE args take effect; any other args type returns false and changes
        /// nothing. A positive value goes to Positive and a negative one to Negative as a
        /// magnitude, so -15 makes Negative grow by 15.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            Debug.LogError("MultipleCombinationDamageEffect - NOT IMPLEMENTED ON SERVER-SIDE");
            // Stays null unless the args are activation args, and only then is a buff added for
            // Cancel to remove later.
            activateArgs = args as OnActivateAbilityArgs;
            switch (args.ArgsType)
            {
                case AbilityMechanicsArgs.Type.MANA_PERCENTAGE:
                    lastValue = DamagePercentsValue;

                    if (lastValue > 0)
                        heroOwner.ModifierAbilityDamagePersent.Positive += lastValue;
                    else if (lastValue < 0)
                        heroOwner.ModifierAbilityDamagePersent.Negative -= lastValue;

                    if (activateArgs != null)
                        AddBuff(heroOwner, activateArgs.Type);
                    return true;

                default:
                    Debug.LogWarning("Not implemented");
                    return false;
            }
        }

        /// <summary>
        /// Reverses OnApply with the stored value; a stored -15 is undone by Negative += -15.
        /// Resetting lastValue makes a second Cancel change nothing.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (activateArgs != null)
            {
                RemoveBuff(heroOwner, activateArgs.Type);
                activateArgs = null;
            }
            if (lastValue > 0)
                heroOwner.ModifierAbilityDamagePersent.Positive -= lastValue;
            else if (lastValue < 0)
                heroOwner.ModifierAbilityDamagePersent.Negative += lastValue; ;
            lastValue = 0;
        }
    }

    [Base.ClassByType("HEAL")]
    public class HealEffect : Effect
    {
        public HealEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Heal;
            }
        }

        public override bool IsDamageEffect
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Heals the owner by the Heal formula's integer value; IsDamageEffect is false for this
        /// effect.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            FormulaSettings healFormula = (effect as Base.HealEffect).Heal;
            int healVal = this.GetFormula(healFormula).ValueInt;
            HealSelf(healVal, HealthManager.HealType.Heal);

            return true;
        }
    }

    [Base.ClassByType("SHIELD")]
    public class ShieldEffect : Effect
    {
        /// <summary>
        /// Defence percent added to each target; nonzero marks that Cancel has something to undo.
        /// </summary>
        int lastValue = 0;
        OnActivateAbilityArgs args;

        public ShieldEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return (effect as Base.ShieldEffect).IsNegative ? EffectType.ShieldDown : EffectType.ShieldUp;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Shield;
            }
        }

        /// <summary>
        /// Calls Cancel first, so reapplying replaces the previous shield instead of adding to it.
        /// The Durability value then goes to the Negative or Positive defence percent of every
        /// target player, and each target gets a buff when the args are activation args.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            Cancel();
            this.args = args as OnActivateAbilityArgs;
            Base.ShieldEffect shieldEffect = effect as Base.ShieldEffect;
            lastValue = GetFormula(shieldEffect.Durability).ValueInt;
           Player[] targets = Targets;
            if (shieldEffect.IsNegative)
            {
                foreach (Player target in targets)                
                    target.ModifierDefencePersent.Negative += lastValue;                
            }
            else
            {
                foreach (Player target in targets)
                    target.ModifierDefencePersent.Positive += lastValue;
            }
            if (this.args != null)
            {
                foreach (Player target in targets)
                    AddBuff(target, this.args.Type);
            }
            return true;
        }

        /// <summary>
        /// Acts only while lastValue is nonzero. Targets are recomputed from the current settings
        /// and owner, the same way OnApply built them, so the same players lose the value they
        /// gained.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (lastValue != 0)
            {
                Player[] targets = Targets;
                Base.ShieldEffect shieldEffect = effect as Base.ShieldEffect;
                if (args != null)
                {
                    foreach (Player target in targets)
                        RemoveBuff(target, args.Type);
                    args = null;
                }
                if (shieldEffect.IsNegative)
                {
                    foreach (Player target in targets)
                        target.ModifierDefencePersent.Negative -= lastValue;
                }
                else
                {
                    foreach (Player target in targets)
                        target.ModifierDefencePersent.Positive -= lastValue;
                }
                lastValue = 0;
            }
        }

        /// <summary>
        /// Enemy_Squad targets the opponent and Any_Squad targets both players, owner first.
        /// Affected_Hero, and any other target, means the owner's player.
        /// </summary>
        public Player[] Targets
        {
            get
            {
                switch ((effect as Base.ShieldEffect).Target)
                {
                    case EffectTarget.Enemy_Squad:
                        return new Player[] { SingletonBehaviour<Game>.Instance.GetEnemyOf(playerOwner) };
                    case EffectTarget.Any_Squad:
                        return new Player[] { playerOwner, SingletonBehaviour<Game>.Instance.GetEnemyOf(playerOwner) };
                    case EffectTarget.Affected_Hero:
                    default:
                        return new Player[] { playerOwner };
                }
            }
        }
    }

    [Base.ClassByType("ADD_CONST_MANA")]
    public class AddConstManaEffect : Effect
    {
        public AddConstManaEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                // The bot sees mana gain only when the effect aims at its own squad; any other
                // target reads Unknown.
                return (BaseEffect as Base.AddConstManaEffect).Target == EffectTarget.My_Squad ? HeroAbility.AddMana : HeroAbility.Unknown;
            }
        }

        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            Base.AddConstManaEffect addConstManaEffect = effect as Base.AddConstManaEffect;
            int heroManaGain = GetFormula(addConstManaEffect.Mana).ValueInt;
            // Owner gives the mana to the owning hero alone. My_Squad and any unlisted target give
            // it to the owner's squad, and Enemy_Squad gives it to the opponent's. In both squad
            // cases, Color All matches every hero; otherwise only heroes of that class get mana.
            switch (addConstManaEffect.Target)
            {
                case EffectTarget.Owner:
                    AddManaToHeroMutable(heroManaGain, heroOwner);
                    break;

                case EffectTarget.My_Squad:
                default:
                    foreach (Hero target in playerOwner.Squad)
                    {
                        if (addConstManaEffect.Color == HeroClass.All || target.Class == addConstManaEffect.Color)                        
                            AddManaToHeroMutable(heroManaGain, target);                        
                    }
                    break;

                case EffectTarget.Enemy_Squad:
                    foreach (Hero target in SingletonBehaviour<Game>.Instance.GetEnemyOf(playerOwner).Squad)
                    {
                        if (addConstManaEffect.Color == HeroClass.All || target.Class == addConstManaEffect.Color)                        
                            AddManaToHeroMutable(heroManaGain, target);                        
                    }
                    break;
            }

            return true;
        }
    }

    [Base.ClassByType("BLOCK_MANA_RECEIVING")]
    public class BlockManaReceivingEffect : Effect
    {
        /// <summary>
        /// Set only by OnApply, so a Cancel with no earlier Apply leaves CanGetMana untouched.
        /// </summary>
        protected bool wasActivate = false;
        private OnActivateAbilityArgs args = null;

        public BlockManaReceivingEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.ManaDebuff;
            }
        }

        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            this.args = args as OnActivateAbilityArgs;
            // Mana stays blocked for the owner until Cancel sets the flag back.
            heroOwner.CanGetMana = false;
            wasActivate = true;
            if (this.args != null)         
                AddBuff(heroOwner, this.args.Type);            
            return true;
        }

        public override void Cancel()
        {
            base.Cancel();
            if (wasActivate)
            {
                if (args != null)                
                    RemoveBuff(heroOwner, args.Type);                
                heroOwner.CanGetMana = true;
                wasActivate = false;
            }
        }
    }

    [Base.ClassByType("MODIFY_ADD_MANA_FOR_RUNES")]
    public class ModifyAddManaForRunesEffect : Effect
    {
        /// <summary>
        /// Settings cached by OnInitialize; null when BaseEffect is of another type, and then
        /// OnApply returns false without changing anything.
        /// </summary>
        private Base.ModifyAddManaForRunesEffect baseEffect;
        /// <summary>
        /// Amount added to each affected hero, kept so that Cancel subtracts exactly this even if
        /// the formula would now evaluate differently.
        /// </summary>
        private int manaAddValue = 0;
        private OnActivateAbilityArgs args = null;
        /// <summary>
        /// Heroes changed by the last OnApply; a non-empty list means there is an application to
        /// cancel.
        /// </summary>
        private List<Hero> affectedHeroes = new List<Hero>(8);

        public ModifyAddManaForRunesEffect() : base()
        {
        }

        public HeroClass RunesColor
        {
            get;
            private set;
        }

        public override EffectType GetEffectType()
        {
            return baseEffect.IsNegative ? EffectType.ManaDown : EffectType.ManaUp;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return baseEffect.IsNegative ? HeroAbility.ManaDebuff : HeroAbility.ManaBuff;
            }
        }

        /// <summary>
        /// Passes the negated stored amount to ApplyModifier for every affected hero and removes
        /// their buffs. It then clears all state, so a further Cancel does nothing.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            foreach (Hero hero in affectedHeroes)
            {
                ApplyModifier(hero, -manaAddValue);
                if (args != null)
                    RemoveBuff(hero, args.Type);                
            }
            args = null;
            affectedHeroes.Clear();
            manaAddValue = 0;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            baseEffect = BaseEffect as Base.ModifyAddManaForRunesEffect;
            if (baseEffect == null)
            {
                Debug.LogErrorF("Cast error baseEffect to {0}, actual type = {1}", typeof(Base.ModifyAddManaForRunesEffect), BaseEffect.GetType());
                return;
            }
            RunesColor = baseEffect.RunesColor;
        }

        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            if (baseEffect == null)
                return false;

            bool needPlayerOwnerSquad = false;
            bool needPlayerOppSquad = false;

            // Undoes the previous application first, so reapplying replaces it rather than
            // stacking a second amount.
            if (affectedHeroes.Count > 0)
                Cancel();
            this.args = args as OnActivateAbilityArgs;
            manaAddValue = GetFormula(baseEffect.Mana).ValueInt;

            // The squad targets collect heroes whose class fits RunesColor, and Owner takes the
            // owning hero whatever its class. Other targets log a warning and change no hero, yet
            // OnApply still returns true.
            switch (baseEffect.Target)
            {
                case EffectTarget.Any_Squad:
                    needPlayerOwnerSquad = needPlayerOppSquad = true;
                    break;
                case EffectTarget.My_Squad:
                    needPlayerOwnerSquad = true;
                    break;
                case EffectTarget.Enemy_Squad:
                    needPlayerOppSquad = true;
                    break;
                case EffectTarget.Owner:
                    affectedHeroes.Add(heroOwner);
                    break;
                default:
                    Debug.LogWarningF("MODIFY_ADD_MANA_FOR_RUNES: not supported target = {0}", baseEffect.Target);
                    break;
            }

            if (needPlayerOwnerSquad)
                TakeHeroesFromSquad(playerOwner.Squad);
            if (needPlayerOppSquad)
                TakeHeroesFromSquad(SingletonBehaviour<Game>.Instance.GetEnemyOf(playerOwner).Squad);

            foreach (Hero hero in affectedHeroes)
            {
                ApplyModifier(hero, manaAddValue);
                if (this.args != null)                
                    AddBuff(hero, this.args.Type);                
            }

            return true;
        }

        /// <summary>
        /// A hero matches when every flag bit of its class is also set in RunesColor, so a
        /// RunesColor combining several classes matches heroes of each of them.
        /// </summary>
        private void TakeHeroesFromSquad(Hero[] squad)
        {
            foreach (Hero hero in squad)
            {
                if ((this.RunesColor & hero.Class) == hero.Class)
                    affectedHeroes.Add(hero);
            }
        }

        /// <summary>
        /// The settings pick one of four counters: percent or flat, Negative or Positive. The value
        /// is added as given, so Cancel's negated value takes the same amount back out.
        /// </summary>
        private void ApplyModifier(Hero hero, int manaAddValue)
        {
            if (baseEffect.IsPercents)
            {
                if (baseEffect.IsNegative)
                    hero.ModifierManaGettingForRunesPersent.Negative += manaAddValue;
                else
                    hero.ModifierManaGettingForRunesPersent.Positive += manaAddValue;
            }
            else
            {
                if (baseEffect.IsNegative)
                    hero.ModifierManaGettingForRunes.Negative += manaAddValue;
                else
                    hero.ModifierManaGettingForRunes.Positive += manaAddValue;
            }
        }
    }

    [Base.ClassByType("RESTORE_MANA_FOR_MY_SQUAD")]
    public class RestoreManaForSquadEffect : Effect
    {
        public RestoreManaForSquadEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.AddMana;
            }
        }

        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            // Each hero of the owner's squad gets round(ManaMax * percent / 100); for example 25
            // percent of ManaMax 80 gives 20. The owner is skipped unless RestoreSelf is set.
            Base.RestoreManaForSquadEffect restoreManaForSquadEffect = BaseEffect as Base.RestoreManaForSquadEffect;
            float manaAddedPercent = GetFormula(restoreManaForSquadEffect.Percents).Value * 0.01f;
            foreach (Hero target in playerOwner.Squad)
            {
                if (target != HeroOwner || restoreManaForSquadEffect.RestoreSelf)
                    AddManaToHeroMutable(Mathf.RoundToInt(target.ManaMax * manaAddedPercent), target);
            }
            return true;
        }
    }

    [Base.ClassByType("SET_MANA_PERCENT")]
    public class SetManaPercentageEffect : Effect
    {
        public SetManaPercentageEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Unknown;
            }
        }

        /// <summary>
        /// Moves the owner's mana to a share of ManaMax by adding the difference, which can be
        /// negative. For example, ManaMax 100 at 50 percent with Mana 70 gives a target of 50, so
        /// -20 is added.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            FormulaSettings manaPercentFormula = (effect as Base.SetManaPercentageEffect).ManaPercent;
            int manaAdd = Mathf.RoundToInt(heroOwner.ManaMax * GetFormula(manaPercentFormula).Value * 0.01f);
            AddManaToHeroImmutable(manaAdd - heroOwner.Mana, heroOwner);
            return true;
        }
    }

    [Base.ClassByType("BLOCK")]
    public class BlockEffect : Effect
    {
        public BlockEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.BlockAbilities;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Stun;
            }
        }

        /// <summary>
        /// Sets Block to the Durability setting on the active ability mechanics of every hero in
        /// the opponent's squad. Each of those heroes must exist and have an active ability whose
        /// mechanics is OnActivateInstantAbilityMechanics.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            var _this = (Base.BlockEffect)effect;
            Player enemyPlayer = SingletonBehaviour<Game>.Instance.GetEnemyOf(playerOwner);
            foreach (Hero hero in enemyPlayer.Squad)
            {
                (hero.AbilityActive.Mechanics as OnActivateInstantAbilityMechanics).Block = _this.Durability;
            }
            return true;
        }
    }

    [Base.ClassByType("REMOVE_NEGATIVE_EFFECTS")]
    public class CleansingEffect : Effect
    {
        public CleansingEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Clean;
            }
        }

        /// <summary>
        /// The two flags are independent; when both are set, negatives are removed before
        /// positives. Each pass covers the heroes and the player object of both sides.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            Base.CleansingEffect _this = (Base.CleansingEffect)effect;
            if (_this.Negatives)
            {
                CancelNegatives();
            }

            if (_this.Positives)
            {
                CancelPositives();
            }
            return true;
        }

        /// <summary>
        /// Null heroes are skipped, and a missing opponent skips that side entirely.
        /// </summary>
        private void CancelNegatives()
        {
            foreach (Hero hero in playerOwner.Squad)
            {
                if (hero != null)
                {
                    hero.CancelNegatives();
                }
            }

            playerOwner.CancelNegatives();

            Player enemyPlayer = SingletonBehaviour<Game>.Instance.GetEnemyOf(playerOwner);

            if (enemyPlayer != null)
            {
                foreach (Hero hero in enemyPlayer.Squad)
                {
                    if (hero != null)
                    {
                        hero.CancelNegatives();
                    }
                }

                enemyPlayer.CancelNegatives();
            }
        }

        private void CancelPositives()
        {
            foreach (Hero hero in playerOwner.Squad)
            {
                if (hero != null)
                {
                    hero.CancelPositives();
                }
            }

            playerOwner.CancelPositives();

            Player enemyPlayer = SingletonBehaviour<Game>.Instance.GetEnemyOf(playerOwner);

            if (enemyPlayer != null)
            {
                foreach (Hero hero in enemyPlayer.Squad)
                {
                    if (hero != null)
                    {
                        hero.CancelPositives();
                    }
                }

                enemyPlayer.CancelPositives();
            }
        }
    }

    [Base.ClassByType("ADD_MAX_HP")]
    public sealed class AddMaxHpEffect : Effect
    {
        public AddMaxHpEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Unknown;
            }
        }

        /// <summary>
        /// Adds the HpAmount value to the owner's health modifier; this class has no Cancel
        /// override to take it back.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            HeroOwner.ModifierHealth.Positive += GetFormula((BaseEffect as Base.AddMaxHpEffect).HpAmount).ValueInt;
            return true;
        }
    }

    [Base.ClassByType("MODIFY_EXP")]
    public sealed class ModifyExperienceEffect : Effect
    {
        public ModifyExperienceEffect() : base()
        {
        }
        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Unknown;
            }
        }

        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            // A value of zero or more goes to the owning player's Positive experience percent, and
            // a negative one to Negative as a magnitude, so -10 adds 10.
            int expPercent = GetFormula((BaseEffect as Base.ModifyExperienceEffect).PercentValue).ValueInt;
            if (expPercent >= 0) 
                PlayerOwner.ModifierExperiencePersent.Positive += expPercent;
            else
                PlayerOwner.ModifierExperiencePersent.Negative -= expPercent;
            return true;
        }
    }

    [Base.ClassByType("STUN_EFFECT")]
    public class StunEffect : Effect
    {
        /// <summary>
        /// Stunned hero taken from the stun args; non-null marks that Cancel has modifiers to undo.
        /// </summary>
        private Hero target;
        /// <summary>
        /// Stored as the negated setting, so a positive DamagePercent lowers the target's ability
        /// damage.
        /// </summary>
        private int damagePercent;
        private int manaPercent;

        public StunEffect() : base()
        {
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override HeroAbility BotHelperAbilityType
        {
            get
            {
                return HeroAbility.Stun;
            }
        }

        /// <summary>
        /// Accepts only STUN args. A DamagePercent of 30 is stored as -30, which Apply turns into
        /// +30 on the target's Negative ability-damage percent. A ManaPercent of 50 adds 50 to its
        /// Negative mana-getting percent.
        /// </summary>
        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            if (args.ArgsType != AbilityMechanicsArgs.Type.STUN)
                return false;
            target = (args as StunArgs).Target;
            var effect = (this.effect as Base.StunEffect);
            damagePercent = -GetValue(effect.DamagePercent);
            manaPercent = GetValue(effect.ManaPercent);
                
            Apply(damagePercent, manaPercent, false);
            return true;           
        }

        /// <summary>
        /// Calls Apply in inverse mode with the same stored values, removing exactly what OnApply
        /// added, then clears the target and values.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (target != null)
            {
                Apply(damagePercent, manaPercent, true);
                target = null;
                manaPercent = damagePercent = 0;
            }
        }

        /// <summary>
        /// The inverse flag flips the sign of each change: the Negative counter gains 30 on apply
        /// and loses 30 on cancel. The Positive branch is reached only when the stored damage
        /// percent is positive, that is, when the DamagePercent setting is negative.
        /// </summary>
        protected void Apply(int damagePercent, int manaPercent, bool inverse)
        {
            if (damagePercent > 0)
                target.ModifierAbilityDamagePersent.Positive += !inverse ? damagePercent : -damagePercent;
            else if (damagePercent < 0)
                target.ModifierAbilityDamagePersent.Negative -= !inverse ? damagePercent : -damagePercent;
            target.ModifierManaGettingPersent.Negative += !inverse ? manaPercent : -manaPercent;;
        }

        protected int GetValue(Base.FormulaSettings baseFormula)
        {
            return GetFormula(baseFormula).ValueInt;
        }
    }
}
