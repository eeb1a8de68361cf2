/*
 * Runtime behavior of an ability: it holds the ability, its owner hero and both squads, takes
 * battle events through the subscriber interface and lets subclasses decide when the ability's
 * effects fire. Init must run before events arrive, because it builds the effect objects from the
 * ability's effect list. SetItem must come before Init for those effects to receive the item.
 * Subclasses override OnEvent to filter events and then call ApplyForEachEffect, which runs the
 * effects and reports the outcome through the static OnApplyEffects event.
 */
using System;
using Local;

namespace Battle
{
    public abstract class AbilityMechanics : AbilityEvents.ISubscriber
    {
        private Base.AbilityMechanics info;
        private Effect[] effects;
        private Ability ability;
        private Hero owner;
        private Hero[] mySquad;
        private Hero[] enemySquad;
        protected ItemProgress item;

        /// <summary>
        /// It starts with an empty handler, so raising it needs no null check. The bool is true
        /// when at least one effect reported success.
        /// </summary>
        public static event Action<AbilityMechanics, bool> OnApplyEffects = (a, b) => { };

        public AbilityMechanics(Base.AbilityMechanics info)
        {
            this.info = info;
        }

        /// <summary>
        /// The explicit interface method forwards to the protected virtual OnEvent, so subclasses
        /// filter events without the handler being public.
        /// </summary>
        void AbilityEvents.ISubscriber.OnEvent(Event @event)
        {
            this.OnEvent(@event);
        }

        public Ability Ability
        {
            get { return ability; }
        }

        public virtual bool IsParametrized
        {
            get { return false; }
        }

        public virtual bool OnCoolDown
        {
            get { return false; }
        }

        public virtual bool OnBlock
        {
            get { return false; }
        }

        public virtual int BlockTurns
        {
            get { return 0; }
        }

        public virtual Formula ManaCost
        {
            get { return null; }
        }

        public Effect[] Effects
        {
            get { return effects; }
        }

        public string Animation
        {
            get { return info.Animaton; }
            // Setting this writes into the info object passed to the constructor, not into a field
            // of this instance.
            set { info.Animaton = value; }
        }

        public string Sound
        {
            get { return info.Sound; }
            set { info.Sound = value; }
        }

        public void SetItem(ItemProgress item)
        {
            this.item = item;
        }

        public virtual void Init(Ability ability, Hero owner, Hero[] mySquad, Hero[] enemySquad)
        {
            this.ability = ability;
            this.owner = owner;
            this.mySquad = mySquad;
            this.enemySquad = enemySquad;
            if (ability != null && ability.Effects != null)
            {
                // Effects are built with this mechanics as an argument and then get the item
                // captured by SetItem. An item set after this point is not passed to them.
                effects = EffectFactory.GetEffects(ability.Effects, owner, owner.Owner, this);
                for (int i = 0, length = effects.Length; i < length; i++)
                {
                    effects[i].SetItem(item);
                }
            }
            else
            {
                // If ability is null, the id is logged as null.
                Match3.Debug.LogWarning("Effects for ability (id = " + (ability != null ? (object)ability.Id : "null") + ") is not defined!");
                // An empty array lets the effect loops here and in subclasses run without a null
                // check.
                effects = new Effect[0];
            }
        }

        protected void ApplyForEachEffect(AbilityMechanicsArgs args)
        {
            bool isActive = this.Ability.IsActiveAbility;
            bool result = false;
            // Every effect is applied, even after one succeeds. The result becomes true if any
            // Apply returns true: results false, true, false give true.
            foreach (var effect in effects)
            {
                if (effect.Apply(args,isActive))
                {
                    result = true;
                }
            }

            OnApplyEffects(this, result);
        }

        protected Hero Owner
        {
            get { return owner; }
        }

        protected Hero[] MySquad
        {
            get { return mySquad; }
        }

        protected Hero[] EnemySquad
        {
            get { return enemySquad; }
        }

        protected virtual void OnEvent(Event @event)
        {
        }
    }
}
