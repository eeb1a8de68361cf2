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
        if (object.ReferenceEquals(obj.GetType(), typeof(SKnownPlayer)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SKnownPlayer), obj.GetType());
        { string secureId = obj.secureId; if (secureId != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); ProtoWriter.WriteString(secureId, (writer)); } }
        { LocaleInfo localeInfo = obj.localeInfo; if (localeInfo != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(localeInfo, (writer)); Write(localeInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { ClientPlatformInfo clientInfo = obj.clientInfo; if (clientInfo != null) { ProtoWriter.WriteFieldHeader(3, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(clientInfo, (writer)); Write(clientInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { PlayerInfo playerInfo = obj.playerInfo; if (playerInfo != null) { ProtoWriter.WriteFieldHeader(4, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(playerInfo, (writer)); Write(playerInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { var list = obj.configs; if (list != null) { foreach (string config in list) { ProtoWriter.WriteFieldHeader(5, WireType.String, writer); ProtoWriter.WriteString(config, (writer)); } } }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        { string secureId = reader.ReadString(); if (secureId != null) { obj.secureId = secureId; } }
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { obj = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var localeInfo = obj.localeInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            localeInfo = Read(localeInfo, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (localeInfo != null) { obj.localeInfo = localeInfo; }
                        }
                        continue;
                    }
                case 3:
                    {
                        if (obj == null) { obj = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var clientInfo = obj.clientInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            clientInfo = Read(clientInfo, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (clientInfo != null) { obj.clientInfo = clientInfo; }
                        }
                        continue;
                    }
                case 4:
                    {
                        if (obj == null) { obj = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var playerInfo = obj.playerInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            playerInfo = Read(playerInfo, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (playerInfo != null) { obj.playerInfo = playerInfo; }
                        }
                        continue;
                    }
                case 5:
                    {
                        if (obj == null) { obj = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        // configs has no setter, so entries are added to the list the object already holds.
                        obj.configs.Add(reader.ReadString());
                        continue;
                    }
                default: { if (obj == null) { obj = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new SKnownPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// slotId is always written; item only when non-null, so an empty slot reads back with a null item.
    /// </summary>
    private static void Write(Slot obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(obj.GetType(), typeof(Slot)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(Slot), obj.GetType());
        { int slotId = obj.slotId; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteInt32(slotId, (writer)); }
        { Item item = obj.item; if (item != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(item, (writer)); Write(item, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new Slot(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        obj.slotId = reader.ReadInt32();
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { obj = new Slot(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var item = obj.item;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            item = Read(item, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (item != null) { obj.item = item; }
                        }
                        continue;
                    }
                default: { if (obj == null) { obj = new Slot(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new Slot(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// The nested move is written only when non-null, as a length-prefixed sub-item.
    /// </summary>
    private static void Write(SMove obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(obj.GetType(), typeof(SMove)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SMove), obj.GetType());
        { RuneMovement move = obj.move; if (move != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(move, (writer)); Write(move, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new SMove(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var move = obj.move;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            move = Read(move, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (move != null) { obj.move = move; }
                        }
                        continue;
                    }
                default: { if (obj == null) { obj = new SMove(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new SMove(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// Same layout as SKnownPlayer without secureId: localeInfo, playerInfo, the always-written
    /// firstDate varint, clientInfo, then one field-5 string per configs entry.
    /// </summary>
    private static void Write(SNewPlayer obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(obj.GetType(), typeof(SNewPlayer)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SNewPlayer), obj.GetType());
        { LocaleInfo localeInfo = obj.localeInfo; if (localeInfo != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(localeInfo, (writer)); Write(localeInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { PlayerInfo playerInfo = obj.playerInfo; if (playerInfo != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(playerInfo, (writer)); Write(playerInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { long firstDate = obj.firstDate; ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer); ProtoWriter.WriteInt64(firstDate, (writer)); }
        { ClientPlatformInfo clientInfo = obj.clientInfo; if (clientInfo != null) { ProtoWriter.WriteFieldHeader(4, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(clientInfo, (writer)); Write(clientInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        { var list = obj.configs; if (list != null) { foreach (string config in list) { ProtoWriter.WriteFieldHeader(5, WireType.String, writer); ProtoWriter.WriteString(config, (writer)); } } }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var localeInfo = obj.localeInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            localeInfo = Read(localeInfo, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (localeInfo != null) { obj.localeInfo = localeInfo; }
                        }
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { obj = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var playerInfo = obj.playerInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            playerInfo = Read(playerInfo, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (playerInfo != null) { obj.playerInfo = playerInfo; }
                        }
                        continue;
                    }
                case 3:
                    {
                        if (obj == null) { obj = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        obj.firstDate = reader.ReadInt64();
                        continue;
                    }
                case 4:
                    {
                        if (obj == null) { obj = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var clientInfo = obj.clientInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            clientInfo = Read(clientInfo, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (clientInfo != null) { obj.clientInfo = clientInfo; }
                        }
                        continue;
                    }
                case 5:
                    {
                        if (obj == null) { obj = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        // configs has no setter, so entries are added to the list the object already holds.
                        obj.configs.Add(reader.ReadString());
                        continue;
                    }
                default: { if (obj == null) { obj = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new SNewPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// clientBuild is skipped when null; serverState goes out only when serverStateSpecified is set,
    /// so an unset state and an explicit false stay apart on the wire.
    /// </summary>
    private static void Write(SPing obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(obj.GetType(), typeof(SPing)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SPing), obj.GetType());
        { string clientBuild = obj.clientBuild; if (clientBuild != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); ProtoWriter.WriteString(clientBuild, (writer)); } }
        if (obj.serverStateSpecified) { bool serverState = obj.serverState; ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer); ProtoWriter.WriteBoolean(serverState, (writer)); }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new SPing(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        { string clientBuild = reader.ReadString(); if (clientBuild != null) { obj.clientBuild = clientBuild; } }
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { obj = new SPing(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        obj.serverState = reader.ReadBoolean();
                        obj.serverStateSpecified = true;
                        continue;
                    }
                default: { if (obj == null) { obj = new SPing(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new SPing(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// The nested playerInfo is written only when non-null.
    /// </summary>
    private static void Write(SPlayerInfo obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(obj.GetType(), typeof(SPlayerInfo)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SPlayerInfo), obj.GetType());
        { PlayerInfo playerInfo = obj.playerInfo; if (playerInfo != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(playerInfo, (writer)); Write(playerInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new SPlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var playerInfo = obj.playerInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            playerInfo = Read(playerInfo, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (playerInfo != null) { obj.playerInfo = playerInfo; }
                        }
                        continue;
                    }
                default: { if (obj == null) { obj = new SPlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new SPlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// positionInSquad is always written; heroData only when non-null.
    /// </summary>
    private static void Write(SquadMemberData obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(obj.GetType(), typeof(SquadMemberData)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SquadMemberData), obj.GetType());
        { int positionInSquad = obj.positionInSquad; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteInt32(positionInSquad, (writer)); }
        { HeroData heroData = obj.heroData; if (heroData != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(heroData, (writer)); Write(heroData, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new SquadMemberData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        obj.positionInSquad = reader.ReadInt32();
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { obj = new SquadMemberData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var heroData = obj.heroData;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            heroData = Read(heroData, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (heroData != null) { obj.heroData = heroData; }
                        }
                        continue;
                    }
                default: { if (obj == null) { obj = new SquadMemberData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new SquadMemberData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// ready is always written, so false encodes as 0x08 0x00.
    /// </summary>
    private static void Write(SReadyToFight obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(obj.GetType(), typeof(SReadyToFight)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SReadyToFight), obj.GetType());
        { bool ready = obj.ready; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteBoolean(ready, (writer)); }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new SReadyToFight(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        obj.ready = reader.ReadBoolean();
                        continue;
                    }
                default: { if (obj == null) { obj = new SReadyToFight(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new SReadyToFight(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// itemId is always written as an int64 varint; playerInfo only when non-null.
    /// </summary>
    private static void Write(SReforgeItem obj, global::ProtoBuf.ProtoWriter writer)
    {
        if (object.ReferenceEquals(obj.GetType(), typeof(SReforgeItem)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SReforgeItem), obj.GetType());
        { long itemId = obj.itemId; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteInt64(itemId, (writer)); }
        { PlayerInfo playerInfo = obj.playerInfo; if (playerInfo != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(playerInfo, (writer)); Write(playerInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
        ProtoWriter.AppendExtensionData(obj, (writer));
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
                        if (obj == null) { obj = new SReforgeItem(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        obj.itemId = reader.ReadInt64();
                        continue;
                    }
                case 2:
                    {
                        if (obj == null) { obj = new SReforgeItem(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                        {
                            var playerInfo = obj.playerInfo;
                            SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            playerInfo = Read(playerInfo, reader);
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            if (playerInfo != null) { obj.playerInfo = playerInfo; }
                        }
                        continue;
                    }
                default: { if (obj == null) { obj = new SReforgeItem(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
            }
        }
        if (obj == null) { obj = new SReforgeItem(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
}
