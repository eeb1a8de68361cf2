/*
 * Converts the game's protocol messages to and from the protobuf wire format, one Read and one
 * Write overload per message type. Each Read loops over field headers and dispatches on the field
 * number. It creates the message the first time a field arrives and saves unrecognised fields as
 * extension data. Each Write first insists on the exact runtime type, then emits the known fields
 * in ascending field-number order, then appends the saved extension data, so unknown fields
 * survive a read-then-write round trip. Nested messages are bracketed by StartSubItem/EndSubItem
 * tokens and handed to the matching overload. Enums are translated by explicit switch tables, so
 * the wire numbers stay fixed even if the C# enum members are reordered.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using Elsarex.Net.Protocol;

public sealed partial class ProtocolSerializer : TypeModel
{
    /// <summary>
    /// Builds or merges a CReforgeItem from the reader: a non-null instance is filled in place, a
    /// null one is created on the first field, and the loop ends when ReadFieldHeader returns 0 at
    /// the end of the message or sub-item.
    /// </summary>
    private static global::Elsarex.Net.Protocol.CReforgeItem Read(global::Elsarex.Net.Protocol.CReforgeItem instance, global::ProtoBuf.ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    // Creation is deferred to the first field, and NoteObject registers the new
                    // object with the reader; the same guard repeats in every case because any
                    // field may arrive first.
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CReforgeItem(), source);
                    // profileOk has no Specified flag, so a false value and an absent field cannot
                    // be told apart after reading; reforgeOk below does record its presence.
                    instance.profileOk = source.ReadBoolean();
                    continue;
                case 2:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CReforgeItem(), source);
                    instance.reforgeOk = source.ReadBoolean();
                    instance.reforgeOkSpecified = true;
                    continue;
                case 3:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CReforgeItem(), source);
                    // The token bounds the nested read to the length-prefixed sub-message, and
                    // EndSubItem must be called with that same token before reading resumes, or
                    // the reader's position would be wrong for the next field.
                    var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                    // Passing the current item lets a repeated field 3 merge into the object
                    // already read instead of replacing it.
                    global::Elsarex.Net.Protocol.Item item = Read(instance.item, source);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                    // A null result leaves any existing item untouched; both branches simply move
                    // on to the next field.
                    if (item != null)
                    {
                        instance.item = item;
                        continue;
                    }
                    continue;
                default:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CReforgeItem(), source);
                    // Any field number other than 1 to 3 is copied into the instance's extension
                    // data rather than skipped, so a later Write can emit it again.
                    source.AppendExtensionData(instance);
                    continue;
            }
        // An empty message still yields a fresh object here, so this method returns a non-null
        // instance even when no field was read.
        if (instance == null)
            global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CReforgeItem(), source);
        return instance;
    }

    /// <summary>
    /// Serialises CReturnPvpQueue, whose only known field is optional.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.CReturnPvpQueue instance, global::ProtoBuf.ProtoWriter dest)
    {
        // Only the exact type is accepted, because a subclass would be written without its extra
        // members; a derived instance throws instead.
        if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CReturnPvpQueue))
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CReturnPvpQueue), instance.GetType());
        // The flag, not the value, decides whether field 1 appears: nothing = false with the flag
        // set is still written, and with the flag clear nothing is emitted at all.
        if (instance.nothingSpecified)
        {
            bool nothing = instance.nothing;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteBoolean(nothing, dest);
        }
        // Extension data always goes after the known fields, so preserved unknown fields follow
        // field 1 on the wire.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }

    /// <summary>
    /// Reads CReturnPvpQueue using the same lazy-create loop; an empty message produces an object
    /// whose flag stays false.
    /// </summary>
    private static global::Elsarex.Net.Protocol.CReturnPvpQueue Read(global::Elsarex.Net.Protocol.CReturnPvpQueue instance, global::ProtoBuf.ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CReturnPvpQueue(), source);
                    instance.nothing = source.ReadBoolean();
                    // Setting the flag here makes a received false value survive a round trip,
                    // because Write emits field 1 only when this flag is true.
                    instance.nothingSpecified = true;
                    continue;
                default:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CReturnPvpQueue(), source);
                    source.AppendExtensionData(instance);
                    continue;
            }
        if (instance == null)
            global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CReturnPvpQueue(), source);
        return instance;
    }

    /// <summary>
    /// Writes CSelectProfile: field 1 is the nested player info and field 2 is an optional string
    /// gated by its flag.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.CSelectProfile instance, global::ProtoBuf.ProtoWriter dest)
    {
        if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CSelectProfile))
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CSelectProfile), instance.GetType());
        // A null playerInfo omits field 1 entirely; on reading, the absent field then leaves the
        // target's playerInfo as it was.
        global::Elsarex.Net.Protocol.PlayerInfo playerInfo = instance.playerInfo;
        if (playerInfo != null)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
            // StartSubItem opens a length-prefixed region for the nested message, and EndSubItem
            // closes it with the same token once the nested Write has finished.
            var token = global::ProtoBuf.ProtoWriter.StartSubItem(playerInfo, dest);
            Write(playerInfo, dest);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }

        // Both conditions must hold: with the flag set but a null string, no header or value is
        // written.
        if (instance.facebookUserCodeSpecified)
        {
            string userCode = instance.facebookUserCode;
            if (userCode != null)
            {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
                global::ProtoBuf.ProtoWriter.WriteString(userCode, dest);
            }
        }

        global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }

    /// <summary>
    /// Reads CSelectProfile, merging into an existing instance when one is supplied.
    /// </summary>
    private static global::Elsarex.Net.Protocol.CSelectProfile Read(global::Elsarex.Net.Protocol.CSelectProfile instance, global::ProtoBuf.ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSelectProfile(), source);
                    var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                    // The current playerInfo is passed down, so its fields not present on the wire
                    // keep their old values.
                    global::Elsarex.Net.Protocol.PlayerInfo playerInfo = Read(instance.playerInfo, source);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                    if (playerInfo != null)
                    {
                        instance.playerInfo = playerInfo;
                        continue;
                    }
                    continue;
                case 2:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSelectProfile(), source);
                    // The string is assigned only when non-null.
                    string text = source.ReadString();
                    if (text != null)
                    {
                        instance.facebookUserCode = text;
                    }
                    // The presence flag is set whether or not the null check above assigned the
                    // string.
                    instance.facebookUserCodeSpecified = true;
                    continue;
                default:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSelectProfile(), source);
                    source.AppendExtensionData(instance);
                    continue;
            }
        if (instance == null)
            global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSelectProfile(), source);
        return instance;
    }

    /// <summary>
    /// Writes CSellItem; fields 1 and 2 are always emitted, and field 3 only when flagged.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.CSellItem instance, global::ProtoBuf.ProtoWriter dest)
    {
        if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CSellItem))
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CSellItem), instance.GetType());
        // profileOk has no presence flag, so it is written even when false.
        bool profileOk = instance.profileOk;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteBoolean(profileOk, dest);
        // status is always written, and its field header goes out before the switch; the switch
        // maps each member to a fixed wire number, for example Cancel becomes 5 and
        // ItemTemporarilyUnavailable becomes 6.
        global::Elsarex.Net.Protocol.PurchaseStatus status = instance.status;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
        switch (status)
        {
            case global::Elsarex.Net.Protocol.PurchaseStatus.PURCHASE_OK:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                break;
            case global::Elsarex.Net.Protocol.PurchaseStatus.MALFORMED_RECEIPT:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                break;
            case global::Elsarex.Net.Protocol.PurchaseStatus.AUTH_ERROR:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                break;
            case global::Elsarex.Net.Protocol.PurchaseStatus.ALREADY_BOUGHT:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, dest);
                break;
            case global::Elsarex.Net.Protocol.PurchaseStatus.NOT_ENOUGH_MONEY_FOR_PURCHACE:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, dest);
                break;
            case global::Elsarex.Net.Protocol.PurchaseStatus.ITEM_NOT_FOUND:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, dest);
                break;
            default:
                // Any value outside the six listed members ends the write through
                // ThrowEnumException, after the field-2 header has already been emitted.
                global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, status);
                break;
        }

        // playerMoney is emitted only when its flag is set, so a flagged zero is still written and
        // an unflagged amount is dropped.
        if (instance.playerMoneySpecified)
        {
            int playerMoney = instance.playerMoney;
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
            global::ProtoBuf.ProtoWriter.WriteInt32(playerMoney, dest);
        }

        global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }

    /// <summary>
    /// Reads CSellItem; status has no presence flag, so an absent field 2 leaves whatever status
    /// the instance already held.
    /// </summary>
    private static global::Elsarex.Net.Protocol.CSellItem Read(global::Elsarex.Net.Protocol.CSellItem instance, global::ProtoBuf.ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSellItem(), source);
                    instance.profileOk = source.ReadBoolean();
                    continue;
                case 2:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSellItem(), source);
                    // The instance is held in a local so the decoded status can be stored after
                    // the switch.
                    int enumValue = source.ReadInt32();
                    global::Elsarex.Net.Protocol.PurchaseStatus purchaseStatus = default(global::Elsarex.Net.Protocol.PurchaseStatus);
                    // This is the reverse of the table in Write: wire 1 to 6 map back to the same
                    // six members, for example 2 becomes InsufficentBalance.
                    switch (enumValue)
                    {
                        case 1:
                            purchaseStatus = global::Elsarex.Net.Protocol.PurchaseStatus.PURCHASE_OK;
                            break;
                        case 2:
                            purchaseStatus = global::Elsarex.Net.Protocol.PurchaseStatus.MALFORMED_RECEIPT;
                            break;
                        case 3:
                            purchaseStatus = global::Elsarex.Net.Protocol.PurchaseStatus.AUTH_ERROR;
                            break;
                        case 4:
                            purchaseStatus = global::Elsarex.Net.Protocol.PurchaseStatus.ALREADY_BOUGHT;
                            break;
                        case 5:
                            purchaseStatus = global::Elsarex.Net.Protocol.PurchaseStatus.NOT_ENOUGH_MONEY_FOR_PURCHACE;
                            break;
                        case 6:
                            purchaseStatus = global::Elsarex.Net.Protocol.PurchaseStatus.ITEM_NOT_FOUND;
                            break;
                        default:
                            // A wire number outside 1 to 6, such as 7, goes to ThrowEnumException
                            // instead of being stored as an undefined enum value.
                            source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.PurchaseStatus), enumValue);
                            break;
                    }

                    instance.status = purchaseStatus;
                    continue;
                case 3:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSellItem(), source);
                    instance.playerMoney = source.ReadInt32();
                    // The flag records that the amount arrived, so a received 0 is re-emitted by
                    // Write.
                    instance.playerMoneySpecified = true;
                    continue;
                default:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSellItem(), source);
                    source.AppendExtensionData(instance);
                    continue;
            }
        if (instance == null)
            global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSellItem(), source);
        return instance;
    }

    /// <summary>
    /// Writes CSessionInvalid: the one known field is always emitted, even when false, then the
    /// extension data follows.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.CSessionInvalid instance, global::ProtoBuf.ProtoWriter dest)
    {
        if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CSessionInvalid))
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CSessionInvalid), instance.GetType());
        bool needReauth = instance.needReauth;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteBoolean(needReauth, dest);
        global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }

    /// <summary>
    /// Reads CSessionInvalid; needReauth has no presence flag, so a message without field 1 leaves
    /// it at its current or default value.
    /// </summary>
    private static global::Elsarex.Net.Protocol.CSessionInvalid Read(global::Elsarex.Net.Protocol.CSessionInvalid instance, global::ProtoBuf.ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSessionInvalid(), source);
                    instance.needReauth = source.ReadBoolean();
                    continue;
                default:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSessionInvalid(), source);
                    source.AppendExtensionData(instance);
                    continue;
            }
        if (instance == null)
            global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CSessionInvalid(), source);
        return instance;
    }

    /// <summary>
    /// Writes CStartPvP in field order 1 to 10: the integer fields always go out, enemyName and
    /// field go out only when non-null, and each of the three lists goes out element by element.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.CStartPvP instance, global::ProtoBuf.ProtoWriter dest)
    {
        if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CStartPvP))
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CStartPvP), instance.GetType());
        // enemyId is written unconditionally, so 0 still takes space on the wire.
        int enemyId = instance.enemyId;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(enemyId, dest);
        string enemyName = instance.enemyName;
        // A null enemyName omits field 2.
        if (enemyName != null)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
            global::ProtoBuf.ProtoWriter.WriteString(enemyName, dest);
        }

        // Each hero becomes its own field-3 entry in list order, the unpacked repeated form that
        // Read's do/while loop consumes; a null or empty list writes no field-3 entries.
        List<SquadMemberData> enemyHeroes = instance.enemyHeroes;
        if (enemyHeroes != null)
        {
            using (var enumerator = enemyHeroes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    global::Elsarex.Net.Protocol.SquadMemberData item = enumerator.Current;
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
                    var token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
                    Write(item, dest);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }

        // field is written as nested message 4 only when present.
        global::Elsarex.Net.Protocol.GameField field = instance.field;
        if (field != null)
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
            var token = global::ProtoBuf.ProtoWriter.StartSubItem(field, dest);
            Write(field, dest);
            global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }

        // runeChances follow the same one-entry-per-element pattern under field number 5.
        List<RuneChance> runeChances = instance.runeChances;
        if (runeChances != null)
        {
            using (var enumerator = runeChances.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    global::Elsarex.Net.Protocol.RuneChance item = enumerator.Current;
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, dest);
                    var token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
                    Write(item, dest);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }

        // gameNumber falls between the lists so that fields leave in ascending number order: 5,
        // then 6, then 7.
        int gameNumber = instance.gameNumber;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(gameNumber, dest);
        // runeWeights are written as repeated field 7, one length-prefixed entry per element.
        List<RuneWeight> runeWeights = instance.runeWeights;
        if (runeWeights != null)
        {
            using (var enumerator = runeWeights.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    global::Elsarex.Net.Protocol.RuneWeight item = enumerator.Current;
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.String, dest);
                    var token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
                    Write(item, dest);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }

        // Fields 8 to 10 are plain integers, written even when 0.
        int enemyWinstrick = instance.enemyWinstrick;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(enemyWinstrick, dest);
        int enemyRank = instance.enemyRank;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(enemyRank, dest);
        int enemyGrade = instance.enemyGrade;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteInt32(enemyGrade, dest);
        // Preserved unknown fields are appended last, after field 10.
        global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }

    /// <summary>
    /// Reads CStartPvP, dispatching each field number to its case; unknown numbers go to extension
    /// data as in the other readers.
    /// </summary>
    private static global::Elsarex.Net.Protocol.CStartPvP Read(global::Elsarex.Net.Protocol.CStartPvP instance, global::ProtoBuf.ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    instance.enemyId = source.ReadInt32();
                    continue;
                case 2:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    string text = source.ReadString();
                    if (text != null)
                    {
                        instance.enemyName = text;
                        continue;
                    }
                    continue;
                case 3:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    List<SquadMemberData> enemyHeroes = instance.enemyHeroes;
                    if (enemyHeroes == null)
                        enemyHeroes = new List<SquadMemberData>();
                    // The current field number is captured so that TryReadFieldHeader keeps
                    // consuming only consecutive entries with that same number. For example,
                    // headers 3,3,3,4 read three heroes here, and then 4 goes back to the outer
                    // switch; a field 3 appearing later re-enters this case.
                    int enemyHeroesFieldNumber = source.FieldNumber;
                    do
                    {
                        var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                        // null is passed so each hero is a new object rather than merged into the
                        // previous one.
                        global::Elsarex.Net.Protocol.SquadMemberData item = Read((global::Elsarex.Net.Protocol.SquadMemberData)null, source);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                        enemyHeroes.Add(item);
                    } while (source.TryReadFieldHeader(enemyHeroesFieldNumber));
                    continue;
                case 4:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    var fieldToken = global::ProtoBuf.ProtoReader.StartSubItem(source);
                    // Unlike the list elements, the single field message is merged into the
                    // existing one when present.
                    global::Elsarex.Net.Protocol.GameField field = Read(instance.field, source);
                    global::ProtoBuf.ProtoReader.EndSubItem(fieldToken, source);
                    if (field != null)
                    {
                        instance.field = field;
                        continue;
                    }
                    continue;
                case 5:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    List<RuneChance> runeChances = instance.runeChances;
                    if (runeChances == null)
                        runeChances = new List<RuneChance>();

                    // Same consecutive-entry loop as for field 3, here for rune chances under
                    // field 5.
                    int runeChancesFieldNumber = source.FieldNumber;
                    do
                    {
                        var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                        // Each rune chance is read fresh from null, one object per wire entry.
                        global::Elsarex.Net.Protocol.RuneChance item = Read((global::Elsarex.Net.Protocol.RuneChance)null, source);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                        runeChances.Add(item);
                    } while (source.TryReadFieldHeader(runeChancesFieldNumber));
                    continue;
                case 6:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    // A later field 6 simply overwrites an earlier one; the last value on the wire
                    // wins.
                    instance.gameNumber = source.ReadInt32();
                    continue;
                case 7:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    List<RuneWeight> runeWeights = instance.runeWeights;
                    if (runeWeights == null)
                        runeWeights = new List<RuneWeight>();

                    // The same grouping loop again, for field 7 rune weights.
                    int runeWeightsFieldNumber = source.FieldNumber;
                    do
                    {
                        var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                        global::Elsarex.Net.Protocol.RuneWeight item = Read((global::Elsarex.Net.Protocol.RuneWeight)null, source);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                        runeWeights.Add(item);
                    } while (source.TryReadFieldHeader(runeWeightsFieldNumber));
                    continue;
                case 8:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    // Fields 8 to 10 have no presence flags, so absent ones keep the instance's
                    // current values.
                    instance.enemyWinstrick = source.ReadInt32();
                    continue;
                case 9:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    instance.enemyRank = source.ReadInt32();
                    continue;
                case 10:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    instance.enemyGrade = source.ReadInt32();
                    continue;
                default:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
                    source.AppendExtensionData(instance);
                    continue;
            }
        if (instance == null)
            global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CStartPvP(), source);
        return instance;
    }

    /// <summary>
    /// Writes CTimeIsOver: field 1 is always emitted, even when false, then the extension data
    /// follows.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.CTimeIsOver instance, global::ProtoBuf.ProtoWriter dest)
    {
        if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CTimeIsOver))
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CTimeIsOver), instance.GetType());
        bool timeIsOver = instance.timeIsOver;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        global::ProtoBuf.ProtoWriter.WriteBoolean(timeIsOver, dest);
        global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }

    /// <summary>
    /// Reads CTimeIsOver; like the other single-boolean messages, an empty body yields a new
    /// instance with the field at its default.
    /// </summary>
    private static global::Elsarex.Net.Protocol.CTimeIsOver Read(global::Elsarex.Net.Protocol.CTimeIsOver instance, global::ProtoBuf.ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
            switch (fieldNumber)
            {
                case 1:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CTimeIsOver(), source);
                    instance.timeIsOver = source.ReadBoolean();
                    continue;
                default:
                    if (instance == null)
                        global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CTimeIsOver(), source);
                    source.AppendExtensionData(instance);
                    continue;
            }
        if (instance == null)
            global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.CTimeIsOver(), source);
        return instance;
    }

    /// <summary>
    /// An enum has no subtypes, so there is no exact-type check; the field-1 header is written,
    /// then SALE, BEST_DEAL and DEFAULT become 1, 2 and 3.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.CurrencyTag value, global::ProtoBuf.ProtoWriter dest)
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        switch (value)
        {
            case global::Elsarex.Net.Protocol.CurrencyTag.SALE:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                break;
            case global::Elsarex.Net.Protocol.CurrencyTag.BEST_DEAL:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                break;
            case global::Elsarex.Net.Protocol.CurrencyTag.DEFAULT:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                break;
            default:
                // Any other value, including an undefined cast integer, ends the write through
                // ThrowEnumException.
                global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, value);
                break;
        }
    }

    /// <summary>
    /// Unlike the message readers, this reads one int32 directly with no header loop, so the reader
    /// must already be positioned on the value; the instance argument is ignored.
    /// </summary>
    private static global::Elsarex.Net.Protocol.CurrencyTag Read(global::Elsarex.Net.Protocol.CurrencyTag value, global::ProtoBuf.ProtoReader source)
    {
        int enumValue = source.ReadInt32();
        switch (enumValue)
        {
            case 1:
                return global::Elsarex.Net.Protocol.CurrencyTag.SALE;
            case 2:
                return global::Elsarex.Net.Protocol.CurrencyTag.BEST_DEAL;
            case 3:
                return global::Elsarex.Net.Protocol.CurrencyTag.DEFAULT;
            default:
                // Wire values other than 1 to 3, for example 4, go to ThrowEnumException; the
                // default return after it only satisfies the compiler.
                source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.CurrencyTag), enumValue);
                return default(global::Elsarex.Net.Protocol.CurrencyTag);
        }
    }
}
