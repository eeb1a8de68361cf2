#define SIMULTANIOUS_EXECUTION_OF_RUNE_VISUAL_ANIMATIONS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Match3.Mechanics.Common;
using Match3.Mechanics.Events;
using Match3.Mechanics.Field;
using Match3.Mechanics.Mechanics;
using Match3.Mechanics.Runes;
using UnityEngine;
using Match3.Game.Interfaces;
using Rune = Match3.Mechanics.Events.Rune;

namespace Battle.Visual
{
    /// <summary>
    /// Очереди анимаций.
    /// </summary>
    public sealed class AnimationsQueue : SingletonMonoBehaviour<AnimationsQueue>, IAnimationsQueue
    {
        #region Данные

        #region Очередь анимаций

        /// <summary>
        /// Очередь анимаций.
        /// </summary>
        private Queue<Animation> queue = new Queue<Animation>();

        /// <summary>
        /// Событие завершения очереди анимаций.
        /// </summary>
        public event Action OnAnimationsDone
        {
            add { onAnimationsDone += value; }
            remove { onAnimationsDone -= value; }
        }

        #endregion

        /// <summary>
        /// Если прошло TimeOut времени с момента появления надписи 0 у жизней, показываем 0.
        /// </summary>
        float lifesZeroVisualTimeout = 2f;

        /// <summary>
        /// Очередь накопленных урон от абилок.
        /// </summary>
        LinkedList<HealthManager.DamageInfo> receivedActiveAbilitiesDamage = new LinkedList<HealthManager.DamageInfo>();

        /// <summary>
        /// Очередь накопленных абилок.
        /// </summary>
        LinkedList<AbilityMechanics> receivedActiveAbilities = new LinkedList<AbilityMechanics>();


        /// <summary>
        /// Синхронизация очереди с визуальной частью.
        /// </summary>
        void IAnimationsQueue.ForceSynchronizeVisual()
        {
            StartCoroutine(ForceSynchronize());
        }

        /// <summary>
        /// Действие завершения очереди анимаций.
        /// </summary>
        Action onAnimationsDone;

        /// <summary>
        /// На паузе ли очередь.
        /// </summary>
        bool pause = false;

        #endregion

        #region Свойства

