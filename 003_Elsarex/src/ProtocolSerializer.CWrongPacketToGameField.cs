/*
 * Converts error reports, match results, exit reasons, recorded moves, test scenarios and boards
 * to and from the protobuf wire format, with one static Write and one static Read for each type.
 * Each message Write sends its fields in ascending field-number order. It wraps each nested
 * message between StartSubItem and EndSubItem and calls the Write overload for the child's type.
 * Each message Read loops over field headers until none remain and creates its target object on
 * the first field it meets. Unknown fields go into extension data, which the matching Write
 * appends again. Enum fields pass through explicit switch tables, so their wire numbers do not
 * depend on the order of the enum members.
 */
using ProtoBuf.Meta;
using Elsarex.Net.Protocol;

public sealed partial class ProtocolSerializer : global::ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Writes the error report as a single varint at field 1, taken from the description enum
    /// through the table below.
    /// </summary>
    private static void Write(CWrongPacket value, global::ProtoBuf.ProtoWriter dest) {
        // The type must match exactly, so an instance of a subclass is rejected rather than
        // written with only the fields declared here.
        if(value.GetType() != typeof(CWrongPacket)) TypeModel.ThrowUnexpectedSubtype(typeof(CWrongPacket), value.GetType());
        // A varint header for field 1 is the single byte (1 << 3) | 0 = 0x08, and the mapped
        // number follows it.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        switch(value.description) {
            case WrongPacket.ALREADY_AUTHORIZED: global::ProtoBuf.ProtoWriter.WriteInt32(1, dest); break;
            case WrongPacket.NOT_IMPLEMENTED: global::ProtoBuf.ProtoWriter.WriteInt32(2, dest); break;
            case WrongPacket.NOT_ENOUGH_MONEY: global::ProtoBuf.ProtoWriter.WriteInt32(3, dest); break;
            case WrongPacket.ONLY_POST_ALLOWED: global::ProtoBuf.ProtoWriter.WriteInt32(4, dest); break;
            case WrongPacket.NO_SUCH_SERVER: global::ProtoBuf.ProtoWriter.WriteInt32(5, dest); break;
            case WrongPacket.PLAYER_NOT_FOUND: global::ProtoBuf.ProtoWriter.WriteInt32(6, dest); break;
            case WrongPacket.WRONG_MOVE: global::ProtoBuf.ProtoWriter.WriteInt32(7, dest); break;
            // The wire numbers skip 8, so WRONG_CANT_MOVE_RUNE goes out as 9. The Read table maps
            // 9 back to it, so both tables must change together.
            case WrongPacket.CHEATS_NOT_ALLOWED: global::ProtoBuf.ProtoWriter.WriteInt32(9, dest); break;
            case WrongPacket.WRONG_TOCKEN: global::ProtoBuf.ProtoWriter.WriteInt32(10, dest); break;
            case WrongPacket.WRONG_BET: global::ProtoBuf.ProtoWriter.WriteInt32(11, dest); break;
            case WrongPacket.NOT_AUTHORIZED: global::ProtoBuf.ProtoWriter.WriteInt32(12, dest); break;
            case WrongPacket.NOT_YOUR_TURN: global::ProtoBuf.ProtoWriter.WriteInt32(13, dest); break;
            case WrongPacket.NOT_IN_GAME: global::ProtoBuf.ProtoWriter.WriteInt32(14, dest); break;
            // A description outside the thirteen listed cases, such as a value cast from an int,
            // ends the write through ThrowEnumException instead of sending an unknown number.
            default: global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, value.description); break;
        }
        // Writes back any unknown fields captured when this object was read, so a message passed
        // through here keeps fields this model does not define.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, dest);
    }
    /// <summary>
    /// Reads until ReadFieldHeader returns 0 at the end of the message or sub-item. A null value
    /// asks for a new object, and a non-null value is filled in place.
    /// </summary>
    private static CWrongPacket Read(CWrongPacket value, global::ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while((fieldNumber = source.ReadFieldHeader()) > 0) switch(fieldNumber) {
            // NoteObject registers the newly created instance with the reader before its fields
            // are assigned.
            case 1: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CWrongPacket(), source); }
            int enumValue = source.ReadInt32();
            // For example, wire 9 becomes WRONG_CANT_MOVE_RUNE, while 8, 0 or 15 fall to the
            // default case.
            switch(enumValue) {
                case 1: value.description = WrongPacket.ALREADY_AUTHORIZED; break;
                case 2: value.description = WrongPacket.NOT_IMPLEMENTED; break;
                case 3: value.description = WrongPacket.NOT_ENOUGH_MONEY; break;
                case 4: value.description = WrongPacket.ONLY_POST_ALLOWED; break;
                case 5: value.description = WrongPacket.NO_SUCH_SERVER; break;
                case 6: value.description = WrongPacket.PLAYER_NOT_FOUND; break;
                case 7: value.description = WrongPacket.WRONG_MOVE; break;
                case 9: value.description = WrongPacket.CHEATS_NOT_ALLOWED; break;
                case 10: value.description = WrongPacket.WRONG_TOCKEN; break;
                case 11: value.description = WrongPacket.WRONG_BET; break;
                case 12: value.description = WrongPacket.NOT_AUTHORIZED; break;
                case 13: value.description = WrongPacket.NOT_YOUR_TURN; break;
                case 14: value.description = WrongPacket.NOT_IN_GAME; break;
                // Numbers missing from the table are rejected through ThrowEnumException rather
                // than stored as a description.
                default: source.ThrowEnumException(typeof(WrongPacket), enumValue); value.description = default(WrongPacket); break;
            }
            break;
            default: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CWrongPacket(), source); }
            source.AppendExtensionData(value); break;
        }
        // An empty message has no fields, so the loop never runs. The object is created here so
        // the caller never gets null, and description keeps its default.
        if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CWrongPacket(), source); }
        return value;
    }
    /// <summary>
    /// Writes the loss result with exp at field 1 and the surrender flag at field 2. Both are
    /// written even when they are 0 or false.
    /// </summary>
    private static void Write(CYouLose value, global::ProtoBuf.ProtoWriter dest) {
        if(value.GetType() != typeof(CYouLose)) TypeModel.ThrowUnexpectedSubtype(typeof(CYouLose), value.GetType());
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.exp, dest);
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
        // WriteBoolean sends false as the varint 0 and true as 1.
        global::ProtoBuf.ProtoWriter.WriteBoolean(value.isSurrend, dest);
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, dest);
    }
    /// <summary>
    /// Each case assigns its field directly, so if field 1 or 2 appears twice, the later value
    /// wins.
    /// </summary>
    private static CYouLose Read(CYouLose value, global::ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while((fieldNumber = source.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouLose(), source); }
            value.exp = source.ReadInt32(); break;
            case 2: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouLose(), source); }
            value.isSurrend = source.ReadBoolean(); break;
            default: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouLose(), source); }
            source.AppendExtensionData(value); break;
        }
        if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouLose(), source); }
        return value;
    }
    /// <summary>
    /// Writes the same exp and surrender fields as the loss result, followed by an optional nested
    /// reward at field 3.
    /// </summary>
    private static void Write(CYouWin value, global::ProtoBuf.ProtoWriter dest) {
        if(value.GetType() != typeof(CYouWin)) TypeModel.ThrowUnexpectedSubtype(typeof(CYouWin), value.GetType());
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.exp, dest);
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteBoolean(value.isSurrend, dest);
        // A null reward leaves out field 3 entirely, so a reader sees no reward rather than an
        // empty one.
        if(value.reward!= null) {
            // A length-delimited header for field 3 is the byte (3 << 3) | 2 = 0x1A.
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
            // The token pairs StartSubItem with EndSubItem, so the reward fields that Write(Chest)
            // emits are framed as one length-delimited value.
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(value.reward, dest);
            Write(value.reward, dest);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, dest);
    }
    /// <summary>
    /// Fields may arrive in any order. A message that carries only field 3 still yields an object
    /// with exp 0 and isSurrend false.
    /// </summary>
    private static CYouWin Read(CYouWin value, global::ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while((fieldNumber = source.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouWin(), source); }
            value.exp = source.ReadInt32(); break;
            case 2: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouWin(), source); }
            value.isSurrend = source.ReadBoolean(); break;
            case 3: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouWin(), source); }
            // StartSubItem limits the reader to the reward's length, so the nested Read stops at
            // the end of the reward and does not consume the outer message.
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
            // The reward already held is passed as the starting object, and only a non-null result
            // replaces value.reward.
            Chest reward = Read(value.reward, source);
            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
            if(reward != null) { value.reward = reward; }
            break;
            default: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouWin(), source); }
            source.AppendExtensionData(value); break;
        }
        if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new CYouWin(), source); }
        return value;
    }
    /// <summary>
    /// Writes its own field-1 header followed by the mapped number, so EXIT_APP goes out as 0x08
    /// followed by 5.
    /// </summary>
    private static void Write(ExitPvPReason value, global::ProtoBuf.ProtoWriter dest) {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        switch(value) {
            case ExitPvPReason.OPPONENT_NOT_FOUND: global::ProtoBuf.ProtoWriter.WriteInt32(1, dest); break;
            case ExitPvPReason.INVALID_PROFILE: global::ProtoBuf.ProtoWriter.WriteInt32(2, dest); break;
            case ExitPvPReason.CLIENT_EXIT_REQUEST: global::ProtoBuf.ProtoWriter.WriteInt32(3, dest); break;
            case ExitPvPReason.OPPONENT_REFUSED: global::ProtoBuf.ProtoWriter.WriteInt32(4, dest); break;
            case ExitPvPReason.CLIENT_REFUSE_REQUEST: global::ProtoBuf.ProtoWriter.WriteInt32(5, dest); break;
            default: global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, value); break;
        }
    }
    /// <summary>
    /// Unlike the message readers, reads one bare varint at the current position with no header
    /// loop, so the caller must already have consumed the field header.
    /// </summary>
    private static ExitPvPReason Read(ExitPvPReason value, global::ProtoBuf.ProtoReader source) {
        int enumValue = source.ReadInt32();
        switch (enumValue) {
            case 1: return ExitPvPReason.OPPONENT_NOT_FOUND;
            case 2: return ExitPvPReason.INVALID_PROFILE;
            case 3: return ExitPvPReason.CLIENT_EXIT_REQUEST;
            case 4: return ExitPvPReason.OPPONENT_REFUSED;
            case 5: return ExitPvPReason.CLIENT_REFUSE_REQUEST;
            // Any number outside 1 to 5, including 0, goes to ThrowEnumException.
            default: source.ThrowEnumException(typeof(ExitPvPReason), enumValue); return default(ExitPvPReason);
        }
    }
    /// <summary>
    /// Field numbers do not follow the names: dstRow is 1, the resulting board is 2, srcRow is 3,
    /// srcColumn is 4 and dstColumn is 5. These numbers fix the wire layout, so changing any of
    /// them breaks data that was already encoded.
    /// </summary>
    private static void Write(FieldMove value, global::ProtoBuf.ProtoWriter dest) {
        if(value.GetType() != typeof(FieldMove)) TypeModel.ThrowUnexpectedSubtype(typeof(FieldMove), value.GetType());
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.dstRow, dest);
        // The board after the move is optional and left out when null. All four coordinates are
        // always written, zero included.
        if(value.after!= null) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(value.after, dest);
            Write(value.after, dest);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.srcRow, dest);
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.srcColumn, dest);
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.dstColumn, dest);
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, dest);
    }
    /// <summary>
    /// Each case is keyed by field number, so fields may arrive in any order. A move that carries
    /// only coordinates leaves after untouched, which is null for a new object.
    /// </summary>
    private static FieldMove Read(FieldMove value, global::ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while((fieldNumber = source.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldMove(), source); }
            value.dstRow = source.ReadInt32(); break;
            case 2: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldMove(), source); }
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
            // The board is read between the sub-item tokens, and only a non-null result replaces
            // value.after.
            GameField after = Read(value.after, source);
            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
            if(after != null) { value.after = after; }
            break;
            case 3: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldMove(), source); }
            value.srcRow = source.ReadInt32(); break;
            case 4: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldMove(), source); }
            value.srcColumn = source.ReadInt32(); break;
            case 5: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldMove(), source); }
            value.dstColumn = source.ReadInt32(); break;
            default: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldMove(), source); }
            source.AppendExtensionData(value); break;
        }
        if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldMove(), source); }
        return value;
    }
    /// <summary>
    /// Writes each case as its own field-1 entry, so three cases give three headers, each followed
    /// by a length-prefixed case. A null list writes nothing, and each element must be non-null
    /// because Write checks its type with GetType.
    /// </summary>
    private static void Write(FieldTest value, global::ProtoBuf.ProtoWriter dest) {
        if(value.GetType() != typeof(FieldTest)) TypeModel.ThrowUnexpectedSubtype(typeof(FieldTest), value.GetType());
        if(value.tests != null) {
            foreach(FieldTestCase subItem in value.tests) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(subItem, dest);
                Write(subItem, dest);
                global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, dest);
    }
    /// <summary>
    /// Each entry is read starting from null, so every element becomes a new FieldTestCase.
    /// </summary>
    private static FieldTest Read(FieldTest value, global::ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while((fieldNumber = source.ReadFieldHeader()) > 0) switch(fieldNumber) {
            case 1: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTest(), source); }
            // Starts from the object's existing list, or from a new one when the object has none.
            global::System.Collections.Generic.List<FieldTestCase> tests = value.tests;
            if(tests == null) { tests = new global::System.Collections.Generic.List<FieldTestCase>(); }
            // Keeps the current field number so the loop below consumes consecutive entries of
            // that same field.
            int repeatedFieldNumber = source.FieldNumber;
            do { global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
            FieldTestCase item = Read((FieldTestCase)null, source);
            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
            // TryReadFieldHeader advances only when the next header matches repeatedFieldNumber.
            // Any other header is left for the outer loop to read.
            tests.Add(item); } while(source.TryReadFieldHeader(repeatedFieldNumber));
            break;
            default: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTest(), source); }
            source.AppendExtensionData(value); break;
        }
        if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTest(), source); }
        return value;
    }
    /// <summary>
    /// Writes the optional start and after boards at fields 1 and 2, then the game number at field
    /// 3, then each move as a separate field-4 entry.
    /// </summary>
    private static void Write(FieldTestCase value, global::ProtoBuf.ProtoWriter dest) {
        if(value.GetType() != typeof(FieldTestCase)) TypeModel.ThrowUnexpectedSubtype(typeof(FieldTestCase), value.GetType());
        if(value.start!= null) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(value.start, dest);
            Write(value.start, dest);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        if(value.after!= null) {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(value.after, dest);
            Write(value.after, dest);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        // gameNumber is written even when it is 0.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.gameNumber, dest);
        // A null moves list writes no field-4 entries, and so does an empty list.
        if(value.moves != null) {
            foreach(FieldMove subItem in value.moves) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(subItem, dest);
                Write(subItem, dest);
                global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
        }
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, dest);
    }
    /// <summary>
    /// Reads the boards at fields 1 and 2 as nested sub-items, the game number directly, and the
    /// moves as a repeated field.
    /// </summary>
    private static FieldTestCase Read(FieldTestCase value, global::ProtoBuf.ProtoReader source) {
        int fieldNumber;
        while((fieldNumber = source.ReadFieldHeader()) > 0) switch(fieldNumber) {
            // The start board is read between its own tokens, and only a non-null result replaces
            // value.start, the same way as for after.
            case 1: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTestCase(), source); }
            global::ProtoBuf.SubItemToken startToken = global::ProtoBuf.ProtoReader.StartSubItem(source);
            GameField start = Read(value.start, source);
            global::ProtoBuf.ProtoReader.EndSubItem(startToken, source);
            if(start != null) { value.start = start; }
            break;
            case 2: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTestCase(), source); }
            global::ProtoBuf.SubItemToken afterToken = global::ProtoBuf.ProtoReader.StartSubItem(source);
            GameField after = Read(value.after, source);
            global::ProtoBuf.ProtoReader.EndSubItem(afterToken, source);
            if(after != null) { value.after = after; }
            break;
            case 3: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTestCase(), source); }
            value.gameNumber = source.ReadInt32(); break;
            case 4: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTestCase(), source); }
            // Uses the same repeated-field loop as the test collection reader, and each move
            // starts from a null FieldMove, so every entry is a new object.
            global::System.Collections.Generic.List<FieldMove> moves = value.moves;
            if(moves == null) { moves = new global::System.Collections.Generic.List<FieldMove>(); }
            int repeatedFieldNumber = source.FieldNumber;
            do { global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
            FieldMove item = Read((FieldMove)null, source);
            global::ProtoBuf.ProtoReader.EndSubItem(token, source);
            moves.Add(item); } while(source.TryReadFieldHeader(repeatedFieldNumber));
            break;
            default: if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTestCase(), source); }
            source.AppendExtensionData(value); break;
        }
        if(value == null) { global::ProtoBuf.ProtoReader.NoteObject(value = new FieldTestCase(), source); }
        return value;
    }
    /// <summary>
    /// Writes each rune as its own field-1 entry, followed by the three seeds at fields 2 to 4.
    /// </summary>
    private static void Write(GameField value, global::ProtoBuf.ProtoWriter dest) {
        if(value.GetType() != typeof(GameField)) TypeModel.ThrowUnexpectedSubtype(typeof(GameField), value.GetType());
        if(value.runes != null) {
            foreach(Rune subItem in value.runes) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(subItem, dest);
                Write(subItem, dest);
                global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
        }
        // The three seeds are always written, 0 included. They are plain int32 varints, so a
        // negative seed takes ten bytes on the wire.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.generatorSeed, dest);
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.runesRandomSeed, dest);
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(value.abilitiesRandomSeed, dest);
        // Unknown fields kept from an earlier read are appended after the seeds.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(value, dest);
    }
}
