/*
 * Converts the game's protocol messages to and from the protocol-buffers wire format as part of a
 * protobuf-net TypeModel, with one static Write and one Read overload per message type. Each Write
 * checks the exact runtime type and emits known fields in ascending field-number order. Nested
 * messages are wrapped in StartSubItem/EndSubItem, and each Write ends by appending any unknown
 * fields kept from an earlier read. Each Read loops over field headers, creates its target object
 * on the first field and stores unrecognised fields as extension data, so they survive a
 * read-then-write round trip. Each Write and its Read must agree on every field number and wire
 * type, or the bytes will not read back.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
public sealed partial class ProtocolSerializer : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Writes a move notice with the nested move as field 1 and the server time as field 2. obj
    /// must not be null, because GetType on it would throw. The exact-type check throws before any
    /// byte is written, so a derived instance is never encoded as if it were the base type.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.CFakeMove obj, ProtoBuf.ProtoWriter writer)
    {
        if (obj.GetType() != typeof(Elsarex.Net.Protocol.CFakeMove)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.CFakeMove), obj.GetType());
        // A null move writes nothing for field 1. When the message is read back, the receiving
        // instance keeps whatever move it already held.
        if (obj.move != null)
        {
            // WireType.String marks a length-delimited field. StartSubItem opens the nested scope
            // and EndSubItem closes it once the nested bytes are written, so the header,
            // StartSubItem, the nested Write and EndSubItem must stay together in this order.
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken writeBegin = ProtoBuf.ProtoWriter.StartSubItem(obj.move, writer);
            ProtocolSerializer.Write(obj.move, writer);
            ProtoBuf.ProtoWriter.EndSubItem(writeBegin, writer);
        }
        // serverTime
        {
            // Unlike the reference fields, the time is always written, even at zero. A value of 0
            // becomes header byte 0x10, which is (2 << 3) | 0, followed by a single 0x00.
            long val = obj.serverTime;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt64(val, writer);
        }
        // Puts back the raw bytes of unknown fields that Read stored on obj. They go after the
        // known fields, so fields this code has no case for are not lost when a message is read
        // and then written again.
        ProtoBuf.ProtoWriter.AppendExtensionData(obj, writer);
    }

    /// <summary>
    /// Reads fields until ReadFieldHeader returns 0, which marks the end of the current sub-item or
    /// stream. obj may be null or an instance to fill in. The result is never null: an input with
    /// no fields still produces a fresh instance at the end.
    /// </summary>
    private static Elsarex.Net.Protocol.CFakeMove Read(Elsarex.Net.Protocol.CFakeMove obj, ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    // The instance is created on whichever field arrives first and registered with
                    // the reader through NoteObject. Every case repeats this because the wire does
                    // not fix the order in which fields appear.
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeMove();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    // The current move, if any, is handed to the nested Read as its starting
                    // instance instead of always starting from null.
                    Elsarex.Net.Protocol.RuneMovement current = obj.move;
                    // StartSubItem reads the length prefix and limits the nested Read to those
                    // bytes. EndSubItem returns the reader to the enclosing message, so the pair
                    // must wrap exactly one nested Read.
                    ProtoBuf.SubItemToken readBegin = ProtoBuf.ProtoReader.StartSubItem(reader);
                    Elsarex.Net.Protocol.RuneMovement prop = ProtocolSerializer.Read(current, reader);
                    ProtoBuf.ProtoReader.EndSubItem(readBegin, reader);
                    // The null check keeps the existing move whenever the nested Read yields
                    // nothing.
                    if(prop != null) obj.move = prop;
                    continue;
                case 2:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeMove();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // serverTime
                        long val = reader.ReadInt64();
                        // A repeated field 2 simply overwrites, so the last serverTime on the wire
                        // wins.
                        obj.serverTime = val;
                    }
                    continue;
                default:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeMove();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    // Unknown field numbers are not skipped. Their bytes are kept on obj as
                    // extension data, which Write later appends after the known fields.
                    reader.AppendExtensionData(obj);
                    continue;
            }
        // Reached when no field header was read at all, for example with a zero-length sub-item.
        // The caller still gets a default instance rather than null.
        if(obj == null) {
            obj = new Elsarex.Net.Protocol.CFakeMove();
            ProtoBuf.ProtoReader.NoteObject(obj, reader);
        }
        return obj;
    }

    /// <summary>
    /// Writes a practice match start in field order 1 to 8. The order is the opponent name,
    /// repeated squad entries, the nested field, repeated rune weights, then four numbers that are
    /// always written.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.CFakeStartPvP obj, ProtoBuf.ProtoWriter writer)
    {
        if (obj.GetType() != typeof(Elsarex.Net.Protocol.CFakeStartPvP)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.CFakeStartPvP), obj.GetType());
        // A null name emits nothing. An empty string still emits header 0x0A and a zero length
        // byte, so the two cases read back differently.
        if (obj.enemyName != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(obj.enemyName, writer);
        }
        // Repeated messages are written unpacked: each element gets its own field-2 header and
        // length prefix, so a three-hero list produces three separate field-2 entries. A null list
        // and an empty list both produce no bytes and cannot be told apart on the wire.
        if (obj.enemyHeroes != null) {
            foreach(Elsarex.Net.Protocol.SquadMemberData enemyHeroes in obj.enemyHeroes) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken writeBegin = ProtoBuf.ProtoWriter.StartSubItem(enemyHeroes, writer);
                ProtocolSerializer.Write(enemyHeroes, writer);
                ProtoBuf.ProtoWriter.EndSubItem(writeBegin, writer);
            }
        }
        if (obj.field != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken writeBegin = ProtoBuf.ProtoWriter.StartSubItem(obj.field, writer);
            ProtocolSerializer.Write(obj.field, writer);
            ProtoBuf.ProtoWriter.EndSubItem(writeBegin, writer);
        }
        // Rune weights follow the same unpacked pattern as the squad entries, each as its own
        // field-4 entry.
        if (obj.runeWeights != null) {
            foreach(Elsarex.Net.Protocol.RuneWeight runeWeights in obj.runeWeights) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken writeBegin = ProtoBuf.ProtoWriter.StartSubItem(runeWeights, writer);
                ProtocolSerializer.Write(runeWeights, writer);
                ProtoBuf.ProtoWriter.EndSubItem(writeBegin, writer);
            }
        }
        // enemyWinstrick
        {
            // Int fields go out through WriteInt32 as varints. Values from 0 to 127 take one byte,
            // while a negative value such as -1 is sign-extended to 64 bits and takes ten bytes.
            int val = obj.enemyWinstrick;
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val, writer);
        }
        // enemyRank
        {
            int val = obj.enemyRank;
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val, writer);
        }
        // enemyGrade
        {
            int val = obj.enemyGrade;
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val, writer);
        }
        // serverTime
        {
            // The field-8 header is (8 << 3) | 0 = 64, the single byte 0x40, followed by the
            // varint of the time.
            long val = obj.serverTime;
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt64(val, writer);
        }
        ProtoBuf.ProtoWriter.AppendExtensionData(obj, writer);
    }

    /// <summary>
    /// Fields 2 and 4 append each entry they read to a list. The scalar fields 5 to 8 overwrite, so
    /// if one of them appears twice, the later value is kept.
    /// </summary>
    private static Elsarex.Net.Protocol.CFakeStartPvP Read(Elsarex.Net.Protocol.CFakeStartPvP obj, ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                {
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    string prop = reader.ReadString();;
                    // ReadString always consumes the length-prefixed bytes; the name is only
                    // assigned when a string comes back.
                    if(prop != null) obj.enemyName = prop;
                    continue;
                }
                case 2:
                {
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    List<Elsarex.Net.Protocol.SquadMemberData> enemyHeroes = obj.enemyHeroes;
                    if (enemyHeroes == null) {
                        enemyHeroes = new System.Collections.Generic.List<Elsarex.Net.Protocol.SquadMemberData>();
                    }
                    // Remembers the field number so the do-while keeps consuming back-to-back
                    // field-2 entries. TryReadFieldHeader only moves on when the next header has
                    // that same number, and otherwise leaves it for the outer loop. Field-2
                    // entries separated by other fields come back into this case and are added
                    // after the earlier ones.
                    int repeatedFieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken readBegin = ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Each element starts its nested Read from null. The single nested field 3
                        // below instead passes in its current value.
                        Elsarex.Net.Protocol.SquadMemberData item = ProtocolSerializer.Read((Elsarex.Net.Protocol.SquadMemberData)null, reader);
                        ProtoBuf.ProtoReader.EndSubItem(readBegin, reader);
                        enemyHeroes.Add(item);
                    }
                    while (reader.TryReadFieldHeader(repeatedFieldNumber));
                    continue;
                }
                case 3:
                {
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    Elsarex.Net.Protocol.GameField current = obj.field;
                    ProtoBuf.SubItemToken readBegin = ProtoBuf.ProtoReader.StartSubItem(reader);
                    // The nested field message follows the same pattern as the move: the current
                    // value is handed in, and it is replaced only by a non-null result.
                    Elsarex.Net.Protocol.GameField prop = ProtocolSerializer.Read(current, reader);
                    ProtoBuf.ProtoReader.EndSubItem(readBegin, reader);
                    if(prop != null) obj.field = prop;
                    continue;
                }
                case 4:
                {
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    List<Elsarex.Net.Protocol.RuneWeight> runeWeights = obj.runeWeights;
                    if (runeWeights == null) {
                        runeWeights = new System.Collections.Generic.List<Elsarex.Net.Protocol.RuneWeight>();
                    }
                    // This is the same consecutive-run loop as field 2, gathering field-4 rune
                    // weights until a header with another number turns up.
                    int repeatedFieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken readBegin = ProtoBuf.ProtoReader.StartSubItem(reader);
                        Elsarex.Net.Protocol.RuneWeight item = ProtocolSerializer.Read((Elsarex.Net.Protocol.RuneWeight)null, reader);
                        ProtoBuf.ProtoReader.EndSubItem(readBegin, reader);
                        runeWeights.Add(item);
                    }
                    while (reader.TryReadFieldHeader(repeatedFieldNumber));
                    continue;
                }
                case 5:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // enemyWinstrick
                        int val = reader.ReadInt32();
                        // ReadInt32 reverses the sign-extended varint, so a ten-byte -1 written
                        // above reads back as -1.
                        obj.enemyWinstrick = val;
                    }
                    continue;
                case 6:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // enemyRank
                        int val = reader.ReadInt32();
                        obj.enemyRank = val;
                    }
                    continue;
                case 7:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // enemyGrade
                        int val = reader.ReadInt32();
                        obj.enemyGrade = val;
                    }
                    continue;
                case 8:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // serverTime
                        long val = reader.ReadInt64();
                        obj.serverTime = val;
                    }
                    continue;
                default:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeStartPvP();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    // Fields outside 1 to 8 are kept as extension data rather than rejected, so
                    // this message tolerates extra fields from a peer.
                    reader.AppendExtensionData(obj);
                    continue;
            }
        if(obj == null) {
            obj = new Elsarex.Net.Protocol.CFakeStartPvP();
            ProtoBuf.ProtoReader.NoteObject(obj, reader);
        }
        return obj;
    }

    /// <summary>
    /// The time sync carries only field 1, the server time, as a signed varint. Like the other
    /// times, it is written even when it is zero.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.CFakeSync obj, ProtoBuf.ProtoWriter writer)
    {
        if (obj.GetType() != typeof(Elsarex.Net.Protocol.CFakeSync)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.CFakeSync), obj.GetType());
        // serverTime
        {
            long val = obj.serverTime;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt64(val, writer);
        }
        ProtoBuf.ProtoWriter.AppendExtensionData(obj, writer);
    }

    /// <summary>
    /// An input with no fields still yields an instance, whose serverTime keeps the value the
    /// constructor gave it.
    /// </summary>
    private static Elsarex.Net.Protocol.CFakeSync Read(Elsarex.Net.Protocol.CFakeSync obj, ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeSync();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // serverTime
                        long val = reader.ReadInt64();
                        obj.serverTime = val;
                    }
                    continue;
                default:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CFakeSync();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    reader.AppendExtensionData(obj);
                    continue;
            }
        if(obj == null) {
            obj = new Elsarex.Net.Protocol.CFakeSync();
            ProtoBuf.ProtoReader.NoteObject(obj, reader);
        }
        return obj;
    }

    /// <summary>
    /// Writes field 1, the nested game state, only when it is present. The yourTurn flag and
    /// timerMs are always written after it, as fields 2 and 3.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.CGameState obj, ProtoBuf.ProtoWriter writer)
    {
        if (obj.GetType() != typeof(Elsarex.Net.Protocol.CGameState)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.CGameState), obj.GetType());
        if (obj.gameState != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken writeBegin = ProtoBuf.ProtoWriter.StartSubItem(obj.gameState, writer);
            ProtocolSerializer.Write(obj.gameState, writer);
            ProtoBuf.ProtoWriter.EndSubItem(writeBegin, writer);
        }
        // yourTurn
        {
            // Booleans go out as varint 0 or 1, so false still costs two bytes: header 0x10 then
            // 0x00.
            bool val = obj.yourTurn;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
        }
        // timerMs
        {
            // timerMs is a long written with WriteInt64, so it goes out as a signed varint just like
            // serverTime.
            long val = obj.timerMs;
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt64(val, writer);
        }
        ProtoBuf.ProtoWriter.AppendExtensionData(obj, writer);
    }

    private static Elsarex.Net.Protocol.CGameState Read(Elsarex.Net.Protocol.CGameState obj, ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CGameState();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    Elsarex.Net.Protocol.GameState current = obj.gameState;
                    ProtoBuf.SubItemToken readBegin = ProtoBuf.ProtoReader.StartSubItem(reader);
                    // The existing nested game state is passed in and kept if the nested Read
                    // returns null, matching the move handling.
                    Elsarex.Net.Protocol.GameState prop = ProtocolSerializer.Read(current, reader);
                    ProtoBuf.ProtoReader.EndSubItem(readBegin, reader);
                    if(prop != null) obj.gameState = prop;
                    continue;
                case 2:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CGameState();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // yourTurn
                        bool val = reader.ReadBoolean();
                        obj.yourTurn = val;
                    }
                    continue;
                case 3:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CGameState();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // timerMs
                        long val = reader.ReadInt64();
                        obj.timerMs = val;
                    }
                    continue;
                default:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CGameState();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    reader.AppendExtensionData(obj);
                    continue;
            }
        if(obj == null) {
            obj = new Elsarex.Net.Protocol.CGameState();
            ProtoBuf.ProtoReader.NoteObject(obj, reader);
        }
        return obj;
    }

    /// <summary>
    /// Writes the reward chest. Hero prototype ids are written unpacked, one field-1 varint each,
    /// so [3, 7] becomes 08 03 08 07. Items follow as separate length-delimited field-2 entries.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.Chest obj, ProtoBuf.ProtoWriter writer)
    {
        if (obj.GetType() != typeof(Elsarex.Net.Protocol.Chest)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.Chest), obj.GetType());
        if (obj.heroPrototypeId != null) {
            foreach(int heroPrototypeId in obj.heroPrototypeId) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(heroPrototypeId, writer);
            }
        }
        if (obj.items != null) {
            foreach(Elsarex.Net.Protocol.Item items in obj.items) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken writeBegin = ProtoBuf.ProtoWriter.StartSubItem(items, writer);
                ProtocolSerializer.Write(items, writer);
                ProtoBuf.ProtoWriter.EndSubItem(writeBegin, writer);
            }
        }
        ProtoBuf.ProtoWriter.AppendExtensionData(obj, writer);
    }

    private static Elsarex.Net.Protocol.Chest Read(Elsarex.Net.Protocol.Chest obj, ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.Chest();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    List<int> heroPrototypeIds = obj.heroPrototypeId;
                    if (heroPrototypeIds == null) {
                        heroPrototypeIds = new System.Collections.Generic.List<int>();
                    }
                    // Accepts both encodings of repeated ints. Unpacked entries arrive as varints
                    // and are read one per header. A packed block arrives as a single
                    // length-delimited entry, for example 0A 02 03 07 for [3, 7], and is read
                    // until HasSubValue reports that the block is used up. Packed input is
                    // therefore accepted even though Write only produces the unpacked form.
                    if (reader.WireType != ProtoBuf.WireType.String) {
                        int repeatedFieldNumber = reader.FieldNumber;
                        do heroPrototypeIds.Add(reader.ReadInt32());
                        while (reader.TryReadFieldHeader(repeatedFieldNumber));
                    } else {
                        ProtoBuf.SubItemToken readPacked = ProtoBuf.ProtoReader.StartSubItem(reader);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
                            heroPrototypeIds.Add(reader.ReadInt32());
                        ProtoBuf.ProtoReader.EndSubItem(readPacked, reader);
                    }
                    continue;
                case 2:
                {
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.Chest();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    List<Elsarex.Net.Protocol.Item> items = obj.items;
                    if (items == null) {
                        items = new System.Collections.Generic.List<Elsarex.Net.Protocol.Item>();
                    }
                    int repeatedFieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken readBegin = ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Items start from null, like the squad entries, and each one read is
                        // appended in the order it appears on the wire.
                        Elsarex.Net.Protocol.Item item = ProtocolSerializer.Read((Elsarex.Net.Protocol.Item)null, reader);
                        ProtoBuf.ProtoReader.EndSubItem(readBegin, reader);
                        items.Add(item);
                    }
                    while (reader.TryReadFieldHeader(repeatedFieldNumber));
                    continue;
                }
                default:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.Chest();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    reader.AppendExtensionData(obj);
                    continue;
            }
        if(obj == null) {
            obj = new Elsarex.Net.Protocol.Chest();
            ProtoBuf.ProtoReader.NoteObject(obj, reader);
        }
        return obj;
    }

    /// <summary>
    /// Carries a single flag, tryLater, which is always written as field 1 even when it is false.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.CInternalError obj, ProtoBuf.ProtoWriter writer)
    {
        if (obj.GetType() != typeof(Elsarex.Net.Protocol.CInternalError)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.CInternalError), obj.GetType());
        // tryLater
        {
            bool val = obj.tryLater;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
        }
        ProtoBuf.ProtoWriter.AppendExtensionData(obj, writer);
    }

    private static Elsarex.Net.Protocol.CInternalError Read(Elsarex.Net.Protocol.CInternalError obj, ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CInternalError();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // tryLater
                        bool val = reader.ReadBoolean();
                        // A missing field 1 leaves tryLater at the instance's existing value
                        // rather than forcing it to false.
                        obj.tryLater = val;
                    }
                    continue;
                default:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CInternalError();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    reader.AppendExtensionData(obj);
                    continue;
            }
        if(obj == null) {
            obj = new Elsarex.Net.Protocol.CInternalError();
            ProtoBuf.ProtoReader.NoteObject(obj, reader);
        }
        return obj;
    }

    /// <summary>
    /// sessionKey uses Fixed64, so it always takes eight little-endian bytes after header 0x09,
    /// whatever its value. playerInfo and init are nested messages, each written only when
    /// non-null.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.CKnownPlayer obj, ProtoBuf.ProtoWriter writer)
    {
        if (obj.GetType() != typeof(Elsarex.Net.Protocol.CKnownPlayer)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.CKnownPlayer), obj.GetType());
        // sessionKey
        {
            ulong val = obj.sessionKey;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Fixed64, writer);
            ProtoBuf.ProtoWriter.WriteUInt64(val, writer);
        }
        if (obj.playerInfo != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken writeBegin = ProtoBuf.ProtoWriter.StartSubItem(obj.playerInfo, writer);
            ProtocolSerializer.Write(obj.playerInfo, writer);
            ProtoBuf.ProtoWriter.EndSubItem(writeBegin, writer);
        }
        if (obj.init != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken writeBegin = ProtoBuf.ProtoWriter.StartSubItem(obj.init, writer);
            ProtocolSerializer.Write(obj.init, writer);
            ProtoBuf.ProtoWriter.EndSubItem(writeBegin, writer);
        }
        ProtoBuf.ProtoWriter.AppendExtensionData(obj, writer);
    }

    private static Elsarex.Net.Protocol.CKnownPlayer Read(Elsarex.Net.Protocol.CKnownPlayer obj, ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CKnownPlayer();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    {
                        // sessionKey
                        ulong val = reader.ReadUInt64();
                        // ReadUInt64 reads the value as unsigned 64 bits, matching the WriteUInt64
                        // on write.
                        obj.sessionKey = val;
                    }
                    continue;
                case 2:
                {
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CKnownPlayer();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    Elsarex.Net.Protocol.PlayerInfo current = obj.playerInfo;
                    ProtoBuf.SubItemToken readBegin = ProtoBuf.ProtoReader.StartSubItem(reader);
                    // playerInfo and init below both pass their current value in and keep it when
                    // the nested Read returns null.
                    Elsarex.Net.Protocol.PlayerInfo prop = ProtocolSerializer.Read(current, reader);
                    ProtoBuf.ProtoReader.EndSubItem(readBegin, reader);
                    if(prop != null) obj.playerInfo = prop;
                    continue;
                }
                case 3:
                {
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CKnownPlayer();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    Elsarex.Net.Protocol.Init current = obj.init;
                    ProtoBuf.SubItemToken readBegin = ProtoBuf.ProtoReader.StartSubItem(reader);
                    Elsarex.Net.Protocol.Init prop = ProtocolSerializer.Read(current, reader);
                    ProtoBuf.ProtoReader.EndSubItem(readBegin, reader);
                    if(prop != null) obj.init = prop;
                    continue;
                }
                default:
                    if (obj == null) {
                        obj = new Elsarex.Net.Protocol.CKnownPlayer();
                        ProtoBuf.ProtoReader.NoteObject(obj, reader);
                    }
                    reader.AppendExtensionData(obj);
                    continue;
            }
        if(obj == null) {
            obj = new Elsarex.Net.Protocol.CKnownPlayer();
            ProtoBuf.ProtoReader.NoteObject(obj, reader);
        }
        return obj;
    }

    /// <summary>
    /// Writes the client's platform, app version and devBuild flag as fields 1 to 3, with extension
    /// data appended last.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.ClientPlatformInfo obj, ProtoBuf.ProtoWriter writer)
    {
        if (obj.GetType() != typeof(Elsarex.Net.Protocol.ClientPlatformInfo)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.ClientPlatformInfo), obj.GetType());
        // platform
        {
            Elsarex.Net.Protocol.ClientPlatformType val = obj.platform;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            // Each enum member maps to an explicit wire number from 0 to 4, rather than to its CLR
            // value, so renumbering the enum leaves the bytes unchanged. Any other value, such as
            // an integer cast to the enum, throws through ThrowEnumException instead of being
            // written. A new member needs its own case here before it can be sent.
            switch (val)
            {
                case Elsarex.Net.Protocol.ClientPlatformType.UNKNOWN: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
                case Elsarex.Net.Protocol.ClientPlatformType.IOS: ProtoBuf.ProtoWriter.WriteInt32(1, writer); break;
                case Elsarex.Net.Protocol.ClientPlatformType.ANDROID: ProtoBuf.ProtoWriter.WriteInt32(2, writer); break;
                case Elsarex.Net.Protocol.ClientPlatformType.STANDALONE: ProtoBuf.ProtoWriter.WriteInt32(3, writer); break;
                case Elsarex.Net.Protocol.ClientPlatformType.WEB: ProtoBuf.ProtoWriter.WriteInt32(4, writer); break;
                default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, val); break;
            }
        }
        // A null appVersion is omitted entirely. An empty one is written with a zero length.
        if (obj.appVersion != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(obj.appVersion, writer);
        }
        // devBuild
        {
            // devBuild is always written, so a release client still sends header 0x18 followed by
            // 0x00.
            bool val = obj.devBuild;
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
        }
        ProtoBuf.ProtoWriter.AppendExtensionData(obj, writer);
    }
}
