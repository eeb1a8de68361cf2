/*
 * Turns battle events from the match-3 logic, both players and ability mechanics into a FIFO queue
 * of animation objects, then plays them from LateUpdate. Each animation resolves its rune visuals
 * through the multiton when its event is queued, and runs later with a peek at its next and
 * previous neighbours, which lets it shorten its own wait or hand the wait on to the next
 * animation. An animation that ends with a positive Pause makes LateUpdate start a coroutine that
 * sets the pause flag and stops draining until the time passes; OnAnimationsDone fires once the
 * queue is empty. Damage entries at the head of the queue run at once, without waiting for a turn.
 * Conversion and destroy animations each remember the last mixture center in static fields, which
 * every new avalanche animation clears, while ability damage is paired with its ability over a few
 * frames before hero attacks play.
 */
using Game.Common;
using Match3.Common;
using Match3.Mechanics;
using Match3.Runes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Battle.Visual
{
    /// <summary>
    /// Очередь анимаций рун и рун-бонусов.
    /// 
    /// Интерфейс IAnimationsQueue
    /// </summary>
    public sealed class AnimationsQueue : SingletonMonoBehaviour<AnimationsQueue>, Match3.Game.Interfaces.IAnimationsQueue
    {
        /// <summary>
        /// Contract that LateUpdate relies on: IsValid is checked after dequeue, Execute receives
        /// the queued neighbours, and Pause is read only after Execute returns, so Execute can
        /// still change the wait.
        /// </summary>
        private abstract class Animation
        {
            /// <summary>
            /// Действительна ли анимация для проигрывания?
            /// </summary>
            public abstract bool IsValid { get; }

            /// <summary>
            /// Пауза для данной анимации.
            /// </summary>
            public abstract float Pause { get; }

            /// <summary>
            /// Проигрывает анимацию.
            /// </summary>
            public abstract void Execute(Animation nextAnimation, Animation previousAnimation);
        }

        /// <summary>
        /// Resolves logic runes to their visual counterparts in the constructor, so the visuals are
        /// captured when the event is queued, not when the animation plays. RunesAll keeps every
        /// resolved visual in input order, and each one is also put in either Runes or
        /// RunesBonuses.
        /// </summary>
        private abstract class AnimationRunesList : Animation
        {
            /// <summary>
            /// Stored as given, even when empty; visualCenter is set only when this cell holds a
            /// rune that has a visual.
            /// </summary>
            Match3.Field.Cell centerCell;
            RuneVisual visualCenter;
            /// <summary>
            /// These three lists stay null when the constructor gets a null rune list; otherwise
            /// they are created with the input count as capacity.
            /// </summary>
            List<RuneVisual> visualRunes = null;
            List<RuneVisual> visualBonuses = null;
            List<RuneVisual> visualAll = null;

            public AnimationRunesList(Match3.Field.Cell center, List<Match3.Runes.Rune> runes)
            {
                centerCell = center;

                if (runes != null)
                {
                    visualRunes = new List<RuneVisual>(runes.Count);
                    visualBonuses = new List<RuneVisual>(runes.Count);
                    visualAll = new List<RuneVisual>(runes.Count);

                    // Null runes and runes without a visual are skipped, so the lists can be
                    // shorter than the input. For example, 4 runes of which one has no visual give
                    // RunesAll a count of 3.
                    for (int i = 0, count = runes.Count; i < count; i++)
                    {
                        Match3.Runes.Rune rune = runes[i];
                        if (rune == null)
                            continue;

                        var wrapper = MultitonBehaviour<Match3.Runes.Rune, RuneVisualMultiton>.GetInstance(rune);
                        if (wrapper != null && wrapper.Rune != null)
                        {
                            // A rune counts as a bonus only if it implements IRuneActivatable and
                            // ActivateOnDestroy is true; an activatable rune that does not
                            // activate on destroy goes to the plain list.
                            if (rune is Match3.Runes.IRuneActivatable && ((rune as Match3.Runes.IRuneActivatable).ActivateOnDestroy))
                            {
                                visualBonuses.Add(wrapper.Rune);
                            }
                            else
                            {
                                visualRunes.Add(wrapper.Rune);
                            }
                            visualAll.Add(wrapper.Rune);
                        }
                    }
                }

                // The center visual is resolved separately from the list. If the center's rune was
                // also passed in runes, its visual appears in the lists too, which is why
                // subclasses compare each entry against Center.
                if (center != null && !center.IsEmpty)
                {
                    var wrapper = MultitonBehaviour<Match3.Runes.Rune, RuneVisualMultiton>.GetInstance(center.Rune);
                    if (wrapper != null && wrapper.Rune != null)
                    {
                        visualCenter = wrapper.Rune;
                    }
                }
            }

            public override bool IsValid
            {
                get
                {
                    // Valid when at least one visual was resolved or a center exists. An empty
                    // rune list with a center visual is still valid.
                    return (visualAll != null && visualAll.Count > 0) || (visualCenter != null);
                }
            }

            protected Match3.Field.Cell CenterCell
            {
                get
                {
                    return centerCell;
                }
            }

            protected RuneVisual Center
            {
                get
                {
                    return visualCenter;
                }
            }

            protected List<RuneVisual> Runes
            {
                get
                {
                    return visualRunes;
                }
            }

            protected List<RuneVisual> RunesAll
            {
                get
                {
                    return visualAll;
                }
            }

            protected List<RuneVisual> RunesBonuses
            {
                get
                {
                    return visualBonuses;
                }
            }
        }

        /// <summary>
        /// Created on AvalancheStart. It collects Fall rune events until an avalanche event closes
        /// collection, then sorts the falling visuals by column and row and moves each one to its
        /// target cell with staggered delays.
        /// </summary>
        private sealed class AnimationAvalanche : Animation
        {
            private class FallingRune
            {
                RuneVisual rune;
                Match3.Field.Cell cell;

                public FallingRune(RuneVisual rune, Match3.Field.Cell cell)
                {
                    this.rune = rune;
                    this.cell = cell;
                }

                public RuneVisual Rune
                {
                    get
                    {
                        return rune;
                    }
                }

                public Match3.Field.Cell Cell
                {
                    get
                    {
                        return cell;
                    }
                }
            }

            RuneAnimationSettings.SettingsFall settings;
            List<FallingRune> visuals = new List<FallingRune>();
            /// <summary>
            /// Stays true until OnEvent unsubscribes; Execute checks it so that collection is
            /// closed even if no closing event came first.
            /// </summary>
            bool listenEvents = true;
            float animationLength;

            /// <summary>
            /// Building an avalanche clears the remembered mixture center in both conversion and
            /// destroy animations, so later ones target their own cells. The two subscriptions stay
            /// attached until OnEvent runs.
            /// </summary>
            public AnimationAvalanche()
            {
                AnimationConversion.ResetStateOnAvalanche();
                AnimationDestroy.ResetStateOnAvalanche();
                settings = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.Fall;
                Actions.OnActionRune += new Action<Match3.Events.Rune>(OnActionRune);
                Actions.OnEvent += new Action<Match3.Events.Avalanche>(OnEvent);
            }

            /// <summary>
            /// Any Avalanche value received after construction closes collection, because the value
            /// is not checked. It unsubscribes both handlers, so later falls are no longer
            /// recorded.
            /// </summary>
            private void OnEvent(Match3.Events.Avalanche @event)
            {
                Actions.OnEvent -= new Action<Match3.Events.Avalanche>(OnEvent);
                Actions.OnActionRune -= new Action<Match3.Events.Rune>(OnActionRune);
                listenEvents = false;
                // Orders by column X, then row Y inside a column. For example, cells (1,2), (0,5),
                // (1,0) become (0,5), (1,0), (1,2).
                visuals.Sort(delegate (FallingRune a, FallingRune b)
                {
                    if (a.Cell.X == b.Cell.X)
                    {
                        return a.Cell.Y.CompareTo(b.Cell.Y);
                    }
                    return a.Cell.X.CompareTo(b.Cell.X);
                });
                // A preliminary estimate that Execute recomputes. With Time 0.3, Delay 0.05 and 4
                // falling runes it gives 0.3 + 0.2 = 0.5.
                animationLength = settings.Time + (settings.Delay * visuals.Count);
            }

            private void OnActionRune(Match3.Events.Rune action)
            {
                // Only Fall events with a non-empty source cell and a destination are used. The
                // visual is looked up from the source cell's rune at event time and paired with
                // SecondCell as its target.
                if (action == null || action.ActionType != Match3.Events.Rune.Type.Fall || action.Cell == null || action.Cell.IsEmpty || action.SecondCell == null)
                    return;

                var wrapper = MultitonBehaviour<Match3.Runes.Rune, RuneVisualMultiton>.GetInstance(action.Cell.Rune);
                if (wrapper != null && wrapper.Rune != null)
                {
                    visuals.Add(new FallingRune(wrapper.Rune, action.SecondCell));
                }
            }

            public override bool IsValid
            {
                get
                {
                    // With no recorded falls, or with no Fall settings, the animation is dropped
                    // by LateUpdate and causes no pause.
                    return visuals.Count > 0 && settings != null;
                }
            }

            public override float Pause
            {
                get
                {
                    return animationLength;
                }
            }

            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;

                // Closes collection here if it is still open: this unsubscribes and sorts, so the
                // loop below sees the ordered list.
                if (listenEvents)
                {
                    OnEvent(Match3.Events.Avalanche.AvalancheEnd);
                }

                if (visuals.Count < 1)
                    return;

                Sounds.PlaySound("combat_fill", 0.0f, 0.35f);

                // rowsInTheCurrentColumn counts how many column changes have been passed;
                // sequenceIndex counts runes within the current column, starting at 1.
                animationLength = 0.0f;
                int sequenceIndex = 0;
                int currentColumn = visuals[0].Cell.X;
                int rowsInTheCurrentColumn = 0;

                for (int i = 0, count = visuals.Count; i < count; i++)
                {
                    if (currentColumn != visuals[i].Cell.X)
                    {
                        currentColumn = visuals[i].Cell.X;
                        sequenceIndex = 0;
                        rowsInTheCurrentColumn++;
                    }

                    sequenceIndex++;
                    // Start delay = column step × Delay + position in column × RuneDelay. With
                    // Delay 0.1 and RuneDelay 0.05, runes in the first column start at 0.05 and
                    // 0.10, and the first rune of the second column starts at 0.1 + 0.05 = 0.15.
                    RuneAnimation.Position(visuals[i].Rune.transform, SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(visuals[i].Cell), settings, null, ((rowsInTheCurrentColumn * settings.Delay) + (sequenceIndex * settings.RuneDelay)));
                }
                // The pause follows the last sorted rune: its start delay plus the fall Time.
                // Continuing the example with one rune in the second column, it is 0.15 + Time.
                animationLength += (rowsInTheCurrentColumn * settings.Delay) + sequenceIndex * settings.RuneDelay + settings.Time;
            }
        }

        /// <summary>
        /// Plays one match of a player. Plain runes either merge into the center to form a bonus or
        /// are destroyed toward it, and each visual rune gets a hero to send mana to. Any heroes
        /// still unserved are paid through a delayed coroutine.
        /// </summary>
        private sealed class AnimationCombination : AnimationRunesList
        {
            /// <summary>
            /// suitable means the hero's class equals the combination class. sended marks mana as
            /// already placed on a rune or delivered, so ShowMana skips that entry.
            /// </summary>
            private class ManaReceiverInfo
            {
                public Hero hero;
                public int mana;
                public bool suitable;
                public bool sended;
            }

            float animationLength = 0.0f;
            Match3.Mechanics.Combination action;
            Player activePlayer;
            List<ManaReceiverInfo> manaReceivers = new List<ManaReceiverInfo>();

            List<RuneVisual> additionalBonuses = new List<RuneVisual>();

            public AnimationCombination(Match3.Field.Cell center, List<Match3.Runes.Rune> runes, Match3.Mechanics.Combination action, List<Hero> manaReceiver, List<int> mana) :
                base(center, runes)
            {
                // The active player is captured when the event is queued and applied to the
                // visuals later in Execute.
                activePlayer = Session.Instance.ActivePlayer;

                this.action = action;

                if (manaReceiver != null)
                {
                    for (int i = 0, count = manaReceiver.Count; i < count; i++)
                    {
                        // mana is read as a list parallel to manaReceiver: mana[i] is the amount
                        // for manaReceiver[i].
                        manaReceivers.Add(new ManaReceiverInfo { hero = manaReceiver[i], mana = mana[i], suitable = manaReceiver[i].Class == action.Class });
                    }
                }

                // Shuffles first, then moves suitable heroes ahead of the rest, so the order
                // within each group stays random.
                manaReceivers = manaReceivers.OrderBy(r => UnityEngine.Random.value).ToList();
                manaReceivers.Sort(delegate (ManaReceiverInfo a, ManaReceiverInfo b)
                {
                    // Если mana receiver соответствует классу руны - то в самое начало сортировать.
                    if (a.suitable != b.suitable)
                    {
                        return b.suitable.CompareTo(a.suitable);
                    }
                    return 0;
                });
            }

            /// <summary>
            /// For a combination with several centers, the first cell becomes the center and the
            /// visuals of the remaining non-empty centers are collected into additionalBonuses.
            /// </summary>
            public AnimationCombination(List<Match3.Field.Cell> bonuses, List<Match3.Runes.Rune> runes, Match3.Mechanics.Combination action, List<Hero> manaReceiver, List<int> mana) : 
                this(GetFirst(bonuses), runes, action, manaReceiver, mana)
            {
                // With zero or one bonus cell there is nothing extra to collect.
                if (bonuses != null && bonuses.Count >= 2)
                {
                    for (int i = 1, count = bonuses.Count; i < count; i++)
                    {
                        Match3.Field.Cell bonusCell = bonuses[i];

                        if (bonusCell != null && !bonusCell.IsEmpty)
                        {
                            var wrapper = MultitonBehaviour<Match3.Runes.Rune, RuneVisualMultiton>.GetInstance(bonusCell.Rune);
                            if (wrapper != null && wrapper.Rune != null)
                            {
                                additionalBonuses.Add(wrapper.Rune);
                            }
                        }
                    }
                }
            }

            public override bool IsValid
            {
                get
                {
                    return base.IsValid;
                }
            }

            public override float Pause
            {
                get
                {
                    return animationLength;
                }
            }

            /// <summary>
            /// An invalid combination zeroes its pause, so LateUpdate moves on in the same frame.
            /// </summary>
            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                {
                    animationLength = 0.0f;
                    return;
                }

                // Алгоритм распределения манны между компонентами слияния.
                if (manaReceivers.Count > 0 && manaReceivers.Count < Runes.Count)
                {
                    // Repeats receivers in turn until there is one entry per plain rune. For
                    // example, receivers A, B and 5 runes give A, B, A, B, A. The copies are the
                    // same objects, so marking one as sended marks all its copies.
                    int count = manaReceivers.Count;
                    for (int i = count, countOfRunes = Runes.Count; i < countOfRunes; i++)
                    {
                        manaReceivers.Add(manaReceivers[i % count]);
                    }
                }

                // Finds the first suitable receiver; -1 means none of the heroes matches the
                // combination class.
                int currentManaReceiver = -1;
                for (int i = 0, count = manaReceivers.Count; i < count; i++)
                {
                    if (manaReceivers[i].suitable)
                    {
                        currentManaReceiver = i;
                        break;
                    }
                }

                // First pass: each rune that accepts a receiver carries the current suitable
                // hero's mana, then the pointer moves to the next suitable entry. When no later
                // entry exists, or the next one is an already-served copy, the loop stops, so each
                // suitable hero's mana sits on at most one rune.
                if (currentManaReceiver > -1)
                {
                    for (int i = 0, count = Runes.Count; i < count; i++)
                    {
                        if (Runes[i].SetManaReceiver(manaReceivers[currentManaReceiver].hero))
                        {
                            if (Runes[i].Mana == null)
                            {
                                Runes[i].Mana = new Dictionary<Hero, int>();
                            }
                            if (!Runes[i].Mana.ContainsKey(manaReceivers[currentManaReceiver].hero))
                            {
                                Runes[i].Mana.Add(manaReceivers[currentManaReceiver].hero, manaReceivers[currentManaReceiver].mana);
                            }

                            // Trace with suitable A, B extended to A, B, A, B, A: rune 0 takes A
                            // and the pointer moves to B; rune 1 takes B and the pointer moves to
                            // index 2, which is A and already sended, so the pass ends.
                            manaReceivers[currentManaReceiver].sended = true;

                            for (int j = currentManaReceiver + 1, jCount = manaReceivers.Count; j < jCount; j++)
                            {
                                if (manaReceivers[j].suitable)
                                {
                                    currentManaReceiver = j;
                                    break;
                                }
                            }

                            // Если больше некому получать ману - следующих не обозначаем.
                            if (manaReceivers[currentManaReceiver].sended)
                                break;
                        }
                    }
                }

                // Second pass from the first suitable entry. Every rune gets the active player and
                // a receiver in rotation over the suitable entries, replacing whatever
                // SetManaReceiver set in the first pass.
                currentManaReceiver = -1;
                for (int i = 0, count = manaReceivers.Count; i < count; i++)
                {
                    if (manaReceivers[i].suitable)
                    {
                        currentManaReceiver = i;
                        break;
                    }
                }

                for (int i = 0, count = Runes.Count; i < count; i++)
                {
                    Runes[i].ActivePlayer = activePlayer;
                    // Назначение получателя манны визуальной руне.
                    Runes[i].SetManaReceiver(currentManaReceiver > -1 ? manaReceivers[currentManaReceiver].hero : null);
                    if (currentManaReceiver > -1)
                    {
                        // Searches forward with wrap-around, up to a full cycle. With suitable
                        // entries at 0 and 1 of 5, runes get A, B, A, B, A; with a single suitable
                        // entry the pointer comes back to it.
                        for (int t = 1, countOfManaReceivers = manaReceivers.Count; t <= countOfManaReceivers; t++)
                        {
                            if (manaReceivers[(currentManaReceiver + t) % countOfManaReceivers].suitable)
                            {
                                currentManaReceiver = (currentManaReceiver + t) % countOfManaReceivers;
                                break;
                            }
                        }
                    }

                    // Only RuneBaseVisual runes animate here. Bonus-forming types merge toward the
                    // center's world position, and other types are destroyed with their cell
                    // distance from the center; both branches dereference Center.
                    if (Runes[i] is RuneBaseVisual)
                    {
                        if (action.Type == Match3.Mechanics.CombinationType.BonusLine || action.Type == Match3.Mechanics.CombinationType.BonusBomb || action.Type == Match3.Mechanics.CombinationType.Super)
                        {
                            Sounds.PlaySound("combat_create", 0.0f, 0.35f);
                            (Runes[i] as RuneBaseVisual).PlayMergeToBonus(Center.transform.position, Center, action.Type);
                        }
                        else
                        {
                            Sounds.PlaySound("combat_three", 0.0f, 0.35f);
                            (Runes[i] as RuneBaseVisual).PlayDestroy(Center, SingletonMonoBehaviour<FieldVisual>.Instance.DistanceBetweenCells(Center.transform.position, Runes[i].transform.localPosition));
                        }
                    }
                }

                // The wait is the last plain rune's total destroy time at its distance from the
                // center.
                if (Runes.Count > 0)
                {
                    RuneVisual lastRune = Runes[Runes.Count - 1];
                    animationLength = lastRune.GetTotalDestroyDuration(Center, SingletonMonoBehaviour<FieldVisual>.Instance.DistanceBetweenCells(Center.transform.position, lastRune.transform.localPosition));
                }

                // The wait is kept only when an avalanche follows and no emergence came just
                // before; otherwise it is zeroed and the queue goes on in the same frame.
                if (!(nextAnimation is AnimationAvalanche))
                {
                    animationLength = 0.0f;
                }
                
                if (previousAnimation is AnimationEmergence)
                {
                    animationLength = 0.0f;
                }

                // The center gets the receiver that the rotation left next after the last rune.
                if (Center != null)
                {
                    Center.ActivePlayer = activePlayer;
                    Center.SetManaReceiver(currentManaReceiver > -1 ? manaReceivers[currentManaReceiver].hero : null);
                }

                // Collects receivers not yet marked. Their mana is put onto the first rune that
                // has a receiver, which ends up pointing at the last of them, and the ContainsKey
                // guard skips repeated copies of the same hero.
                var sended = manaReceivers.Where(receiver => !receiver.sended).ToList();
                var runeForManaReceive = Runes.FirstOrDefault(rune => rune.ManaReceiver != null);
                if (runeForManaReceive != null)
                {
                    if (runeForManaReceive.Mana == null)
                    {
                        runeForManaReceive.Mana = new Dictionary<Hero, int>();
                    }

                    foreach (var receiver in sended)
                    {
                        runeForManaReceive.SetManaReceiver(receiver.hero);
                        receiver.sended = true;
                        if (!runeForManaReceive.Mana.ContainsKey(receiver.hero))
                        {
                            runeForManaReceive.Mana.Add(receiver.hero, receiver.mana);
                        }
                    }
                }

                // Runs on the queue singleton after a delay that depends on the combination type,
                // and delivers mana directly to any receiver still unmarked.
                SingletonMonoBehaviour<AnimationsQueue>.Instance.StartCoroutine(ShowMana(action, manaReceivers));
            }

            /// <summary>
            /// True when no later rune in Runes has the given class. For classes [X, Y, X], index 0
            /// gives false and index 2 gives true.
            /// </summary>
            private bool IsLastOfClass(HeroClass @class, int index)
            {
                for (int i = index + 1, count = Runes.Count; i < count; i++)
                {
                    if (Runes[i] != null && Runes[i].Class == @class)
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Returns null for a null or empty list, which leaves the combination without a
            /// center.
            /// </summary>
            private static Match3.Field.Cell GetFirst(List<Match3.Field.Cell> cells)
            {
                return cells == null || cells.Count < 1 ? null : cells[0];
            }

            /// <summary>
            /// Line3 and any unlisted type share the default delay. Entries already placed on runes
            /// are skipped, because they are marked sended.
            /// </summary>
            static IEnumerator ShowMana(Match3.Mechanics.Combination combo, List<ManaReceiverInfo> manaReceivers)
            {
                var settings = RuneAnimationSettings.Instance.BaseRuneSettings;
                float delay = -1f;
                switch (combo.Type)
                {
                    case CombinationType.BonusLine: delay = settings.destroyByLineRune.DelayBeforeFlyIcon; break;
                    case CombinationType.BonusBomb: delay = settings.destroyByBombRune.DelayBeforeFlyIcon; break;
                    case CombinationType.Super: delay = settings.destroyBySuperRune.DelayBeforeFlyIcon; break;
                    case CombinationType.Line3: default: delay = settings.destroyByDefault.DelayBeforeFlyIcon; break;
                }
                yield return new WaitForSeconds(delay);
                foreach (var item in manaReceivers)
                {
                    if (!item.sended)
                    {
                        item.sended = true;
                        HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(item.hero).ReceiveMana(item.mana);
                    }
                }
            }
        }

        /// <summary>
        /// Plays a rune conversion: runes converting out, a new rune converting in, or two or more
        /// runes merging into a mixture center that may carry super, bomb or line marks. Mana is
        /// assigned per hero class.
        /// </summary>
        private sealed class AnimationConversion : AnimationRunesList
        {
            float animationLength = 0.0f;

            // хранит в себе префаб нового центра, если предыдущей конвертацией был создан префаб комплексной руны. 
            // Т.е. если предыдущие удаленные руны были частью комплексной руны, анимация для этой руны должна отсылаться в её центр, а не в клетку.
            static Match3.Field.Cell lastConvertedFromMixtureCell = null;
            /// <summary>
            /// Static and shared by every conversion instance. Set when a conversion's center is a
            /// mixture, it makes later conversions animate toward that mixture and its cell until
            /// an avalanche resets it.
            /// </summary>
            static RuneVisual lastConvertedMixture = null;
            /// <summary>
            /// True when a previous mixture is remembered, meaning this conversion follows it.
            /// </summary>
            bool isInitialConvertion = false;
            int distanceToLastConvertedCenter = 0;

            Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers = null;
            Player activePlayer;

            bool destroyAfterConvertion;

            /// <summary>
            /// The pause is estimated here from the rune count; Execute can still zero it.
            /// </summary>
            public AnimationConversion(Match3.Field.Cell center, List<Match3.Runes.Rune> runes, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers, bool destroyAfterConvertion) : 
                base(center, runes)
            {
                isInitialConvertion = lastConvertedFromMixtureCell != null;
                this.manaReceivers = manaReceivers;
                activePlayer = Session.Instance.ActivePlayer;
                this.destroyAfterConvertion = destroyAfterConvertion;

                // A conversion that follows a mixture gets no pause of its own, and its center is
                // marked as converted from another rune.
                if (isInitialConvertion)
                {
                    animationLength = 0.0f;
                    distanceToLastConvertedCenter = SingletonMonoBehaviour<FieldVisual>.Instance.DistanceBetweenCells(lastConvertedFromMixtureCell, center);
                    if (Center != null)
                    {
                        Center.MarkAsConvertedFromAnotherRune();
                    }
                }
                else
                { 
                    switch (RunesAll.Count)
                    {
                        // Count 1 first sets ShowOut delay + duration and then falls into case 0,
                        // which overwrites it with ShowIn delay + duration when a center exists.
                        // Without a center, the ShowOut value stays.
                        case 0:
                            if (Center != null)
                            {
                                animationLength = RuneAnimationSettings.Instance.ConvertationSettings.ShowInDelay + RuneAnimationSettings.Instance.ConvertationSettings.ShowInDuration;
                            }
                            break;
                        case 1:
                            animationLength = RuneAnimationSettings.Instance.ConvertationSettings.ShowOutDelay + RuneAnimationSettings.Instance.ConvertationSettings.ShowOutDuration;
                            goto case 0;
                        default:
                            // Two or more runes: Move Time + Delay plus the full Pause, or 0.6 of
                            // it when the first two are both bonus visuals. With Time 0.2, Delay
                            // 0.1 and Pause 0.5, that is 0.6 for a bonus pair and 0.8 otherwise.
                            animationLength = RuneAnimationSettings.Instance.Move.Time + RuneAnimationSettings.Instance.Move.Delay;
                            if (RunesAll[0] is RuneBonusVisual && RunesAll[1] is RuneBonusVisual)
                            {
                                animationLength += RuneAnimationSettings.Instance.Move.Pause * 0.6f;
                            }
                            else
                            {
                                animationLength += RuneAnimationSettings.Instance.Move.Pause;
                            }

                            // Records on a mixture center what its first two runes were. The super
                            // mark is doubled when both are super, the bomb mark gets the four
                            // neighbour cells, and several marks can apply together.
                            RuneMixtureVisual mixtureVisual = Center as RuneMixtureVisual;
                            if (mixtureVisual != null)
                            {
                                bool isSuper0 = RunesAll[0] is RuneSuperVisual;
                                bool isSuper1 = RunesAll[1] is RuneSuperVisual;

                                if (isSuper0 || isSuper1)
                                    mixtureVisual.MarkAsSuperPurge(isSuper0 && isSuper1);

                                if (RunesAll[0] is RuneBonusBombVisual || RunesAll[1] is RuneBonusBombVisual)
                                {
                                    mixtureVisual.MarkAsBomb(
                                        center.Left != null ? center.Left : null,
                                        center.Below != null ? center.Below : null,
                                        center.Right != null ? center.Right : null,
                                        center.Above != null ? center.Above : null
                                    );
                                }

                                if (RunesAll[0] is RuneBonusLineVisual || RunesAll[1] is RuneBonusLineVisual)
                                    mixtureVisual.MarkAsLine();
                            }
                            break;
                    }
                }

                // Stored after the branch above, so this conversion never treats itself as
                // following a mixture.
                if (Center is RuneMixtureVisual)
                {
                    lastConvertedFromMixtureCell = center;
                    lastConvertedMixture = Center;
                }
            }

            /// <summary>
            /// Called from the avalanche constructor, so a fall ends the chaining toward a mixture.
            /// </summary>
            public static void ResetStateOnAvalanche()
            {
                lastConvertedFromMixtureCell = null;
                lastConvertedMixture = null;
            }

            public override float Pause
            {
                get
                {
                    return animationLength;
                }
            }

            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;

                // A following conversion zeroes this one's wait, so chained conversions start
                // together.
                if (nextAnimation is AnimationConversion)
                    animationLength = 0.0f;

                // Without destroy-after-conversion, every listed rune except the center is
                // destroyed with no target, and the center emerges at its cell after the
                // rune-destroy time. This branch returns before the count switch.
                if (!destroyAfterConvertion)
                {
                    foreach (RuneVisual rune in RunesAll)
                    {
                        if (rune != Center)
                            rune.PlayDestroy(null, 0);
                    }

                    if (Center != null)
                    {
                        Center.PlayEmergence(SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(CenterCell), RuneAnimationSettings.Instance.DestroyOfRune.Time);
                    }

                    return;
                }

                switch (RunesAll.Count)
                {
                    // When not following a mixture, the center is placed on its cell and converts
                    // in toward itself; otherwise it converts in toward the remembered mixture
                    // over the stored distance.
                    case 0: // Convert in; Convert in to last
                        if (!isInitialConvertion)
                        {
                            if (Center != null)
                            {
                                Center.transform.localPosition = SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(CenterCell);
                                Center.PlayConvertIn(Center, 0);
                            }
                        }
                        else if (Center != null)
                        {
                            Center.PlayConvertIn(lastConvertedMixture, distanceToLastConvertedCenter);
                        }

                        break;
                    // The single rune converts out toward the center, or toward the remembered
                    // mixture, and then case 0 also converts the center in.
                    case 1: // Convert out; Convert out to last
                        if (!isInitialConvertion)
                        {
                            RunesAll[0].PlayConvertOut(Center, 0);
                        }
                        else
                        {
                            RunesAll[0].PlayConvertOut(lastConvertedMixture, distanceToLastConvertedCenter);
                        }

                        goto case 0;
                    // Merge needs a center. The default case is reached only with two or more
                    // runes, so indexes 0 and 1 below exist.
                    default: // Merge
                        if (Center != null)
                        {
                            // Holds heroes whose mana could not be placed on a rune of their
                            // class, summed per hero.
                            Dictionary<Hero, int> withoutDelivers = new Dictionary<Hero, int>();

                            foreach (KeyValuePair<HeroClass, Dictionary<Hero, int>> pair in manaReceivers)
                            {
                                // All and None are not real rune classes; None is merged in after
                                // the loop.
                                if (pair.Key == HeroClass.All || pair.Key == HeroClass.None)
                                    continue;

                                List<RuneVisual> runesOfReceiver = RunesAll.Where(rune => rune.Class == pair.Key).ToList();
                                // The comparison returns a random -1, 0 or 1, so the class's runes
                                // are put in a random order.
                                runesOfReceiver.Sort(delegate(RuneVisual a, RuneVisual b)
                                {
                                    return UnityEngine.Random.Range(-1, 2);
                                });

                                List<Hero> heroes = pair.Value.Keys.ToList();
                                List<int> manas = pair.Value.Values.ToList();

                                // Enough runes: each rune gets a hero in rotation, and only the
                                // first N runes carry mana. For 3 runes and 2 heroes, the
                                // receivers are H0, H1, H0, and mana sits on runes 0 and 1.
                                if (runesOfReceiver.Count >= pair.Value.Count)
                                {
                                    for (int i = 0, count = runesOfReceiver.Count; i < count; i++)
                                    {
                                        runesOfReceiver[i].ActivePlayer = activePlayer;
                                        runesOfReceiver[i].SetManaReceiver(heroes[i % heroes.Count]);

                                        if (i < pair.Value.Count)
                                        {
                                            if (runesOfReceiver[i].Mana == null)
                                            {
                                                runesOfReceiver[i].Mana = new Dictionary<Hero, int>();
                                            }
                                            if (!runesOfReceiver[i].Mana.ContainsKey(heroes[i]))
                                            {
                                                runesOfReceiver[i].Mana.Add(heroes[i], manas[i]);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Fewer runes than heroes: rune i takes hero i, and the heroes
                                    // left over go to withoutDelivers. For 1 rune and 3 heroes, H1
                                    // and H2 are left undelivered.
                                    for (int i = 0, count = runesOfReceiver.Count; i < count; i++)
                                    {
                                        runesOfReceiver[i].ActivePlayer = activePlayer;
                                        runesOfReceiver[i].SetManaReceiver(heroes[i]);
                                        if (runesOfReceiver[i].Mana == null)
                                        {
                                            runesOfReceiver[i].Mana = new Dictionary<Hero, int>();
                                        }
                                        if (!runesOfReceiver[i].Mana.ContainsKey(heroes[i]))
                                        {
                                            runesOfReceiver[i].Mana.Add(heroes[i], manas[i]);
                                        }
                                    }
                                    for (int i = runesOfReceiver.Count, count = heroes.Count; i < count; i++)
                                    {
                                        withoutDelivers.Add(heroes[i], manas[i]);
                                    }
                                }
                            }
                            // Mana listed under None is added on top of the undelivered amounts,
                            // summed when the hero is already there.
                            if (manaReceivers.ContainsKey(HeroClass.None))
                            {
                                foreach (KeyValuePair<Hero, int> pair in manaReceivers[HeroClass.None])
                                {
                                    if (withoutDelivers.ContainsKey(pair.Key))
                                    {
                                        withoutDelivers[pair.Key] += pair.Value;
                                    }
                                    else
                                    {
                                        withoutDelivers.Add(pair.Key, pair.Value);
                                    }
                                }
                            }

                            // любому герою, если он есть в матче, должна подняться Mana, даже если на Field нет рун его класса
                            Dictionary<Hero, int> ensureAll = new Dictionary<Hero, int>();
                            // Each undelivered hero looks for a rune of its own class that already
                            // has a receiver. If found, that rune is redirected to the hero and
                            // carries its mana, added or summed; otherwise the hero goes to
                            // ensureAll.
                            foreach (var receiver in withoutDelivers)
                            {
                                var rune = RunesAll.Where(r => r.Class == receiver.Key.Class).FirstOrDefault(r => r.ManaReceiver != null);
                                if (rune != null)
                                {
                                    if (rune.Mana == null)
                                    {
                                        rune.Mana = new Dictionary<Hero, int>();
                                    }
                                    rune.SetManaReceiver(receiver.Key);
                                    if (!rune.Mana.ContainsKey(receiver.Key))
                                    {
                                        rune.Mana.Add(receiver.Key, receiver.Value);
                                    }
                                    else
                                    {
                                        rune.Mana[receiver.Key] += receiver.Value;
                                    }
                                }
                                else
                                {
                                    ensureAll.Add(receiver.Key, receiver.Value);
                                }
                            }

                            // The center is placed on its cell at unit scale before the merging
                            // runes are parented to it.
                            Center.transform.localPosition = SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(CenterCell);
                            Center.transform.localScale = Vector3.one;

                            RuneVisual rv0 = null;
                            RuneVisual rv1 = null;
                            RuneMixtureVisual mixtureVisual = Center as RuneMixtureVisual;

                            // Puts a super rune among the first two into rv0 and the other into
                            // rv1. If neither is super, both stay null and the nearest-first
                            // branch below is used.
                            if (RunesAll[0] is RuneSuperVisual)
                            {
                                rv0 = RunesAll[0];
                                rv1 = RunesAll[1];
                            }
                            else if (RunesAll[1] is RuneSuperVisual)
                            {
                                rv0 = RunesAll[1];
                                rv1 = RunesAll[0];
                            }

                            RuneSuperVisual isuper0 = rv0 as RuneSuperVisual;
                            RuneSuperVisual isuper1 = rv1 as RuneSuperVisual;

                            // When both are super, the first branch picked RunesAll[0]; this swaps
                            // them, so rv0 becomes RunesAll[1]. In every case where rv0 is set, it
                            // is a super visual.
                            if (isuper0 != null && isuper1 != null && isuper0 == RunesAll[0])
                            {
                                rv0 = isuper1;
                                rv1 = isuper0;
                            }

                            // rv1 is first put under rv0 when it is super too, or under the center
                            // otherwise, so InitializeChildRunes sees that structure; it is then
                            // moved under the center. PlayMerge gets rv0 as its second argument
                            // when rv0 came from index 1, and rv1 otherwise.
                            if (rv0 != null && rv1 != null)
                            {
                                rv0.transform.SetParent(Center.transform);
                                rv1.transform.SetParent(rv1 is RuneSuperVisual ? rv0.transform : Center.transform);
                                if (mixtureVisual != null)
                                    mixtureVisual.InitializeChildRunes();
                                rv1.transform.SetParent(Center.transform);
                                RuneSuperVisual rsv0 = rv0 as RuneSuperVisual;
                                if (rv0 != RunesAll[0])
                                {
                                    rsv0.PlayMerge(rv1, rv0);
                                }
                                else
                                {
                                    rsv0.PlayMerge(rv1, rv1);
                                }
                            }
                            else
                            {
                                // Sorts RunesAll in place by 2D distance to the center and parents
                                // all of them to it. The nearest moves to the origin; each later
                                // one moves and scales to a deeper z with a growing delay. For
                                // example, i = 1 goes to z -1.0 after Time × 0.5, and i = 2 goes
                                // to z -1.5 after Time × 1.0.
                                RunesAll.Sort(delegate(RuneVisual a, RuneVisual b)
                                {
                                    return Vector2.Distance(a.transform.localPosition, Center.transform.localPosition).CompareTo(Vector2.Distance(b.transform.localPosition, Center.transform.localPosition));
                                });

                                for (int i = 0, count = RunesAll.Count; i < count; i++)
                                {
                                    RunesAll[i].transform.parent = Center.transform;
                                }
                                if (mixtureVisual != null)
                                    mixtureVisual.InitializeChildRunes();

                                RuneAnimation.Position(RunesAll[0].transform, Vector3.zero, RuneAnimationSettings.Instance.Move);

                                for (int i = 1, count = RunesAll.Count; i < count; i++)
                                {
                                    RuneAnimation.PositionScale(RunesAll[i].transform, new Vector3(0, 0, (i + 1) * -0.5f), RuneAnimationSettings.Instance.Move, true, null, i * RuneAnimationSettings.Instance.Move.Time * 0.5f);
                                }
                            }

                            // Heroes that have no rune of their class on the field still get mana
                            // through the delayed icon coroutine.
                            if (ensureAll.Count > 0)
                            {
                                Coroutiner.StartCoroutine(ShowMana(ensureAll));
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Uses the default fly-icon delay whatever the conversion type, then delivers each
            /// amount to the hero's squad icon.
            /// </summary>
            static IEnumerator ShowMana(Dictionary<Hero, int> withoutDelivers)
            {
                var settings = RuneAnimationSettings.Instance.BaseRuneSettings;
                yield return new WaitForSeconds(settings.destroyByDefault.DelayBeforeFlyIcon);
                foreach (KeyValuePair<Hero, int> pair in withoutDelivers)
                {
                    HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(pair.Key).ReceiveMana(pair.Value);
                }
            }
        }

        /// <summary>
        /// Always valid with no pause. Entries that reach the head of the queue are run at once by
        /// ExecuteForNeedSkippedAnimations, without becoming anyone's previous animation.
        /// </summary>
        private sealed class AnimationDamage : Animation
        {
            HealthManager.DamageInfo damageInfo;

            public AnimationDamage(HealthManager.DamageInfo info)
            {
                this.damageInfo = info;
            }

            public override bool IsValid
            {
                get
                {
                    return true;
                }
            }

            public override float Pause
            {
                get
                {
                    return 0.0f;
                }
            }

            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;

                HeroesSquadUI.PlayAttackAndDamage(damageInfo);
            }

        }
            
        /// <summary>
        /// Plays destruction around a center, such as a bonus activation, and assigns mana per
        /// class like the conversion merge. Consecutive destroys are merged into one wait.
        /// </summary>
        sealed class AnimationDestroy : AnimationRunesList
        {
            float animationLength = 0.0f;

            // хранит в себе префаб центра, если предыдущей конвертацией был создан префаб комплексной руны. 
            // Т.е. если предыдущие удаленные руны были частью комплексной руны, анимация для этой руны должна отсылаться в её центр, а не в клетку.
            static Match3.Field.Cell lastConvertedFromMixtureCell = null; 
            /// <summary>
            /// Static and separate from the conversion copy: a mixture center remembered from an
            /// earlier destroy, which later destroys target until an avalanche resets it.
            /// </summary>
            static RuneVisual lastConvertedMixture = null;
            bool isInitialConvertion = false;
            int distanceToLastConvertedCenter = 0;

            Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers = null;
            Player activePlayer;

            public AnimationDestroy(Match3.Field.Cell center, List<Match3.Runes.Rune> runes, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers) : 
                base(center, runes)
            {
                this.manaReceivers = manaReceivers;
                activePlayer = Session.Instance.ActivePlayer;

                animationLength = 0.0f;

                // Following a remembered mixture, the distance to it is stored for the center's
                // destroy animation.
                isInitialConvertion = lastConvertedFromMixtureCell != null;
                if (isInitialConvertion)
                {
                    distanceToLastConvertedCenter = SingletonMonoBehaviour<FieldVisual>.Instance.DistanceBetweenCells(lastConvertedFromMixtureCell, center);
                }

                // Runes are sorted nearest-first from the center's position. The wait is the
                // largest total destroy time among all runes and the center; for example, runes at
                // 0.4 and 0.6 and a center at 0.5 give 0.6. Without plain runes or a center it
                // stays 0.
                if (Runes != null && Runes.Count > 0 && Center != null)
                {
                    Vector3 bombPosition = Center.transform.localPosition;
                    Runes.Sort(delegate (RuneVisual a, RuneVisual b) { return SingletonMonoBehaviour<FieldVisual>.Instance.DistanceBetweenCells(bombPosition, a.transform.localPosition).CompareTo(SingletonMonoBehaviour<FieldVisual>.Instance.DistanceBetweenCells(bombPosition, b.transform.localPosition)); });

                    foreach (RuneVisual rune in RunesAll)
                    {
                        animationLength = Mathf.Max(animationLength, rune.GetTotalDestroyDuration(Center, SingletonMonoBehaviour<FieldVisual>.Instance.DistanceBetweenCells(Center.transform.position, rune.transform.localPosition)));
                    }

                    if (isInitialConvertion)
                        animationLength = Mathf.Max(animationLength, Center.GetTotalDestroyDuration(lastConvertedMixture, distanceToLastConvertedCenter));
                    else
                        animationLength = Mathf.Max(animationLength, Center.GetTotalDestroyDuration(Center, 0));
                }

                // A mixture center is remembered for later destroys, after this one has already
                // read the previous value.
                if (Center is RuneMixtureVisual)
                {
                    lastConvertedFromMixtureCell = center;
                    lastConvertedMixture = Center;
                }
            }

            public static void ResetStateOnAvalanche()
            {
                lastConvertedFromMixtureCell = null;
                lastConvertedMixture = null;
            }

            public override bool IsValid
            {
                get
                {
                    return base.IsValid;
                }
            }

            public override float Pause
            {
                get
                {
                    return animationLength;
                }
            }

            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;

                RuneMixtureVisual mixture = Center as RuneMixtureVisual;
                // A super-with-super mixture uses its fixed double activation time and ignores
                // neighbour merging.
                if (mixture != null && mixture.IsSuperPurgeWithSuperPurge)
                {
                    animationLength = RuneAnimationSettings.Instance.SuperRuneSettings.ActivationDoubleSuperDuration;
                }
                else
                {
                    // Hands the larger wait to the next destroy and zeroes its own, so a chain
                    // waits once for the longest. For example, 0.6 then 0.4 becomes 0 then 0.6.
                    if (nextAnimation is AnimationDestroy)
                    {
                        AnimationDestroy animation = nextAnimation as AnimationDestroy;
                        animation.animationLength = Mathf.Max(animationLength, animation.animationLength);
                        animationLength = 0.0f;
                    }

                    // Before an emergence the wait is a fixed 0.5, whatever was computed.
                    if (nextAnimation is AnimationEmergence)
                    {
                        animationLength = 0.5f;
                    }
                }

                // Stays 0 unless the center is destroyed toward a remembered mixture; the other
                // runes wait this long before their own destroy.
                float preDestroyDuration = 0.0f;
                Dictionary<Hero, int> withoutDelivers = new Dictionary<Hero, int>();

                foreach (KeyValuePair<HeroClass, Dictionary<Hero, int>> pair in manaReceivers)
                {
                    if (pair.Key == HeroClass.None || pair.Key == HeroClass.All)
                        continue;

                    // The class's runes are shuffled through a random sort key before heroes are
                    // assigned.
                    List<RuneVisual> runesOfReceiver = RunesAll.Where(rune => rune.Class == pair.Key).OrderBy(rune => UnityEngine.Random.value).ToList();

                    List<Hero> heroes = pair.Value.Keys.ToList();
                    List<int> manas = pair.Value.Values.ToList();

                    // Same split as the conversion merge: with enough runes, heroes rotate and the
                    // first N runes carry mana; with too few, the extra heroes go to
                    // withoutDelivers.
                    if (runesOfReceiver.Count >= pair.Value.Count)
                    {
                        for (int i = 0, count = runesOfReceiver.Count; i < count; i++)
                        {
                            runesOfReceiver[i].ActivePlayer = activePlayer;
                            runesOfReceiver[i].SetManaReceiver(heroes[i % heroes.Count]);
                            if (i < pair.Value.Count)
                            {
                                if (runesOfReceiver[i].Mana == null)
                                {
                                    runesOfReceiver[i].Mana = new Dictionary<Hero, int>();
                                }
                                if (!runesOfReceiver[i].Mana.ContainsKey(heroes[i]))
                                {
                                    runesOfReceiver[i].Mana.Add(heroes[i], manas[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0, count = runesOfReceiver.Count; i < count; i++)
                        {
                            runesOfReceiver[i].ActivePlayer = activePlayer;
                            runesOfReceiver[i].SetManaReceiver(heroes[i]);
                            if (runesOfReceiver[i].Mana == null)
                            {
                                runesOfReceiver[i].Mana = new Dictionary<Hero, int>();
                            }
                            if (!runesOfReceiver[i].Mana.ContainsKey(heroes[i]))
                            {
                                runesOfReceiver[i].Mana.Add(heroes[i], manas[i]);
                            }
                        }
                        for (int i = runesOfReceiver.Count, count = heroes.Count; i < count; i++)
                        {
                            withoutDelivers.Add(heroes[i], manas[i]);
                        }
                    }
                }

                // Mana listed under None joins the undelivered amounts, summed per hero.
                if(manaReceivers.ContainsKey(HeroClass.None))
                {
                    foreach (KeyValuePair<Hero, int> pair in manaReceivers[HeroClass.None])
                    {
                        if (withoutDelivers.ContainsKey(pair.Key))
                        {
                            withoutDelivers[pair.Key] += pair.Value;
                        }
                        else
                        {
                            withoutDelivers.Add(pair.Key, pair.Value);
                        }
                    }
                }

                if (Center != null)
                {
                    Center.ActivePlayer = activePlayer;
                    // Following a remembered mixture, the center is destroyed toward it and its
                    // pre-destroy time is recorded; otherwise it is destroyed in place.
                    if (isInitialConvertion)
                    {
                        Center.PlayDestroy(lastConvertedMixture, distanceToLastConvertedCenter);
                        preDestroyDuration = Center.GetPreDestroyDuration(lastConvertedMixture, distanceToLastConvertedCenter);
                    }
                    else
                    {
                        Center.PlayDestroy(Center, 0);
                    }
                }

                // The other runes aim at no target when a remembered mixture exists, and at the
                // center otherwise. Their distance is measured from the center, or is 0 without
                // one.
                RuneVisual lastConverted = isInitialConvertion && lastConvertedMixture != null ? null : Center;
                for (int i = 0, count = RunesAll.Count; i < count; i++)
                {
                    if (RunesAll[i] != Center)
                        RunesAll[i].ActivePlayer = activePlayer;

                    if (RunesAll[i] != Center)
                    {
                        int distance = Center != null ? SingletonMonoBehaviour<FieldVisual>.Instance.DistanceBetweenCells(Center.transform.position, RunesAll[i].transform.localPosition) : 0;
                        RunesAll[i].PlayDestroy(lastConverted, distance, preDestroyDuration);
                    }
                }

                // Undelivered mana is not placed on runes here; it goes straight to the delayed
                // icon coroutine.
                if (withoutDelivers.Count > 0)
                {
                    SingletonMonoBehaviour<AnimationsQueue>.Instance.StartCoroutine(ShowMana(withoutDelivers, Center != null ? Center.GetRune() : null));
                }
            }

            /// <summary>
            /// The delay follows the logic type of the center rune; no center, or a type not
            /// listed, uses the default delay.
            /// </summary>
            static IEnumerator ShowMana(Dictionary<Hero, int> withoutDelivers, Match3.Runes.Rune center)
            {
                var settings = RuneAnimationSettings.Instance.BaseRuneSettings;
                float delay = -1f;

                if (center == null) 
                {
                    delay = settings.destroyByDefault.DelayBeforeFlyIcon; 
                }
                else if (center is RuneBonusBomb) 
                {
                    delay = settings.destroyByBombRune.DelayBeforeFlyIcon; 
                }
                else if (center is RuneBonusLine) 
                {
                    delay = settings.destroyByLineRune.DelayBeforeFlyIcon;
                }
                else if (center is RuneSuperCleanUp) 
                {
                    delay = settings.destroyBySuperRune.DelayBeforeFlyIcon;
                }
                else 
                {
                    delay = settings.destroyByDefault.DelayBeforeFlyIcon;
                }

                yield return new WaitForSeconds(delay);
                foreach (KeyValuePair<Hero, int> pair in withoutDelivers)
                {
                    HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(pair.Key).ReceiveMana(pair.Value);
                }
            }
        }

        /// <summary>
        /// Plays one rune appearing at its cell. The pause is the emergence duration of the visual
        /// resolved at queue time.
        /// </summary>
        sealed class AnimationEmergence : Animation
        {
            float animationLength = 0.0f;
            RuneVisual visualRune;
            Match3.Field.Cell cell;

            public AnimationEmergence(Match3.Field.Cell cell)
            {
                var wrapper = cell != null && !cell.IsEmpty ? MultitonBehaviour<Match3.Runes.Rune, RuneVisualMultiton>.GetInstance(cell.Rune) : null;
                visualRune = wrapper != null ? wrapper.Rune : null;
                this.cell = cell;
                
                animationLength = visualRune != null ? visualRune.GetEmergenceDuration() : 0.0f;
            }

            public override bool IsValid
            {
                get
                {
                    return visualRune != null;
                }
            }

            public override float Pause
            {
                get
                {
                    return IsValid ? animationLength : 0.0f;
                }
            }

            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;

                // Consecutive emergences pass the larger duration forward and zero their own, so a
                // run of them plays together. For example, 0.3, 0.3, 0.4 becomes 0, 0, 0.4.
                if (nextAnimation is AnimationEmergence)
                {
                    AnimationEmergence animation = nextAnimation as AnimationEmergence;
                    animation.animationLength = Mathf.Max(animationLength, animation.animationLength);
                    animationLength = 0.0f;
                }

                visualRune.PlayEmergence(SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(cell), 0.0f);
            }

        }

        /// <summary>
        /// Plays Select, UnSelect or a Move swap. Any other action leaves settings null, so it is
        /// invalid and dropped.
        /// </summary>
        sealed class AnimationRune : Animation
        {
            Match3.Events.Rune.Type action = Match3.Events.Rune.Type.Emergence;
            Match3.Field.Cell cell, secondCell;
            RuneAnimationSettings.Settings settings;
            RuneVisual visualRune, visualSecondRune;

            public AnimationRune(Match3.Events.Rune.Type action, Match3.Field.Cell cell, Match3.Field.Cell secondCell)
            {
                this.action = action;
                this.cell = cell;
                this.secondCell = secondCell;

                var wrapper = cell != null && !cell.IsEmpty ? MultitonBehaviour<Match3.Runes.Rune, RuneVisualMultiton>.GetInstance(cell.Rune) : null;
                visualRune = wrapper != null ? wrapper.Rune : null;
                wrapper = secondCell != null && !secondCell.IsEmpty ? MultitonBehaviour<Match3.Runes.Rune, RuneVisualMultiton>.GetInstance(secondCell.Rune) : null;
                visualSecondRune = wrapper != null ? wrapper.Rune : null;

                // Settings are chosen by action type; they supply both the pause and the validity
                // check.
                switch (action)
                {
                    case Match3.Events.Rune.Type.Select:
                        settings = RuneAnimationSettings.Instance.Select;
                        break;
                    case Match3.Events.Rune.Type.UnSelect:
                        settings = RuneAnimationSettings.Instance.UnSelect;
                        break;
                    case Match3.Events.Rune.Type.Move:
                        settings = RuneAnimationSettings.Instance.Move;
                        break;
                    default:
                        settings = null;
                        break;
                }

                if (visualRune != null)
                {
                    visualRune.ActivePlayer = Session.Instance.ActivePlayer;
                }
            }
            public Match3.Events.Rune.Type Action
            {
                get
                {
                    return action;
                }
            }

            public override bool IsValid
            {
                get
                {
                    // A Move also needs the second cell and its visual, since both runes animate
                    // toward each other's cell.
                    if (cell == null || visualRune == null || settings == null)
                        return false;

                    switch (action)
                    {
                        case Match3.Events.Rune.Type.Move:
                            return secondCell != null && visualSecondRune != null;
                    }

                    return true;
                }
            }

            public override float Pause
            {
                get
                {
                    return settings != null ? settings.Pause : 0.0f;
                }
            }

            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;

                switch (action)
                {
                    case Match3.Events.Rune.Type.Select:
                        visualRune.PlaySelect();
                        break;
                    case Match3.Events.Rune.Type.UnSelect:
                        visualRune.PlayUnSelect();
                        break;
                    case Match3.Events.Rune.Type.Move:
                        // The two runes swap: each moves to the other's cell position, and the
                        // flag tells which one is the second.
                        visualRune.PlayMove(false, SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(secondCell), visualSecondRune);
                        visualSecondRune.PlayMove(true, SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(cell), visualRune);
                        Sounds.PlaySound("combat_move", 0.0f, 0.35f);
                        break;
                    default:
                        settings = null;
                        break;
                }
            }
        }

        /// <summary>
        /// FIFO of pending animations. Actions_OnRuneAction can replace it with a new instance, so
        /// it is always read through the field.
        /// </summary>
        private Queue<Animation> queue = new Queue<Animation>();

        /// <summary>
        /// True while a Pause coroutine is waiting; LateUpdate drains nothing and AnimationsDone is
        /// false meanwhile.
        /// </summary>
        private bool pause = false;

        // Event fired when animation has been completed
        public event Action OnAnimationsDone;

        /// <summary>
        /// Are all animations done?
        /// </summary>
        public bool AnimationsDone
        {
            get
            {
                // The base condition is an empty queue with no pause running.
                bool queueDone = queue.Count < 1 && !pause;
                if (queueDone && Session.Instance != null)
                {
                    // When either side is at zero health, finishing also waits for a life bar to
                    // reach zero both in logic and visually, and for no ability display on either
                    // squad. Once the timeout drops below 0 it finishes anyway; until then, each
                    // read subtracts the frame time.
                    if (Session.Instance.Player.Health <= 0 || Session.Instance.Enemy.Health <= 0)
                    {
                        queueDone = LifeBar.IsSomeLifeBarLogicLifesAndVisualLifesIsZero;

                        // Если сейчас что-либо отображается на экранах игроков.
                        if (HeroesSquadUI.PlayerSquad.IsSomeAbilitiesShow || HeroesSquadUI.EnemySquad.IsSomeAbilitiesShow)
                        {
                            queueDone = false;
                        }
                        if (lifesZeroVisualTimeout < 0)
                        {
                            queueDone = true;
                        }
                        else
                        {
                            lifesZeroVisualTimeout -= Time.deltaTime;
                        }
                    }
                }
                return queueDone;
            }
        }

        public string AnimationsDoneStatusDebug
        {
            get
            {
                // Diagnostic text of the values AnimationsDone depends on; squad ability flags are
                // added only when a session exists.
                string debugString = string.Format("AnimationsDoneStatusDebug: Queue.count = {0}, pause = {1}, isSomeLifesZero = {2}, Game.Instance = {3}", queue.Count, pause, LifeBar.IsSomeLifeBarLogicLifesAndVisualLifesIsZero, Session.Instance);

                debugString += (Session.Instance != null ? string.Format("playerSquad ability show = {0}, enemySquad ability show = {1}", HeroesSquadUI.PlayerSquad.IsSomeAbilitiesShow, HeroesSquadUI.EnemySquad.IsSomeAbilitiesShow) : string.Empty);
                return debugString;
            }
        }

        /// <summary>
        /// Seconds of AnimationsDone reads, at zero health, before the check finishes regardless of
        /// visuals.
        /// </summary>
        float lifesZeroVisualTimeout = 6;

        protected override void Awake()
        {
            base.Awake();

            // Static action events are subscribed here and removed in OnDestroy; the interface
            // registration is paired the same way.
            Actions.OnActionRune += new Action<Match3.Events.Rune>(Actions_OnRuneAction);
            Actions.OnDamage += new Action<HealthManager.DamageInfo>(Actions_OnDamage);
            Actions.OnEvent += new Action<Match3.Events.Avalanche>(Actions_OnEvent);

            OnActivateInstantAbilityMechanics.OnActivate += Effect_OnActivate;
            AbilityMechanics.OnApplyEffects += AbilityMechanics_OnApplyEffects;

            Match3.Game.Interface.Register<Match3.Game.Interfaces.IAnimationsQueue>(this);
		}

		/// <summary>
		/// Removal with new delegate instances works because delegates compare equal by target and
		/// method.
		/// </summary>
		protected override void OnDestroy()
		{
            base.OnDestroy();

			if (Session.Instance != null)
			{
				if (Session.Instance.Player != null)
				{
					Session.Instance.Player.OnCombinationRunes -= new Player.OnCombinationRunesDelegate(Player_OnCombinationRunes);
					Session.Instance.Player.OnDestroyRunes -= new Player.OnDestroyRunesDelegate(Player_OnDestroyRunes);
					Session.Instance.Player.OnConversionRunes -= new Player.OnConversionDelegate(Player_OnConversionRunes);
                    Session.Instance.Player.OnHeroSelect -= new Action<Hero>(Player_OnHeroSelect);
				}

				if (Session.Instance.Enemy != null)
				{
					Session.Instance.Enemy.OnCombinationRunes -= new Player.OnCombinationRunesDelegate(Player_OnCombinationRunes);
					Session.Instance.Enemy.OnDestroyRunes -= new Player.OnDestroyRunesDelegate(Player_OnDestroyRunes);
					Session.Instance.Enemy.OnConversionRunes -= new Player.OnConversionDelegate(Player_OnConversionRunes);
                    Session.Instance.Enemy.OnHeroSelect -= new Action<Hero>(Player_OnHeroSelect);
				}

                Session.Instance.OnTurnStart -= new Action<Session.PlayerType>(Game_OnTurnStart);
			}

            OnActivateInstantAbilityMechanics.OnActivate -= Effect_OnActivate;
            AbilityMechanics.OnApplyEffects -= AbilityMechanics_OnApplyEffects;
            Actions.OnEvent -= new Action<Match3.Events.Avalanche>(Actions_OnEvent);
            Actions.OnDamage -= new Action<HealthManager.DamageInfo>(Actions_OnDamage);
            Actions.OnActionRune -= new Action<Match3.Events.Rune>(Actions_OnRuneAction);

            Match3.Game.Interface.Unregister<Match3.Game.Interfaces.IAnimationsQueue>(this);
		}

		/// <summary>
		/// Both players feed the same handlers, so their events share one queue. Without a session
		/// at Start, no player events are subscribed.
		/// </summary>
		private void Start() {
			if (Session.Instance != null)
			{
				if (Session.Instance.Player != null)
				{
					Session.Instance.Player.OnHeroSelect += Player_OnHeroSelect;
					Session.Instance.Player.OnCombinationRunes += new Player.OnCombinationRunesDelegate(Player_OnCombinationRunes);
					Session.Instance.Player.OnDestroyRunes += new Player.OnDestroyRunesDelegate(Player_OnDestroyRunes);
					Session.Instance.Player.OnConversionRunes += new Player.OnConversionDelegate(Player_OnConversionRunes);
				}

				if (Session.Instance.Enemy != null)
				{
					Session.Instance.Enemy.OnHeroSelect += Player_OnHeroSelect;
					Session.Instance.Enemy.OnCombinationRunes += new Player.OnCombinationRunesDelegate(Player_OnCombinationRunes);
					Session.Instance.Enemy.OnDestroyRunes += new Player.OnDestroyRunesDelegate(Player_OnDestroyRunes);
					Session.Instance.Enemy.OnConversionRunes += new Player.OnConversionDelegate(Player_OnConversionRunes);
				}

				Session.Instance.OnTurnStart += new Action<Session.PlayerType>(Game_OnTurnStart);
			}
		}

        private void Game_OnTurnStart(Session.PlayerType obj)
        {
            // Mana and life bars are synced at turn start only when no rune is flying and the
            // queue is empty, so running animations are not overwritten.
            if (RuneVisual.RunesFly < 1 && queue != null && queue.Count < 1)
            {
                SyncVisual();
            }
        }

		#region Actions

		/// <summary>
		/// Select, UnSelect or Move
		/// </summary>
		/// <param name="action"></param>
		private void Actions_OnRuneAction(Match3.Events.Rune action)
		{
			if (action == null)
				return;
			
			switch (action.ActionType)
			{
				// Select and Move enqueue directly; UnSelect also arrives here through the goto,
				// keeping its own action type.
				case Match3.Events.Rune.Type.Select:
				case Match3.Events.Rune.Type.Move:
					{
                        queue.Enqueue(new AnimationRune(action.ActionType, action.Cell, action.SecondCell));
					}
					break;
				case Match3.Events.Rune.Type.UnSelect:
					{
                        // An UnSelect that directly follows a queued Select cancels it by
                        // rebuilding the queue without its last item, and nothing is enqueued. For
                        // example, [Move, Select] becomes [Move].
                        if (queue.Count > 0)
						{
							Animation[] items = queue.ToArray();
							AnimationRune animation = items[items.Length - 1] as AnimationRune;
							if (animation != null && animation.Action == Match3.Events.Rune.Type.Select)
							{
								queue = new Queue<Animation>(items.Take(items.Length - 1));
								break;
							}
						}
						goto case Match3.Events.Rune.Type.Select;
					}
				// Fall and any other types are not queued here; falls are collected by the running
				// avalanche animation.
				case Match3.Events.Rune.Type.Emergence:
					{
						queue.Enqueue(new AnimationEmergence(action.Cell));
					}
					break;
			}
		}

		private void Player_OnConversionRunes(Match3.Events.Conversion action, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers)
		{
			if (action != null)
			{
				// The runes are copied to a new list at event time, so later changes to the
				// event's collection don't affect the animation.
				queue.Enqueue(new AnimationConversion(action.Center, action.Runes.ToList(), manaReceivers, action.DestroyAfterConvertion));
			}
		}

		/// <summary>
		/// Avalanche
		/// </summary>
		/// <param name="event"></param>
		void Actions_OnEvent(Match3.Events.Avalanche @event)
		{
			switch (@event)
			{
				// Only the start creates an animation; the end is consumed by the avalanche
				// animation's own handler.
				case Match3.Events.Avalanche.AvalancheStart:
					{
						queue.Enqueue(new AnimationAvalanche());
					}
					break;
			}
		}

		void Actions_OnDamage(HealthManager.DamageInfo info)
		{
            // Ability damage skips the queue and waits to be paired with its ability; other damage
            // is queued.
            if (info.Action == HealthManager.DamageType.AbilityDamage)
            {
                ConformActiveDamageAbilityWithDamageAndApply(info, null);
            }
            else
            {
                queue.Enqueue(new AnimationDamage(info));
            }
		}

        private void AbilityMechanics_OnApplyEffects(AbilityMechanics ability, bool isApply)
        {
            // Passive abilities play when their effects are applied, while active ones play
            // through Effect_OnActivate.
            if (isApply && !ability.Ability.IsActiveAbility)
            {
                ApplyAbility(ability);
            }
        }

        private void Effect_OnActivate(AbilityMechanics ability)
        {
            if (ability.Ability.IsActiveAbility)
            {
                ApplyAbility(ability);
            }
        }

        private void ApplyAbility(AbilityMechanics ability)
        {
            // Damage abilities go through pairing with their damage event; the others play on the
            // squad UI at once.
            if (ability.Ability.IsDamage)
            {
                // ConformActiveDamageAbilityWithDamage - активная способность героя с уроном. Ждет второй ивент: способность или damage.
                ConformActiveDamageAbilityWithDamageAndApply(null, ability);
            }
            else
            {
                HeroesSquadUI.PlayAttackAndDamage(null, ability);
            }
        }

        private void ConformActiveDamageAbilityWithDamageAndApply(HealthManager.DamageInfo damage, AbilityMechanics ability)
        {
            if (damage == null && ability == null)
                return;
                
            // The pairing coroutine runs on the current battle state; outside a battle state
            // nothing plays.
            StateBattle battleState = StateManager.Current as StateBattle;
            if (battleState != null)
            {
                battleState.StartCoroutine(WaitAbilityObjectPair(damage, ability));
            }
        }

        private IEnumerator WaitAbilityObjectPair(HealthManager.DamageInfo damage, AbilityMechanics ability)
        {
            // Пара damage - ability ждет второй ивент в течение 2-х кадров.
            if (ability == null || damage == null)
            {
                // An unpaired event is put in the shared pending list, so the coroutine of its
                // partner can find it.
                if (ability != null)
                {
                    receivedActiveAbilities.AddLast(ability);
                }
                if (damage != null)
                {
                    receivedActiveAbilitiesDamage.AddLast(damage);
                }

                // Waits one frame, then searches on at most two further frames, matching an
                // ability's owner against the heroes of a damage event.
                yield return null;
                bool affected = false;
                const int framesToWaitPair = 2;
                for (int i = 0; i < framesToWaitPair; i++)
                {
                    if (ability == null)
                    {
                        affected = false;
                        foreach (AbilityMechanics activeAbility in receivedActiveAbilities)
                        {
                            foreach (Hero hero in damage.Heroes)
                            {
                                if (activeAbility.Ability.HeroOwner == hero)
                                {
                                    affected = true;
                                    ability = activeAbility;
                                    break;
                                }
                            }
                            if (affected)
                            {
                                break;
                            }
                        }
                    }
                    else if (damage == null)
                    {
                        affected = false;
                        foreach (HealthManager.DamageInfo activeDamage in receivedActiveAbilitiesDamage)
                        {
                            foreach (Hero hero in activeDamage.Heroes)
                            {
                                if (ability.Ability.HeroOwner == hero)
                                {
                                    affected = true;
                                    damage = activeDamage;
                                    break;
                                }
                            }
                            if (affected)
                            {
                                break;
                            }
                        }                        
                    }
                    if (affected)
                    {
                        break;
                    }
                    yield return null;
                }
                // Each side removes its own item and the partner it found. A failed removal means
                // another coroutine already took that item, and the side is cleared. When both
                // coroutines find each other, the one that runs first plays the pair and the other
                // plays nothing.
                if (ability != null && !receivedActiveAbilities.Remove(ability))
                {
                    ability = null;
                }
                if (damage != null && !receivedActiveAbilitiesDamage.Remove(damage))
                {
                    damage = null;
                }
            }
            if (ability != null || damage != null)
            {
                // Active abilities play together with their damage; otherwise only the damage
                // plays, or nothing when both sides were cleared.
                if (ability != null && ability.Ability != null && ability.Ability.IsActiveAbility)
                {
                    HeroesSquadUI.PlayAttackAndDamage(damage, ability);
                }
                else
                {
                    HeroesSquadUI.PlayAttackAndDamage(damage);
                }
            }
            yield break;
        }

        /// <summary>
        /// Pending pairing items shared by all running pairing coroutines.
        /// </summary>
        LinkedList<HealthManager.DamageInfo> receivedActiveAbilitiesDamage = new LinkedList<HealthManager.DamageInfo>();
        LinkedList<AbilityMechanics> receivedActiveAbilities = new LinkedList<AbilityMechanics>();
        #endregion

        #region Actions params

        void Player_OnDestroyRunes(Match3.Events.Destroy action, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers)
		{
			if (action != null)
			{
				queue.Enqueue(new AnimationDestroy(action.Center, action.Runes.ToList(), manaReceivers));
			}
		}

        void Player_OnCombinationRunes(Match3.Mechanics.Combination action, List<Hero> manaReceiver, List<int> mana)
		{
			if (action != null)
			{
				// The combination centers and the runes in its cells are copied at event time for
				// the multi-center constructor.
				List<Match3.Field.Cell> bonusCells = new List<Match3.Field.Cell>(action.Centers);
				List<Match3.Runes.Rune> runes = action.Cells.Select(cell => cell.Rune).ToList();
                queue.Enqueue(new AnimationCombination(bonusCells, runes, action, manaReceiver, mana));
			}
		}

        void Player_OnHeroSelect(Hero hero)
        {
            // Hero selection plays its effect right away, outside the queue.
            HeroesSquadUI.EffectSelect(hero.AbilityActive.Mechanics);
        }

        #endregion
        #region FrameworkUpdate logic

        /// <summary>
        /// Drains the queue within one frame until an animation reports a positive Pause. previous
        /// is local to this call, so the first animation after a pause sees null as its previous.
        /// </summary>
        void LateUpdate()
		{
			if (pause)
				return;

			if (queue == null)
			{
				// A null queue switches the component off, so LateUpdate stops being called.
				enabled = false;
				return;
			}

			// Records whether anything was waiting, so OnAnimationsDone fires only for frames that
			// actually processed the queue.
			bool executed = queue.Count > 0;
			Animation previous = null;
			while (queue.Count > 0)
			{
				// Damage entries at the head run first. The second call, after the dequeue, keeps
				// damage out of the next slot that Peek reports to Execute.
				ExecuteForNeedSkippedAnimations();
				if (queue.Count == 0)
				{
					break;
				}
				Animation animation = queue.Dequeue();
				ExecuteForNeedSkippedAnimations();

				// Invalid animations are dropped without executing or pausing.
				if (animation.IsValid)
				{
					Animation next = queue.Count > 0 ? queue.Peek() : null;
					animation.Execute(next, previous);
					previous = animation;

					// Pause is read after Execute, so merging or zeroing done in Execute counts. A
					// positive value stops draining, and the Pause coroutine then reports
					// completion.
					if (animation.Pause > 0.0f)
					{
						StartCoroutine(Pause(animation.Pause));
						return;
					}
				}
			}

			if (executed && !pause && queue.Count < 1)
			{
				if (OnAnimationsDone != null)
				{
					OnAnimationsDone();
				}
			}
		}

		void ExecuteForNeedSkippedAnimations()
		{
			while (queue.Count > 0)
			{
				Animation animationSkipped = queue.Peek();
				if (!(animationSkipped is AnimationDamage))
					break;
				Animation animation = queue.Dequeue();
				animation.Execute(null, null);
			}
		}

        /// <summary>
        /// The wait uses scaled time. After it, an empty queue fires OnAnimationsDone; otherwise
        /// the next LateUpdate resumes draining.
        /// </summary>
        private IEnumerator Pause(float pause)
		{
			this.pause = true;
			yield return new WaitForSeconds(pause);
			this.pause = false;

			if (this.queue.Count < 1 && OnAnimationsDone != null)
			{
				OnAnimationsDone();
			}
		}

        private IEnumerator ForceSynchronize()
        {
			// While animations remain, game time runs five times faster, so a 1 s pause takes
			// about 0.2 s; normal speed and a full UI sync follow once the queue empties.
			float fastSpeed = 5f;
			while (queue.Count > 0)
			{
				Time.timeScale = fastSpeed;
				yield return null;
			}
			Time.timeScale = 1f;
			SyncVisual();
        }

		private void SyncVisual()
		{
			// Sets squad mana and both life bars to their current values directly, without the
			// queued animations.
			HeroesSquadUI.SyncMana();
			LifeBar.PlayerBar.Synchronize();
			LifeBar.EnemyBar.Synchronize();
		}
		#endregion

		/// <summary>
		/// Interface entry point; the speed-up runs as a coroutine on this component.
		/// </summary>
		void Match3.Game.Interfaces.IAnimationsQueue.ForceSynchronizeVisual()
		{
			StartCoroutine(ForceSynchronize());
		}

        void Match3.Game.Interfaces.IAnimationsQueue.Clear()
        {
            // Drops pending animations only; a running pause or mana coroutine continues.
            queue.Clear();
        }
    }
}
