/*
 * Describes a trigger as an event mask plus an array of comparisons used to check whether an
 * ability should activate. The event enum gives each member its own power of two, so several
 * events fit in one value, and the comparisons array is exposed as stored.
 */
using System;
using Match3;
using Match3.Mechanics.Common;
using Match3.Scripting;
using Rule = Match3.Domain;
using Match3.Domain;

namespace Base
{
    /// <summary>
    /// Trigger that indicates certain event occured and is used to check whether particular ability should be activated or not.
    /// </summary>
    public sealed class Trigger : Info<Trigger>
    {
        /// <summary>
        /// Type of event that occured.
        /// If some trigger can process multiple events (e.g. OnBattleStart and OnManaGetting) they can be combined by bitwise OR (e.g. OnBattleStart | OnManaGetting)
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Example: OnBattleStart | OnManaGetting is 1 | 256 = 257. Testing that value with
            /// &amp; OnDamage (32) yields 0, so OnDamage is not included.
            /// </summary>
            OnBattleStart = 1,  /// Trigger is activated on battle start events
            OnBattleEnd = 2,  /// Trigger is activated on battle finish events
            OnCombination = 4,  /// Trigger is activated immediately after possible combinations was founded
            OnConversion = 8,  /// Trigger is activated immediately after possible conversions (Bleeding Injury effect) was founded
            OnDestroy = 16,  /// Trigger is activated immediately after possible destruction of designated runes (bombs explosions, etc.) was founded
            OnDamage = 32, /// Trigger is activated after possibly all of the damage has been done
            OnHeal = 64, /// Trigger is activated after possibly all healing has been done
            OnActiveAbility = 128, /// Trigger is activated after using character's active ability
            OnManaGetting = 256, /// Trigger is activated after character gets some mana
            OnManaDeprive = 512, /// Trigger is activated after character loses some mana
            OnManaSpend = 1024, /// Trigger is activated after character spends some mana (OnManaDeprive with OnActiveAbility)
            OnMoveStart = 2048, /// Trigger is activated at the beginning of a move
            OnMoveEnd = 4096,  /// Trigger is activated at the ending of a move
            OnTurnStart = 8192, /// Trigger is activated at the beginning of battle turn
        }

        /// <summary>
        /// Defaults to OnCombination (4) when not configured.
        /// </summary>
        private Type @event = Type.OnCombination;
        /// <summary>
        /// Null until configured; no order or combination rule for the entries is set here.
        /// </summary>
        private Comparison[] comparisons;

        public Type Event
        {
            get { return @event; }
        }

        public Comparison[] Comparisons
        {
            get { return comparisons; }
        }
    }
}
