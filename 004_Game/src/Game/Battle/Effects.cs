/*
 * Builds and runs battle effects. An abstract base holds the context of one effect: its settings
 * record, owning hero and player, hero progress, ability mechanics and an optional item. Apply
 * runs the subclass's OnApply and, on success, raises a global activation event. EffectFactory
 * picks the subclass by matching the settings' EffectType string against ClassByType attributes,
 * creates it and calls Initialize before returning it, so OnApply always sees a filled context.
 * Timed subclasses record what they added to modifiers or flags and subtract it in Cancel, and
 * most call Cancel before reapplying so repeated activations replace rather than stack.
 */
using System;

namespace Game.Battle
{
  using UnityEngine;
  using Common;
  using Settings;
  using System.Collections.Generic;
  using Local;
  using Debug = global::Debug;

  /// <summary>
  /// Shared base for every battle effect. It keeps the context set by Initialize and offers helpers
  /// that subclasses use for damage, healing, mana, buff registration and formula evaluation.
  /// </summary>
  public abstract class Effect : ICancellable
  {
    #region Fields and properties

    /// <summary>
    /// Settings record for this effect. Subclasses cast it to their own settings type, so the
    /// factory must pair each record with the subclass registered for its EffectType.
    /// </summary>
    protected Settings.Effect effect;

    protected Hero heroOwner;
    /// <summary>
    /// Preferred progress source in GetFormula, ahead of heroOwner.Info. It stays null when the
    /// effect is built through the overloads that take no progress.
    /// </summary>
    protected HeroProgress heroProgress;

    protected Player playerOwner;

    protected AbilityMechanics ability;

    /// <summary>
    /// When set, AddBuff and RemoveBuff do nothing, so item effects never enter hero or player buff
    /// lists. The item is also handed to formula evaluation.
    /// </summary>
    protected ItemProgress item;

    #endregion Fields and properties

    #region Static members

    /// <summary>
    /// Starts with an empty handler so raising it never needs a null check. Being static, every
    /// subscriber is told about activations of every effect instance.
    /// </summary>
    public static event Action<Effect> OnActivateEffect = a => { };

    #endregion

    protected Effect()
    {
    }

    #region Properties

    public Settings.Effect BaseEffect
    {
      get { return effect; }
    }

    public Hero HeroOwner
    {
      get { return heroOwner; }
    }

    public Player PlayerOwner
    {
      get { return playerOwner; }
    }

    public AbilityMechanics Ability
    {
      get { return ability; }
    }

    /// <summary>
    /// Set this before Apply so it affects both formula evaluation and buff registration.
    /// </summary>
    public void SetItem(ItemProgress item)
    {
      this.item = item;
    }

    #endregion Properties

