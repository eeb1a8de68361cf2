/*
 * Stand-in game server: the game of one PvP session, played on the client's own Match3 field. The
 * field is made as the client makes it (Session's field from FieldSettings and RuneBaseChance, then
 * GameOnlinePvP.OnStartPvP: the session's seed and Generate), so the two sides hold the same field,
 * and each move is played with the field's own mechanics: a move valid for the client is valid here,
 * and the bot's moves are valid on the client's field. Health is the stand-in's own count, not the
 * client's hero formulas: every rune a side's move destroys (cascades included) takes a point from
 * the other side, and a side's third run-out timer takes all its health, as the client's timer does.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Settings;
using Match3.Common;
using Protocol.PvP;
using Field = Match3.Field.Field;

namespace GameServer
{
    public sealed class Duel
    {
        /// <summary> Health of a duel's sides and of the player in an event battle, in runes. </summary>
        public const long HEALTH = 40;
        private const int TIMEOUTS_TO_LOSE = 3;

        private readonly Field field;

        public Duel(int seed, long enemyHealth)
        {
            field = NewField();
            field.Random.Seed = seed;
            field.Generate(false);
            PlayerHealth = HEALTH;
            EnemyHealth = enemyHealth;
        }

        public long PlayerHealth { get; private set; }
        public long EnemyHealth { get; private set; }

        /// <summary> What the player's moves took from the enemy: the scores of an event battle. </summary>
        public long DamageToEnemy { get; private set; }

        public bool IsOver { get { return PlayerHealth <= 0 || EnemyHealth <= 0; } }

        /// <summary> Plays a side's move; false when the field's mechanics find it invalid. </summary>
        public bool Move(bool player, Move.Cell from, Move.Cell to)
        {
            var destroyed = Play(field, from, to);
            if(destroyed < 0)
                return false;

            if(player)
            {
                DamageToEnemy += System.Math.Min(destroyed, EnemyHealth);
                EnemyHealth -= destroyed;
            }
            else
                PlayerHealth -= destroyed;
            return true;
        }

        /// <summary> A side's timer ran out: its third time takes all its health. </summary>
        public void TimeIsOut(bool player, int timeouts)
        {
            if(timeouts < TIMEOUTS_TO_LOSE)
                return;
            if(player)
                PlayerHealth = 0;
            else
                EnemyHealth = 0;
        }

        /// <summary> The bot's move: the first swap, bottom row first, that the field's mechanics accept. </summary>
        public Move BotMove()
        {
            foreach(var cell in field.Cells)
                foreach(var other in new[] { field.GetCell(cell.X + 1, cell.Y), field.GetCell(cell.X, cell.Y + 1) })
                {
                    if(other == null)
                        continue;
                    var from = new Move.Cell(cell.X, cell.Y);
                    var to = new Move.Cell(other.X, other.Y);
                    var copy = NewField();
                    copy.Generate(field);
                    if(Play(copy, from, to) >= 0)
                        return new Move(from, to);
                }
            return null;
        }

        /// <summary> The field as GameState carries it; the sides' states are the client's own. </summary>
        public GameState State()
        {
            var runes = field.Cells.Select(c => RuneState(c)).ToArray();
            return new GameState(new GameState.FieldState(field.Random.Seed, runes), 1, null, null);
        }

        private static GameState.FieldState.Rune RuneState(Match3.Field.Cell cell)
        {
            if(cell.IsEmpty)
                return GameState.FieldState.Rune.Empty;
            if(cell.IsWild)
                return GameState.FieldState.Rune.Wild;
            if(cell.IsSuper)
                return GameState.FieldState.Rune.CleanUp;

            var rune = (GameState.FieldState.Rune)((int)cell.Class & (int)GameState.FieldState.Rune.ClassAll);
            var line = cell.Rune as Match3.Runes.RuneBonusLine;
            if(line != null)
                return rune | (line.Axis == Match3.Common.Axis.Vertical ? GameState.FieldState.Rune.LineVertical : GameState.FieldState.Rune.LineHorizontal);
            if(cell.Rune is Match3.Runes.RuneBonusBomb)
                return rune | GameState.FieldState.Rune.Bomb;
            return rune;
        }

        /// <summary> Runes destroyed by the move, or -1 when it is invalid. </summary>
        private static int Play(Field on, Move.Cell from, Move.Cell to)
        {
            var destroyed = 0;
            System.Action<Match3.Events.Rune> count = e => { if(e.ActionType == Match3.Events.Rune.Type.Destroy) destroyed++; };
            on.Events.Rune += count;
            try
            {
                var move = on.Mechanics.Move(on.GetCell(from.X, from.Y), on.GetCell(to.X, to.Y));
                return move.Type == Match3.Mechanics.Mechanics.MoveType.Invalid ? -1 : destroyed;
            }
            finally
            {
                on.Events.Rune -= count;
            }
        }

        /// <summary> An empty field as the client's Session makes it. </summary>
        private static Field NewField()
        {
            var f = new Field(FieldSettings.Instance.Width, FieldSettings.Instance.Height, false);
            f.SetChances(RuneBaseChance.AllPairs.Select(pair => new KeyValuePair<HeroClass, int>(pair.Key, pair.Value.Chance)));
            return f;
        }
    }
}
