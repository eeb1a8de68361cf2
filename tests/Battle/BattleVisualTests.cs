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
    /// The battle's visual layer, built as the battle prefab holds it with its art left blank: the battle waits on
    /// AnimationsQueue, which plays the battle's animations in order and reports when they are done.
    /// </summary>
    [Collection("Game")]
    public class BattleVisualTests : IDisposable
    {
        private BattleController controller;

        [Fact]
        public void PlayedBattleWaitsForTheQueueBetweenTurns()
        {
            var game = BattleTests.StartFirstBattle(out controller);
            // Both sides get five times the health, so no single move ends the battle: it lasts some turns.
            foreach (var hero in game.Player.Squad.Concat(game.Enemy.Squad).Where(h => h != null))
                hero.ModifierHealthPersent.Positive = 400;
            var queue = AnimationsQueue.Instance;
            int done = 0, doneAtLastTurn = 0;
            var turns = new List<bool>();
            queue.OnAnimationsDone += () => done++;
            game.OnTurnStart += player =>
            {
                // A turn starts only once the queue is done, and the previous turn's animations reported so.
                turns.Add(queue.AnimationsDone && done > doneAtLastTurn);
                doneAtLastTurn = done;
            };

            object lastHint = null;
            BattleTests.RunUntil(() =>
            {
                if (!controller.IsInBattle)
                    return true;
                var hint = game.Player.BotInfo.ComputedMove;
                if (BattleTests.MyTurn(game) && hint != null && hint != lastHint)
                {
                    lastHint = hint;
                    game.Player.TapOnCell(game.Field.GetCell(hint.From.X, hint.From.Y));
                    game.Player.TapOnCell(game.Field.GetCell(hint.To.X, hint.To.Y));
                }
                return false;
            }, 60000);

            Assert.True(turns.Count > 1);
            Assert.All(turns, Assert.True);
            Assert.True(game.Status == Session.GameStatus.PlayerWin || game.Status == Session.GameStatus.EnemyWin);
            Assert.True(queue.AnimationsDone);
        }

        [Fact]
        public void AnimationWithAPauseHoldsTheQueueUntilThePauseIsOver()
        {
            var game = BattleTests.StartFirstBattle(out controller);
            var queue = AnimationsQueue.Instance;
            int done = 0;
            queue.OnAnimationsDone += () => done++;
            // A rune with its visual on the field (as the pool hands it out), and a select animation that pauses the queue.
            var cell = game.Field.GetCell(0, 0);
            var visual = new GameObject("rune").AddComponent<RuneBaseVisual>();
            visual.TakeFromPool(null);
            RuneVisualMultiton.Add(cell.Rune, new RuneVisualMultiton(visual));
            Set(Get(RuneAnimationSettings.Instance, "select"), "pause", 0.5f);
            float pause = RuneAnimationSettings.Instance.Select.Pause;

            game.Player.TapOnCell(cell);
            Assert.False(queue.AnimationsDone);
            float start = Time.time;
            BattleTests.RunUntil(() => done > 0);

            Assert.True(Time.time - start >= pause);
            Assert.True(queue.AnimationsDone);
            Assert.Equal(1, done);
        }

        public void Dispose()
        {
            if (controller != null && controller.IsInBattle)
                controller.BattleEnd();
        }

        internal static object Get(object target, string field)
        {
            return Field(target, field).GetValue(target);
        }

        internal static void Set(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        private static FieldInfo Field(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }

    /// <summary>
    /// The battle prefab's parts as Unity deserializes them when the art is blank: each serialized reference to a
    /// component is a blank child object (one named *Prefab is an asset, kept under an inactive holder outside the
    /// scene, so only its copies run), each serializable class holds its defaults, arrays and lists are empty; then
    /// the few values the prefab sets (sides, slots, icon frames). FieldVisual is left out: its rune and cell prefabs
    /// are Resources art, so no rune visuals are on the field and the queue passes over rune animations.
    /// </summary>
    internal static class BlankBattlePrefab
    {
        public static BattleController Build()
        {
            var assets = new GameObject("Assets").transform;
            assets.gameObject.SetActive(false);
            var screen = new GameObject("BattleScreen").transform;
            var controller = Part<BattleController>(screen, assets);
            Part<RuneAnimationSettings>(screen, assets);
            Part<AnimationsQueue>(screen, assets);
            Part<Controls>(screen, assets);

            var canvas = new GameObject("BattleCanvas", typeof(Canvas)).transform;
            Part<HeroesIconsManager>(canvas, assets, icons =>
            {
                BattleVisualTests.Set(icons, "iconsInfo", Enum.GetValues(typeof(HeroClass)).Cast<HeroClass>().Select(c => new HeroIcon.HeroIconInfo { heroClass = c }).ToArray());
                BattleVisualTests.Set(BattleVisualTests.Get(icons, "heroIconPrefab"), "rareFrames", new Sprite[5]);
            });
            foreach (var side in new[] { Session.PlayerType.Local, Session.PlayerType.Enemy })
            {
                Part<HeroesSquadUI>(canvas, assets, squad =>
                {
                    BattleVisualTests.Set(squad, "isLocalPlayer", side == Session.PlayerType.Local);
                    BattleVisualTests.Set(squad, "iconsSlots", Enumerable.Range(0, 4).Select(i => (RectTransform)new GameObject("slot", typeof(RectTransform)).transform).ToArray());
                    BattleVisualTests.Set(BattleVisualTests.Get(squad, "lifeBar"), "player", side);
                });
            }
            return controller;
        }

        internal static T Part<T>(Transform parent, Transform assets, Action<T> set = null) where T : Component
        {
            var part = (T)Blank(typeof(T), parent, assets, 4);
            set?.Invoke(part);
            part.gameObject.SetActive(true);
            return part;
        }

        // An inactive object with the component: Awake runs once the object is made active, after its fields are set.
        private static Component Blank(Type type, Transform parent, Transform assets, int depth)
        {
            var go = new GameObject(type.Name, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            Fill(component, go.transform, assets, depth);
            return component;
        }

        private static void Fill(object target, Transform owner, Transform assets, int depth)
        {
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var kind = field.FieldType;
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null || field.GetValue(target) != null)
                        continue;
                    if (typeof(Component).IsAssignableFrom(kind) && !kind.IsAbstract && depth > 0)
                    {
                        var child = Blank(kind, field.Name.EndsWith("Prefab") ? assets : owner, assets, depth - 1);
                        child.gameObject.SetActive(true);
                        field.SetValue(target, child);
                    }
                    else if (kind == typeof(GameObject) && depth > 0)
                    {
                        var child = new GameObject(field.Name, typeof(RectTransform));
                        child.transform.SetParent(owner, false);
                        field.SetValue(target, child);
                    }
                    else if (kind.IsArray)
                        field.SetValue(target, Array.CreateInstance(kind.GetElementType(), 0));
                    else if (kind == typeof(string) || kind.IsGenericType && kind.GetGenericTypeDefinition() == typeof(List<>))
                        field.SetValue(target, kind == typeof(string) ? "" : Activator.CreateInstance(kind));
                    else if (kind.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(kind) && kind.GetCustomAttribute<SerializableAttribute>() != null && kind.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var value = Activator.CreateInstance(kind);
                        field.SetValue(target, value);
                        Fill(value, owner, assets, depth);
                    }
                }
            }
        }
    }
}