    /// <summary>
    /// OnApply is evaluated first and always runs; the force flag only decides whether the event
    /// fires when OnApply returns false. For example, StunEffect given non-STUN args returns false,
    /// yet with force set the event still fires and Apply returns true.
    /// </summary>
    public bool Apply(AbilityMechanicsArgs args, bool forceExecuteOnActivateEvent)
    {
      if (OnApply(args) || forceExecuteOnActivateEvent)
      {
        OnActivateEffect(this);
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Stores all context fields before calling the OnInitialize hook, so overrides can rely on
    /// BaseEffect and the owners already being set.
    /// </summary>
    public void Initialize(Settings.Effect baseEffect, Hero hero, HeroProgress heroProgress, Player playerOwner, AbilityMechanics ability)
    {
      this.effect = baseEffect;

      this.heroOwner = hero;
      this.heroProgress = heroProgress;
      this.playerOwner = playerOwner;

      this.ability = ability;

      OnInitialize();
    }

    #region ICancellable implementation

    ///<summary> Позволяет отменить действие эффекта, которое выполняется в течении какого-то времени </summary>
    public virtual void Cancel()
    {
    }

    public virtual bool IsDamageEffect
    {
      get
      {
        return false;
      }
    }

    #endregion

    /// <summary>
    /// Hook for one-time setup such as caching a cast settings record. It runs once per Initialize
    /// call.
    /// </summary>
    protected virtual void OnInitialize()
    {
    }

    /// <summary>
    /// Returning false suppresses the activation event unless Apply is forced.
    /// </summary>
    protected abstract bool OnApply(AbilityMechanicsArgs args);

    public abstract BotAdvLogic.HeroAbility BotHelperAbilityType { get; }

    public abstract EffectType GetEffectType();

    /// <summary>
    /// Finds the owner's side through Session, scales the value by the owning hero's modifiers for
    /// the given damage category, then queues a DamageInfo aimed at the opposing side. The flag is
    /// true here and false in the Immutable variants, and the owner hero is listed as the source.
    /// </summary>
    protected void DamageEnemy(int value, HealthManager.DamageType type, EffectDamage effectDamage)
    {
      Session.PlayerType playerType = Session.Instance.GetPlayerType(playerOwner);
      value = ModifyDamageValue(value, effectDamage);
      HealthManager.Instance.Add(new HealthManager.DamageInfo(type, value, playerType, Session.Instance.GetEnemyOf(playerType), true, new List<Hero>() { heroOwner}));
    }

    /// <summary>
    /// Same as DamageEnemy but with the raw value: no hero modifiers are applied and the flag is
    /// passed as false.
    /// </summary>
    protected void DamageEnemyImmutable(int value, HealthManager.DamageType type)
    {
      Session.PlayerType playerType = Session.Instance.GetPlayerType(playerOwner);
      HealthManager.Instance.Add(new HealthManager.DamageInfo(type, value, playerType, Session.Instance.GetEnemyOf(playerType), false, new List<Hero>() { heroOwner }));
    }

    /// <summary>
    /// Like DamageEnemy, but both source and target are the owner's own side.
    /// </summary>
    protected void DamageSelf(int value, HealthManager.DamageType type, EffectDamage effectDamage)
    {
      Session.PlayerType playerType = Session.Instance.GetPlayerType(playerOwner);
      value = ModifyDamageValue(value, effectDamage);
      HealthManager.Instance.Add(new HealthManager.DamageInfo(type, value, playerType, playerType, true, new List<Hero>() { heroOwner }));
    }

    protected void DamageSelfImmutable(int value, HealthManager.DamageType type)
    {
      Session.PlayerType playerType = Session.Instance.GetPlayerType(playerOwner);
      HealthManager.Instance.Add(new HealthManager.DamageInfo(type, value, playerType, playerType, false, new List<Hero>() { heroOwner }));
    }

    /// <summary>
    /// Chooses which pair of the owning hero's damage modifiers (flat and percent)
    /// ModifyDamageValue applies.
    /// </summary>
    protected enum EffectDamage
    {
      Hero,
      Ability,
      Periodic
    }

    /// <summary>
    /// Dispatches to the matching modifier pair. The default branch returns the value unchanged,
    /// which only happens for values outside the three members.
    /// </summary>
    protected int ModifyDamageValue(int value, EffectDamage effectDamage)
    {
      switch (effectDamage)
      {
        case EffectDamage.Hero:
          return ModifyDamageValue(value);
        case EffectDamage.Ability:
          return ModifyAbilityDamageValue(value);
        case EffectDamage.Periodic:
          return ModifyPeriodicDamageValue(value);
        default:
          return value;
      }
    }

    /// <summary>
    /// Combines the hero's flat and percent damage modifiers through Modifier.Modify; heroOwner
    /// must be non-null.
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

    /// <summary>
    /// Heals are queued as they are, without any hero modifier scaling, aimed at the opposing side.
    /// </summary>
    protected void HealEnemy(int value, HealthManager.HealType type)
    {
      Session.PlayerType playerType = Session.Instance.GetPlayerType(playerOwner);
      HealthManager.Instance.Add(new HealthManager.HealInfo(type, value, playerType, Session.Instance.GetEnemyOf(playerType), true, new List<Hero> { heroOwner }));
    }

    /// <summary>
    /// Heals the owner's own side with the unscaled value.
    /// </summary>
    protected void HealSelf(int value, HealthManager.HealType type)
    {
      Session.PlayerType playerType = Session.Instance.GetPlayerType(playerOwner);
      HealthManager.Instance.Add(new HealthManager.HealInfo(type, value, playerType, playerType, true, new List<Hero> { heroOwner }));
    }

    /// <summary>
    /// Passes PassiveAbility as the initiator. The mana value may be negative, as
    /// SetManaPercentageEffect sends a difference.
    /// </summary>
    protected void AddManaToHeroMutable(int mana, Hero hero)
    {
      hero.AddManaForRunesWithModifiers(mana, Actions.ManaEventInitiator.PassiveAbility, 1);
    }

    /// <summary>
    /// Makes the same call with the same initiator and factor as AddManaToHeroMutable.
    /// </summary>
    protected void AddManaToHeroImmutable(int mana, Hero hero)
    {
      hero.AddManaForRunesWithModifiers(mana, Actions.ManaEventInitiator.PassiveAbility, 1);
    }

    #region Add Remove Buff

    /// <summary>
    /// Registers this effect in the hero's positive or negative list according to the ability type;
    /// other types are ignored. Effects attached to an item, or calls with a null hero, are
    /// skipped.
    /// </summary>
    protected void AddBuff(Hero hero, OnActivateAbilityArgs.AbilityType type)
    {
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
    /// <summary>
    /// Mirrors AddBuff with the same guard, so every add made for a hero has a matching remove.
    /// </summary>
    protected void RemoveBuff(Hero hero, OnActivateAbilityArgs.AbilityType type)
    {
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

    /// <summary>
    /// Player-level counterpart of the hero AddBuff, with the same null and item guard.
    /// </summary>
    protected void AddBuff(Player player, OnActivateAbilityArgs.AbilityType type)
    {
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
    /// <summary>
    /// Player-level counterpart of the hero RemoveBuff.
    /// </summary>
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

    #endregion Add Remove Buff

    #region Utils
    /// <summary>
    /// Progress source order: heroProgress if set, else the owning hero's Info, else null when
    /// there is no hero. playerOwner must be non-null because its Info is read.
    /// </summary>
    protected Formula GetFormula(FormulaSettings baseFormula)
    {
      return FormulaManager.GetFormula(baseFormula, heroProgress != null ? heroProgress : heroOwner == null ? null : heroOwner.Info, heroOwner, playerOwner, playerOwner.Info, item);
    }
    /// <summary>
    /// Explicit interface member, reachable only through ICancellable. It reports the turn count of
    /// continuous mechanics and 0 for any other ability.
    /// </summary>
    int ICancellable.GetTurnsCount()
    {
      if (Ability != null && Ability is ActiveContinuousMechanics)
      {
        return (Ability as ActiveContinuousMechanics).Turns;
      }
      return 0;
    }

    /// <summary>
    /// Rounds the multiplied value up. For example, 10 with one 25% step gives 12.5, which becomes
    /// 13.
    /// </summary>
    protected int MultiplyValue(int value, bool isBleeding = false)
    {
      int newValue = Mathf.CeilToInt(MultiplyFloat(value, isBleeding));
      return newValue;
    }

    /// <summary>
    /// Consumes a pending boost stored on the ability's continuous mechanics. It reads ability as
    /// ActiveContinuousMechanics and dereferences it in the loop, so it expects that type.
    /// </summary>
    protected float MultiplyFloat(float value, bool isBleeding = false)
    {
      ActiveContinuousMechanics mech = ability as ActiveContinuousMechanics;

      float newValue = value;

      // The bleeding coefficient table is read once, before the loop.
      float[] bleedingEffectCoeffs = SingletonBehaviour<BattleCoeffs>.Instance.BleedingEffectCoeffs;
      // Each pass multiplies by (1 + coeff/100) and spends one MultCount. For example, with
      // CommonEffectCoeff 20 and MultCount 2, a value of 100 becomes 120 and then 144.
      while (mech.MultTurn > 0
             && mech.MultCount > 0)
      {
        float multCoeff;
        if (isBleeding)
        {
          // MultTurn is clamped to 1 through the table length and indexed from the end. MultTurn 1
          // picks the last entry, and any MultTurn of at least the length picks the first.
          int turn = Mathf.Clamp(mech.MultTurn, 1, bleedingEffectCoeffs.Length);
          multCoeff = bleedingEffectCoeffs[bleedingEffectCoeffs.Length - turn];
        }
        else
        {
          multCoeff = SingletonBehaviour<BattleCoeffs>.Instance.CommonEffectCoeff;
        }
        // Coefficients are stored as percents, so 20 becomes a factor of 1.2.
        multCoeff /= 100f;
        newValue *= 1f + multCoeff;
        mech.MultCount--;
      }
      // Both counters are cleared after the loop, so a boost is applied only once. The next call
      // leaves the value unchanged until the mechanics set them again.
      mech.MultTurn = 0;
      mech.MultCount = 0;

      if (newValue > value)
      {
        Debug.Log("Effect multiplied from " + value + " to " + newValue);
      }

      return newValue;
    }

    /// <summary>
    /// Caps an addition so the current total plus the addition does not pass the limit. For
    /// example, with Positive 40, value 30 and limit 50, the result is 10. If the total already
    /// exceeds the limit, the result is negative; otherwise the value is returned unchanged.
    /// </summary>
    protected int FitToLimit(int value, Modifier target, bool negative, int limit)
    {
      int curValue = negative ? target.Negative : target.Positive;
      if (curValue + value > limit)
      {
        Debug.Log("Value limited from: " + (curValue + value) + " to " + (limit - curValue));
        return limit - curValue;
      }
      return value;
    }
    #endregion
  }

  /// <summary>
  /// Creates effect instances from settings records by looking up their registered subclass.
  /// </summary>
  public static class EffectFactory
  {
    /// <summary>
    /// Built once, when the class is first used, from the ClassByType attributes on Effect
    /// subclasses, keyed by the attribute string.
    /// </summary>
    private static Dictionary<string, Type> effectTypesById = ClassByTypeAttribute.GetEffectInherits(typeof(Effect));

    /// <summary>
    /// Returns one entry per settings record in the same order, built without hero progress. An
    /// entry is null where the EffectType has no registered subclass.
    /// </summary>
    public static Effect[] GetEffects(Settings.Effect[] baseEffects, Hero hero, Player playerOwner, AbilityMechanics ability)
    {
      Effect[] effects = new Effect[baseEffects.Length];
      for (int i = 0; i < effects.Length; i++)
      {
        effects[i] = GetEffect(baseEffects[i], hero, playerOwner, ability);
      }
      return effects;
    }

    /// <summary>
    /// Unknown EffectType strings log a warning with the record's Id and return null, so callers
    /// must handle a null result.
    /// </summary>
    public static Effect GetEffect(Settings.Effect baseEffect, Hero hero, HeroProgress heroProgress, Player playerOwner, AbilityMechanics ability)
    {
      if (effectTypesById.ContainsKey(baseEffect.EffectType))
      {
        return CreateEffect(effectTypesById[baseEffect.EffectType], baseEffect, hero, heroProgress, playerOwner, ability);
      }
      else
      {
        Debug.LogWarning("Попытка создать эффект не удалась id:" + baseEffect.Id);
        return null;
      }
    }

    public static Effect GetEffect(Settings.Effect baseEffect, Hero hero, Player playerOwner, AbilityMechanics ability)
    {
      return GetEffect(baseEffect, hero, null, playerOwner, ability);
    }

    /// <summary>
    /// Relies on the public parameterless constructor that every subclass declares, then fills the
    /// instance through Initialize.
    /// </summary>
    private static Effect CreateEffect(Type type, Settings.Effect baseEffect, Hero hero, HeroProgress heroProgress, Player playerOwner, AbilityMechanics ability)
    {
      Effect effect = Activator.CreateInstance(type) as Effect;
      effect.Initialize(baseEffect, hero, heroProgress, playerOwner, ability);
      return effect;
    }
  }

  /// <summary>
  /// Heals the owner's side by the Heal formula value and always reports success.
  /// </summary>
  [ClassByType("HEAL")]
  public class HealEffect : Effect
  {
    public HealEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.Heal; }
    }

    public override bool IsDamageEffect
    {
      get
      {
        return false;
      }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      FormulaSettings heal = (effect as Settings.HealEffect).Heal;
      int healValue = GetFormula(heal).ValueInt;
      HealSelf(healValue, HealthManager.HealType.Heal);
      return true;
    }
  }

  /// <summary>
  /// Adds a flat or percent defence modifier to the chosen side or sides. The amount added is
  /// remembered so Cancel can take it back.
  /// </summary>
  [ClassByType("SHIELD")]
  public class ShieldEffect : Effect
  {
    /// <summary>
    /// Amount currently added to the targets. Zero means nothing is applied, and Cancel then does
    /// nothing.
    /// </summary>
    private int lastValue = 0;
    /// <summary>
    /// Kept from the last apply so Cancel can remove buffs with the same ability type.
    /// </summary>
    OnActivateAbilityArgs args;

    public ShieldEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      // The settings' negative flag decides whether this counts as a defence penalty or bonus.
      return (effect as Settings.ShieldEffect).IsNegative? EffectType.DefenceNegative : EffectType.DefencePositive;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.Shield; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      // Removes any amount from an earlier apply first, so reapplying replaces the shield instead
      // of stacking it.
      this.Cancel();

      this.args = args as OnActivateAbilityArgs;

      Settings.ShieldEffect baseEffect = effect as Settings.ShieldEffect;
      // The mechanics' LastValue carries the shield amount between activations. Zero means this is
      // the first one, so the formula is evaluated.
      ActiveContinuousEffectMechanics mech = this.args == null ? null : this.args.Mechanics;
      int lastValue = mech == null ? 0 : mech.LastValue;

      if (mech != null)
      {
        // The stored or freshly computed amount is boosted, then written back. For example, with a
        // stored 20, coefficient 10 and MultCount 1, the amount becomes 22 and 22 is stored.
        this.lastValue = lastValue == 0 ? GetFormula(baseEffect.Durability).ValueInt : lastValue;
        this.lastValue = MultiplyValue(this.lastValue);
        mech.LastValue = this.lastValue;
      }
      else
      {
        // Without mechanics the formula is evaluated each time and no boost is applied.
        this.lastValue = GetFormula(baseEffect.Durability).ValueInt;
      }

      Player[] targets = Targets;
      // Only a positive percent shield is capped. The room left under DefencePositiveLimit is read
      // from the first target's percent-defence modifier, and the capped amount is then used for
      // every target.
      if (targets.Length > 0 && baseEffect.IsPercent && !baseEffect.IsNegative)
      {
        Modifier curVal = targets[0].ModifierDefencePersent;
        int limit = SingletonBehaviour<BattleCoeffs>.Instance.DefencePositiveLimit;
        this.lastValue = FitToLimit(this.lastValue, curVal, baseEffect.IsNegative, limit);
      }
      Modify(baseEffect, targets, this.lastValue);

      // Buffs are registered only when the args carry an ability type.
      if (this.args != null)
      {
        foreach (Player target in targets)
        {
          AddBuff(target, this.args.Type);
        }
      }
      return true;
    }

    /// <summary>
    /// Targets are computed again at cancel time from the settings. Buffs are removed, then the
    /// same amount is subtracted and lastValue is cleared, so a second Cancel does nothing.
    /// </summary>
    public override void Cancel()
    {
      base.Cancel();

      if (lastValue == 0)
      {
        return;
      }

      Player[] targets = Targets;
      Settings.ShieldEffect baseEffect = effect as Settings.ShieldEffect;
      if (args != null)
      {
        foreach (Player target in targets)
        {
          RemoveBuff(target, args.Type);
        }
        args = null;
      }
      Modify(baseEffect, targets, -lastValue);

      lastValue = 0;
    }

    /// <summary>
    /// Chooses the flat or percent defence modifier and adds to its negative or positive side.
    /// Cancel passes a negative value to undo an earlier addition.
    /// </summary>
    private void Modify(Settings.ShieldEffect baseEffect, Player[] targets, int value)
    {
      foreach (Player target in targets)
      {
        Modifier modifier = baseEffect.IsPercent ? target.ModifierDefencePersent : target.ModifierDefence;
        if (baseEffect.IsNegative)
        {
          modifier.Negative += value;
        }
        else
        {
          modifier.Positive += value;
        }
      }
    }

    /// <summary>
    /// Enemy_Squad gives the enemy only, Any_Squad gives the owner then the enemy, and any other
    /// target gives the owner. A new array is built on each call.
    /// </summary>
    public Player[] Targets
    {
      get
      {
        switch ((effect as Settings.ShieldEffect).Target)
        {
          case EffectTarget.Enemy_Squad:
            return new Player[] { Session.Instance.GetEnemyOf(playerOwner) };
          case EffectTarget.Any_Squad:
            return new Player[] { playerOwner, Session.Instance.GetEnemyOf(playerOwner) };
          default:
            return new Player[] { playerOwner };
        }
      }
    }
  }

  /// <summary>
  /// Adds a fixed mana amount computed from a formula. The bot type is AddMana only for the
  /// My_Squad target.
  /// </summary>
  [ClassByType("ADD_CONST_MANA")]
  public class AddConstManaEffect : Effect
  {
    public AddConstManaEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return (effect as Settings.AddConstManaEffect).Target == EffectTarget.My_Squad ? BotAdvLogic.HeroAbility.AddMana : BotAdvLogic.HeroAbility.Unknown; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      Settings.AddConstManaEffect baseEffect = effect as Settings.AddConstManaEffect;

      int mana = GetFormula(baseEffect.Mana).ValueInt;

      // Owner gives mana to the owning hero only, and Enemy_Squad gives it to enemy heroes. Every
      // other target, My_Squad included, falls to the default branch and gives it to the owner's
      // squad. Squad heroes must match Color unless Color is All.
      switch (baseEffect.Target)
      {
        case EffectTarget.Owner:
          AddManaToHeroMutable(mana, heroOwner);
          break;
        default:
          foreach (Hero hero in playerOwner.Squad)
          {
            if ((baseEffect.Color == Match3.Common.HeroClass.All || hero.Class == baseEffect.Color))
            {
              AddManaToHeroMutable(mana, hero);
            }
          }
          break;
        case EffectTarget.Enemy_Squad:
          Player enemyPlayer = Session.Instance.GetEnemyOf(playerOwner);
          foreach (Hero hero in enemyPlayer.Squad)
          {
            if ((baseEffect.Color == Match3.Common.HeroClass.All || hero.Class == baseEffect.Color))
            {
              AddManaToHeroMutable(mana, hero);
            }
          }
          break;
      }
      return true;
    }
  }

