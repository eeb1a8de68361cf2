/*
 * Event objects that AbilityEvents builds and hands to its subscribers. The base class records
 * only an EventType. Each subclass fixes that type in its constructor, except FightBegunEvent,
 * whose caller supplies it. Subclasses add read-only data that is set once in the constructor.
 */
using System.Collections.Generic;
using Match3.Mechanics.Common;

namespace Battle
{
    public abstract class Event
    {
        /// <summary>
        /// The START_TURN initial value is always replaced by the constructor, so an event never
        /// keeps it unless passed explicitly.
        /// </summary>
        private Base.AbilityMechanics.EventType eventType = Base.AbilityMechanics.EventType.START_TURN;

        public Event(Base.AbilityMechanics.EventType eventType)
        {
            this.eventType = eventType;
        }

        public Base.AbilityMechanics.EventType EventType
        {
            get
            {
                return eventType;
            }
        }
    }

    /// <summary>
    /// Carries nothing beyond its type; AbilityEvents creates it with BATTLE_START, which Send
    /// delivers to every subscriber in a single pass.
    /// </summary>
    public class FightBegunEvent : Event
    {
        public FightBegunEvent(Base.AbilityMechanics.EventType eventType) : base(eventType)
        {
        }
    }

    /// <summary>
    /// Records the activating hero, its owner, the ability, whether the activation was active, and
    /// an optional target hero that stays null when none is given.
    /// </summary>
    public class ActivateAbilityEvent : Event
    {
        private Player player;
        private Hero hero;
        private Ability ability;
        private Hero target;
        private bool isActiveAbility;

        public ActivateAbilityEvent(Player player, Hero hero, Ability ability, bool isActiveAbility, Hero target = null) : base(Base.AbilityMechanics.EventType.ACTIVATE_ABILITY)
        {
            this.player = player;
            this.hero = hero;
            this.ability = ability;
            this.isActiveAbility = isActiveAbility;
            this.target = target;
        }

        public Player Player
        {
            get
            {
                return player;
            }
        }

        public Hero Hero
        {
            get
            {
                return hero;
            }
        }

        public Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public bool IsActiveAbility
        {
            get
            {
                return isActiveAbility;
            }
        }

        public Hero Target
        {
            get
            {
                return target;
            }
        }
    }

    /// <summary>
    /// Describes one collected combination: Amount is its rune count, ManaForThisCombination the
    /// mana it yields, and EnemySquad the opponent's squad at that moment.
    /// </summary>
    public class CombinationCollectedEvent : Event
    {
        private HeroClass color;
        private Player player;
        private int manaForThisCombination;
        private int amount;
        private Hero[] enemySquad;
        private bool collectedManually;
        /// <summary>
        /// Stored as the same list reference the caller passed, so changes made to that list later
        /// are visible through ManaReceiver.
        /// </summary>
        private List<Hero> manaReceiver;

        public CombinationCollectedEvent(HeroClass color, Player player, int manaForThisCombination, int amount, Hero[] enemySquad, bool collectedManually, List<Hero> manaReceiver) : base(Base.AbilityMechanics.EventType.COMBINATION_COLLECTED)
        {
            this.color = color;
            this.player = player;
            this.manaForThisCombination = manaForThisCombination;
            this.amount = amount;
            this.enemySquad = enemySquad;
            this.collectedManually = collectedManually;
            this.manaReceiver = manaReceiver;
        }

        public HeroClass Color
        {
            get
            {
                return color;
            }
        }

        public Player Player
        {
            get
            {
                return player;
            }
        }

        public int ManaForThisCombination
        {
            get
            {
                return manaForThisCombination;
            }
        }

        public int Amount
        {
            get
            {
                return amount;
            }
        }

        public Hero[] EnemySquad
        {
            get
            {
                return enemySquad;
            }
        }

        public bool CollectedManually
        {
            get
            {
                return collectedManually;
            }
        }

        public List<Hero> ManaReceiver
        {
            get
            {
                return manaReceiver;
            }
        }
    }
}
