/*
 * The Write/Read pairs for the messages that knownTypes lists between SGiveUp and SSelectProfile
 * (keys 76 to 84), taken from the [ProtoMember] attributes of the contracts, in the same pattern as
 * the piece before them: Write refuses subclasses, emits the fields in ascending field-number order
 * with nested messages as length-prefixed sub-items, then any stored extension data; Read creates
 * the target on the first field and keeps unknown fields as extension data.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;
using Elsarex.Net.Protocol;

public sealed partial class ProtocolSerializer : TypeModel
{
    /// <summary>
    /// Fields 1 to 4 are written when non-null, the nested three as length-prefixed sub-items; each
    /// configs entry then goes out as its own field-5 string.
    /// </summary>
    private static void Write(SKnownPlayer obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(SKnownPlayer)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SKnownPlayer), ((object)obj).GetType());
        { string tmp = obj.secureId; if (tmp != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); ProtoWriter.WriteString(tmp, (writer)); } }
        { LocaleInfo tmp = obj.localeInfo; if (tmp != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { ClientPlatformInfo tmp = obj.clientInfo; if (tmp != null) { ProtoWriter.WriteFieldHeader(3, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { PlayerInfo tmp = obj.playerInfo; if (tmp != null) { ProtoWriter.WriteFieldHeader(4, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { var list = obj.configs; if (list != null) { foreach (string tmp in list) { ProtoWriter.WriteFieldHeader(5, WireType.String, writer); ProtoWriter.WriteString(tmp, (writer)); } } }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static SKnownPlayer Read(SKnownPlayer obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { SKnownPlayer tmp = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        { string tmp__ = reader.ReadString(); if (tmp__ != null) { obj.secureId = tmp__; } }
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { SKnownPlayer tmp = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.localeInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.localeInfo = tmp__; }
                        }
                        continue;
                    }
                case 3:
                    {
                        if (obj == null) { SKnownPlayer tmp = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.clientInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.clientInfo = tmp__; }
                        }
                        continue;
                    }
                case 4:
                    {
                        if (obj == null) { SKnownPlayer tmp = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.playerInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.playerInfo = tmp__; }
                        }
                        continue;
                    }
                case 5:
                    {
                        if (obj == null) { SKnownPlayer tmp = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        // configs has no setter, so entries are added to the list the object already holds.
                        obj.configs.Add(reader.ReadString());
                        continue;
                    }
                default: { if (obj == null) { SKnownPlayer tmp = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { SKnownPlayer tmp = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
    /// <summary>
    /// slotId is always written; item only when non-null, so an empty slot reads back with a null item.
    /// </summary>
    private static void Write(Slot obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(Slot)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(Slot), ((object)obj).GetType());
        { int tmp = obj.slotId; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteInt32(tmp, (writer)); }
        { Item tmp = obj.item; if (tmp != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static Slot Read(Slot obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { Slot tmp = new Slot(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        obj.slotId = reader.ReadInt32();
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { Slot tmp = new Slot(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.item;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.item = tmp__; }
                        }
                        continue;
                    }
                default: { if (obj == null) { Slot tmp = new Slot(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { Slot tmp = new Slot(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
    /// <summary>
    /// The nested move is written only when non-null, as a length-prefixed sub-item.
    /// </summary>
    private static void Write(SMove obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(SMove)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SMove), ((object)obj).GetType());
        { RuneMovement tmp = obj.move; if (tmp != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static SMove Read(SMove obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { SMove tmp = new SMove(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.move;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.move = tmp__; }
                        }
                        continue;
                    }
                default: { if (obj == null) { SMove tmp = new SMove(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { SMove tmp = new SMove(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
    /// <summary>
    /// Same layout as SKnownPlayer without secureId: localeInfo, playerInfo, the always-written
    /// firstDate varint, clientInfo, then one field-5 string per configs entry.
    /// </summary>
    private static void Write(SNewPlayer obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(SNewPlayer)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SNewPlayer), ((object)obj).GetType());
        { LocaleInfo tmp = obj.localeInfo; if (tmp != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { PlayerInfo tmp = obj.playerInfo; if (tmp != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { long tmp = obj.firstDate; ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer); ProtoWriter.WriteInt64(tmp, (writer)); }
        { ClientPlatformInfo tmp = obj.clientInfo; if (tmp != null) { ProtoWriter.WriteFieldHeader(4, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { var list = obj.configs; if (list != null) { foreach (string tmp in list) { ProtoWriter.WriteFieldHeader(5, WireType.String, writer); ProtoWriter.WriteString(tmp, (writer)); } } }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static SNewPlayer Read(SNewPlayer obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { SNewPlayer tmp = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.localeInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.localeInfo = tmp__; }
                        }
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { SNewPlayer tmp = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.playerInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.playerInfo = tmp__; }
                        }
                        continue;
                    }
                case 3:
                    {
                        if (obj == null) { SNewPlayer tmp = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        obj.firstDate = reader.ReadInt64();
                        continue;
                    }
                case 4:
                    {
                        if (obj == null) { SNewPlayer tmp = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.clientInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.clientInfo = tmp__; }
                        }
                        continue;
                    }
                case 5:
                    {
                        if (obj == null) { SNewPlayer tmp = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        // configs has no setter, so entries are added to the list the object already holds.
                        obj.configs.Add(reader.ReadString());
                        continue;
                    }
                default: { if (obj == null) { SNewPlayer tmp = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { SNewPlayer tmp = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
    /// <summary>
    /// clientBuild is skipped when null; serverState goes out only when serverStateSpecified is set,
    /// so an unset state and an explicit false stay apart on the wire.
    /// </summary>
    private static void Write(SPing obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(SPing)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SPing), ((object)obj).GetType());
        { string tmp = obj.clientBuild; if (tmp != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); ProtoWriter.WriteString(tmp, (writer)); } }
        if (obj.serverStateSpecified) { bool tmp = obj.serverState; ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer); ProtoWriter.WriteBoolean(tmp, (writer)); }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static SPing Read(SPing obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { SPing tmp = new SPing(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        { string tmp__ = reader.ReadString(); if (tmp__ != null) { obj.clientBuild = tmp__; } }
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { SPing tmp = new SPing(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        obj.serverState = reader.ReadBoolean();
                        obj.serverStateSpecified = true;
                        continue;
                    }
                default: { if (obj == null) { SPing tmp = new SPing(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { SPing tmp = new SPing(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
    /// <summary>
    /// The nested playerInfo is written only when non-null.
    /// </summary>
    private static void Write(SPlayerInfo obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(SPlayerInfo)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SPlayerInfo), ((object)obj).GetType());
        { PlayerInfo tmp = obj.playerInfo; if (tmp != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static SPlayerInfo Read(SPlayerInfo obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { SPlayerInfo tmp = new SPlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.playerInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.playerInfo = tmp__; }
                        }
                        continue;
                    }
                default: { if (obj == null) { SPlayerInfo tmp = new SPlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { SPlayerInfo tmp = new SPlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
    /// <summary>
    /// positionInSquad is always written; heroData only when non-null.
    /// </summary>
    private static void Write(SquadMemberData obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(SquadMemberData)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SquadMemberData), ((object)obj).GetType());
        { int tmp = obj.positionInSquad; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteInt32(tmp, (writer)); }
        { HeroData tmp = obj.heroData; if (tmp != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static SquadMemberData Read(SquadMemberData obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { SquadMemberData tmp = new SquadMemberData(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        obj.positionInSquad = reader.ReadInt32();
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { SquadMemberData tmp = new SquadMemberData(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.heroData;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.heroData = tmp__; }
                        }
                        continue;
                    }
                default: { if (obj == null) { SquadMemberData tmp = new SquadMemberData(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { SquadMemberData tmp = new SquadMemberData(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
    /// <summary>
    /// ready is always written, so false encodes as 0x08 0x00.
    /// </summary>
    private static void Write(SReadyToFight obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(SReadyToFight)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SReadyToFight), ((object)obj).GetType());
        { bool tmp = obj.ready; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteBoolean(tmp, (writer)); }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static SReadyToFight Read(SReadyToFight obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { SReadyToFight tmp = new SReadyToFight(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        obj.ready = reader.ReadBoolean();
                        continue;
                    }
                default: { if (obj == null) { SReadyToFight tmp = new SReadyToFight(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { SReadyToFight tmp = new SReadyToFight(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
    /// <summary>
    /// itemId is always written as an int64 varint; playerInfo only when non-null.
    /// </summary>
    private static void Write(SReforgeItem obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(((object)obj).GetType(), typeof(SReforgeItem)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SReforgeItem), ((object)obj).GetType());
        { long tmp = obj.itemId; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteInt64(tmp, (writer)); }
        { PlayerInfo tmp = obj.playerInfo; if (tmp != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(tmp, (writer)); Write(tmp, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(((global::ProtoBuf.IExtensible)(obj)), (writer));
    }
    private static SReforgeItem Read(SReforgeItem obj, global::ProtoBuf.ProtoReader reader)
    {
        int fieldNumber;
        while ((fieldNumber = reader.ReadFieldHeader()) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    {
                        if (obj == null) { SReforgeItem tmp = new SReforgeItem(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        obj.itemId = reader.ReadInt64();
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { SReforgeItem tmp = new SReforgeItem(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
                        {
                            var tmp__ = obj.playerInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            tmp__ = Read(tmp__, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (tmp__ != null) { obj.playerInfo = tmp__; }
                        }
                        continue;
                    }
                default: { if (obj == null) { SReforgeItem tmp = new SReforgeItem(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { SReforgeItem tmp = new SReforgeItem(); global::ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj = tmp; }
        return obj;
    }
}
