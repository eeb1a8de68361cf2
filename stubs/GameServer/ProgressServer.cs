/*
 * Stand-in game server: the progress server the client keeps connected (ClientProgress). It checks
 * the auth token, hands out configs the client lacks, gives a new profile its player id, answers
 * ping with the server time, keeps each player's winstreak, treasury and event progress, answers
 * purchase validation, and plays matchmaking: a duel finds a server bot built from the player's own
 * progress, and a ready player is sent to a session of the PvP server. An event battle's damage goes
 * to the event's health and the player's scores; an event whose health is gone is finished, and its
 * players get their EventReward by their place, pushed at once and again with their event progress
 * until they report it received. A duel's end that moves a player's winstreak is pushed to the
 * player's connections as its WinstreakState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Protocol;
using Protocol.Common;
using Protocol.Matchmaking;
using Protocol.Progress;

namespace GameServer
{
    public sealed class ProgressServer : TcpServer
    {
        private const int SEARCH_TIMER = 30;
        private const int ENEMY_FOUND_DELAY_MS = 2000;
        private const long DAY_MS = 24L * 60 * 60 * 1000;
        private const long DEFAULT_CHEST_OPENING_MS = 60L * 60 * 1000;
        private const int CHEST_GOLD = 100;
        private const int UNIQUE_SKU_STOCK = 100;

        /// <summary> A player waiting in the duel arena and the bot offered to them. </summary>
        private sealed class ArenaEntry
        {
            public string ProgressJson;
            public string EnemyJson;
            public int Search;
        }

        private readonly Dictionary<Connection, ArenaEntry> arena = new Dictionary<Connection, ArenaEntry>();
        private static readonly HashSet<Connection> connections = new HashSet<Connection>();
        private readonly PvPServer pvp;

        public ProgressServer(PvPServer pvp)
        {
            this.pvp = pvp;
        }

        protected override string Name { get { return "progress"; } }

        protected override void OnClosed(Connection connection)
        {
            lock(State.Lock)
            {
                arena.Remove(connection);
                connections.Remove(connection);
            }
        }

        protected override IEnumerable<Message> Handle(Connection connection, Message message)
        {
            if(message is DeliveryConfirmation)
                return null;

            if(message is SayGoodbye)
            {
                connection.Close();
                return null;
            }

            var ping = message as Ping;
            if(ping != null)
                return Ping(ping);

            var auth = message as Auth;
            if(auth != null)
                return Authorize(connection, auth);

            if(connection.Session == null)
                return new Message[] { new AuthorizationRequired(AuthorizationRequired.ReasonType.GeneralError) };

            lock(State.Lock)
            {
                var player = State.GetPlayer(connection.Session);

                var configs = message as SynchronizeConfigs;
                if(configs != null)
                    return SynchronizeConfigs(configs);

                var progress = message as SynchronizeProgress;
                if(progress != null)
                    return SynchronizeProgress(connection.Session, player, progress);

                // Everything below belongs to a player; a new profile gets its id by
                // SynchronizeProgress first.
                if(player == null)
                    return new Message[] { new InvalidPlayerId() };

                if(message is WinstreakQuery)
                    return new Message[] { new WinstreakState(player.WinstreakStep, player.WinstreakEndDate) };
                if(message is WinstreakDrop)
                {
                    player.WinstreakStep = 0;
                    player.WinstreakEndDate = 0;
                    return null;
                }

                if(message is TreasuryQuery)
                    return new Message[] { Treasury(player) };
                if(message is TreasurySlotUnlock)
                {
                    if(player.Chests.Length < 3)
                        Array.Resize(ref player.Chests, 3);
                    return new Message[] { Treasury(player) };
                }
                if(message is TreasuryDailyLoginBonus)
                {
                    if(State.Now >= player.DailyBonusTime)
                        player.DailyBonusTime = State.Now + DAY_MS;
                    return new Message[] { Treasury(player) };
                }
                var addChest = message as TreasuryAddChest;
                if(addChest != null)
                    return new Message[] { AddChest(player, addChest.ChestId) };
                var openChest = message as TreasuryOpenChest;
                if(openChest != null)
                    return new Message[] { OpenChest(player, openChest.Slot, openChest.Immediately) };
                var dropChest = message as TreasuryDropChest;
                if(dropChest != null)
                {
                    if(dropChest.Slot < 0)
                        player.ExtraChest = null;
                    else if(dropChest.Slot < player.Chests.Length)
                        player.Chests[dropChest.Slot] = null;
                    return new Message[] { Treasury(player) };
                }

                var purchases = message as PurchasesBatch;
                if(purchases != null)
                    return new Message[] { Validate(purchases) };

                var eventsQuery = message as EventsProgressQuery;
                if(eventsQuery != null)
                    return EventsProgress(player, eventsQuery);
                var skuQuery = message as UniqueSkuProgressQuery;
                if(skuQuery != null)
                    return new Message[] { new UniqueSkuProgress(skuQuery.EventId, UNIQUE_SKU_STOCK) };
                var ratingQuery = message as RatingQuery;
                if(ratingQuery != null)
                    return new Message[] { Rating(player, ratingQuery) };
                var attemptsBought = message as EventAttemptsBought;
                if(attemptsBought != null)
                    return new Message[] { AttemptsBought(player, attemptsBought) };
                var rewardReceived = message as EventRewardReceived;
                if(rewardReceived != null)
                {
                    EventState e;
                    if(player.Events.TryGetValue(rewardReceived.EventId, out e))
                        e.RewardReceived = true;
                    return null;
                }

                var enter = message as EnterTheArena;
                if(enter != null)
                    return EnterTheArena(connection, player, enter);
                var ready = message as ReadyToFight;
                if(ready != null)
                    return ReadyToFight(connection, player, ready);
                var exit = message as ExitFromArena;
                if(exit != null)
                {
                    var wasInArena = arena.Remove(connection);
                    return new Message[] { wasInArena ? (Message)new ConfirmationOfExitFromArena(true, exit.Arena) : new NotInArena() };
                }

                if(message is GameEndReceived)
                    return null;
            }

            Log.Write(Name, "no answer for " + message.GetType().Name);
            return null;
        }

        private static IEnumerable<Message> Ping(Ping ping)
        {
            if(State.IsOldClient(ping.Version))
                yield return new NewVersionAvailable(State.ServerVersion, State.ReleaseNotes);

            if(ping.NeedResponse)
                yield return new Ping(State.ServerVersion ?? ping.Version);

            yield return new ServerDateTime(State.Now);
        }

        private static IEnumerable<Message> Authorize(Connection connection, Auth auth)
        {
            AuthSession session;
            lock(State.Lock)
                State.Sessions.TryGetValue(auth.Token ?? string.Empty, out session);

            if(session == null || (!string.IsNullOrEmpty(auth.PlayerId) && auth.PlayerId != session.PlayerId))
            {
                connection.Session = null;
                return new Message[] { new AuthorizationRequired(AuthorizationRequired.ReasonType.InvalidToken) };
            }

            connection.Session = session;
            lock(State.Lock)
                connections.Add(connection);
            return new Message[] { new DeliveryConfirmation(auth.Id), new ServerDateTime(State.Now) };
        }

        private static IEnumerable<Message> SynchronizeConfigs(SynchronizeConfigs configs)
        {
            if(State.Configs == null || configs.AllConfigsSha1 == State.Configs.AllConfigsSha1)
                return null;

            return new Message[] { new ConfigsUpdate(State.Configs) };
        }

        private static IEnumerable<Message> SynchronizeProgress(AuthSession session, Player player, SynchronizeProgress progress)
        {
            if(player != null)
            {
                player.ProgressJson = progress.PlayerProgressJson;
                return null;
            }

            player = State.AddPlayer(State.NewId(), session.PlatformPlayerId);
            player.ProgressJson = progress.PlayerProgressJson;
            session.PlayerId = player.Id;
            return new Message[] { new NewPlayerId(player.Id) };
        }

        #region Treasury

        private static Treasury Treasury(Player player)
        {
            return State.Make<Treasury>(new { Chests = player.Chests, ExtraChest = player.ExtraChest, DailyBonusTime = player.DailyBonusTime });
        }

        private static long ChestOpeningTime(int chestId)
        {
            var minutes = ConfigObjects(State.Configs == null ? null : State.Configs.BaseConfigs)
                .Where(o => Number(o, "id") == chestId && Number(o, "openingTimeMinutes") != null)
                .Select(o => Number(o, "openingTimeMinutes").Value).FirstOrDefault();
            return minutes > 0 ? minutes * 60 * 1000 : DEFAULT_CHEST_OPENING_MS;
        }

        private static TreasureAddedChest AddChest(Player player, int chestId)
        {
            var chest = new Treasury.Chest(chestId, ChestOpeningTime(chestId), long.MaxValue);
            var slot = Array.IndexOf(player.Chests, null);
            if(slot >= 0)
            {
                player.Chests[slot] = chest;
                return new TreasureAddedChest(TreasureAddedChest.ResultType.Added, chestId, slot, Treasury(player));
            }

            if(player.ExtraChest == null)
            {
                player.ExtraChest = chest;
                return new TreasureAddedChest(TreasureAddedChest.ResultType.Added | TreasureAddedChest.ResultType.NotEnoughSlots, chestId, -1, Treasury(player));
            }

            return new TreasureAddedChest(TreasureAddedChest.ResultType.NotEnoughSlots, chestId, -1, Treasury(player));
        }

        private static TreasureChest OpenChest(Player player, int slot, bool immediately)
        {
            var chest = slot < 0 ? player.ExtraChest : slot < player.Chests.Length ? player.Chests[slot] : null;
            if(chest == null)
                return new TreasureChest(slot, 0, TreasureChest.StateType.SlotIsEmpty, 0);

            var now = State.Now;
            if(immediately || (chest.Timer != long.MaxValue && now >= chest.Timer))
            {
                if(slot < 0)
                    player.ExtraChest = null;
                else
                    player.Chests[slot] = null;
                return new TreasureChest(slot, chest.Id, chest.OpeningTime, chest.Timer, CHEST_GOLD, new int[0], new int[0]);
            }

            if(chest.Timer != long.MaxValue)
                return new TreasureChest(slot, chest.Id, TreasureChest.StateType.TimerStarted, chest.OpeningTime, chest.Timer);

            if(slot < 0 || player.Chests.Any(c => c != null && c.Timer != long.MaxValue && now < c.Timer))
                return new TreasureChest(slot, chest.Id, TreasureChest.StateType.AnotherChestInProgress, chest.OpeningTime, chest.Timer);

            chest = player.Chests[slot] = new Treasury.Chest(chest.Id, chest.OpeningTime, now + chest.OpeningTime);
            return new TreasureChest(slot, chest.Id, TreasureChest.StateType.TimerStarted, chest.OpeningTime, chest.Timer);
        }

        #endregion

        /// <summary>
        /// The stand-in can't check a store receipt, so every purchase saved on the client comes back
        /// validated as invalid: the client then never credits an unverified purchase. Purchases the
        /// client reports as delivered or consumed are taken as they are (no answer for them).
        /// </summary>
        private static PurchasesBatch Validate(PurchasesBatch batch)
        {
            var purchases = (batch.Purchases ?? new Purchase[0]).Where(p => p.CurrentStatus == Purchase.Status.SavedOnClient).Select(p => new Purchase(p.PurchaseId, p.ProductSku, p.Store,
                Purchase.Status.Validated, Purchase.ValidationResult.Invalid, p.Token, p.Signature, p.Price));
            return new PurchasesBatch(purchases.ToArray());
        }

        #region Events

        /// <summary> Objects of the configs' JSON texts, each with the properties the settings Loader reads. </summary>
        internal static IEnumerable<JObject> ConfigObjects(IEnumerable<string> texts)
        {
            foreach(var text in texts ?? new string[0])
            {
                JToken root;
                try
                {
                    root = JToken.Parse(text);
                }
                catch(Exception)
                {
                    continue;
                }

                var container = root as JContainer;
                if(container == null)
                    continue;
                foreach(var o in container.DescendantsAndSelf().OfType<JObject>())
                    yield return o;
            }
        }

        /// <summary> An integer property of a config object; null when it is missing or not an integer. </summary>
        internal static long? Number(JObject o, string key)
        {
            var value = o[key];
            return value != null && value.Type == JTokenType.Integer ? (long?)value : null;
        }

        /// <summary> The events the configs hold: objects with an eventId. </summary>
        internal static Dictionary<int, JObject> Events()
        {
            var events = new Dictionary<int, JObject>();
            // The shipped settings keep their events among the base configs.
            foreach(var o in ConfigObjects(State.Configs == null ? null : State.Configs.BaseConfigs.Concat(State.Configs.EventsConfigs)))
            {
                var id = Number(o, "eventId");
                if(id.HasValue && id.Value >= 0)
                    events[(int)id.Value] = o;
            }
            return events;
        }

        internal static EventState EventOf(Player player, int eventId, JObject settings)
        {
            EventState e;
            if(!player.Events.TryGetValue(eventId, out e))
            {
                e = new EventState { Health = Number(settings, "eventStartingHealth") ?? -1 };
                player.Events[eventId] = e;
            }

            var attemptTimer = Number(settings, "attemptTimer") ?? 30L * 60 * 1000;
            if(e.AttemptsCount < 1 && e.AttemptTimer > 0 && State.Now >= e.AttemptTimer)
            {
                e.AttemptsCount = 1;
                e.AttemptTimer = 0;
            }
            else if(e.AttemptsCount < 1 && e.AttemptTimer == 0)
                e.AttemptTimer = State.Now + attemptTimer;

            return e;
        }

        private static IEnumerable<Message> EventsProgress(Player player, EventsProgressQuery query)
        {
            if(query.Progress != null)
                player.ProgressJson = query.Progress.PlayerProgressJson;

            var replies = new List<Message>();
            foreach(var pair in Events())
            {
                if(query.EventId >= 0 && query.EventId != pair.Key)
                    continue;

                var e = EventOf(player, pair.Key, pair.Value);
                replies.Add(new EventProgress(pair.Key, 0, e.IsFinished, e.Health, e.Scores, Place(player, pair.Key),
                    e.AttemptTimer > 0 ? e.AttemptTimer - State.Now : 0, e.AttemptsCount));
                if(e.IsFinished && !e.RewardReceived)
                    replies.Add(EventReward(player, pair.Key, pair.Value));
            }
            return replies;
        }

        private static long Place(Player player, int eventId)
        {
            EventState mine;
            if(!player.Events.TryGetValue(eventId, out mine))
                return -1;

            return 1 + State.Players.Values.Count(p =>
            {
                EventState e;
                return p != player && p.Events.TryGetValue(eventId, out e) && e.Scores > mine.Scores;
            });
        }

        private static Message Rating(Player player, RatingQuery query)
        {
            if(query.Rating != RatingQuery.RatingType.Event)
                return new RatingNotAvailable(query.Rating, RatingNotAvailable.ReasonType.InternalError);
            if(!Events().ContainsKey(query.EventId))
                return new RatingNotAvailable(query.EventId, RatingNotAvailable.ReasonType.InvalidEventId);

            if(query.Progress != null)
                player.ProgressJson = query.Progress.PlayerProgressJson;

            var players = State.Players.Values
                .Where(p => p.Events.ContainsKey(query.EventId))
                .OrderByDescending(p => p.Events[query.EventId].Scores)
                .Select((p, i) => new Rating.PlayerInfo(ProgressValue(p.ProgressJson, "name") ?? "Player", i + 1,
                    (int)(ProgressLong(p.ProgressJson, "gradesCollected") ?? 0), p.Events[query.EventId].Scores, Protocol.Progress.Rating.PlayerInfo.InfoType.None));
            return new Rating(query.EventId, players.ToArray());
        }

        private static Message AttemptsBought(Player player, EventAttemptsBought message)
        {
            // Attempts are bought for the first event of the arena's kind the player has.
            foreach(var pair in Events())
            {
                EventState e;
                if(player.Events.TryGetValue(pair.Key, out e) && ArenaOf(pair.Value) == message.Arena)
                {
                    e.AttemptsCount++;
                    e.AttemptTimer = 0;
                    return new EventAttemptsBoughtStatus(message.Arena, EventAttemptsBoughtStatus.StatusType.Successfull, message.PurchaseMethod);
                }
            }
            return new EventAttemptsBoughtStatus(message.Arena, EventAttemptsBoughtStatus.StatusType.NotAvailable, message.PurchaseMethod);
        }

        /// <summary>
        /// An event battle's damage to the event's enemy: the player's scores grow by it and the
        /// event's health, shared by its players, falls by it. The event is finished when its
        /// health is gone, and each of its players is sent its reward.
        /// </summary>
        internal static void EventBattleEnded(string playerId, int eventId, long damage)
        {
            Player player;
            JObject settings;
            if(playerId == null || !State.Players.TryGetValue(playerId, out player) || !Events().TryGetValue(eventId, out settings))
                return;

            var mine = EventOf(player, eventId, settings);
            mine.Scores += damage;
            var health = Math.Max(0, mine.Health - damage);
            var finished = mine.Health >= 0 && health == 0;
            foreach(var p in State.Players.Values)
            {
                EventState e;
                if(!p.Events.TryGetValue(eventId, out e))
                    continue;
                if(e.Health >= 0)
                    e.Health = health;
                e.IsFinished |= finished;
            }

            if(finished)
                foreach(var c in connections)
                {
                    var p = State.GetPlayer(c.Session);
                    EventState e;
                    if(p != null && p.Events.TryGetValue(eventId, out e) && !e.RewardReceived)
                        c.Send(EventReward(p, eventId, settings));
                }
        }

        /// <summary>
        /// A finished event's reward for the player: the reward of its place in the first group
        /// (a reward's maxTurns is the last place it goes to; without them, one reward a place and
        /// the last one for every place after), or none for a player who scored nothing.
        /// </summary>
        private static EventReward EventReward(Player player, int eventId, JObject settings)
        {
            var e = player.Events[eventId];
            var place = Place(player, eventId);
            var rewards = settings.SelectTokens("groups[0].rewards[*]").OfType<JObject>().ToList();
            if(e.Scores <= 0 || rewards.Count == 0)
                return new EventReward(eventId, Protocol.Common.EventReward.StatusType.RewardIsNotDeserved, e.Scores, place, 0, 0, new int[0], new int[0]);

            var reward = rewards.FirstOrDefault(r => Number(r, "maxTurns") >= place) ?? rewards[(int)Math.Min(place - 1, rewards.Count - 1)];
            var ids = new Func<string, int[]>(key => reward[key] == null ? new int[0] : reward[key].Values<int>().ToArray());
            return State.Make<EventReward>(new
            {
                EventId = eventId, Status = Protocol.Common.EventReward.StatusType.YouGetReward, Scores = e.Scores, Place = place,
                Gold = (int)(Number(reward, "soft") ?? 0), Diamond = (int)(Number(reward, "hard") ?? 0), Glory = (int)(Number(reward, "glory") ?? 0),
                Items = ids("items"), Heroes = ids("heroes")
            });
        }

        /// <summary> The arena of an event's settings: its eventType names BigBoss or Invasion. </summary>
        internal static ArenaType ArenaOf(JObject settings)
        {
            var type = settings["eventType"];
            if(type != null && type.Type == JTokenType.String)
                return ((string)type).IndexOf("Invasion", StringComparison.OrdinalIgnoreCase) >= 0 ? ArenaType.Invasion : ArenaType.BigBoss;
            return ArenaType.BigBoss;
        }

        #endregion

        #region Matchmaking

        private IEnumerable<Message> EnterTheArena(Connection connection, Player player, EnterTheArena enter)
        {
            if(enter.Progress != null)
                player.ProgressJson = enter.Progress.PlayerProgressJson;

            if(State.Configs != null && enter.Configs != null && enter.Configs.AllConfigsSha1 != State.Configs.AllConfigsSha1)
                return new Message[] { new KickedFromArena(KickedFromArena.ReasonType.UnsupportedConfigs, enter.Arena) };

            if(enter.Arena != ArenaType.Duel)
                return EnterEventArena(player, enter);

            // A duel costs lives (PlayerSettings' PvP activation cost), which the client sent in its progress.
            if((ProgressLong(player.ProgressJson, "lifes") ?? 0) < Game.Settings.PlayerSettings.Instance.PvpActivationCostLifes)
                return new Message[] { new KickedFromArena(KickedFromArena.ReasonType.NotEnoughLifes, ArenaType.Duel) };

            var entry = new ArenaEntry { ProgressJson = player.ProgressJson };
            arena[connection] = entry;
            FindEnemyLater(connection, entry);
            return new Message[] { new EnqueuedInTheArena(EnqueuedInTheArena.ReasonType.EnterTheArena, ArenaType.Duel, SEARCH_TIMER) };
        }

        private IEnumerable<Message> EnterEventArena(Player player, EnterTheArena enter)
        {
            JObject settings;
            if(!Events().TryGetValue(enter.EventId, out settings) || ArenaOf(settings) != enter.Arena)
                return new Message[] { new KickedFromArena(KickedFromArena.ReasonType.EventIdIsNotValid, enter.Arena) };

            var e = EventOf(player, enter.EventId, settings);
            if(e.AttemptsCount < 1)
                return new Message[] { new EventNotAvailable(enter.EventId, EventNotAvailable.ReasonType.NoAttempts) };

            e.AttemptsCount--;
            var enemyJson = Bot(player.ProgressJson, "Boss");
            var sessionId = pvp.CreateSession(player.Id, enemyJson, enter.Arena, enter.EventId, 0, e.Health > 0 ? e.Health : Duel.HEALTH);
            return new Message[] { new StartFight(State.PvPHost, State.PvPPort, sessionId, new StartFight.EnemyStartInfo(enemyJson), e.Health) };
        }

        private IEnumerable<Message> ReadyToFight(Connection connection, Player player, ReadyToFight ready)
        {
            ArenaEntry entry;
            if(!arena.TryGetValue(connection, out entry) || entry.EnemyJson == null)
                return new Message[] { new NotInArena() };

            switch(ready.Status)
            {
                case DuelReadyStatus.Ready:
                    arena.Remove(connection);
                    var sessionId = pvp.CreateSession(player.Id, entry.EnemyJson, ArenaType.Duel, -1, player.WinstreakStep, Duel.HEALTH);
                    return new Message[] { new StartFight(State.PvPHost, State.PvPPort, sessionId, new StartFight.EnemyStartInfo(entry.EnemyJson), 0) };

                case DuelReadyStatus.SkipEnemy:
                    entry.EnemyJson = null;
                    FindEnemyLater(connection, entry);
                    return new Message[] { new EnqueuedInTheArena(EnqueuedInTheArena.ReasonType.PlayerRefused, ArenaType.Duel, SEARCH_TIMER) };

                default:
                    arena.Remove(connection);
                    return new Message[] { new EnqueuedInTheArena(EnqueuedInTheArena.ReasonType.PlayerRefused, ArenaType.Duel, SEARCH_TIMER) };
            }
        }

        /// <summary> After a short search the bot is found, unless the player left or skipped meanwhile. </summary>
        private void FindEnemyLater(Connection connection, ArenaEntry entry)
        {
            var search = ++entry.Search;
            Task.Delay(ENEMY_FOUND_DELAY_MS).ContinueWith(_ =>
            {
                FoundTheEnemy found;
                lock(State.Lock)
                {
                    ArenaEntry current;
                    if(!arena.TryGetValue(connection, out current) || current != entry || entry.Search != search)
                        return;

                    entry.EnemyJson = Bot(entry.ProgressJson, "Bot");
                    found = new FoundTheEnemy(ArenaType.Duel, entry.EnemyJson, 0, true);
                }
                connection.Send(found);
            });
        }

        /// <summary> A bot enemy: the player's own progress under another name. </summary>
        internal static string Bot(string progressJson, string name)
        {
            try
            {
                var o = JObject.Parse(progressJson);
                var nameProperty = o.Properties().FirstOrDefault(p => string.Equals(p.Name, "name", StringComparison.OrdinalIgnoreCase));
                if(nameProperty != null)
                    nameProperty.Value = name;
                return o.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch(Exception)
            {
                return progressJson;
            }
        }

        internal static string ProgressValue(string progressJson, string key)
        {
            try
            {
                var o = JObject.Parse(progressJson);
                var p = o.Properties().FirstOrDefault(x => string.Equals(x.Name, key, StringComparison.OrdinalIgnoreCase));
                return p != null && p.Value.Type == JTokenType.String ? (string)p.Value : null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        internal static long? ProgressLong(string progressJson, string key)
        {
            try
            {
                var o = JObject.Parse(progressJson);
                var p = o.Properties().FirstOrDefault(x => string.Equals(x.Name, key, StringComparison.OrdinalIgnoreCase));
                return p != null && (p.Value.Type == JTokenType.Integer) ? (long?)p.Value : null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        #endregion

        /// <summary> Applies the end of a PvP game to the player's winstreak and sends the player its new state. </summary>
        internal static void GameEnded(string playerId, bool victory)
        {
            Player player;
            if(playerId == null || !State.Players.TryGetValue(playerId, out player))
                return;

            if(victory)
            {
                player.WinstreakStep++;
                player.WinstreakEndDate = State.Now + DAY_MS;
            }
            else if(player.WinstreakStep == 0 && player.WinstreakEndDate == 0)
                return;
            else
            {
                player.WinstreakStep = 0;
                player.WinstreakEndDate = 0;
            }

            foreach(var c in connections)
                if(State.GetPlayer(c.Session) == player)
                    c.Send(new WinstreakState(player.WinstreakStep, player.WinstreakEndDate));
        }
    }
}
