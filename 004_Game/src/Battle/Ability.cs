/*
 * Wraps one ability's settings for a hero in battle and builds its runtime mechanics by
 * reflection. The constructor looks up a class in this namespace whose name matches the short type
 * name of the settings' mechanics object, and instantiates it with that object. The class map is
 * built once and shared by all instances. When the battle-start event arrives, the mechanics are
 * initialised with the owner's squad and the enemy squad. Most properties forward to the mechanics
 * and fall back to defaults when none could be built.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Battle
{
    public sealed class Ability : AbilityEvents.ISubscriber
    {
        private Base.Ability info;
        private Hero hero;
        private Player playerOwner;
        private AbilityMechanics mechanics;
        protected Local.ItemProgress item;

        /// <summary>
        /// Shared map from class name, without the namespace prefix, to type. It is filled lazily
        /// by the first constructor that reaches the lookup.
        /// </summary>
        private static Dictionary<string, Type> classes;

        public Ability(Base.Ability info, Hero hero, Player playerOwner)
        {
            this.info = info;
            this.hero = hero;
            this.playerOwner = playerOwner;

            // The key is the short runtime type name of the settings' mechanics object, so a
            // mechanics settings type named X is paired with the class X in this namespace.
            string className = info == null || info.Mechanics == null ? null : info.Mechanics.GetType().Name;
            if (string.IsNullOrEmpty(className))
            {
                Match3.Debug.LogWarning("Battle.Ability.Mechanics is null!");
                return;
            }
            if(classes == null)
            {
                classes = GetClasses(GetType().Namespace);
            }

            // A missing match leaves mechanics null. The properties below read that as not active,
            // zero mana cost, and on cooldown and blocked.
            if (classes.ContainsKey(className))
                mechanics = Activator.CreateInstance(classes[className], new object[] { info.Mechanics }) as AbilityMechanics;
            else
            {
                Match3.Debug.LogWarning("Battle.Ability.Mechanics is unknown!");
                return;
            }
        }

        /// <summary>
        /// Only the battle-start event is handled; every other event type is ignored.
        /// </summary>
        void AbilityEvents.ISubscriber.OnEvent(Event @event)
        {
            if (@event.EventType == Base.AbilityMechanics.EventType.BATTLE_START)
                OnBattleStart();
        }

        #region свойства
        public int Id { get { return info.Id; } }
        public Base.Ability Settings { get { return info; } }
        public Hero HeroOwner { get { return hero; } }
        public Player PlayerOwner { get { return playerOwner; } }
        public AbilityMechanics Mechanics { get { return mechanics; } }
        public bool IsParametrized { get { return mechanics != null && mechanics.IsParametrized; } }
        public bool IsActiveAbility { get { return mechanics != null && mechanics.ManaCost != null; } }
        public int ManaCost { get { return mechanics == null || mechanics.ManaCost == null ? 0 : mechanics.ManaCost.ValueInt; } }
        /// <summary>
        /// Without mechanics the ability counts as on cooldown and blocked, so callers checking
        /// these treat it as unusable.
        /// </summary>
        public bool OnCoolDown { get { return mechanics == null || mechanics.OnCoolDown; } }
        public bool OnBlock { get { return mechanics == null || mechanics.OnBlock; } }
        public int BlockTurns { get { return mechanics == null ? 0 : mechanics.BlockTurns; } }
        public Base.Effect[] Effects { get { return info != null ? info.Effects : null; } }
        public int AnimationDuration { get { return info.AnimationDuration; } }
        public int ActivationPriority { get { return info.ActivationPriority; } }
        public bool IsDamage
        {
            get
            {
                // Null mechanics give false, as in the other properties here.
                if (mechanics == null)
                    return false;
                foreach(var effect in mechanics.Effects)
                {
                    if (effect.IsDamageEffect)
                        return true;
                }

                return false;
            }
        }
        #endregion
		
        public bool CanActivate
        {
            get
            {
                // Only instant-activation mechanics can be activated; any other mechanics type, or
                // none, gives false.
                if (mechanics == null || !(mechanics is OnActivateInstantAbilityMechanics))
                    return false;

                return (mechanics as OnActivateInstantAbilityMechanics).CanActivate;
            }
        }
		
        /// <summary>Устанавливает связанный с абилкой предмет и инициализирует с его помощью её механизмы.</summary>
        public void SetItem(Local.ItemProgress item)
        {
            this.item = item;
            if (mechanics != null)
                mechanics.SetItem(item);
        }

        /// <summary>
        /// Does not check CanActivate or spend mana. It only raises the active-ability event with
        /// the owning hero, the IsActiveAbility flag and the target, which may be null.
        /// </summary>
        public void Apply(Hero target)
        {
            Game.Instance.AbilityEvents.OnActiveAbility(hero, IsActiveAbility, target);
        }

        /// <summary>
        /// Game.Instance must return an enemy for the owner at this point, since the mechanics
        /// receive both squads.
        /// </summary>
        private void OnBattleStart()
        {
            if (mechanics != null)
                mechanics.Init(this, hero, playerOwner.Squad, Game.Instance.GetEnemyOf(playerOwner).Squad);
        }
		
        /// <summary>
        /// Maps every class of the executing assembly in the given namespace by its full name with
        /// the namespace and dot removed. For example Battle.SomeMechanics becomes SomeMechanics,
        /// while a nested class keeps an Outer+Inner key that a plain type Name lookup never
        /// produces.
        /// </summary>
        private static Dictionary<string, Type> GetClasses(string nameSpace)
        {
            var asm = Assembly.GetExecutingAssembly();
            var result = new Dictionary<string, Type>();

            foreach (Type cur in asm.GetTypes())
                if (cur.Namespace == nameSpace && cur.IsClass) {
                    result.Add(cur.FullName.Remove(0, nameSpace.Length + 1), cur);
                }

            return result;
        }
    }
}
