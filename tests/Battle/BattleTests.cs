using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game.Battle;
using Game.Battle.Visual;
using Game.Settings;
using Local;
using Match3.Common;
using Match3.Game;
using Match3.Game.Interfaces;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// PvE battles against the bot, started as the battle state starts them: BattleController.BattleStart(PvE) on the
    /// battle prefab's components; the player plays through PlayerControls, the bot through PlayerBot and BotLogic.
    /// </summary>
    [Collection("Game")]
    public class BattleTests : IDisposable
    {
        private readonly List<Session.GameStatus> results = new List<Session.GameStatus>();
        private BattleController controller;
        private object lastHint;

        [Fact]
        public void BattleAgainstTheBotIsWonAndRewarded()
        {
            var game = Start();
            var profile = PlayerProgress.Instance;
            var battle = InstancesSystem.Instance.CurrentBattleInfo;
            int gold = profile.Gold, glory = profile.Glory, exp = profile.Squad.Heroes[0].Expirience;
            // The player's defence takes the bot's hits, so the player wins.
            game.Player.ModifierDefencePersent.Positive = 100;

            // The player makes the moves the field hint computes for it; abilities fire as their mana fills.
            RunUntil(() =>
            {
                if (HintReady(game))
                    MoveByHint(game);
                return !controller.IsInBattle;
            }, 60000);

            Assert.Equal(new[] { Session.GameStatus.PlayerWin }, results);
            Assert.True(battle.Stars > 0);
            var rewards = Enumerable.Range(0, battle.Stars).Select(battle.GetRewardInfoByIndex).ToList();
            Assert.Equal(gold + rewards.Sum(r => r.Gold), profile.Gold);
            Assert.Equal(glory + rewards.Sum(r => r.Glory), profile.Glory);
            Assert.True(profile.Squad.Heroes[0].Expirience > exp);
            Assert.Null(Session.Instance);
            // Saved too: loading the profile reads the new values back.
            ManagerCaller.Instance.LoadProfile();
            Assert.NotSame(profile, PlayerProgress.Instance);
            Assert.Equal(profile.Gold, PlayerProgress.Instance.Gold);
            Assert.Equal(profile.Squad.Heroes[0].Expirience, PlayerProgress.Instance.Squad.Heroes[0].Expirience);
        }

        [Fact]
        public void CombinationChargesItsHeroAndHitsTheEnemy()
        {
            var game = Start();
            Layout(game, "BRTZRB", "ZTBRZT", "RBZTBR", "TZRBTZ", "ZRWTZB", "WWTBRZ");
            var knight = game.Player.Squad[0];
            var hits = new List<HealthManager.DamageInfo>();
            Action<HealthManager.DamageInfo> onDamage = hits.Add;
            Actions.OnDamage += onDamage;
            int manaBefore = knight.Mana, enemyHealth = game.Enemy.Health;
            Match3.Mechanics.Combination combination = null;
            List<int> mana = null;
            game.Player.OnCombinationRunes += (c, heroes, gained) => { if (combination == null) { combination = c; mana = gained; } };

            Move(game, 2, 1, 2, 0);
            Actions.OnDamage -= onDamage;

            Assert.Equal(HeroClass.Warrior, combination.Class);
            Assert.Equal(3 * PlayerSettings.Instance.ManaPerRune, mana[0]);
            Assert.True(knight.Mana >= manaBefore + mana[0]);
            var hit = hits.First();
            Assert.Equal(HealthManager.DamageType.BaseDamage, hit.Action);
            Assert.Same(game.Enemy, hit.Target);
            Assert.Equal(new[] { knight }, hit.Heroes);
            Assert.Equal(enemyHealth - hits.Where(h => h.Target == game.Enemy).Sum(h => h.Value), game.Enemy.Health);
        }

        [Fact]
        public void CombinationTakesHealthFromTheEnemy()
        {
            var game = Start();
            Layout(game, "BRTZRB", "ZTBRZT", "RBZTBR", "TZRBTZ", "ZRWTZB", "WWTBRZ");
            int health = game.Enemy.Health;

            Move(game, 2, 1, 2, 0);

            Assert.True(game.Enemy.Health < health);
        }

        [Fact]
        public void FourInALineSetOffABonusRuneAndTheTurnPasses()
        {
            var game = Start();
            Layout(game, "BRTZRB", "ZTBRZT", "RBZTBR", "TZRBTZ", "ZRWTZB", "WWTWRZ");
            Match3.Mechanics.Combination combination = null;
            game.Player.OnCombinationRunes += (c, heroes, gained) => combination = combination ?? c;
            var blasts = new List<int[]>();
            Action<Match3.Events.Destroy> onDestroy = d => blasts.Add(d.Runes.Select(r => r.Cell.X).Append(d.Center.X).ToArray());
            Actions.OnDestroy += onDestroy;

            Move(game, 2, 1, 2, 0);
            Actions.OnDestroy -= onDestroy;

            // The line bonus made where the four meet goes off at once, across the line: the whole column.
            Assert.Equal(Match3.Mechanics.CombinationType.BonusLine, combination.Type);
            Assert.Equal(Enumerable.Repeat(2, FieldSettings.Instance.Height), blasts.First());
            // Offline every valid move ends the turn (Session.CheckForEndOfTurn): a bonus gives no bonus turn.
            RunUntil(() => game.WhoseTurn == Session.PlayerType.Enemy);
        }

        [Fact]
        public void AbilityFiresOnlyWithFullMana()
        {
            var game = Start();
            var knight = game.Player.Squad[0];
            int cost = knight.AbilityActive.ManaCost, health = game.Enemy.Health;

            knight.SetMana(cost - 1, Actions.ManaEventInitiator.Unknown);
            game.Player.TapOnHero(knight);
            Assert.Equal(health, game.Enemy.Health);

            knight.SetMana(cost, Actions.ManaEventInitiator.Unknown);
            game.Player.TapOnHero(knight);
            RunUntil(() => game.Enemy.Health < health);
            Assert.Equal(0, knight.Mana);
            // The ability costs no move: the turn stays the player's.
            Assert.True(MyTurn(game));
        }

        [Fact]
        public void ManaFromRunesStopsAtTheMaximum()
        {
            var game = Start();
            var knight = game.Player.Squad[0];
            knight.SetMana(knight.ManaMax - 1, Actions.ManaEventInitiator.Unknown);

            knight.AddManaForRunesWithModifiers(3 * PlayerSettings.Instance.ManaPerRune, Actions.ManaEventInitiator.ComboMatch3);

            Assert.Equal(knight.ManaMax, knight.Mana);
            Assert.Equal(1f, knight.NormalizedMana);
        }

        [Fact]
        public void ManaDamageBonusFromAnAbilityIsRemovedOnCancel()
        {
            var game = Start();
            var knight = game.Player.Squad[0];
            var effect = new Game.Battle.ChangeAbilityDamageMultiplierProportionalToManaEffect();
            effect.Initialize(null, knight, null, game.Player, null);
            knight.SetMana(knight.ManaMax / 2, Actions.ManaEventInitiator.Unknown);
            int positive = knight.ModifierAbilityDamagePersent.Positive;

            // Applied twice as a repeated activation does, then cancelled as the ability ends.
            effect.Apply(new OnActivateAbilityArgs(false), false);
            effect.Apply(new OnActivateAbilityArgs(false), false);
            Assert.Single(knight.AllCancelable, c => c == effect);
            effect.Cancel();

            Assert.DoesNotContain(effect, knight.AllCancelable);
            Assert.Equal(positive, knight.ModifierAbilityDamagePersent.Positive);
        }

        [Fact]
        public void DamageBonusForTheAffectedHeroGoesToThatHeroAlone()
        {
            var game = Start();
            var knight = game.Player.Squad[0];
            var berserk = game.Enemy.Squad[0];
            // The rage effect (+50% hero damage), aimed at the hero a combination's mana went to.
            var settings = (Game.Settings.Effect)typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Game.Settings.Ability.GetInstance(2).Effects[0], null);
            typeof(Game.Settings.ChangeDamageMultiplierEffect).GetField("target", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, EffectTarget.Affected_Hero);
            var effect = EffectFactory.GetEffect(settings, knight, game.Player, null);
            int knightBonus = knight.ModifierDamagePersent.Positive, berserkBonus = berserk.ModifierDamagePersent.Positive;

            effect.Apply(new ActiveContinuousOncePerMemberCombinationArgs(berserk, 15), false);
            Assert.Equal(knightBonus, knight.ModifierDamagePersent.Positive);
            Assert.Equal(berserkBonus + 50, berserk.ModifierDamagePersent.Positive);

            effect.Cancel();
            Assert.Equal(berserkBonus, berserk.ModifierDamagePersent.Positive);
        }

        [Fact]
        public void ThirdTimeoutInARowTakesTheWholeHealth()
        {
            var game = Start();
            // Only the timer may hurt the bot here: combinations hit through its defence, the timer sets defence aside.
            game.AllowActivateAbilities = false;
            game.Enemy.ModifierDefencePersent.Positive = 100;
            for (int timeout = 1; timeout <= 3; timeout++)
            {
                RunUntil(() => HintReady(game));
                MoveByHint(game);
                RunUntil(() => game.WhoseTurn == Session.PlayerType.Enemy);
                int health = game.Enemy.Health;
                game.GameTimer.Time = game.GameTimer.Duration;
                RunUntil(() => game.WhoseTurn != Session.PlayerType.Enemy);
                Assert.InRange(game.Enemy.Health, timeout < 3 ? 1 : 0, timeout < 3 ? health - 1 : 0);
            }
            RunUntil(() => !controller.IsInBattle);
            Assert.Equal(new[] { Session.GameStatus.PlayerWin }, results);
        }

        [Fact]
        public void SurrenderLosesWithoutReward()
        {
            Start();
            var battle = InstancesSystem.Instance.CurrentBattleInfo;
            int gold = PlayerProgress.Instance.Gold;

            controller.GiveUpCurrentGame();
            RunUntil(() => !controller.IsInBattle);

            Assert.Equal(new[] { Session.GameStatus.EnemyWin }, results);
            Assert.Equal(gold, PlayerProgress.Instance.Gold);
            Assert.Equal(0, battle.Stars);
        }

        public void Dispose()
        {
            if (controller != null && controller.IsInBattle)
                controller.BattleEnd();
        }

        /// <summary>
        /// Settings, profile and areas as the game loads them, the services and buffers Preloader sets up, the battle
        /// prefab's parts, then the first forest battle as the map starts it, up to the player's first turn.
        /// </summary>
        private GameOffline Start()
        {
            var game = StartFirstBattle(out controller);
            Assert.IsType<PlayerBot>(game.Enemy);
            game.OnStatusChange += results.Add;
            return game;
        }

        internal static GameOffline StartFirstBattle(out BattleController controller)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
            EngineLoop.Reset();
            Match3.Game.Utils.Coroutiner.Global.AbortAll();
            // Reset destroyed the DontDestroyOnLoad EventsController; a fresh start would create it anew.
            typeof(GameEvent.EventsController).GetField("instancesCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            Interface.Register<IPlayerPrefs>(new GameInterface.PlayerPrefsWrapper());
            Interface.Register<IDebug>(new GameInterface.DebugWrapper());
            Interface.Register<ITime>(new GameInterface.TimeWrapper());
            new GameObject("LoaderCaller").AddComponent<LoaderCaller>();
            new GameObject("ManagerCaller").AddComponent<ManagerCaller>();
            new GameObject("AreaLoader").AddComponent<AreaLoader>();
            HeroesSquadUI.CreateBuffers();
            RunesPool.LoadAllPrefabs();
            controller = BlankBattlePrefab.Build();

            InstancesSystem.Instance.Start(InstancesSystem.Instance.GetById(1).GetBattleInfo(0));
            Assert.True(controller.BattleStart(BattleController.Mode.PvE));
            var game = Assert.IsType<GameOffline>(Session.Instance);
            RunUntil(() => MyTurn(game));
            return game;
        }

        internal static bool MyTurn(Session game)
        {
            return game.WhoseTurn == Session.PlayerType.Local && game.Player.IsInputEnabled;
        }

        /// <summary>Rows from the top, a letter a rune: W warrior (the player's knight), B berserk (the bot's), R ranger, T thief, Z wizard.</summary>
        private static void Layout(Session game, params string[] rows)
        {
            var classes = new Dictionary<char, HeroClass> { { 'W', HeroClass.Warrior }, { 'B', HeroClass.Berserk }, { 'R', HeroClass.Ranger }, { 'T', HeroClass.Thief }, { 'Z', HeroClass.Wizard } };
            game.Field.Random.Seed = 1;
            game.Field.Generate(cell => classes[rows[rows.Length - 1 - cell.Y][cell.X]]);
        }

        private static void Move(Session game, int fromX, int fromY, int toX, int toY)
        {
            game.Player.TapOnCell(game.Field.GetCell(fromX, fromY));
            game.Player.TapOnCell(game.Field.GetCell(toX, toY));
        }

        /// <summary>The field hint (BotLogic on the player's side) has found this turn's move.</summary>
        private bool HintReady(Session game)
        {
            return MyTurn(game) && game.Player.BotInfo.ComputedMove != null && game.Player.BotInfo.ComputedMove != lastHint;
        }

        private void MoveByHint(Session game)
        {
            var hint = game.Player.BotInfo.ComputedMove;
            lastHint = hint;
            Move(game, hint.From.X, hint.From.Y, hint.To.X, hint.To.Y);
        }

        /// <summary>Unity's frames, each followed by the battle's coroutines as Preloader pumps them.</summary>
        internal static void RunUntil(Func<bool> done, int frames = 5000)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                EngineLoop.Frame();
                Match3.Game.Utils.Coroutiner.Update();
                Match3.Game.Utils.Coroutiner.EndOfFrame();
            }
            Assert.True(done());
        }
    }
}
