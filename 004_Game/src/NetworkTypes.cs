/*
 * Holds the client's two protocol message tables. ServerMessageType values map to their S-prefixed
 * packet types. ClientMessageType values map to their packet type plus an envelope instance whose
 * Create wraps a received packet in a new envelope of the same kind. Both tables are filled once
 * in the constructor and are not changed anywhere in this class.
 */
using System.Collections.Generic;
using Elsarex.Net.Protocol;

public class NetworkTypes
{
    /// <summary>
    /// Keyed by ServerMessageType. The readonly modifier fixes only the reference, so any code
    /// holding a NetworkTypes can still change the dictionary itself.
    /// </summary>
    public readonly Dictionary<ServerMessageType, NetworkServerMessageType> serverMessagesTypes;
    /// <summary>
    /// Keyed by ClientMessageType. Each value pairs the packet type with one envelope instance
    /// created here without a packet. Calling Create on that instance returns a new envelope for
    /// each packet, as the envelope classes' Create methods show.
    /// </summary>
    public readonly Dictionary<ClientMessageType, NetworkClientMessageType> clientMessagesTypes;

    /// <summary>
    /// The collection initializers call Add for each entry, so a repeated key would throw
    /// ArgumentException when a NetworkTypes is constructed.
    /// </summary>
    public NetworkTypes()
    {
        // There are 22 entries, and names do not always line up: ReceiveItem maps to
        // SCheatReceiveItem, and BuyInventorySlots maps to SBuyInventory, while the client table
        // uses BuyInventory. A message type not listed has no packet type in this table.
        serverMessagesTypes = new Dictionary<ServerMessageType, NetworkServerMessageType>
        {
            {ServerMessageType.NewPlayer, new NetworkServerMessageType(typeof (SNewPlayer))},
            {ServerMessageType.KnownPlayer, new NetworkServerMessageType(typeof (SKnownPlayer))},
            {ServerMessageType.StartPvP, new NetworkServerMessageType(typeof (SStartPvP))},
            {ServerMessageType.GameLoaded, new NetworkServerMessageType(typeof (SGameLoaded))},
            {ServerMessageType.ExitPvP, new NetworkServerMessageType(typeof (SExitPvP)) },
            {ServerMessageType.GiveUp, new NetworkServerMessageType(typeof (SGiveUp)) },
            {ServerMessageType.Update, new NetworkServerMessageType(typeof (SUpdate))},
            { ServerMessageType.Move, new NetworkServerMessageType(typeof(SMove)) },
            { ServerMessageType.Ping, new NetworkServerMessageType(typeof(SPing)) },
            { ServerMessageType.ReceiveItem, new NetworkServerMessageType(typeof(SCheatReceiveItem)) },
            { ServerMessageType.SellItem, new NetworkServerMessageType(typeof(SSellItem)) },
            { ServerMessageType.ReforgeItem, new NetworkServerMessageType(typeof(SReforgeItem)) },
            { ServerMessageType.BuyChest, new NetworkServerMessageType(typeof(SBuyChest)) },
            { ServerMessageType.BuyInventorySlots, new NetworkServerMessageType(typeof(SBuyInventory)) },
            { ServerMessageType.BuySku, new NetworkServerMessageType(typeof(SBuySku)) },
            { ServerMessageType.AnimationsOver, new NetworkServerMessageType(typeof(SAnimationsOver)) },
            { ServerMessageType.ReadyToFight, new NetworkServerMessageType(typeof(SReadyToFight)) },
            { ServerMessageType.GameState, new NetworkServerMessageType(typeof(SGameState)) },
            { ServerMessageType.StatisticsSession, new NetworkServerMessageType(typeof(SStatisticsSession))},
            { ServerMessageType.FakeEndPvP, new NetworkServerMessageType(typeof(SFakeEndPvP))},
            { ServerMessageType.FakeMove, new NetworkServerMessageType(typeof(SFakeMove))},
            { ServerMessageType.FakeSync, new NetworkServerMessageType(typeof(SFakeSync))}
        };

        // There are 26 entries. For example, a received Ping finds typeof(CPing) and the
        // CPingEnvelope instance. Create(packet) then returns a new CPingEnvelope whose Handle
        // casts Packet to CPing, and a packet of another type would throw InvalidCastException.
        // CInitEnvelope has no entry, because its Handle is called from the NewPlayer and
        // KnownPlayer envelopes. Four envelopes from Net.Envelopes.Client are written with full
        // names.
        clientMessagesTypes = new Dictionary<ClientMessageType, NetworkClientMessageType>
        {
            { ClientMessageType.SessionInvalid, new NetworkClientMessageType(typeof(CSessionInvalid), new CSessionInvalidEnvelope()) },
            {ClientMessageType.NewPlayer, new NetworkClientMessageType(typeof (CNewPlayer), new CNewPlayerEnvelope()) },
            {ClientMessageType.KnownPlayer, new NetworkClientMessageType(typeof (CKnownPlayer), new CKnownPlayerEnvelope()) },
            {ClientMessageType.StartPvP, new NetworkClientMessageType(typeof (CStartPvP), new CStartPvPEnvelope()) },
            {ClientMessageType.ExitPvP, new NetworkClientMessageType(typeof (CExitPvP), new CExitPvPEnvelope())},
            {ClientMessageType.NextTurn, new NetworkClientMessageType(typeof (CNextTurn), new CNextTurnEnvelope()) },
            {ClientMessageType.Move, new NetworkClientMessageType(typeof (CMove), new CMoveEnvelope()) },
            {ClientMessageType.YouWin, new NetworkClientMessageType(typeof (CYouWin), new CYouWinEnvelope()) },
            {ClientMessageType.YouLose, new NetworkClientMessageType(typeof (CYouLose), new CYouLoseEnvelope()) },
            {ClientMessageType.NoUpdate, new NetworkClientMessageType(typeof (CNoUpdate), new CNoUpdateEnvelope()) },
            {ClientMessageType.Ping, new NetworkClientMessageType(typeof (CPing), new CPingEnvelope()) },
            {ClientMessageType.WrongPacket, new NetworkClientMessageType(typeof (CWrongPacket), new CWrongPacketEnvelope())},
            { ClientMessageType.InternalError, new NetworkClientMessageType(typeof (CInternalError), new CInternalErrorEnvelope()) },
            { ClientMessageType.ReceiveItem, new NetworkClientMessageType(typeof (CCheatReceiveItem), new CReceiveItemEnvelope()) },
            { ClientMessageType.SellItem, new NetworkClientMessageType(typeof (CSellItem), new CSellItemEnvelope()) },
            { ClientMessageType.ReforgeItem, new NetworkClientMessageType(typeof (CReforgeItem), new CReforgeItemEnvelope()) },
            { ClientMessageType.BuyChest, new NetworkClientMessageType(typeof (CBuyChest), new CBuyChestEnvelope()) },
            { ClientMessageType.BuyInventory, new NetworkClientMessageType(typeof (CBuyInventory), new CBuyInventoryEnvelope()) },
            { ClientMessageType.BuySku, new NetworkClientMessageType(typeof (CBuySku), new Net.Envelopes.Client.CBuySkuEnvelope()) },
            { ClientMessageType.ReadyToFight, new NetworkClientMessageType(typeof (CReadyToFight), new Net.Envelopes.Client.CReadyToFightEnvelope()) },
            { ClientMessageType.TimeIsOver, new NetworkClientMessageType(typeof (CTimeIsOver), new Net.Envelopes.Client.CTimeIsOverEnvelope()) },
            { ClientMessageType.ReturnPvpQueue, new NetworkClientMessageType(typeof (CReturnPvpQueue), new Net.Envelopes.Client.CReturnPvPQueueEnvelope()) },
            { ClientMessageType.GameState, new NetworkClientMessageType(typeof (CGameState), new CGameStateEnvelope())},
            { ClientMessageType.FakeStartPvP, new NetworkClientMessageType(typeof (CFakeStartPvP), new CFakeStartPvPEnvelope())},
            { ClientMessageType.FakeMove, new NetworkClientMessageType(typeof (CFakeMove), new CFakeMoveEnvelope())},
            { ClientMessageType.FakeSync, new NetworkClientMessageType(typeof (CFakeSync), new CFakeSyncEnvelope())}
        };
    }
}
