/*
 * Wraps one hero's settings ability for a battle. The constructor takes the runtime type name of
 * the settings mechanics object, finds a class with that name in Ability's own namespace, and
 * builds it by reflection, passing the settings object to its constructor. Most properties read
 * from that mechanics instance and fall back to fixed values when it is null. As an ability-events
 * subscriber, it initializes the mechanics with both squads when BATTLE_START arrives. Apply does
 * not act on its own; it raises an event through the session's AbilityEvents.
 */
using System.Collections.Generic;
namespace Game.Battle
{
    using System;
    using System.Reflection;

    using Game.Settings;

    using Local;

    using Match3.Game;

    public sealed class Ability : AbilityEvents.ISubscriber
    {
        /// <summary>
        /// Shared by all instances and built once, by the first constructor call that has a
        /// non-empty mechanics name. It holds every class in the namespace, not only mechanics
        /// classes, keyed by name without the namespace prefix.
        /// </summary>
        private static Dictionary<string, Type> classes = null;
        private Game.Settings.Ability info;
        private Hero hero;
        private Player playerOwner;
        private AbilityMechanics mechanics;
		protected ItemProgress item;

        public Ability(Game.Settings.Ability info, Hero hero, Player playerOwner)
        {
            this.info = info;
            this.hero = hero;
            this.playerOwner = playerOwner;

            // The short runtime type name of the settings mechanics object is the lookup key, so a
            // battle-side class with that same short name is required.
            string mechanicsName = info != null && info.Mechanics != null ? info.Mechanics.GetType().Name : null;

            if (string.IsNullOrEmpty(mechanicsName))
            {
                Debug.LogWarning("Battle.Ability.Mechanics is null!");
            }
            else
            {
				if (classes == null)
				{
					classes = Ability.GetClasses(GetType().Namespace);
				}

                if (classes.ContainsKey(mechanicsName))
                {
                    // Activator needs a public constructor that accepts the settings mechanics
                    // object. The "as" cast leaves mechanics null if the created type is not an
                    // AbilityMechanics.
                    mechanics = Activator.CreateInstance(classes[mechanicsName], new object[] { info.Mechanics }) as AbilityMechanics;
                }
                else
                {
                    Debug.LogWarning("Battle.Ability.Mechanics is unknown for mechanicsName = " + mechanicsName);
                }
            }
        }

        public int Id { get { return info.Id; } }
        public Game.Settings.Ability Settings { get { return info; } }
        public Hero HeroOwner { get { return hero; } }
        public Player PlayerOwner { get { return playerOwner; } }
        public AbilityMechanics Mechanics { get { return mechanics; } }
        /// <summary>
        /// Without mechanics, the ability reports that it is not parametrized, not active, costs 0
        /// mana, is on cooldown and blocked, and has 0 block turns.
        /// </summary>
        public bool IsParametrized { get { return mechanics != null ? mechanics.IsParametrized : false; } }
        /// <summary>
        /// An ability counts as active only when its mechanics define a mana cost.
        /// </summary>
        public bool IsActiveAbility { get { return mechanics != null && mechanics.ManaCost != null; } }
        public int ManaCost { get { return mechanics != null && mechanics.ManaCost != null ? mechanics.ManaCost.ValueInt : 0; } }
        public bool OnCoolDown { get { return mechanics != null ? mechanics.OnCoolDown : true; } }
        public bool OnBlock { get { return mechanics != null ? mechanics.OnBlock : true; } }
        public int BlockTurns { get { return mechanics != null ? mechanics.BlockTurns : 0; } }
        public Game.Settings.Effect[] Effects { get { return info == null ? null : info.Effects; } }
        public int AnimationDuration { get { return info.AnimationDuration; } }
        public int ActivationPriority { get { return info.ActivationPriority; } }
        /// <summary>
        /// True as soon as any mechanics effect is a damage effect. It is false with no mechanics
        /// or no such effect.
        /// </summary>
        public bool IsDamage {
            get {
                if (mechanics == null) {
                    return false;
                }
                foreach (var effect in mechanics.Effects) {
                    if (effect.IsDamageEffect) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Can this ability be activated by tap?
        /// </summary>
        public bool CanActivate { get { return mechanics == null || !(mechanics is OnActivateInstantAbilityMechanics) ? false : (mechanics as OnActivateInstantAbilityMechanics).CanActivate; } }

		/// <summary>
		/// Keeps the item and also hands it to the mechanics, when they exist.
		/// </summary>
		public void SetItem(ItemProgress item)
		{
			this.item = item;
			if (mechanics != null)
			{
				mechanics.SetItem(item);
			}
		}

        public void Apply(Hero target)
        {
            Session.Instance.AbilityEvents.OnActiveAbility(hero, IsActiveAbility, target);
        }

        /// <summary>
        /// Only BATTLE_START is handled; every other event type is ignored.
        /// </summary>
        void AbilityEvents.ISubscriber.OnEvent(Event @event)
        {
            if (@event.EventType == Game.Settings.AbilityMechanics.EventType.BATTLE_START)
            {
                OnBattleStart();
            }
        }

        private void OnBattleStart()
        {
            if (mechanics != null)
            {
                // Needs playerOwner, and the session's enemy of that player, to exist by the time
                // the battle starts.
                mechanics.Init(this, hero, playerOwner.Squad, Session.Instance.GetEnemyOf(playerOwner).Squad);
            }
        }

        private static Dictionary<string, Type> GetClasses(string nameSpace)
        {
            Assembly assembly = Assembly.GetAssembly(typeof(Ability));
            Dictionary<string, Type> res = new Dictionary<string, Type>();
            foreach (Type type in assembly.GetTypes())
            {
                if (type.Namespace == nameSpace && type.IsClass)
                {
                    // Strips the namespace and its dot. For example, "Game.Battle.Foo" with the
                    // 11-character namespace "Game.Battle" has 12 characters removed, giving
                    // "Foo".
                    string key = type.FullName.Remove(0, nameSpace.Length + 1);
                    res.Add(key, type);
                }
            }

            return res;
        }
    }
}