  /// <summary>
  /// Stops the owning hero from receiving mana until Cancel is called.
  /// </summary>
  [ClassByType("BLOCK_MANA_RECEIVING")]
  public class BlockManaReceivingEffect : Effect
  {
    /// <summary>
    /// Set by OnApply, so Cancel restores mana and removes the buff only once per activation.
    /// </summary>
    protected bool wasActivate = false;
    OnActivateAbilityArgs args;

    public BlockManaReceivingEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.ManaDebuff; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      this.args = args as OnActivateAbilityArgs;
      heroOwner.CanGetMana = false;
      wasActivate = true;
      if (this.args != null)
      {
        AddBuff(heroOwner, this.args.Type);
      }
      return true;
    }

    /// <summary>
    /// Sets CanGetMana back to true rather than to any earlier value, then clears the flag so a
    /// repeat Cancel does nothing.
    /// </summary>
    public override void Cancel()
    {
      base.Cancel();
      if (wasActivate)
      {
        if (args != null)
        {
          RemoveBuff(heroOwner, args.Type);
        }
        heroOwner.CanGetMana = true;
        wasActivate = false;
      }
    }
  }

  /// <summary>
  /// Changes how much mana heroes gain from runes. It records the affected heroes and the amount so
  /// Cancel can subtract exactly what was added.
  /// </summary>
  [ClassByType("MODIFY_ADD_MANA_FOR_RUNES")]
  public class ModifyAddManaForRunesEffect : Effect
  {
    Settings.ModifyAddManaForRunesEffect baseEffect;
    int manaAddValue = 0;
    /// <summary>
    /// Heroes modified by the last apply. Cancel walks this list and then clears it.
    /// </summary>
    List<Hero> affectedHeroes = new List<Hero>(8);

