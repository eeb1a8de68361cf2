/*
 * Ability fired directly by an ACTIVATE_ABILITY event aimed at it. It checks the player, hero,
 * ability and CanActivate, then deals the owner's damage, spends mana, starts the cooldown and
 * applies its effects once. A turn-start handler subscribed in Init counts the cooldown and block
 * down. OnBlockChange reports when blocking starts or ends. The continuous mechanics derive from
 * this class and reuse its activation and cost checks.
 */
using System;
using Local;

namespace Battle
{
    public class OnActivateInstantAbilityMechanics : AbilityMechanics
    {
        private Base.OnActivateInstantAbilityMechanics info;
        private int coolDown;
        private int block;
        public static event Action<AbilityMechanics> OnActivate = (a) => { };
        public event Action<bool> OnBlockChange = (a) => { };

        public override Formula ManaCost
        {
            get
            {
                if (info == null || Owner == null)
                {
                    return null;
                }

                return FormulaManager.GetFormula(info.ManaCost, Owner.Info, Owner, Owner.Owner, null, item);
            }
        }

        public override bool OnCoolDown
        {
            get { return coolDown > 0; }
        }

        public override bool OnBlock
        {
            get { return block > 0; }
        }

        public override int BlockTurns
        {
            get { return block; }
        }

        public int Block
        {
            get { return block; }
            // This setter can only extend a block. With block at 2, setting 1 keeps 2 and setting
            // 3 raises it to 3. The handler gets true whenever block is positive after the set.
            set
            {
                block = Match3.Mathf.Max(block, value);
                OnBlockChange(block > 0);
            }
        }

        public bool CanActivate
        {
            get
            {
                // A null formula counts as zero cost, so such an ability needs only to be off
                // cooldown and unblocked.
                return Owner.Mana >= (ManaCost == null ? 0 : ManaCost.ValueInt) && !OnCoolDown && !OnBlock;
            }
        }

        public OnActivateInstantAbilityMechanics(Base.OnActivateInstantAbilityMechanics info) : base(info)
        {
            this.info = info;
        }

        public override void Init(Ability ability, Hero owner, Hero[] mySquad, Hero[] enemySquad)
        {
            base.Init(ability, owner, mySquad, enemySquad);
            // Removing the handler before adding it keeps a repeated Init from subscribing twice,
            // which would count down twice per turn start.
            Game.Instance.OnTurnStart -= Game_Instance_OnTurnStart;
            Game.Instance.OnTurnStart += Game_Instance_OnTurnStart;
        }

        protected override void OnEvent(Event @event)
        {
            if (@event.EventType != Base.AbilityMechanics.EventType.ACTIVATE_ABILITY)
            {
                return;
            }

            var e = (ActivateAbilityEvent) @event;
            if (!CanActivateThis(@event))
            {
                return;
            }

            // Mana is checked in CanActivateThis before ActivateMechanics spends it. Effects run
            // only after the cooldown is set.
            Owner.DealDamage();
            ActivateMechanics();
            ApplyForEachEffect(new OnActivateAbilityArgs());
        }

        protected virtual void ActivateMechanics()
        {
            Owner.SpendManaForAbility(ManaCost == null ? 0 : ManaCost.ValueInt);
            OnActivate(this);
            // With Cooldown 2, the ability stays unavailable through two turn-start notifications
            // and is usable after the second.
            coolDown = info.Cooldown;
        }

        protected void Game_Instance_OnTurnStart(Game.PlayerType obj)
        {
            if (OnCoolDown)
            {
                coolDown--;
            }

            if (OnBlock)
            {
                block--;
                // False is reported only on the step down to zero, not on every decrement.
                if (!OnBlock)
                {
                    OnBlockChange(false);
                }
            }
        }

        protected virtual bool CanActivateThis(Event @event)
        {
            var e = (ActivateAbilityEvent) @event;
            return Owner.Owner == e.Player && Owner == e.Hero && this.Ability == e.Ability && CanActivate;
        }
    }
}