        /// <summary>
        /// Завершились ли анимации.
        /// </summary>
        public bool AnimationsDone
        {
            get
            {
                bool result = queue.Count < 1 && !pause;
                if (result && Game.Instance != null)
                {
                    if (Game.Instance.Player.Health <= 0 || Game.Instance.Enemy.Health <= 0)
                    {
                        result = LifeBar.IsSomeLifeBarLogicLifesAndVisualLifesIsZero;
                        if (HeroesSquadUI.PlayerSquad.IsSomeAbilitiesShow || HeroesSquadUI.EnemySquad.IsSomeAbilitiesShow)
                            result = false;
                        if (lifesZeroVisualTimeout < 0f)
                            return true;
                        else lifesZeroVisualTimeout -= Time.deltaTime;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Обнаружение зависания анимаций.
        /// </summary>
        /// <value>Строка со сложной информации почему анимации армии не заканчиваются.</value>
        public string AnimationsDoneStatusDebug
        {
            get
            {
                string res = String.Format("AnimationsDoneStatusDebug: Queue.count = {0}, pause = {1}, isSomeLifesZero = {2}, Game.Instance = {3}",
                    queue.Count, pause, LifeBar.IsSomeLifeBarLogicLifesAndVisualLifesIsZero, Game.Instance);
                res += Game.Instance == null ? string.Empty : String.Format("playerSquad ability show = {0}, enemySquad ability show = {1}",
                    HeroesSquadUI.PlayerSquad.IsSomeAbilitiesShow, HeroesSquadUI.EnemySquad.IsSomeAbilitiesShow);
                return res;
            }
        }

        #endregion

        #region Методы

        #region MonoBehaviour

        /// <summary>
        /// Awake это событие вызывается при создание объекта
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Actions.OnActionRune += Actions_OnRuneAction;
            Actions.OnDamage += Actions_OnDamage;
            Actions.OnEvent += Actions_OnEvent;
            OnActivateInstantAbilityMechanics.OnActivate += Effect_OnActivate;
            AbilityMechanics.OnApplyEffects += AbilityMechanics_OnApplyEffects;

            Match3.Game.Interface.Register<IAnimationsQueue>(this);
        }

        /// <summary>
        /// OnDestroy это событие вызывается при уничтожение объекта
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Game.Instance != null)
            {
                if (Game.Instance.Player != null)
                {
                    Game.Instance.Player.OnCombinationRunes -= Player_OnCombinationRunes;
                    Game.Instance.Player.OnDestroyRunes -= Player_OnDestroyRunes;
                    Game.Instance.Player.OnConversionRunes -= Player_OnConversionRunes;
                    Game.Instance.Player.OnHeroSelect -= Player_OnHeroSelect;
                }
                if (Game.Instance.Enemy != null)
                {
                    Game.Instance.Enemy.OnCombinationRunes -= Player_OnCombinationRunes;
                    Game.Instance.Enemy.OnDestroyRunes -= Player_OnDestroyRunes;
                    Game.Instance.Enemy.OnConversionRunes -= Player_OnConversionRunes;
                    Game.Instance.Enemy.OnHeroSelect -= Player_OnHeroSelect;
                }
                Game.Instance.OnTurnStart -= Game_OnTurnStart;
            }
            OnActivateInstantAbilityMechanics.OnActivate -= Effect_OnActivate;
            AbilityMechanics.OnApplyEffects -= AbilityMechanics_OnApplyEffects;
            Actions.OnEvent -= Actions_OnEvent;
            Actions.OnDamage -= Actions_OnDamage;
            Actions.OnActionRune -= Actions_OnRuneAction;
            Match3.Game.Interface.Unregister<IAnimationsQueue>(this);
        }

        /// <summary>
        /// Start вызывыется до первого вызова Update
        /// </summary>
        void Start()
        {
            if (Game.Instance != null)
            {
                if (Game.Instance.Player != null)
                {
                    Game.Instance.Player.OnHeroSelect += Player_OnHeroSelect;
                    Game.Instance.Player.OnCombinationRunes += Player_OnCombinationRunes;
                    Game.Instance.Player.OnDestroyRunes += Player_OnDestroyRunes;
                    Game.Instance.Player.OnConversionRunes += Player_OnConversionRunes;
                }
                if (Game.Instance.Enemy != null)
                {
                    Game.Instance.Enemy.OnHeroSelect += Player_OnHeroSelect;
                    Game.Instance.Enemy.OnCombinationRunes += Player_OnCombinationRunes;
                    Game.Instance.Enemy.OnDestroyRunes += Player_OnDestroyRunes;
                    Game.Instance.Enemy.OnConversionRunes += Player_OnConversionRunes;
                }
                Game.Instance.OnTurnStart += Game_OnTurnStart;
            }
        }

        #endregion

        /// <summary>
        /// Когда начался ход.
        /// </summary>
        /// <param name="obj">Какой игрок (вы или противник).</param>
        void Game_OnTurnStart(Game.PlayerType obj)
        {
            SyncVisual();
        }

        #region События добавления данных в очередь анимаций

        /// <summary>
        /// Когда произошло событие срабатывание руны.
        /// </summary>
        /// <param name="action">Данные срабатывания руны.</param>
        void Actions_OnRuneAction(Match3.Mechanics.Events.Rune action)
        {
            if (action == null)
                return;
            switch (action.ActionType)
            {
                case Rune.Type.Select:
                case Rune.Type.Move:
                    queue.Enqueue(new AnimationRune(action.ActionType, action.Cell, action.SecondCell));
                    break;
                case Rune.Type.UnSelect:
                    if (queue.Count > 0)
                    {
                        Animation[] anims = queue.ToArray();
                        AnimationRune rune = anims[anims.Length - 1] as AnimationRune;
                        if (rune != null && rune.Action == Rune.Type.Select)
                        {
                            queue = new Queue<Animation>(anims.Take(anims.Length - 1));
                            break;
                        }
                    }
                    goto case Rune.Type.Select;
                case Rune.Type.Emergence:
                    queue.Enqueue(new AnimationEmergence(action.Cell));
                    break;
            }
        }

        /// <summary>
        /// Когда произошло событие конвертации рун.
        /// </summary>
        /// <param name="action">Данные конвертации рун.</param>
        /// <param name="manaReceivers">Кто получит ману.</param>
        void Player_OnConversionRunes(Conversion action, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers)
        {
            if (action != null)
                queue.Enqueue(new AnimationConversion(action.Center, action.Runes.ToList(), manaReceivers, action.DestroyAfterConvertion));
        }

        /// <summary>
        /// Когда произошло событие актионного срабатывания оснвоных действий.
        /// </summary>
        /// <param name="event">Что случилось.</param>
        void Actions_OnEvent(Match3.Mechanics.Events.Avalanche @event)
        {
            switch (@event)
            {
                case Match3.Mechanics.Events.Avalanche.AvalancheEnd:
                    queue.Enqueue(new AnimationAvalanche());
                    break;
            }
        }

        /// <summary>
        /// Когда произошло событие нанесения урона.
        /// </summary>
        /// <param name="info">Информация о нанеснии урона.</param>
        void Actions_OnDamage(HealthManager.DamageInfo info)
        {
            if (info.Action == HealthManager.DamageType.AbilityDamage)
            {
                ConformActiveDamageAbilityWithDamageAndApply(info, null);
            }
            else
            {
                queue.Enqueue(new AnimationDamage(info));
            }
        }

        /// <summary>
        /// Когда произошло событие применения (истечения) эффекта абилки.
        /// </summary>
        /// <param name="ability">Абилка.</param>
        /// <param name="isApply">Применяется или истекает абилка.</param>
        void AbilityMechanics_OnApplyEffects(AbilityMechanics ability, bool isApply)
        {
            if (isApply && !ability.Ability.IsActiveAbility)
            {
                ApplyAbility(ability);
            }
        }

        /// <summary>
        /// Когда произошло событие активации активной абилки.
        /// </summary>
        /// <param name="ability">Активированная абилка.</param>
        void Effect_OnActivate(AbilityMechanics ability)
        {
            if (ability.Ability.IsActiveAbility)
            {
                ApplyAbility(ability);
            }
        }

        /// <summary>
        /// Применить абилку визуально.
        /// </summary>
        /// <param name="ability">Применяемая абилка.</param>
        void ApplyAbility(AbilityMechanics ability)
        {
            if (ability.Ability.IsDamage)
                ConformActiveDamageAbilityWithDamageAndApply(null, ability);
            else
                HeroesSquadUI.PlayAttackAndDamage(null, ability);
        }

        #endregion

        /// <summary>
        /// Подогнать применение абилки по времени под нанесение урона.
        /// </summary>
        /// <param name="damage">Информация о нанесении урона.</param>
        /// <param name="ability">Применяемая абилка.</param>
        void ConformActiveDamageAbilityWithDamageAndApply(HealthManager.DamageInfo damage, AbilityMechanics ability)
        {
            if (damage != null || ability != null)
            {
                StateBattle battle = StateManager.Current as StateBattle;
                if (battle != null)
                {
                    battle.StartCoroutine(WaitAbilityObjectPair(damage, ability));
                }
            }
        }

        /// <summary>
        /// Ожидание 2 кадра, чтобы синховнизировать применения абилки и нанесения урона.
        /// </summary>
        /// <param name="damage">Информация о нанесении урона абилкой.</param>
        /// <param name="ability">Применяемая абилка.</param>
        IEnumerator WaitAbilityObjectPair(HealthManager.DamageInfo damage, AbilityMechanics ability)
        {
            if (ability == null || damage == null)
            {
                if (ability != null)
                    receivedActiveAbilities.AddLast(ability);
                if (damage != null)
                    receivedActiveAbilitiesDamage.AddLast(damage);
                yield return null;
                bool affected = false;
                for (int frame = 0; frame < 2; frame++)
                {
                    if (ability == null)
                    {
                        affected = false;
                        foreach (AbilityMechanics i in receivedActiveAbilities)
                        {
                            foreach (Hero h in damage.Heroes)
                                if (i.Ability.HeroOwner == h)
                                {
                                    affected = true;
                                    ability = i;
                                    break;
                                }
                            if (affected)
                                break;
                        }
                    }
                    else if (damage == null)
                    {
                        affected = false;
                        foreach (HealthManager.DamageInfo i in receivedActiveAbilitiesDamage)
                        {
                            foreach (Hero h in i.Heroes)
                                if (ability.Ability.HeroOwner == h)
                                {
                                    affected = true;
                                    damage = i;
                                    break;
                                }
                            if (affected)
                                break;
                        }
                    }
                    if (affected)
                        break;
                    yield return null;
                }
                if (ability != null && !receivedActiveAbilities.Remove(ability))
                    ability = null;
                if (damage != null && !receivedActiveAbilitiesDamage.Remove(damage))
                    damage = null;
            }
            if (ability != null || damage != null)
            {
                if (ability != null && ability.Ability != null && ability.Ability.IsActiveAbility)
                    HeroesSquadUI.PlayAttackAndDamage(damage, ability);
                else
                    HeroesSquadUI.PlayAttackAndDamage(damage, null);
            }
        }

        /// <summary>
        /// Когда произошло событие разрушение рун.
        /// </summary>
        /// <param name="action">Данные разрушения рун.</param>
        void Player_OnDestroyRunes(Destroy action, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers)
        {
            if (action != null)
                queue.Enqueue(new AnimationDestroy(action.Center, action.Runes.ToList(), manaReceivers));
        }

        /// <summary>
        /// Когда произошло событие комбинации рун.
        /// </summary>
        /// <param name="action">Комбинация рун.</param>
        /// <param name="manaReceiver">Получатели маны.</param>
        /// <param name="mana">Получаемая мана.</param>
        void Player_OnCombinationRunes(Combination action, List<Hero> manaReceiver, List<int> mana)
        {
            if (action != null)
            {
                List<Cell> bonuses = new List<Cell>(action.Centers);
                List<Match3.Mechanics.Runes.Rune> runes = action.Cells.Select(cell => cell.Rune).ToList();
                queue.Enqueue(new AnimationCombination(bonuses, runes, action, manaReceiver, mana));
            }
        }

        /// <summary>
        /// Когда произошло событие выбора героя.
        /// </summary>
        /// <param name="hero">Выбранный герой.</param>
        void Player_OnHeroSelect(Hero hero)
        {
            HeroesSquadUI.EffectSelect(hero.AbilityActive.Mechanics);
        }

        /// <summary>
        /// Обрабатывает очередь.
        /// </summary>
        void LateUpdate()
        {
            if (pause)
                return;
            if (queue == null)
            {
                enabled = false;
                return;
            }
            bool anim = queue.Count > 0;
            Animation lastAnimation = null;
            while (queue.Count > 0)
            {
                ExecuteForNeedSkippedAnimations();
                if (queue.Count == 0)
                    continue;
                Animation animation = queue.Dequeue();
                ExecuteForNeedSkippedAnimations();
                if (animation.IsValid)
                {
                    animation.Execute(queue.Count <= 0 ? null : queue.Peek(), lastAnimation);
                    lastAnimation = animation;
                    if (animation.Pause > 0f)
                    {
                        StartCoroutine(Pause(animation.Pause));
                        return;
                    }
                }
            }
            if (anim && !pause && queue.Count < 1 && onAnimationsDone != null)
                onAnimationsDone();
        }

        /// <summary>
        /// Выполняем скип анимации очереди, если есть в голове очереди нагрузка для скипа.
        /// Нагрузка для скипа состоит в том, что они сливаются со следующей по счету идентичной анимацией,
        /// то есть в виде эффекта или нет - выглядит одинаково.
        /// </summary>
        void ExecuteForNeedSkippedAnimations()
        {
            while (queue.Count > 0)
            {
                var animationProbe = queue.Peek();
                if (animationProbe is AnimationDamage)
                {
                    var animationSkipped = queue.Dequeue();
                    animationSkipped.Execute(null, null);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Пауза.
        /// </summary>
        /// <param name="pause">Пауза.</param>
        IEnumerator Pause(float pause)
        {
            this.pause = true;
            yield return new WaitForSeconds(pause);
            this.pause = false;
            if (queue.Count < 1 && onAnimationsDone != null)
                onAnimationsDone();
        }

        /// <summary>
        /// Синхронизация очереди (убирает задержки анимаций очереди).
        /// </summary>
        IEnumerator ForceSynchronize()
        {
            while (queue.Count > 0)
            {
                Time.timeScale = 5f;
                yield return null;
            }
            Time.timeScale = 1f;
            SyncVisual();
        }

        /// <summary>
        /// Синхронизация визуальной части с актуальными данными.
        /// </summary>
        void SyncVisual()
        {
            HeroesSquadUI.SyncMana();
            LifeBar.PlayerBar.Synchronize();
            LifeBar.EnemyBar.Synchronize();
        }

        #endregion

        #region Вложенные классы

        /// <summary>
        /// Анимация укладывания рун на свои места.
        /// </summary>
        sealed class AnimationAvalanche : Animation
        {
            #region Данные

            /// <summary>
            /// Слушает ли анимация событие возможного заверешения своего действия.
            /// </summary>
            bool listenEvents = true;

            /// <summary>
            /// Список падаемых рун.
            /// </summary>
            List<FallingRune> visuals = new List<FallingRune>();

            /// <summary>
            /// Публичный класс анимации падения рун.
            /// </summary>
            RuneAnimationSettings.SettingsFall settings;

            /// <summary>
            /// Длительность анимации.
            /// </summary>
            float animationLength;

            #endregion

            #region Методы

            /// <summary>
            /// Анимация укладывания рун на свои места.
            /// </summary>
            public AnimationAvalanche()
            {
                AnimationConversion.ResetStateOnAvalanche();
                AnimationDestroy.ResetStateOnAvalanche();
                settings = RuneAnimationSettings.Instance.Fall;
                Actions.OnActionRune += OnActionRune;
                Actions.OnEvent += OnEvent;
            }

            /// <summary>
            /// Когда произошло визуальное событие (анимации догорания).
            /// </summary>
            /// <param name="event">Визуальное событие (анимации догорания).</param>
            void OnEvent(Match3.Mechanics.Events.Avalanche @event)
            {
                Actions.OnEvent -= OnEvent;
                Actions.OnActionRune -= OnActionRune;
                listenEvents = false;
                //Разобьем список в список столбцов с сохраением очередности кадений
                visuals.Sort((FallingRune a, FallingRune b) => a.Cell.X == b.Cell.X ? a.Cell.Y.CompareTo(b.Cell.Y) : a.Cell.X.CompareTo(b.Cell.X));

                animationLength = settings.Time + settings.Delay * visuals.Count;
            }

            /// <summary>
            /// Когда произошло визуальное событие (анимации срабатывания рун).
            /// </summary>
            /// <param name="action">Данные событие (анимации срабатывания рун).</param>
            void OnActionRune(Match3.Mechanics.Events.Rune action)
            {
                if (action == null || action.ActionType != Rune.Type.Fall || action.Cell == null || action.Cell.IsEmpty || action.SecondCell == null)
                    return;
                RuneVisualMultiton multiton = RuneVisualMultiton.GetInstance(action.Cell.Rune);
                if (multiton != null && multiton.Rune != null)
                    visuals.Add(new FallingRune(multiton.Rune, action.SecondCell));
            }

            /// <summary>
            /// Валидность анимации.
            /// </summary>
            public override bool IsValid
            {
                get { return visuals.Count > 0 && settings != null; }
            }

            /// <summary>
            /// Пауза, чтобы анимация отыграла.
            /// </summary>
            public override float Pause
            {
                get { return animationLength; }
            }

            /// <summary>
            /// Выполнить анимацию.
            /// </summary>
            /// <param name="nextAnimation">Следующая анимация.</param>
            /// <param name="previousAnimation">Предыдущая анимация.</param>
            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;
                if (listenEvents)
                    OnEvent(Match3.Mechanics.Events.Avalanche.AvalancheEnd);
                if (visuals.Count < 1)
                    return;

                Sounds.PlaySound("combat_fill", 0f, 0.35f);

                animationLength = 0f;
                int delay = 0;
                int column = visuals[0].Cell.X;
                int columnIndex = 0;

                for (int i = 0, count = visuals.Count; i < count; i++)
                {
                    if (column != visuals[i].Cell.X)
                    {
                        column = visuals[i].Cell.X;
                        delay = 0;
                        columnIndex++;
                    }
                    delay++;
                    RuneAnimation.Position(visuals[i].Rune.selfTransform, FieldVisual.Instance.GetCellPosition(visuals[i].Cell), settings, null, columnIndex * settings.Delay + delay * settings.RuneDelay);
                }
                animationLength += columnIndex * settings.Delay + delay * settings.RuneDelay + settings.Time;
            }

            /// <summary>
            /// Падающая руна.
            /// </summary>
            class FallingRune
            {
                #region Данные

                /// <summary>
                /// Визуальная часть руны.
                /// </summary>
                RuneVisual rune;

                /// <summary>
                /// Ячейка.
                /// </summary>
                Cell cell;

                #endregion

                #region Свойства

                /// <summary>
                /// Визуальная часть руны.
                /// </summary>
                public RuneVisual Rune
                {
                    get { return rune; }
                }

                /// <summary>
                /// Ячейка.
                /// </summary>
                public Cell Cell
                {
                    get { return cell; }
                }

                #endregion

                #region Методы

                /// <summary>
                /// Падающая руна.
                /// </summary>
                /// <param name="rune">Визуальная часть руны.</param>
                /// <param name="cell">Ячейка.</param>
                public FallingRune(RuneVisual rune, Cell cell)
                {
                    this.rune = rune;
                    this.cell = cell;
                }

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Анимация комбинации рун.
        /// </summary>
        sealed class AnimationCombination : AnimationRunesList
        {
            #region Данные

            /// <summary>
            /// Дополнительные бонусы (наверно таких нет) в комбинации рун (которые не сработали).
            /// </summary>
            List<RuneVisual> additionalBonuses = new List<RuneVisual>();

            /// <summary>
            /// Длительность анимации.
            /// </summary>
            float animationLength;

            /// <summary>
            /// Комбинация рун.
            /// </summary>
            Combination action;

            /// <summary>
            /// Получатель маны.
            /// </summary>
            class ManaReceiverInfo
            {
                /// <summary>
                /// Герой.
                /// </summary>
                public Hero hero;

                /// <summary>
                /// Мана для героя.
                /// </summary>
                public int mana;

                /// <summary>
                /// Совпадает ли класс героя с классом комбинации.
                /// </summary>
                public bool suitable;

                /// <summary>
                /// Была ли отправлена информация о получении маны.
                /// </summary>
                public bool sended;
            }

            /// <summary>
            /// Получатели маны.
            /// </summary>
            List<ManaReceiverInfo> manaReceivers = new List<ManaReceiverInfo>();

            /// <summary>
            /// Кто текущий активный игрок.
            /// </summary>
            Player activePlayer;

            #endregion

            #region Методы

            /// <summary>
            /// Анимация комбинации рун.
            /// </summary>
            /// <param name="center">Ячейка из которой собирается комбинация.</param>
            /// <param name="runes">Комбинация рун.</param>
            /// <param name="action">Комбинация рун.</param>
            /// <param name="manaReceiver">Получатели маны.</param>
            /// <param name="mana">Мана для получателей.</param>
            public AnimationCombination(Cell center, List<Match3.Mechanics.Runes.Rune> runes, Combination action, List<Hero> manaReceiver, List<int> mana) : base(center, runes)
            {
                activePlayer = Game.Instance.ActivePlayer;
                this.action = action;
                if (manaReceiver != null)
                    for (int i = 0, count = manaReceiver.Count; i < count; i++)
                        manaReceivers.Add(new ManaReceiverInfo() { hero = manaReceiver[i], mana = mana[i], suitable = (manaReceiver[i].Class == action.Class) });
                manaReceivers = manaReceivers.OrderByDescending(r => r.suitable).ThenBy(r => UnityEngine.Random.value).ToList();

                if (Runes == null || Runes.Count < 1 || Center == null)
                    return;
            }

            /// <summary>
            /// Анимация комбинации рун.
            /// </summary>
            /// <param name="bonuses">Ячейки из которой собирается комбинация.</param>
            /// <param name="runes">Комбинация рун.</param>
            /// <param name="action">Комбинация рун.</param>
            /// <param name="manaReceiver">Получатели маны.</param>
            /// <param name="mana">Мана для получателей.</param>
            public AnimationCombination(List<Cell> bonuses, List<Match3.Mechanics.Runes.Rune> runes, Combination action, List<Hero> manaReceiver, List<int> mana) : this(GetFirst(bonuses), runes, action, manaReceiver, mana)
            {
                if (bonuses == null || bonuses.Count < 2)
                    return;
                for (int i = 1, count = bonuses.Count; i < count; i++)
                {
                    Cell cell = bonuses[i];
                    if (cell == null || cell.IsEmpty)
                        continue;
                    RuneVisualMultiton multiton = RuneVisualMultiton.GetInstance(cell.Rune);
                    if (multiton != null && multiton.Rune != null)
                        additionalBonuses.Add(multiton.Rune);
                }
            }

            /// <summary>
            /// Валидность анимации.
            /// </summary>
            public override bool IsValid
            {
                get { return base.IsValid; }
            }

            /// <summary>
            /// Получить задержку анимации.
            /// </summary>
            public override float Pause
            {
                get { return animationLength; }
            }

            /// <summary>
            /// Выполнить анимацию.
            /// </summary>
            /// <param name="nextAnimation">Следующая анимация.</param>
            /// <param name="previousAnimation">Предыдущая анимация.</param>
            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                {
                    animationLength = 0f;
                    return;
                }

                // Дублируем получателей если они закончились.
                if (manaReceivers.Count > 0 && manaReceivers.Count < Runes.Count)
                {
                    int countOld = manaReceivers.Count;
                    for (int i = countOld, count = Runes.Count; i < count; i++)
                        manaReceivers.Add(manaReceivers[i % countOld]);
                }

                int suitable = -1;
                for (int i = 0, count = manaReceivers.Count; i < count; i++)
                {
                    if (manaReceivers[i].suitable)
                    {
                        suitable = i;
                        break;
                    }
                }
                if (suitable > -1)
                {
                    for (int i = 0, count = Runes.Count; i < count; i++)
                    {
                        if (Runes[i].SetManaReceiver(manaReceivers[suitable].hero))
                        {
                            if (Runes[i].Mana == null)
                                Runes[i].Mana = new Dictionary<Hero, int>();
                            if (!Runes[i].Mana.ContainsKey(manaReceivers[suitable].hero))
                                Runes[i].Mana.Add(manaReceivers[suitable].hero, manaReceivers[suitable].mana);
                            manaReceivers[suitable].sended = true;
                            for (int j = suitable + 1, countJ = manaReceivers.Count; j < countJ; j++)
                            {
                                if (manaReceivers[j].suitable)
                                {
                                    suitable = j;
                                    break;
                                }
                            }
                            if (manaReceivers[suitable].sended)
                                break;
                        }
                    }
                }
                suitable = -1;
                for (int i = 0, count = manaReceivers.Count; i < count; i++)
                {
                    if (manaReceivers[i].suitable)
                    {
                        suitable = i;
                        break;
                    }
                }
                for (int i = 0, count = Runes.Count; i < count; i++)
                {
                    Runes[i].ActivePlayer = activePlayer;
                    Runes[i].SetManaReceiver(suitable <= -1 ? null : manaReceivers[suitable].hero);
                    if (suitable > -1)
                    {
                        for (int j = 1, countJ = manaReceivers.Count; j <= countJ; j++)
                        {
                            if (manaReceivers[(suitable + j) % countJ].suitable)
                            {
                                suitable = (suitable + j) % countJ;
                                break;
                            }
                        }
                    }
                    if (Runes[i] is RuneBaseVisual && Center != null)
                    {
                        if (action.Type == CombinationType.BonusLine || action.Type == CombinationType.BonusBomb || action.Type == CombinationType.Super)
                        {
                            Sounds.PlaySound("combat_create", 0f, 0.35f);
                            (Runes[i] as RuneBaseVisual).PlayMergeToBonus(Center.Position, Center, action.Type);
                        }
                        else
                        {
                            Sounds.PlaySound("combat_three", 0f, 0.35f);
                            (Runes[i] as RuneBaseVisual).PlayDestroy(Center, FieldVisual.Instance.DistanceBetweenCells(Center.Position, Runes[i].PositionLocal));
                        }
                    }
                }
                if (Runes.Count > 0 && Center != null)
                {
                    RuneVisual rune = Runes[Runes.Count - 1];
                    animationLength = rune.GetTotalDestroyDuration(Center, FieldVisual.Instance.DistanceBetweenCells(Center.Position, rune.PositionLocal));
                }
                if (!(nextAnimation is AnimationAvalanche))
                    animationLength = 0f;
                if (previousAnimation is AnimationEmergence)
                    animationLength = 0f;
                if (Center != null)
                {
                    Center.ActivePlayer = activePlayer;
                    Center.SetManaReceiver(suitable <= -1 ? null : manaReceivers[suitable].hero);
                }
                List<ManaReceiverInfo> allReceivers = manaReceivers.Where(receiver => !receiver.sended).ToList();
                RuneVisual manaKeept = Runes.FirstOrDefault(rune => rune.ManaReceiver != null);
                if (manaKeept != null)
                {
                    if (manaKeept.Mana == null)
                        manaKeept.Mana = new Dictionary<Hero, int>();
                    foreach (ManaReceiverInfo receiver in allReceivers)
                    {
                        manaKeept.SetManaReceiver(receiver.hero);
                        receiver.sended = true;
                        if (!manaKeept.Mana.ContainsKey(receiver.hero))
                            manaKeept.Mana.Add(receiver.hero, receiver.mana);
                    }
                }

                SingletonMonoBehaviour<AnimationsQueue>.Instance.StartCoroutine(ShowMana(action, manaReceivers));
            }

            /// <summary>
            /// Это последний данного класса руны в списке заполнения ауры (отсчет с последнего).
            /// </summary>
            /// <param name="class">Класс руны, проверяемый на последнюю в списке.</param>
            /// <param name="index">Индекс руны.</param>
            bool IsLastOfClass(HeroClass @class, int index)
            {
                for (int i = index + 1, count = Runes.Count; i < count; i++)
                {
                    if (Runes[i] != null && Runes[i].Class == @class)
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Первая ячейка списка.
            /// </summary>
            /// <param name="cells">Ячейки.</param>
            static Cell GetFirst(List<Cell> cells)
            {
                return cells != null && cells.Count >= 1 ? cells[0] : null;
            }

            /// <summary>
            /// Показать ману.
            /// </summary>
            /// <param name="combo">Комбинация.</param>
            /// <param name="manaReceivers">Получатели маны.</param>
            static IEnumerator ShowMana(Combination combo, List<ManaReceiverInfo> manaReceivers)
            {
                RuneAnimationSettings.SettingsBaseRune settings = RuneAnimationSettings.Instance.BaseRuneSettings;
                float delay = -1f;
                switch (combo.Type)
                {
                    case CombinationType.BonusLine:
                        delay = settings.destroyByLineRune.DelayBeforeFlyIcon;
                        break;
                    case CombinationType.BonusBomb:
                        delay = settings.destroyByBombRune.DelayBeforeFlyIcon;
                        break;
                    case CombinationType.Super:
                        delay = settings.destroyBySuperRune.DelayBeforeFlyIcon;
                        break;
                    // основные
                    case CombinationType.Line3:
                    case CombinationType.LineVertical4:
                    case CombinationType.LineHorizontal4:
                    case CombinationType.LineCross5:
                    default:
                        delay = settings.destroyByDefault.DelayBeforeFlyIcon;
                        break;
                }
                yield return new WaitForSeconds(delay);
                foreach (ManaReceiverInfo hero in manaReceivers)
                {
                    if (!hero.sended)
                    {
                        hero.sended = true;
                        HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(hero.hero).ReceiveMana(hero.mana);
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Анимация конвертации рун.
        /// </summary>
        sealed class AnimationConversion : AnimationRunesList
        {
            #region Данные

            /// <summary>
            /// Последняя ячейка, из которой была выполнена конвертация. Если не пуста, то текущая анимация конвертации и есть конвертация с этой ячейки.
            /// </summary>
            static Cell lastConvertedFromMixtureCell;

            /// <summary>
            /// Последняя ячейка, из которой была выполнена конвертация. Если не пуста, то текущая анимация конвертации и есть конвертация с этой ячейки.
            /// </summary>
            static RuneVisual lastConvertedMixture;

            /// <summary>
            /// Выполняется ли первая конвертация.
            /// </summary>
            bool isInitialConvertion;

            /// <summary>
            /// Расстояние до центра последней конвертации.
            /// </summary>
            int distanceToLastConvertedCenter = 0;

            /// <summary>
            /// Длительность анимации.
            /// </summary>
            float animationLength;

            /// <summary>
            /// Получатели маны в виде словаря.
            /// Имеет следующие элемнеты: Герои.
            /// Без ключа могу быть Здания.
            /// Если элемент только один, то либо герои, либо здания.
            /// </summary>
            Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers;

            /// <summary>
            /// Кто текущий активный игрок: вы (local) или противник (remote).
            /// </summary>
            Player activePlayer;

            /// <summary>
            /// Требовать ли уничтожение руны после отработки анимации конвертации.
            /// </summary>
            bool destroyAfterConvertion;

            #endregion

            #region Методы

            static AnimationConversion()
            {
            }

            /// <summary>
            /// Анимация конвертации рун.
            /// </summary>
            /// <param name="center">Ячейка на которую идет конвертация.</param>
            /// <param name="runes">Комбинация рун.</param>
            /// <param name="manaReceivers">Получатели ауры.</param>
            /// <param name="destroyAfterConvertion">Требовать ли уничтожение руны после отработки анимации конвертации.</param>
            public AnimationConversion(Cell center, List<Match3.Mechanics.Runes.Rune> runes, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers, bool destroyAfterConvertion) : base(center, runes)
            {
                isInitialConvertion = lastConvertedFromMixtureCell != null;
                this.manaReceivers = manaReceivers;
                activePlayer = Game.Instance.ActivePlayer;
                this.destroyAfterConvertion = destroyAfterConvertion;
                if (isInitialConvertion)
                {
                    animationLength = 0f;
                    distanceToLastConvertedCenter = FieldVisual.Instance.DistanceBetweenCells(lastConvertedFromMixtureCell, center);
#if SIMULTANIOUS_EXECUTION_OF_RUNE_VISUAL_ANIMATIONS
                    if (Center != null)
                        Center.MarkAsConvertedFromAnotherRune();
#endif
                }
                else
                {
                    switch (RunesAll.Count)
                    {
                        case 0:
                            if (Center != null)
                                animationLength = RuneAnimationSettings.Instance.ConvertationSettings.ShowInDelay + RuneAnimationSettings.Instance.ConvertationSettings.ShowInDuration;
                            break;
                        case 1:
                            animationLength = RuneAnimationSettings.Instance.ConvertationSettings.ShowOutDelay + RuneAnimationSettings.Instance.ConvertationSettings.ShowOutDuration;
                            goto case 0;
                        default:
                            animationLength = RuneAnimationSettings.Instance.Move.Time + RuneAnimationSettings.Instance.Move.Delay;
                            if (RunesAll[0] is RuneBonusVisual && RunesAll[1] is RuneBonusVisual)
                                animationLength += RuneAnimationSettings.Instance.Move.Pause * 0.6f;
                            else
                                animationLength += RuneAnimationSettings.Instance.Move.Pause;
                            RuneMixtureVisual mixtureVisual = Center as RuneMixtureVisual;
                            if (mixtureVisual != null)
                            {
                                bool rune0IsSuper = RunesAll[0] is RuneSuperVisual, rune1IsSuper = RunesAll[1] is RuneSuperVisual;
                                if (rune0IsSuper || rune1IsSuper)
                                    mixtureVisual.MarkAsSuperPurge(rune0IsSuper && rune1IsSuper);
                                if (RunesAll[0] is RuneBonusBombVisual || RunesAll[1] is RuneBonusBombVisual)
                                        mixtureVisual.MarkAsBomb(center.Left == null ? null : center.Left, center.Below == null ? null : center.Below, center.Right == null ? null : center.Right, center.Above == null ? null : center.Above);
                                if (RunesAll[0] is RuneBonusLineVisual || RunesAll[1] is RuneBonusLineVisual)
                                    mixtureVisual.MarkAsLine();
                            }
                            break;
                    }
                }
                if (Center is RuneMixtureVisual)
                {
                    lastConvertedFromMixtureCell = center;
                    lastConvertedMixture = Center;
                }
            }

            /// <summary>
            /// Сбросить состояние при обвале рун.
            /// </summary>
            public static void ResetStateOnAvalanche()
            {
                lastConvertedFromMixtureCell = null;
                lastConvertedMixture = null;
            }

            /// <summary>
            /// Пауза, чтобы анимация отыграла.
            /// </summary>
            public override float Pause
            {
                get { return animationLength; }
            }

            /// <summary>
            /// Выполнить анимацию.
            /// </summary>
            /// <param name="nextAnimation">Следующая анимация.</param>
            /// <param name="previousAnimation">Предыдущая анимация.</param>
            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)

                    return;

                if (nextAnimation is AnimationConversion)
                    animationLength = 0f;

                if (!destroyAfterConvertion)
                {
                    foreach (RuneVisual rune in RunesAll)
                        if (rune != Center)
                            rune.PlayDestroy();
                    if (Center != null)
                        Center.PlayEmergence(FieldVisual.Instance.GetCellPosition(CenterCell), RuneAnimationSettings.Instance.DestroyOfRune.Time);
                    return;
                }

                switch (RunesAll.Count)
                {
                    case 0:
                        if (!isInitialConvertion)
                        {
                            if (Center != null)
                            {
                                Center.PositionLocal = FieldVisual.Instance.GetCellPosition(CenterCell);
                                Center.PlayConvertIn(Center);
                            }
                        }
                        else if (Center != null)
                            Center.PlayConvertIn(lastConvertedMixture, distanceToLastConvertedCenter);
                        break;
                    case 1:
                        if (!isInitialConvertion)
                            RunesAll[0].PlayConvertOut(Center);
                        else
                            RunesAll[0].PlayConvertOut(lastConvertedMixture, distanceToLastConvertedCenter);
                        goto case 0;
                    default:
                        if (Center != null)
                        {
                            Dictionary<Hero, int> withoutDelivers = new Dictionary<Hero, int>();
                            // Указываем кто получатель и кому какую ману прислать:
                            //  если Скупка Героев - получит каждый по ауре совпадающей с его классом (это нужно наверно сделать в Mechanics.
                            //  если сырье или герой - то первому герою по классу.
                            //  если здание или сырье - то первому герою.
                            //  если комбинированный удар - сырью, а ауру героя первому.
                            foreach (var pair in manaReceivers)
                            {
                                if (pair.Key == HeroClass.None || pair.Key == HeroClass.All)
                                    continue;
                                List<RuneVisual> runesClass = RunesAll.Where(rune => rune.Class == pair.Key).ToList();
                                runesClass = runesClass.OrderBy(rune => UnityEngine.Random.value).ToList();
                                List<Hero> receivers = pair.Value.Keys.ToList();
                                List<int> mana = pair.Value.Values.ToList();
                                if (runesClass.Count >= pair.Value.Count)
                                {
                                    for (int i = 0, count = runesClass.Count; i < count; i++)
                                    {
                                        runesClass[i].ActivePlayer = activePlayer;
                                        runesClass[i].SetManaReceiver(receivers[i % receivers.Count]);
                                        if (i < pair.Value.Count)
                                        {
                                            if (runesClass[i].Mana == null)
                                                runesClass[i].Mana = new Dictionary<Hero, int>();
                                            if (!runesClass[i].Mana.ContainsKey(receivers[i]))
                                                runesClass[i].Mana.Add(receivers[i], mana[i]);
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0, count = runesClass.Count; i < count; i++)
                                    {
                                        runesClass[i].ActivePlayer = activePlayer;
                                        runesClass[i].SetManaReceiver(receivers[i]);
                                        if (runesClass[i].Mana == null)
                                            runesClass[i].Mana = new Dictionary<Hero, int>();
                                        if (!runesClass[i].Mana.ContainsKey(receivers[i]))
                                            runesClass[i].Mana.Add(receivers[i], mana[i]);
                                    }
                                    for (int i = runesClass.Count, count = receivers.Count; i < count; i++)
                                        withoutDelivers.Add(receivers[i], mana[i]);
                                }
                            }
                            // Если есть получатели вне зависимости от классов - запишем их.
                            if (manaReceivers.ContainsKey(HeroClass.None))
                            {
                                foreach (var pair in manaReceivers[HeroClass.None])
                                {
                                    if (withoutDelivers.ContainsKey(pair.Key))
                                        withoutDelivers[pair.Key] += pair.Value;
                                    else
                                        withoutDelivers.Add(pair.Key, pair.Value);
                                }
                            }
                            // Перебираем получателей, которым мана ещё не досталась.
                            Dictionary<Hero, int> receivableMana = new Dictionary<Hero, int>();
                            foreach (var receiver in withoutDelivers)
                            {
                                IEnumerable<RuneVisual> runes = RunesAll.Where(candidate => candidate.Class == receiver.Key.Class);
                                RuneVisual rune = runes.FirstOrDefault(rune1 => rune1.ManaReceiver != null);
                                if (rune != null)
                                {
                                    if (rune.Mana == null)
                                        rune.Mana = new Dictionary<Hero, int>();
                                    rune.SetManaReceiver(receiver.Key);
                                    if (!rune.Mana.ContainsKey(receiver.Key))
                                        rune.Mana.Add(receiver.Key, receiver.Value);
                                    else rune.Mana[receiver.Key] += receiver.Value;
                                }
                                else receivableMana.Add(receiver.Key, receiver.Value);
                            }
                            Center.PositionLocal = FieldVisual.Instance.GetCellPosition(CenterCell);
                            Center.ScaleLocal = Vector3.one;
                            RuneVisual rune0IsSuper = null, rune1IsSuper = null;
                            RuneMixtureVisual mixture = Center as RuneMixtureVisual;
                            if (RunesAll[0] is RuneSuperVisual)
                            {
                                rune0IsSuper = RunesAll[0];
                                rune1IsSuper = RunesAll[1];
                            }
                            else if (RunesAll[1] is RuneSuperVisual)
                            {
                                rune0IsSuper = RunesAll[1];
                                rune1IsSuper = RunesAll[0];
                            }
                            RuneSuperVisual rune0IsSuperType = rune0IsSuper as RuneSuperVisual, rune1IsSuperType = rune1IsSuper as RuneSuperVisual;
                            if (rune0IsSuperType != null && rune1IsSuperType != null && rune0IsSuperType == RunesAll[0])
                            {
                                rune0IsSuper = rune1IsSuperType;
                                rune1IsSuper = rune0IsSuperType;
                            }
                            if (rune0IsSuper != null && rune1IsSuper != null)
                            {
                                rune0IsSuper.transform.SetParent(Center.selfTransform, true);
                                rune1IsSuper.transform.SetParent((rune1IsSuper as RuneSuperVisual) == null ? Center.transform : rune0IsSuper.transform, true);
                                if (mixture != null)
                                    mixture.InitializeChildRunes();
                                rune1IsSuper.transform.SetParent(Center.transform, true);
                                RuneSuperVisual rune0IsSuperRune = rune0IsSuper as RuneSuperVisual;
                                if (rune0IsSuper != RunesAll[0])
                                    rune0IsSuperRune.PlayMerge(rune1IsSuper, rune0IsSuper);
                                else
                                    rune0IsSuperRune.PlayMerge(rune1IsSuper, rune1IsSuper);
                            }
                            else
                            {
                                RunesAll.Sort((a, b) => Vector2.Distance(a.PositionLocal, Center.PositionLocal).CompareTo(Vector2.Distance(b.PositionLocal, Center.PositionLocal)));
                                for (int i = 0, count = RunesAll.Count; i < count; i++)
                                    RunesAll[i].Parent = Center.selfTransform;
                                if (mixture != null)
                                    mixture.InitializeChildRunes();
                                RuneAnimation.Position(RunesAll[0].selfTransform, Vector3.zero, RuneAnimationSettings.Instance.Move);
                                for (int i = 1, count = RunesAll.Count; i < count; i++)
                                    RuneAnimation.PositionScale(RunesAll[i].selfTransform, new Vector3(0, 0, (i + 1) * -0.5f), RuneAnimationSettings.Instance.Move, true, null, i * RuneAnimationSettings.Instance.Move.Time * 0.5f);
                            }
                            if (receivableMana.Count > 0)
                                Coroutiner.StartCoroutine(ShowMana(receivableMana));
                        }
                        break;
                }
            }

            /// <summary>
            /// Показать ману.
            /// </summary>
            /// <param name="withoutDelivers">Герои, которым ничего не пришло.</param>
            static IEnumerator ShowMana(Dictionary<Hero, int> withoutDelivers)
            {
                yield return new WaitForSeconds(RuneAnimationSettings.Instance.BaseRuneSettings.destroyByDefault.DelayBeforeFlyIcon);
                foreach (var pair in withoutDelivers)
                    HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(pair.Key).ReceiveMana(pair.Value);
            }

            #endregion
        }

        /// <summary>
        /// Анимация получения урона героев.
        /// </summary>
        sealed class AnimationDamage : Animation
        {
            /// <summary>
            /// Валидность анимации.
            /// </summary>
            public override bool IsValid
            {
                get { return true; }
            }

            /// <summary>
            /// Пауза, чтобы анимация отыграла.
            /// </summary>
            public override float Pause
            {
                get { return 0f; }
            }

            /// <summary>
            /// Выполнить анимацию.
            /// </summary>
            /// <param name="nextAnimation">Следующая анимация.</param>
            /// <param name="previousAnimation">Предыдущая анимация.</param>
            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;
                HeroesSquadUI.PlayAttackAndDamage(damageInfo, null);
            }

            /// <summary>
            /// Информация об уроне.
            /// </summary>
            HealthManager.DamageInfo damageInfo;

            /// <summary>
            /// Анимация получения урона героев.
            /// </summary>
            /// <param name="info">Информация об уроне.</param>
            public AnimationDamage(HealthManager.DamageInfo info)
            {
                damageInfo = info;
            }
        }

        /// <summary>
        /// Анимация разрушения рун.
        /// </summary>
        sealed class AnimationDestroy : AnimationRunesList
        {
            #region Данные

            /// <summary>
            /// Кто текущий активный игрок: вы (local) или противник (remote).
            /// </summary>
            Player activePlayer;

            /// <summary>
            /// Последняя ячейка, из которой была выполнена конвертация. Если не пуста, то текущая анимация конвертации и есть конвертация с этой ячейки.
            /// </summary>
            static Cell lastConvertedFromMixtureCell;

            /// <summary>
            /// Последняя ячейка, из которой была выполнена конвертация. Если не пуста, то текущая анимация конвертации и есть конвертация с этой ячейки.
            /// </summary>
            static RuneVisual lastConvertedMixture;

            /// <summary>
            /// Выполняется ли первая конвертация.
            /// </summary>
            bool isInitialConvertion;

            /// <summary>
            /// Расстояние до центра последней конвертации.
            /// </summary>
            int distanceToLastConvertedCenter = 0;

            /// <summary>
            /// Длительность анимации.
            /// </summary>
            float animationLength;

            /// <summary>
            /// Получатели маны в виде словаря.
            /// Имеет следующие элемнеты: Герои.
            /// Без ключа могу быть Здания.
            /// Если элемент только один, то либо герои, либо здания.
            /// </summary>
            Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers;

            #endregion

            #region Методы

            static AnimationDestroy()
            {
            }

            /// <summary>
            /// Анимация разрушения рун.
            /// </summary>
            /// <param name="center">Ячейка где активируется бонусная руна.</param>
            /// <param name="runes">Разрушаемые руны.</param>
            /// <param name="manaReceivers">Получатели маны.</param>
            public AnimationDestroy(Cell center, List<Match3.Mechanics.Runes.Rune> runes, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers) : base(center, runes)
            {
                this.manaReceivers = manaReceivers;
                activePlayer = Game.Instance.ActivePlayer;
                animationLength = 0f;
                isInitialConvertion = lastConvertedFromMixtureCell != null;
                if (isInitialConvertion)
                    distanceToLastConvertedCenter = FieldVisual.Instance.DistanceBetweenCells(lastConvertedFromMixtureCell, center);
                if (Runes != null && Runes.Count > 0 && Center != null)
                {
                    Vector3 bombPosition = Center.PositionLocal;
                    Runes.Sort((a, b) => FieldVisual.Instance.DistanceBetweenCells(bombPosition, a.PositionLocal).
                        CompareTo(FieldVisual.Instance.DistanceBetweenCells(bombPosition, b.PositionLocal)));
                    foreach (RuneVisual rune in RunesAll)
                        animationLength = Mathf.Max(animationLength, rune.GetTotalDestroyDuration(Center, FieldVisual.Instance.DistanceBetweenCells(Center.Position, rune.PositionLocal)));
                    if (isInitialConvertion)
                        animationLength = Mathf.Max(animationLength, Center.GetTotalDestroyDuration(lastConvertedMixture, distanceToLastConvertedCenter));
                    else animationLength = Mathf.Max(animationLength, Center.GetTotalDestroyDuration(Center, 0));
                }
                if (Center is RuneMixtureVisual)
                {
                    lastConvertedFromMixtureCell = center;
                    lastConvertedMixture = Center;
                }
            }

            /// <summary>
            /// Сбросить состояние при обвале рун.
            /// </summary>
            public static void ResetStateOnAvalanche()
            {
                lastConvertedFromMixtureCell = null;
                lastConvertedMixture = null;
            }

            /// <summary>
            /// Валидность анимации.
            /// </summary>
            public override bool IsValid
            {
                get { return base.IsValid; }
            }

            /// <summary>
            /// Получить задержку анимации.
            /// </summary>
            public override float Pause
            {
                get { return animationLength; }
            }

            /// <summary>
            /// Выполнить анимацию.
            /// </summary>
            /// <param name="nextAnimation">Следующая анимация.</param>
            /// <param name="previousAnimation">Предыдущая анимация.</param>
            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;
                RuneMixtureVisual mixture = Center as RuneMixtureVisual;
                if (mixture != null && mixture.IsSuperPurgeWithSuperPurge)
                    animationLength = RuneAnimationSettings.Instance.SuperRuneSettings.ActivationDoubleSuperDuration;
                else
                {
                    AnimationDestroy action;
                    if (nextAnimation is AnimationDestroy)
                    {
                        action = nextAnimation as AnimationDestroy;
                        action.animationLength = Mathf.Max(animationLength, action.animationLength);
                        animationLength = 0f;
                    }
                    if (nextAnimation is AnimationEmergence)
                        animationLength = 0.5f;
                }
                float preDestroyDuration = 0f;
                Dictionary<Hero, int> withoutDelivers = new Dictionary<Hero, int>();
                // Указываем кто получатель и кому какую ману прислать:
                //  если Скупка Героев - получит каждый по ауре совпадающей с его классом (это нужно наверно сделать в Mechanics.
                //  если сырье или герой - то первому герою по классу.
                //  если здание или сырье - то первому герою.
                //  если комбинированный удар - сырью, а ауру героя первому.
                foreach (var pair in manaReceivers)
                {
                    if (pair.Key == HeroClass.None || pair.Key == HeroClass.All)
                        continue;
                    List<RuneVisual> runesClass = RunesAll.Where(rune => rune.Class == pair.Key).ToList();
                    runesClass = runesClass.OrderBy(rune => UnityEngine.Random.value).ToList();
                    List<Hero> receivers = pair.Value.Keys.ToList();
                    List<int> mana = pair.Value.Values.ToList();
                    if (runesClass.Count >= pair.Value.Count)
                    {
                        for (int i = 0, count = runesClass.Count; i < count; i++)
                        {
                            runesClass[i].ActivePlayer = activePlayer;
                            runesClass[i].SetManaReceiver(receivers[i % receivers.Count]);
                            if (i < pair.Value.Count)
                            {
                                if (runesClass[i].Mana == null)
                                    runesClass[i].Mana = new Dictionary<Hero, int>();
                                if (!runesClass[i].Mana.ContainsKey(receivers[i]))
                                    runesClass[i].Mana.Add(receivers[i], mana[i]);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0, count = runesClass.Count; i < count; i++)
                        {
                            runesClass[i].ActivePlayer = activePlayer;
                            runesClass[i].SetManaReceiver(receivers[i]);
                            if (runesClass[i].Mana == null)
                                runesClass[i].Mana = new Dictionary<Hero, int>();
                            if (!runesClass[i].Mana.ContainsKey(receivers[i]))
                                runesClass[i].Mana.Add(receivers[i], mana[i]);
                        }
                        for (int i = runesClass.Count, count = receivers.Count; i < count; i++)
                            withoutDelivers.Add(receivers[i], mana[i]);
                    }
                }
                // Если есть получатели вне зависимости от классов - запишем их.
                if (manaReceivers.ContainsKey(HeroClass.None))
                {
                    foreach (var pair in manaReceivers[HeroClass.None])
                    {
                        if (withoutDelivers.ContainsKey(pair.Key))
                            withoutDelivers[pair.Key] += pair.Value;
                        else
                            withoutDelivers.Add(pair.Key, pair.Value);
                    }
                }
                if (Center != null)
                {
                    Center.ActivePlayer = activePlayer;
                    if (isInitialConvertion)
                    {
                        Center.PlayDestroy(lastConvertedMixture, distanceToLastConvertedCenter);
                        preDestroyDuration = Center.GetPreDestroyDuration(lastConvertedMixture, distanceToLastConvertedCenter);
                    }
                    else Center.PlayDestroy(Center, 0);
                }
                RuneVisual rune2 = isInitialConvertion && lastConvertedMixture != null ? null : Center;
                for (int i = 0, count = RunesAll.Count; i < count; i++)
                {
                    if (RunesAll[i] != Center)
                        RunesAll[i].ActivePlayer = activePlayer;
                    if (RunesAll[i] != Center)
                    {
                        int distanceToCenter = Center == null ? 0 : FieldVisual.Instance.DistanceBetweenCells(Center.Position, RunesAll[i].PositionLocal);
                        RunesAll[i].PlayDestroy(rune2, distanceToCenter, preDestroyDuration);
                    }
                }
                if (withoutDelivers.Count > 0)
                    SingletonMonoBehaviour<AnimationsQueue>.Instance.StartCoroutine(ShowMana(withoutDelivers, Center == null ? null : Center.GetRune()));
            }

            /// <summary>
            /// Показать ману.
            /// </summary>
            /// <param name="withoutDelivers">Герои, которым ничего не пришло.</param>
            /// <param name="center">Руна, от которой разрушаются остальные.</param>
            static IEnumerator ShowMana(Dictionary<Hero, int> withoutDelivers, Match3.Mechanics.Runes.Rune center)
            {
                RuneAnimationSettings.SettingsBaseRune settings = RuneAnimationSettings.Instance.BaseRuneSettings;
                float delay = -1;
                if (center == null)
                    delay = settings.destroyByDefault.DelayBeforeFlyIcon;
                else if (center is RuneBonusBomb)
                    delay = settings.destroyByBombRune.DelayBeforeFlyIcon;
                else if (center is RuneBonusLine)
                    delay = settings.destroyByLineRune.DelayBeforeFlyIcon;
                else if (center is RuneSuperCleanUp)
                    delay = settings.destroyBySuperRune.DelayBeforeFlyIcon;
                else delay = settings.destroyByDefault.DelayBeforeFlyIcon;
                yield return new WaitForSeconds(delay);
                foreach (var pair in withoutDelivers)
                    HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(pair.Key).ReceiveMana(pair.Value);
            }

            #endregion
        }

        /// <summary>
        /// Анимация догорания руны.
        /// </summary>
        sealed class AnimationEmergence : Animation
        {
            #region Данные

            /// <summary>
            /// Длительность анимации.
            /// </summary>
            float animationLength;

            /// <summary>
            /// Визуальная часть руны.
            /// </summary>
            RuneVisual visualRune;

            /// <summary>
            /// Ячейка.
            /// </summary>
            Cell cell;

            #endregion

            #region Методы

            /// <summary>
            /// Анимация догорания руны.
            /// </summary>
            /// <param name="cell">Ячейка.</param>
            public AnimationEmergence(Cell cell)
            {
                RuneVisualMultiton multiton = cell == null || cell.IsEmpty ? null : RuneVisualMultiton.GetInstance(cell.Rune);
                visualRune = multiton == null ? null : multiton.Rune;
                this.cell = cell;
                animationLength = visualRune == null ? 0f : visualRune.GetEmergenceDuration();
            }

            /// <summary>
            /// Валидность анимации.
            /// </summary>
            public override bool IsValid
            {
                get { return visualRune != null; }
            }

            /// <summary>
            /// Пауза, чтобы анимация отыграла.
            /// </summary>
            public override float Pause
            {
                get { return IsValid ? animationLength : 0f; }
            }

            /// <summary>
            /// Выполнить анимацию.
            /// </summary>
            /// <param name="nextAnimation">Следующая анимация.</param>
            /// <param name="previousAnimation">Предыдущая анимация.</param>
            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;
                if (nextAnimation is AnimationEmergence)
                {
                    AnimationEmergence next = nextAnimation as AnimationEmergence;
                    next.animationLength = Mathf.Max(next.animationLength, animationLength);
                    animationLength = 0f;
                }
                visualRune.PlayEmergence(FieldVisual.Instance.GetCellPosition(cell));
            }

            #endregion
        }

        /// <summary>
        /// Анимации действий с рунами.
        /// </summary>
        sealed class AnimationRune : Animation
        {
            #region Данные

            /// <summary>
            /// Действие.
            /// </summary>
            Rune.Type action = Rune.Type.Emergence;

            /// <summary>
            /// Ячейка.
            /// </summary>
            Cell cell;

            /// <summary>
            /// Вторая ячейка.
            /// </summary>
            Cell secondCell;

            /// <summary>
            /// Настройки анимации.
            /// </summary>
            RuneAnimationSettings.Settings settings;

            /// <summary>
            /// Визуальная часть исходной ячейки.
            /// </summary>
            RuneVisual visualRune;

            /// <summary>
            /// Визуальная часть второй ячейки.
            /// </summary>
            RuneVisual visualSecondRune;

            #endregion

            #region Свойства

            /// <summary>
            /// Действие.
            /// </summary>
            public Rune.Type Action
            {
                get { return action; }
            }

            /// <summary>
            /// Валидность анимации.
            /// </summary>
            public override bool IsValid
            {
                get
                {
                    if (cell == null || visualRune == null || settings == null)
                        return false;
                    switch (action)
                    {
                        case Rune.Type.Move:
                            return secondCell != null && visualSecondRune != null;
                    }
                    return true;
                }
            }

            /// <summary>
            /// Пауза, чтобы анимация отыграла.
            /// </summary>
            public override float Pause
            {
                get { return settings == null ? 0f : settings.Pause; }
            }

            #endregion

            #region Методы

            /// <summary>
            /// Анимации действий с рунами.
            /// </summary>
            /// <param name="action">Действие.</param>
            /// <param name="cell">Ячейка.</param>
            /// <param name="secondCell">Вторая ячейка.</param>
            public AnimationRune(Rune.Type action, Cell cell, Cell secondCell)
            {
                this.action = action;
                this.cell = cell;
                this.secondCell = secondCell;
                RuneVisualMultiton multiton = cell == null || cell.IsEmpty ? null : RuneVisualMultiton.GetInstance(cell.Rune);
                visualRune = multiton == null ? null : multiton.Rune;
                multiton = secondCell == null || secondCell.IsEmpty ? null : RuneVisualMultiton.GetInstance(secondCell.Rune);
                visualSecondRune = multiton == null ? null : multiton.Rune;

                switch (action)
                {
                    case Rune.Type.Select: settings = RuneAnimationSettings.Instance.Select; break;
                    case Rune.Type.UnSelect: settings = RuneAnimationSettings.Instance.UnSelect; break;
                    case Rune.Type.Move: settings = RuneAnimationSettings.Instance.Move; break;
                    default: settings = null; break;
                }
                if (visualRune != null)
                    visualRune.ActivePlayer = Game.Instance.ActivePlayer;
            }

            /// <summary>
            /// Выполнить анимацию.
            /// </summary>
            /// <param name="nextAnimation">Следующая анимация.</param>
            /// <param name="previousAnimation">Предыдущая анимация.</param>
            public override void Execute(Animation nextAnimation, Animation previousAnimation)
            {
                if (!IsValid)
                    return;
                switch (action)
                {
                    case Rune.Type.Select:
                        visualRune.PlaySelect();
                        break;
                    case Rune.Type.UnSelect:
                        visualRune.PlayUnSelect();
                        break;
                    case Rune.Type.Move:
                        visualRune.PlayMove(false, FieldVisual.Instance.GetCellPosition(secondCell), visualSecondRune);
                        visualSecondRune.PlayMove(true, FieldVisual.Instance.GetCellPosition(cell), visualRune);

                        Sounds.PlaySound("combat_move", 0f, 0.35f);

                        break;
                    default:
                        settings = null;
                        break;
                }
            }

            #endregion
        }

        /// <summary>
        /// Базовый класс анимации с одной и более руной.
        /// </summary>
        abstract class AnimationRunesList : Animation
        {
            #region Данные

            /// <summary>
            /// Ячейка, от которой отыгрывается анимация.
            /// </summary>
            Cell centerCell;

            /// <summary>
            /// Визульная часть руны ячейки, от которой отыгрывается анимация.
            /// </summary>
            RuneVisual visualCenter;

            /// <summary>
            /// Визуальные части рун, которые не являются бонусами.
            /// </summary>
            List<RuneVisual> visualRunes;

            /// <summary>
            /// Визуальные части бонусных рун.
            /// </summary>
            List<RuneVisual> visualBonuses;

            /// <summary>
            /// Все визуальные части.
            /// </summary>
            List<RuneVisual> visualAll;

            #endregion

            #region Свойства

            /// <summary>
            /// Валидность.
            /// Валидно если есть хотя бы 1 элемент в списке рун или есть руна ключ.
            /// </summary>
            public override bool IsValid
            {
                get { return (visualAll != null && visualAll.Count > 0) || visualCenter != null; }
            }

            /// <summary>
            /// Ячейка, от которой отыгрывается анимация.
            /// </summary>
            protected Cell CenterCell
            {
                get { return centerCell; }
            }

            /// <summary>
            /// Визульная часть руны ячейки, от которой отыгрывается анимация.
            /// </summary>
            protected RuneVisual Center
            {
                get { return visualCenter; }
            }

            /// <summary>
            /// Визуальные части рун, которые не являются бонусами.
            /// </summary>
            protected List<RuneVisual> Runes
            {
                get { return visualRunes; }
            }

            /// <summary>
            /// Все визуальные части рун.
            /// </summary>
            protected List<RuneVisual> RunesAll
            {
                get { return visualAll; }
            }

            /// <summary>
            /// Визуальные части бонусных рун.
            /// </summary>
            protected List<RuneVisual> RunesBonuses
            {
                get { return visualBonuses; }
            }

            #endregion

            #region Методы

            /// <summary>
            /// Базовый класс анимации с одной и более руной.
            /// </summary>
            /// <param name="center">Ячейка центральной руны, от которой отыгрывается анимация.</param>
            /// <param name="runes">Все визуальные части рун.</param>
            public AnimationRunesList(Cell center, List<Match3.Mechanics.Runes.Rune> runes)
            {
                centerCell = center;
                if (runes != null)
                {
                    visualRunes = new List<RuneVisual>(runes.Count);
                    visualBonuses = new List<RuneVisual>(runes.Count);
                    visualAll = new List<RuneVisual>(runes.Count);
                    for (int i = 0, count = runes.Count; i < count; i++)
                    {
                        Match3.Mechanics.Runes.Rune rune = runes[i];
                        if (rune == null)
                            continue;
                        RuneVisualMultiton multiton = RuneVisualMultiton.GetInstance(rune);
                        if (multiton != null && multiton.Rune != null)
                        {
                            if (rune is IRuneActivatable && (rune as IRuneActivatable).ActivateOnDestroy)
                                visualBonuses.Add(multiton.Rune);
                            else
                                visualRunes.Add(multiton.Rune);
                            visualAll.Add(multiton.Rune);
                        }
                    }
                }
                if (center != null && !center.IsEmpty)
                {
                    RuneVisualMultiton multiton = RuneVisualMultiton.GetInstance(center.Rune);
                    if (multiton != null && multiton.Rune != null)
                        visualCenter = multiton.Rune;
                }
            }

            #endregion
        }

        /// <summary>
        /// Базовый класс для анимации.
        /// </summary>
        abstract class Animation
        {
            #region Свойства

            /// <summary>
            /// Валидность анимации.
            /// </summary>
            public abstract bool IsValid { get; }

            /// <summary>
            /// Пауза, чтобы анимация отыграла.
            /// </summary>
            public abstract float Pause { get; }

            #endregion

            #region Методы

            /// <summary>
            /// Выполнить анимацию.
            /// </summary>
            /// <param name="nextAnimation">Следующая анимация.</param>
            /// <param name="previousAnimation">Предыдущая анимация.</param>
            public abstract void Execute(Animation nextAnimation, Animation previousAnimation);

            #endregion
        }

        #endregion
    }
}