    OnActivateAbilityArgs args;

    public ModifyAddManaForRunesEffect()
    {
    }

    public Match3.Common.HeroClass RunesColor { get; private set; }

    public override EffectType GetEffectType()
    {
      // Uses the settings record cached in OnInitialize.
      return baseEffect.IsNegative ? EffectType.ManaNegative : EffectType.ManaPositive;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return baseEffect.IsNegative ? BotAdvLogic.HeroAbility.ManaDebuff : BotAdvLogic.HeroAbility.ManaBuff; }
    }

    /// <summary>
    /// Subtracts the stored amount from each recorded hero, removes their buffs, and resets the
    /// list and amount.
    /// </summary>
    public override void Cancel()
    {
      base.Cancel();

      foreach (Hero hero in affectedHeroes)
      {
        ApplyModifier(hero, -manaAddValue);

        if (args != null)
        {
          RemoveBuff(hero, args.Type);
        }
      }
      args = null;
      affectedHeroes.Clear();
      manaAddValue = 0;
    }

    /// <summary>
    /// Caches the typed settings record and its rune colour. On a type mismatch it logs an error
    /// and leaves baseEffect null, and OnApply then returns false.
    /// </summary>
    protected override void OnInitialize()
    {
      base.OnInitialize();
      baseEffect = BaseEffect as Settings.ModifyAddManaForRunesEffect;
      if (baseEffect == null)
      {
        Debug.LogErrorF("Cast error baseEffect to {0}, actual type = {1}", typeof(Settings.ModifyAddManaForRunesEffect), BaseEffect.GetType());
        return;
      }
      RunesColor = baseEffect.RunesColor;
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      if (baseEffect == null)
      {
        return false;
      }
      bool takePlayer = false;
      bool takeEnemy = false;

      // Undoes the previous activation before selecting heroes again.
      if (affectedHeroes.Count > 0)
      {
        Cancel();
      }

      this.args = args as OnActivateAbilityArgs;

      // Same LastValue reuse and boost as ShieldEffect: a stored amount is reused and multiplied,
      // and a zero amount means the formula is evaluated.
      ActiveContinuousEffectMechanics mech = this.args == null ? null : this.args.Mechanics;
      int lastValue = mech == null ? 0 : mech.LastValue;

      if (mech != null)
      {
        manaAddValue = lastValue == 0 ? GetFormula(baseEffect.Mana).ValueInt : lastValue;
        this.manaAddValue = MultiplyValue(this.manaAddValue);
        mech.LastValue = this.manaAddValue;
      }
      else
      {
        this.manaAddValue = GetFormula(baseEffect.Mana).ValueInt;
      }

      // Owner adds heroOwner directly, without the colour test. An unsupported target logs a
      // warning and affects nobody, yet the method still returns true.
      switch (baseEffect.Target)
      {
        case EffectTarget.Any_Squad:
          takePlayer = takeEnemy = true;
          break;
        case EffectTarget.My_Squad:
          takePlayer = true;
          break;
        case EffectTarget.Enemy_Squad:
          takeEnemy = true;
          break;
        case EffectTarget.Owner:
          affectedHeroes.Add(heroOwner);
          break;
        default:
          Debug.LogWarningF("MODIFY_ADD_MANA_FOR_RUNES: not supported target = {0}", baseEffect.Target);
          break;
      }

      if (takePlayer)
      {
        TakeHeroesFromSquad(playerOwner.Squad);
      }
      if (takeEnemy)
      {
        TakeHeroesFromSquad(Session.Instance.GetEnemyOf(playerOwner).Squad);
      }
      foreach (Hero hero in affectedHeroes)
      {
        ApplyModifier(hero, manaAddValue);

        if (this.args != null)
        {
          AddBuff(hero, this.args.Type);
        }
      }

      return true;
    }

