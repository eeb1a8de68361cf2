/*
 * Defines the messages of a PvP match, from moves, surrender and resynchronisation to connection,
 * state, turn, rejected-move and end-of-game reports. All derive from Message and are read and
 * written by Newtonsoft.Json through attributed constructors and properties, with setters kept
 * private. Several messages nest others: ConnectionStatus can carry a GameState, TurnState or
 * GameEnd, and WrongMove holds the Move it rejects. Those inner objects therefore serialize their
 * own base Id, RequestId and NeedResponse as well. The board is a flat array of Rune flags, and
 * player and hero stats are built from ModifierState pairs of positive and negative amounts.
 */
using System;

namespace Protocol.PvP
{
    public sealed class Move : Message
    {
        /// <summary>
        /// The constructor asks for a response; as with other messages, a NeedResponse value
        /// present in the JSON is applied after it.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public Move(Cell from, Cell to)
        {
            From = from;
            To = to;
            NeedResponse = true;
        }

        [Newtonsoft.Json.JsonProperty]
        public Cell From { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public Cell To { get; private set; }

        /// <summary>
        /// Cell is a class, so From and To are null if the JSON omits them, and X and Y take any
        /// int without a range check here.
        /// </summary>
        public sealed class Cell
        {
            [Newtonsoft.Json.JsonConstructor]
            public Cell(int x, int y)
            {
                X = x;
                Y = y;
            }

            [Newtonsoft.Json.JsonProperty]
            public int X { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int Y { get; private set; }
        }
    }

    public sealed class ConnectionStatus : Message
    {
        /// <summary>
        /// The JSON constructor clears all four payloads. A deserialized message then gets
        /// whichever payloads the JSON holds, assigned afterwards through the private setters.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConnectionStatus(StatusType status)
        {
            Status = status;
            GameInfo = null;
            GameState = null;
            TurnState = null;
            GameEnd = null;
        }

        /// <summary>
        /// Chains to the status constructor with Connected, then fills only GameInfo, so GameState,
        /// TurnState and GameEnd stay null.
        /// </summary>
        public ConnectionStatus(GameStartInfo gameInfo) : this(StatusType.Connected)
        {
            GameInfo = gameInfo;
        }

        /// <summary>
        /// Also Connected, but it carries a snapshot: GameState and TurnState are set together
        /// while GameInfo and GameEnd stay null. Readers tell the two Connected forms apart by
        /// which payload is non-null.
        /// </summary>
        public ConnectionStatus(GameState gameState, TurnState turnState) : this(StatusType.Connected)
        {
            GameState = gameState;
            TurnState = turnState;
        }

        /// <summary>
        /// This is the only overload that yields GameEnded. InvalidSession and
        /// AlreadyInAnotherSession have no overload of their own; they come from the status-only
        /// constructor and carry no payload.
        /// </summary>
        public ConnectionStatus(GameEnd gameEnd) : this(StatusType.GameEnded)
        {
            GameEnd = gameEnd;
        }

        [Newtonsoft.Json.JsonProperty]
        public StatusType Status { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public GameStartInfo GameInfo { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public GameState GameState { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public TurnState TurnState { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public GameEnd GameEnd { get; private set; }

        public sealed class GameStartInfo
        {
            /// <summary>
            /// Plain data holder with no checks: EnemyJson may be null and the seed and winstreak
            /// may take any int the sender supplies.
            /// </summary>
            [Newtonsoft.Json.JsonConstructor]
            public GameStartInfo(int fieldGenerationSeed, bool allowOnlyMatch3, string enemyJson, int enemyWinstreak)
            {
                FieldGenerationSeed = fieldGenerationSeed;
                AllowOnlyMatch3 = allowOnlyMatch3;
                EnemyJson = enemyJson;
                EnemyWinstreak = enemyWinstreak;
            }

            [Newtonsoft.Json.JsonProperty]
            public int FieldGenerationSeed { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public bool AllowOnlyMatch3 { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public string EnemyJson { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int EnemyWinstreak { get; private set; }
        }

        /// <summary>
        /// Underlying values follow declaration order from 0: Connected 0, InvalidSession 1,
        /// AlreadyInAnotherSession 2, GameEnded 3. Inserting or reordering members changes them.
        /// </summary>
        public enum StatusType
        {
            Connected,
            InvalidSession,
            AlreadyInAnotherSession,
            GameEnded
        }
    }

    public sealed class GameEnd : Message
    {
        /// <summary>
        /// Asks for a response. When the object travels inside ConnectionStatus, it keeps that flag
        /// and its other base fields within the outer message.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public GameEnd(string sessionId, StatusType status, RewardInfo reward, bool surrender)
        {
            SessionId = sessionId;
            Status = status;
            Reward = reward;
            Surrender = surrender;
            NeedResponse = true;
        }

        [Newtonsoft.Json.JsonProperty]
        public string SessionId { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public StatusType Status { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public RewardInfo Reward { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public bool Surrender { get; private set; }

        public sealed class RewardInfo
        {
            /// <summary>
            /// The JSON constructor has no chest or treasury parameters, so it starts Chest at -1
            /// and Treasury at null. Both are marked JSON properties, so values present in the JSON
            /// are assigned afterwards, and -1 remains only when the JSON has no chest.
            /// </summary>
            [Newtonsoft.Json.JsonConstructor]
            public RewardInfo(int glory, int gold, int diamond, int[] heroes, int[] items)
            {
                Glory = glory;
                Gold = gold;
                Diamond = diamond;
                Heroes = heroes;
                Items = items;
                Chest = -1;
                Treasury = null;
            }

            /// <summary>
            /// Always yields non-null, empty hero and item arrays: new RewardInfo(10, 50, 0, 3, t)
            /// gives Heroes and Items of length 0, Chest 3 and Treasury t. Progress.Treasury
            /// resolves within the Protocol namespace to Protocol.Progress.Treasury.
            /// </summary>
            public RewardInfo(int glory, int gold, int diamond, int chest, Progress.Treasury treasury)
            {
                Glory = glory;
                Gold = gold;
                Diamond = diamond;
                Heroes = new int[0];
                Items = new int[0];
                Chest = chest;
                Treasury = treasury;
            }

            [Newtonsoft.Json.JsonProperty]
            public int Glory { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int Gold { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int Diamond { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int[] Heroes { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int[] Items { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int Chest { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public Progress.Treasury Treasury { get; private set; }
        }

        /// <summary>
        /// Values are Victory 0, Defeat 1 and InternalError 2 in declaration order.
        /// </summary>
        public enum StatusType
        {
            Victory,
            Defeat,
            InternalError
        }
    }

    public sealed class GameState : Message
    {
        /// <summary>
        /// GameState is a Message but is also nested in ConnectionStatus; there its Id, RequestId
        /// and NeedResponse are written inside the outer object too. NeedResponse is left false
        /// here.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public GameState(FieldState field, int manaAdditionRandomSeed, PlayerState player, PlayerState enemy)
        {
            Field = field;
            ManaAdditionRandomSeed = manaAdditionRandomSeed;
            Player = player;
            Enemy = enemy;
        }

        [Newtonsoft.Json.JsonProperty]
        public FieldState Field { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public int ManaAdditionRandomSeed { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public PlayerState Player { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public PlayerState Enemy { get; private set; }

        public sealed class FieldState
        {
            /// <summary>
            /// Each class has its own bit (1, 2, 4, 8, 16), so ClassAll = 31 is all five together.
            /// Kinds include a family bit: LineVertical = 64 | 256 = 320, LineHorizontal = 576,
            /// Bomb = 1088 and CleanUp = 128 | 4096 = 4224, so (rune &amp; Bonus) != 0 holds for
            /// both lines and the bomb. A specific kind needs all its bits compared, as in (rune
            /// &amp; LineVertical) == LineVertical. Wild is 0x8000, the top bit of the ushort.
            /// </summary>
            [Flags]
            public enum Rune : ushort
            {
                Empty = 0,
                ClassWarrior = 1,
                ClassBerserk = 2,
                ClassRanger = 4,
                ClassThief = 8,
                ClassWizard = 16,
                ClassAll = 31,
                Bonus = 64,
                Super = 128,
                LineVertical = Bonus | 256,
                LineHorizontal = Bonus | 512,
                Bomb = Bonus | 1024,
                CleanUp = Super | 4096,
                Wild = 0x8000
            }

            /// <summary>
            /// Runes is stored as a flat array with no width or height beside it; RandomSeed
            /// travels with it as a separate int.
            /// </summary>
            [Newtonsoft.Json.JsonConstructor]
            public FieldState(int randomSeed, Rune[] runes)
            {
                RandomSeed = randomSeed;
                Runes = runes;
            }

            [Newtonsoft.Json.JsonProperty]
            public int RandomSeed { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public Rune[] Runes { get; private set; }
        }

        public sealed class ModifierState
        {
            /// <summary>
            /// Keeps a modifier as two separate amounts rather than one signed total, so a positive
            /// and a negative effect can both be present at once.
            /// </summary>
            [Newtonsoft.Json.JsonConstructor]
            public ModifierState(int positive, int negative)
            {
                Positive = positive;
                Negative = negative;
            }

            [Newtonsoft.Json.JsonProperty]
            public int Positive { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int Negative { get; private set; }
        }

        public sealed class HeroState
        {
            /// <summary>
            /// Each stat is a ModifierState pair with a flat and a Persent variant, covering mana
            /// gain, mana deprive, mana per rune, damage, ability damage, periodic damage and
            /// health. The long parameter list must keep names matching the properties, because
            /// Newtonsoft pairs each parameter with its property by name.
            /// </summary>
            [Newtonsoft.Json.JsonConstructor]
            public HeroState(int id, int mana, ModifierState manaGetting, ModifierState manaGettingPersent,
                ModifierState manaDeprive, ModifierState manaDeprivePersent, ModifierState manaGettingForRunes,
                ModifierState manaGettingForRunesPersent, ModifierState damage, ModifierState damagePersent,
                ModifierState abilityDamage, ModifierState abilityDamagePersent, ModifierState periodicDamage,
                ModifierState periodicDamagePersent, ModifierState health, ModifierState healthPersent)
            {
                Id = id;
                Mana = mana;
                ManaGetting = manaGetting;
                ManaGettingPersent = manaGettingPersent;
                ManaDeprive = manaDeprive;
                ManaDeprivePersent = manaDeprivePersent;
                ManaGettingForRunes = manaGettingForRunes;
                ManaGettingForRunesPersent = manaGettingForRunesPersent;
                Damage = damage;
                DamagePersent = damagePersent;
                AbilityDamage = abilityDamage;
                AbilityDamagePersent = abilityDamagePersent;
                PeriodicDamage = periodicDamage;
                PeriodicDamagePersent = periodicDamagePersent;
                Health = health;
                HealthPersent = healthPersent;
            }

            [Newtonsoft.Json.JsonProperty]
            public int Id { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int Mana { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState ManaGetting { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState ManaGettingPersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState ManaDeprive { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState ManaDeprivePersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState ManaGettingForRunes { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState ManaGettingForRunesPersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState Damage { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState DamagePersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState AbilityDamage { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState AbilityDamagePersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState PeriodicDamage { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState PeriodicDamagePersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState Health { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState HealthPersent { get; private set; }
        }

        public sealed class PlayerState
        {
            /// <summary>
            /// Health and HealthMax are independent ints, and no check here keeps one within the
            /// other. Heroes is null or empty whenever the JSON makes it so.
            /// </summary>
            [Newtonsoft.Json.JsonConstructor]
            public PlayerState(int health, int healthMax, ModifierState attack, ModifierState attackPersent,
                ModifierState defence, ModifierState defencePersent, ModifierState experience,
                ModifierState experiencePersent, HeroState[] heroes)
            {
                Health = health;
                HealthMax = healthMax;
                Attack = attack;
                AttackPersent = attackPersent;
                Defence = defence;
                DefencePersent = defencePersent;
                Experience = experience;
                ExperiencePersent = experiencePersent;
                Heroes = heroes;
            }

            [Newtonsoft.Json.JsonProperty]
            public int Health { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public int HealthMax { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState Attack { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState AttackPersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState Defence { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState DefencePersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState Experience { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public ModifierState ExperiencePersent { get; private set; }

            [Newtonsoft.Json.JsonProperty]
            public HeroState[] Heroes { get; private set; }
        }
    }

    public sealed class NextTurn : Message
    {
        /// <summary>
        /// The two flags are independent, and NeedResponse stays at the base default of false.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public NextTurn(bool youTurn, bool timeIsOut)
        {
            YouTurn = youTurn;
            TimeIsOut = timeIsOut;
        }

        [Newtonsoft.Json.JsonProperty]
        public bool YouTurn { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public bool TimeIsOut { get; private set; }
    }

    public sealed class NotInGame : Message
    {
    }

    public sealed class TurnState : Message
    {
        /// <summary>
        /// Adds AlreadyMoved and a float Timer to the turn-owner flag. The object can stand alone
        /// or ride inside ConnectionStatus next to a GameState.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public TurnState(bool youTurn, bool alreadyMoved, float timer)
        {
            YouTurn = youTurn;
            AlreadyMoved = alreadyMoved;
            Timer = timer;
        }

        [Newtonsoft.Json.JsonProperty]
        public bool YouTurn { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public bool AlreadyMoved { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public float Timer { get; private set; }
    }

    public sealed class WrongMove : Message
    {
        /// <summary>
        /// Holds the rejected Move whole, so the reply includes its From and To cells and that
        /// move's own base fields. The Move property shares its name with the Move type, and C#
        /// resolves the name by context.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public WrongMove(ReasonType reason, Move move)
        {
            Reason = reason;
            Move = move;
        }

        [Newtonsoft.Json.JsonProperty]
        public ReasonType Reason { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public Move Move { get; private set; }

        /// <summary>
        /// Values run from 0 to 4 in declaration order, so InvalidCoords is 0 and InternalError is
        /// 4.
        /// </summary>
        public enum ReasonType
        {
            InvalidCoords,
            RunesAreNotAdjacent,
            NoCombinations,
            NotYourTurn,
            InternalError
        }
    }

    public sealed class AnimationsOver : Message
    {
    }

    public sealed class ConnectToSession : Message
    {
        /// <summary>
        /// Leaves NeedResponse at the base default of false and carries only the session id string,
        /// which may be null.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConnectToSession(string sessionId)
        {
            SessionId = sessionId;
        }

        [Newtonsoft.Json.JsonProperty]
        public string SessionId { get; private set; }
    }

    public sealed class GameScreenLoaded : Message
    {
    }

    public sealed class Surrender : Message
    {
        /// <summary>
        /// Carries no data; like SynchronizeGame below, its constructor only sets NeedResponse to
        /// true.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public Surrender()
        {
            NeedResponse = true;
        }
    }

    public sealed class SynchronizeGame : Message
    {
        [Newtonsoft.Json.JsonConstructor]
        public SynchronizeGame()
        {
            NeedResponse = true;
        }
    }
}
