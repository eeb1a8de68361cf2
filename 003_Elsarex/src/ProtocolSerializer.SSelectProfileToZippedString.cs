/*
 * Encodes and decodes each message type as a series of protocol-buffer fields, with a matched pair
 * of static Write and Read overloads per type. Write emits a key for each field and then its
 * value, recursing into the nested-message overloads between StartSubItem and EndSubItem. Any
 * fields retained from an earlier read are appended at the end. Read loops over field headers
 * until the reader reports no more. It creates the target object lazily on the first field, or at
 * the end, so an empty payload still yields a non-null object. Unknown field numbers are kept as
 * extension data so they survive a later re-write.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class ProtocolSerializer : TypeModel {
    /// <summary>
    /// Field 1 is written only when the token is non-null, so a null token produces no bytes at
    /// all. Its key byte is (1 &lt;&lt; 3) | 2 = 10, the length-delimited wire type.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.SSelectProfile instance, ProtoBuf.ProtoWriter dest) {
        // Only the exact type is accepted; a derived instance is rejected before anything is
        // written, because this method knows only the base type's fields.
        if (instance.GetType() != typeof(Elsarex.Net.Protocol.SSelectProfile)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.SSelectProfile), instance.GetType());
        string text;
        text = instance.userAccessToken;
        if (text is null) { } else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
        ProtoBuf.ProtoWriter.WriteString(text, dest);
    }
        // appId is gated twice: appIdSpecified must be true and the value must be non-null.
        // Otherwise field 2 is omitted and Read leaves both appId and its flag untouched.
        if (instance.appIdSpecified) { text = instance.appId;
        if (text is null) { } else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
        ProtoBuf.ProtoWriter.WriteString(text, dest);
    } }
        Elsarex.Net.Protocol.AccountChoice choice;
        choice = instance.choice;
        // The enum is a value type, so field 3 is always written, even at its default value. The
        // key byte is (3 << 3) | 0 = 24, and the enum's integer follows as a varint.
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest);
        switch (choice) {
            case Elsarex.Net.Protocol.AccountChoice.USE_CURRENT_ACCOUNT:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.AccountChoice.USE_CURRENT_ACCOUNT, dest);
                break;
            case Elsarex.Net.Protocol.AccountChoice.USE_OLD_ACCOUNT:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.AccountChoice.USE_OLD_ACCOUNT, dest);
                break;
            // Any value outside the two named members throws after the field key has already gone
            // to dest. The output is then left partial, and the caller must discard it.
            default:
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, choice);
                break;
        } ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// When instance is non-null, the decoded fields are merged into it: fields present on the wire
    /// overwrite the matching members, and absent fields keep their prior values.
    /// </summary>
    private static Elsarex.Net.Protocol.SSelectProfile Read(Elsarex.Net.Protocol.SSelectProfile instance, ProtoBuf.ProtoReader source) {
        // Declared outside the loop, so a repeated field 3 reuses it. Only a recognised value
        // reaches the assignment, because an unknown one throws first.
        Elsarex.Net.Protocol.AccountChoice choice = default;
        int fieldNumber;
        // ReadFieldHeader returns 0 at the end of the message or sub-item, which ends the loop.
        // Each case continues straight to the next header.
        while ((fieldNumber = source.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
            case 1:
                { if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSelectProfile(), source);
                string text;
                text = source.ReadString();
                // A null from the reader leaves any existing token in place instead of clearing
                // it.
                if (text is not null) instance.userAccessToken = text;
                else { } 
                continue; }
            case 2:
                { if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSelectProfile(), source);
                string text;
                text = source.ReadString();
                if (text is not null) instance.appId = text;
                else { }
                // The flag is raised whenever field 2 appears on the wire, so a message that
                // carried appId will carry it again when written back.
                instance.appIdSpecified = true; 
                continue; }
            case 3:
                { if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSelectProfile(), source);
                // The raw integer is checked against the named members. The enum value 24 from the
                // Write example decodes back only if it equals one of them.
                int enumValue = source.ReadInt32();
                switch (enumValue) {
                    case (int) Elsarex.Net.Protocol.AccountChoice.USE_CURRENT_ACCOUNT:
                        choice = Elsarex.Net.Protocol.AccountChoice.USE_CURRENT_ACCOUNT;
                        break;
                    case (int) Elsarex.Net.Protocol.AccountChoice.USE_OLD_ACCOUNT:
                        choice = Elsarex.Net.Protocol.AccountChoice.USE_OLD_ACCOUNT;
                        break;
                    default:
                        source.ThrowEnumException(typeof(Elsarex.Net.Protocol.AccountChoice), enumValue);
                        break;
                }
                // With several field-3 entries on the wire, the last valid one wins.
                instance.choice = choice; 
                continue; }
            }
            // Reached only for field numbers with no case above. The object is created first so
            // the unknown field has somewhere to be stored.
            if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSelectProfile(), source);
            source.AppendExtensionData(instance);
        }
        // Guarantees a non-null result even for an empty payload, where the loop body never runs.
        if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSelectProfile(), source);
        return instance;
    }
    /// <summary>
    /// itemId is a value type and is always written as field 1 with a varint key of 8. Zero is
    /// written as well.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.SSellItem instance, ProtoBuf.ProtoWriter dest) {
        if (instance.GetType() != typeof(Elsarex.Net.Protocol.SSellItem)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.SSellItem), instance.GetType());
        long itemId;
        itemId = instance.itemId;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt64(itemId, dest);
        Elsarex.Net.Protocol.PlayerInfo playerInfo; playerInfo = instance.playerInfo;
        if (playerInfo is null) { } else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
        // StartSubItem and EndSubItem bracket the nested PlayerInfo so its length prefix can be
        // emitted. The returned token must be passed to the matching EndSubItem.
        var token = ProtoBuf.ProtoWriter.StartSubItem(playerInfo, dest);
        Write(playerInfo, dest);
        ProtoBuf.ProtoWriter.EndSubItem(token, dest);
    }
        ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// Field 2 is read as a length-bounded sub-message. The existing playerInfo, possibly null, is
    /// handed to the nested Read so that repeated occurrences merge into one object.
    /// </summary>
    private static Elsarex.Net.Protocol.SSellItem Read(Elsarex.Net.Protocol.SSellItem instance, ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
                case 1:
                    if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSellItem(), source);
                    instance.itemId = source.ReadInt64(); continue;
                case 2:
                    { if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSellItem(), source);
                    var current = instance.playerInfo;
                    var token = ProtoBuf.ProtoReader.StartSubItem(source);
                    var value = Read(current, source);
                    // EndSubItem must follow the nested Read so that the reader resumes at the
                    // byte after the sub-message's length.
                    ProtoBuf.ProtoReader.EndSubItem(token, source);
                    // Only a non-null result replaces playerInfo. The nested Read shown here
                    // always returns an object, so in practice the member is assigned.
                    if (value is not null) instance.playerInfo = value;
                    else { } 
                    continue; }
            }
            if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSellItem(), source);
            source.AppendExtensionData(instance);
        }
        if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SSellItem(), source);
        return instance;
    }
    /// <summary>
    /// Only info is encoded, as field 1 with key byte 10. A null info gives a message consisting
    /// solely of any retained extension data.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.SStartPvP instance, ProtoBuf.ProtoWriter dest) {
        if (instance.GetType() != typeof(Elsarex.Net.Protocol.SStartPvP)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.SStartPvP), instance.GetType());
        Elsarex.Net.Protocol.PlayerInfo info; info = instance.info;
        if (info is null) { } else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
        var token = ProtoBuf.ProtoWriter.StartSubItem(info, dest);
        Write(info, dest);
        ProtoBuf.ProtoWriter.EndSubItem(token, dest);
    }
        ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// Same merging pattern as SSellItem's field 2: the existing info is passed down, and the
    /// nested Read fills or creates it.
    /// </summary>
    private static Elsarex.Net.Protocol.SStartPvP Read(Elsarex.Net.Protocol.SStartPvP instance, ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
                case 1:
                    { if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SStartPvP(), source);
                    var current = instance.info;
                    var token = ProtoBuf.ProtoReader.StartSubItem(source);
                    var value = Read(current, source);
                    ProtoBuf.ProtoReader.EndSubItem(token, source);
                    if (value is not null) instance.info = value;
                    else { } 
                    continue; }
            }
            if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SStartPvP(), source);
            source.AppendExtensionData(instance);
        }
        if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SStartPvP(), source);
        return instance;
    }
    /// <summary>
    /// Each list element is written as its own field-1 entry with key 10, so a list of three
    /// sessions produces three keys with three length prefixes. A null or empty list writes no
    /// field 1 at all.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.SStatisticsSession instance, ProtoBuf.ProtoWriter dest) {
        if (instance.GetType() != typeof(Elsarex.Net.Protocol.SStatisticsSession)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.SStatisticsSession), instance.GetType());
        System.Collections.Generic.List<Elsarex.Net.Protocol.StatisticsSessionInfo> sessions; sessions = instance.sessions;
        if (sessions is null) { } else {
        // The list's struct enumerator is used directly. Changing the list while writing would
        // make MoveNext throw.
        System.Collections.Generic.List<Elsarex.Net.Protocol.StatisticsSessionInfo>.Enumerator enumerator = sessions.GetEnumerator();
        while (enumerator.MoveNext()) {
            Elsarex.Net.Protocol.StatisticsSessionInfo item;
            item = enumerator.Current;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            var token = ProtoBuf.ProtoWriter.StartSubItem(item, dest);
            Write(item, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
    }
        ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// A run of field-1 entries is read as the list's elements in wire order, each element decoded
    /// by the StatisticsSessionInfo overload.
    /// </summary>
    private static Elsarex.Net.Protocol.SStatisticsSession Read(Elsarex.Net.Protocol.SStatisticsSession instance, ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
                case 1: {
                    if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SStatisticsSession(), source);
                    System.Collections.Generic.List<Elsarex.Net.Protocol.StatisticsSessionInfo> sessions;
                    sessions = instance.sessions;
                    // A fresh list stands in when sessions is null, so the loop below always has a
                    // target to add to.
                    if (sessions is null) sessions = new System.Collections.Generic.List<Elsarex.Net.Protocol.StatisticsSessionInfo>();
                    int repeatedFieldNumber;
                    // The current field number is remembered so the do/while can consume
                    // back-to-back entries with that same number without returning to the outer
                    // switch.
                    repeatedFieldNumber = source.FieldNumber;
                    do {
                        var token = ProtoBuf.ProtoReader.StartSubItem(source);
                        // Each element starts from default (null), so every wire entry becomes a
                        // new object and is never merged into an existing element.
                        var item = Read(default(Elsarex.Net.Protocol.StatisticsSessionInfo), source);
                        ProtoBuf.ProtoReader.EndSubItem(token, source);
                        // TryReadFieldHeader advances only when the next key carries
                        // repeatedFieldNumber. Any other key is left for the outer loop to handle.
                        sessions.Add(item); } while (source.TryReadFieldHeader(repeatedFieldNumber));
                    continue; }
            }
            if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SStatisticsSession(), source);
            source.AppendExtensionData(instance);
        }
        if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SStatisticsSession(), source);
        return instance;
    }
    /// <summary>
    /// Both times are always written as varints with keys 8 and 16, even when zero. The nested
    /// clientInfo is written as field 3 with key 26 only when it is non-null.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.StatisticsSessionInfo instance, ProtoBuf.ProtoWriter dest) {
        if (instance.GetType() != typeof(Elsarex.Net.Protocol.StatisticsSessionInfo)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.StatisticsSessionInfo), instance.GetType());
        long sessionStartTime;
        sessionStartTime = instance.sessionStartTime;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt64(sessionStartTime, dest);
        long sessionEndTime;
        sessionEndTime = instance.sessionEndTime;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt64(sessionEndTime, dest);
        Elsarex.Net.Protocol.ClientPlatformInfo clientInfo; clientInfo = instance.clientInfo;
        if (clientInfo is null) { } else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
        var token = ProtoBuf.ProtoWriter.StartSubItem(clientInfo, dest);
        Write(clientInfo, dest);
        ProtoBuf.ProtoWriter.EndSubItem(token, dest);
    }
        ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// The two time fields are plain overwrites. Field 3 merges into any existing clientInfo
    /// through its own Read overload.
    /// </summary>
    private static Elsarex.Net.Protocol.StatisticsSessionInfo Read(Elsarex.Net.Protocol.StatisticsSessionInfo instance, ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
                case 1:
                    if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.StatisticsSessionInfo(), source);
                    instance.sessionStartTime = source.ReadInt64(); continue;
                case 2:
                    if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.StatisticsSessionInfo(), source);
                    instance.sessionEndTime = source.ReadInt64(); continue;
                case 3:
                    { if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.StatisticsSessionInfo(), source);
                    // Passing the current clientInfo lets a repeated field 3 add to the same
                    // object instead of replacing it.
                    var current = instance.clientInfo;
                    var token = ProtoBuf.ProtoReader.StartSubItem(source);
                    var value = Read(current, source);
                    ProtoBuf.ProtoReader.EndSubItem(token, source);
                    if (value is not null) instance.clientInfo = value;
                    else { } 
                    continue; }
            }
            if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.StatisticsSessionInfo(), source);
            source.AppendExtensionData(instance);
        }
        if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.StatisticsSessionInfo(), source);
        return instance;
    }
    /// <summary>
    /// The boolean is always written as field 1 with key 8, its value encoded as varint 0 or 1, so
    /// false is still present on the wire.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.SUpdate instance, ProtoBuf.ProtoWriter dest) {
        if (instance.GetType() != typeof(Elsarex.Net.Protocol.SUpdate)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.SUpdate), instance.GetType());
        bool upd;
        upd = instance.upd;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteBoolean(upd, dest);
        ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// A missing field 1 leaves upd at its prior value, or at false for a newly created object.
    /// </summary>
    private static Elsarex.Net.Protocol.SUpdate Read(Elsarex.Net.Protocol.SUpdate instance, ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
                case 1:
                    if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SUpdate(), source);
                    instance.upd = source.ReadBoolean(); continue;
            }
            if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SUpdate(), source);
            source.AppendExtensionData(instance);
        }
        if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.SUpdate(), source);
        return instance;
    }
    /// <summary>
    /// No subtype check and no extension data apply here, because the enum value itself is the
    /// payload. Field header 1 with key 8 is written, followed by the enum's integer.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.WrongPacket value, ProtoBuf.ProtoWriter dest) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        switch (value) {
            case Elsarex.Net.Protocol.WrongPacket.ALREADY_AUTHORIZED:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.ALREADY_AUTHORIZED, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.NOT_IMPLEMENTED:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.NOT_IMPLEMENTED, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.NOT_ENOUGH_MONEY:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.NOT_ENOUGH_MONEY, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.ONLY_POST_ALLOWED:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.ONLY_POST_ALLOWED, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.NO_SUCH_SERVER:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.NO_SUCH_SERVER, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.PLAYER_NOT_FOUND:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.PLAYER_NOT_FOUND, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.WRONG_MOVE:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.WRONG_MOVE, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.CHEATS_NOT_ALLOWED:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.CHEATS_NOT_ALLOWED, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.WRONG_TOCKEN:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.WRONG_TOCKEN, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.WRONG_BET:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.WRONG_BET, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.NOT_AUTHORIZED:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.NOT_AUTHORIZED, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.NOT_YOUR_TURN:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.NOT_YOUR_TURN, dest);
                break;
            case Elsarex.Net.Protocol.WrongPacket.NOT_IN_GAME:
                ProtoBuf.ProtoWriter.WriteInt32((int) Elsarex.Net.Protocol.WrongPacket.NOT_IN_GAME, dest);
                break;
            // Values outside the thirteen named members throw after the field key has been
            // written.
            default:
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, value);
                break;
        }
    }
    /// <summary>
    /// Reads a single integer with no field-header loop and ignores the incoming instance entirely.
    /// Any integer outside the named members throws rather than mapping to a default.
    /// </summary>
    private static Elsarex.Net.Protocol.WrongPacket Read(Elsarex.Net.Protocol.WrongPacket value, ProtoBuf.ProtoReader source) {
        // Starts at the enum's default, but every path that returns has assigned a named member,
        // because the default case throws.
        Elsarex.Net.Protocol.WrongPacket result = default;
        int enumValue = source.ReadInt32();
        switch (enumValue) {
            case (int) Elsarex.Net.Protocol.WrongPacket.ALREADY_AUTHORIZED:
                result = Elsarex.Net.Protocol.WrongPacket.ALREADY_AUTHORIZED;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.NOT_IMPLEMENTED:
                result = Elsarex.Net.Protocol.WrongPacket.NOT_IMPLEMENTED;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.NOT_ENOUGH_MONEY:
                result = Elsarex.Net.Protocol.WrongPacket.NOT_ENOUGH_MONEY;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.ONLY_POST_ALLOWED:
                result = Elsarex.Net.Protocol.WrongPacket.ONLY_POST_ALLOWED;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.NO_SUCH_SERVER:
                result = Elsarex.Net.Protocol.WrongPacket.NO_SUCH_SERVER;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.PLAYER_NOT_FOUND:
                result = Elsarex.Net.Protocol.WrongPacket.PLAYER_NOT_FOUND;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.WRONG_MOVE:
                result = Elsarex.Net.Protocol.WrongPacket.WRONG_MOVE;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.CHEATS_NOT_ALLOWED:
                result = Elsarex.Net.Protocol.WrongPacket.CHEATS_NOT_ALLOWED;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.WRONG_TOCKEN:
                result = Elsarex.Net.Protocol.WrongPacket.WRONG_TOCKEN;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.WRONG_BET:
                result = Elsarex.Net.Protocol.WrongPacket.WRONG_BET;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.NOT_AUTHORIZED:
                result = Elsarex.Net.Protocol.WrongPacket.NOT_AUTHORIZED;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.NOT_YOUR_TURN:
                result = Elsarex.Net.Protocol.WrongPacket.NOT_YOUR_TURN;
                break;
            case (int) Elsarex.Net.Protocol.WrongPacket.NOT_IN_GAME:
                result = Elsarex.Net.Protocol.WrongPacket.NOT_IN_GAME;
                break;
            default:
                source.ThrowEnumException(typeof(Elsarex.Net.Protocol.WrongPacket), enumValue);
                break;
        }
        return result;
    }
    /// <summary>
    /// A null data array omits field 1. A non-null but empty array still writes key 10 followed by
    /// a zero length.
    /// </summary>
    private static void Write(Elsarex.Net.Protocol.ZippedString instance, ProtoBuf.ProtoWriter dest) {
        if (instance.GetType() != typeof(Elsarex.Net.Protocol.ZippedString)) TypeModel.ThrowUnexpectedSubtype(typeof(Elsarex.Net.Protocol.ZippedString), instance.GetType());
        byte[] data;
        data = instance.data;
        if (data is null) { } else {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
        ProtoBuf.ProtoWriter.WriteBytes(data, dest);
    }
        ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// The decoded bytes are kept exactly as received; no decompression happens here.
    /// </summary>
    private static Elsarex.Net.Protocol.ZippedString Read(Elsarex.Net.Protocol.ZippedString instance, ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
                case 1:
                    { if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.ZippedString(), source);
                    byte[] data;
                    // AppendBytes joins the new bytes onto any existing data array. Two field-1
                    // entries of 3 and 4 bytes therefore leave a 7-byte array.
                    data = ProtoBuf.ProtoReader.AppendBytes(instance.data, source);
                    if (data is not null) instance.data = data;
                    else { } 
                    continue; }
            }
            if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.ZippedString(), source);
            source.AppendExtensionData(instance);
        }
        if (instance == null) ProtoBuf.ProtoReader.NoteObject(instance = new Elsarex.Net.Protocol.ZippedString(), source);
        return instance;
    }
    /// <summary>
    /// Returns the type's position in knownTypes, or -1 when the type is not in that list, per
    /// IList.IndexOf.
    /// </summary>
    protected override int GetKeyImpl(System.Type type) {
        return ((System.Collections.IList)knownTypes).IndexOf(type);
    }
}