    /// <summary>
    /// A hero is taken when every bit of its Class is set in RunesColor, so a RunesColor that
    /// combines several classes selects heroes of any of them.
    /// </summary>
    private void TakeHeroesFromSquad(Hero[] squad)
    {
      foreach (Hero hero in squad)
      {
        if ((RunesColor & hero.Class) == hero.Class)
        {
          affectedHeroes.Add(hero);
        }
      }
    }

    /// <summary>
    /// Chooses the percent or flat rune-mana modifier and its negative or positive side according
    /// to the settings.
    /// </summary>
    private void ApplyModifier(Hero hero, int manaAddValue)
    {
      if (baseEffect.IsPercents)
      {
        if (baseEffect.IsNegative)
        {
          hero.ModifierManaGettingForRunesPersent.Negative += manaAddValue;
        }
        else
        {
          hero.ModifierManaGettingForRunesPersent.Positive += manaAddValue;
        }
      }
      else
      {
        if (baseEffect.IsNegative)
        {
          hero.ModifierManaGettingForRunes.Negative += manaAddValue;
        }
        else
        {
          hero.ModifierManaGettingForRunes.Positive += manaAddValue;
        }
      }
    }
  }

  /// <summary>
  /// Restores a percentage of each squad hero's maximum mana, skipping the owning hero unless
  /// RestoreSelf is set.
  /// </summary>
  [ClassByType("RESTORE_MANA_FOR_MY_SQUAD")]
  public class RestoreManaForSquadEffect : Effect
  {
    public RestoreManaForSquadEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.AddMana; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      Settings.RestoreManaForSquadEffect baseEffect = BaseEffect as Settings.RestoreManaForSquadEffect;

      // The formula gives a percent, so 25 becomes 0.25. A hero with ManaMax 80 then receives
      // RoundToInt(20) = 20.
      float percent = GetFormula(baseEffect.Percents).Value * 0.01f;

      foreach (Hero hero in playerOwner.Squad)
      {
        if (hero != HeroOwner || baseEffect.RestoreSelf)
        {
          AddManaToHeroMutable(Mathf.RoundToInt(hero.ManaMax * percent), hero);
        }
      }

      return true;
    }
  }

  /// <summary>
  /// Moves the owning hero's mana toward a percentage of its maximum by adding the difference
  /// rather than assigning a value.
  /// </summary>
  [ClassByType("SET_MANA_PERCENT")]
  public class SetManaPercentageEffect : Effect
  {
    public SetManaPercentageEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.Unknown; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      FormulaSettings percentageFormula = (effect as Settings.SetManaPercentageEffect).ManaPercent;

      // Example: with ManaMax 100, a formula of 30 and current mana 50, the delta is 30 - 50 =
      // -20.
      int delta = Mathf.RoundToInt(heroOwner.ManaMax * GetFormula(percentageFormula).Value * 0.01f) - heroOwner.Mana;

      AddManaToHeroImmutable(delta, heroOwner);

      return true;
    }
  }

  /// <summary>
  /// Adds the settings' Durability to the Block counter of every enemy hero's active-ability
  /// mechanics. Those mechanics are expected to be OnActivateInstantAbilityMechanics. There is no
  /// Cancel override, so nothing here removes it.
  /// </summary>
  [ClassByType("BLOCK")]
  public class BlockEffect : Effect
  {
    public BlockEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.BlockAbilities;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.Stun; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      Game.Settings.BlockEffect baseEffect = (Game.Settings.BlockEffect)effect;

      Player enemyPlayer = Session.Instance.GetEnemyOf(playerOwner);
      foreach(Hero hero in enemyPlayer.Squad)
      {
        OnActivateInstantAbilityMechanics mech = hero.AbilityActive.Mechanics as OnActivateInstantAbilityMechanics;
        mech.Block += baseEffect.Durability;
      }

      return true;
    }
  }

  /// <summary>
  /// Cancels negative and/or positive effects on both sides, depending on the settings flags.
  /// </summary>
  [ClassByType("REMOVE_NEGATIVE_EFFECTS")]
  public class CleansingEffect : Effect
  {
    public CleansingEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.Clean; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      Game.Settings.CleansingEffect baseEffect = (Game.Settings.CleansingEffect)effect;

      if (baseEffect.Negatives)
      {
        CancelNegatives();
      }
      if (baseEffect.Positives)
      {
        CancelPositives();
      }

      return true;
    }

    /// <summary>
    /// Clears each non-null hero first and then the player itself, for the owner's side and then
    /// for the enemy side when an enemy exists.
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

      Player enemey = Session.Instance.GetEnemyOf(playerOwner);

      if (enemey != null)
      {
        foreach (Hero hero in enemey.Squad)
        {
          if (hero != null)
          {
            hero.CancelNegatives();
          }
        }
        enemey.CancelNegatives();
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

      Player enemey = Session.Instance.GetEnemyOf(playerOwner);

      if (enemey != null)
      {
        foreach (Hero hero in enemey.Squad)
        {
          if (hero != null)
          {
            hero.CancelPositives();
          }
        }
        enemey.CancelPositives();
      }
    }
  }

  /// <summary>
  /// Raises the owning hero's maximum HP, flat or percent, by the formula amount. There is no
  /// Cancel override, so the increase stays.
  /// </summary>
  [ClassByType("ADD_MAX_HP")]
  public sealed class AddMaxHpEffect : Effect
  {
    public AddMaxHpEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.Unknown; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      var baseEffect = effect as Settings.AddMaxHpEffect;

      Modifier target = baseEffect.IsPercent ? HeroOwner.ModifierHealthPersent : HeroOwner.ModifierHealth;

      target.Positive += GetFormula(baseEffect.HpAmount).ValueInt;

      return true;
    }
  }

  /// <summary>
  /// Changes the owning player's experience gain, flat or percent.
  /// </summary>
  [ClassByType("MODIFY_EXP")]
  public sealed class ModifyExperienceEffect : Effect
  {
    public ModifyExperienceEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.Unknown; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      Settings.ModifyExperienceEffect baseEffect = BaseEffect as Settings.ModifyExperienceEffect;

      Modifier mod = baseEffect.IsPercent ? PlayerOwner.ModifierExperiencePersent : PlayerOwner.ModifierExperience;
      int val = GetFormula(baseEffect.PercentValue).ValueInt;
      // The sign picks the side, and both counters only grow. A value of -15 adds 15 to Negative,
      // while 15 adds 15 to Positive.
      if (val >= 0)
      {
        mod.Positive += val;
      }
      else
      {
        mod.Negative -= val;
      }
      return true;
    }
  }

  /// <summary>
  /// Changes a stunned target's ability damage and mana gain. The values applied are kept so Cancel
  /// can reverse them.
  /// </summary>
  [ClassByType("STUN_EFFECT")]
  public class StunEffect : Effect
  {
    private Hero target;
    private int damagePercent;
    private int manaPercent;

    public StunEffect()
    {
    }

    public override EffectType GetEffectType()
    {
      return EffectType.Other;
    }

    public override BotAdvLogic.HeroAbility BotHelperAbilityType
    {
      get { return BotAdvLogic.HeroAbility.Stun; }
    }

    protected override bool OnApply(AbilityMechanicsArgs args)
    {
      // Only STUN args are accepted. Any other type returns false without storing a target.
      if (args.ArgsType != AbilityMechanicsArgs.Type.STUN)
      {
        return false;
      }

      target = ((StunArgs)args).Target;

      Settings.StunEffect baseEffect = effect as Settings.StunEffect;
      // The damage percent is stored negated. A formula of 30 becomes -30, which Apply turns into
      // a Negative increase of 30, while a formula of -20 becomes 20 and raises Positive by 20.
      damagePercent = -GetValue(baseEffect.DamagePercent);
      manaPercent = GetValue(baseEffect.ManaPercent);

      Apply(damagePercent, manaPercent, false);

      return true;
    }

    /// <summary>
    /// A non-null target means an apply is in effect. Cancel reverses it, then clears the target
    /// and both values so a second Cancel does nothing.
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
    /// The inverse flag flips each sign, so the same call both applies and undoes a change. A zero
    /// damage percent leaves the damage modifier untouched, and the mana percent always goes to the
    /// Negative side.
    /// </summary>
    protected void Apply(int damagePercent, int manaPercent, bool inverse)
    {
      if (damagePercent > 0)
      {
        target.ModifierAbilityDamagePersent.Positive += inverse ? -damagePercent : damagePercent;
      }
      else if (damagePercent < 0)
      {
        target.ModifierAbilityDamagePersent.Negative -= inverse ? -damagePercent : damagePercent;
      }
      target.ModifierManaGettingPersent.Negative += inverse ? -manaPercent :manaPercent;
    }

    /// <summary>
    /// Evaluates a formula in this effect's context and returns its integer value.
    /// </summary>
    protected int GetValue(FormulaSettings baseFormula)
    {
      return GetFormula(baseFormula).ValueInt;
    }
  }
}
