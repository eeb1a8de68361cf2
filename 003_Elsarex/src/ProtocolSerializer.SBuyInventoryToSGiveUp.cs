/*
 * Converts a set of network message types to and from the protobuf wire format, with one static
 * Write and one static Read overload per type in this partial TypeModel. Each Write first refuses
 * subclasses, then emits the known fields in ascending field-number order. Nested messages are
 * written as length-prefixed sub-items through the ClientPlatformInfo, LocaleInfo and RuneMovement
 * overloads of this class, and any stored extension data goes last. Each Read loops over field
 * headers until the current message ends, creates the target object the first time a field
 * arrives, and registers it with the reader. Unrecognised field numbers are kept as extension
 * data, so a later Write sends them back out. Read always returns a non-null object, even for an
 * empty message.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;
using Elsarex.Net.Protocol;

    public sealed partial class ProtocolSerializer : TypeModel
    {
        /// <summary>
        /// SBuyInventory declares no fields of its own, so its encoded body is exactly the
        /// extension data captured when it was read; a fresh instance encodes as an empty message.
        /// </summary>
        private static void Write(SBuyInventory obj, global::ProtoBuf.ProtoWriter writer)
        {
            // The exact type comparison, rather than an "is" test, means a subclass instance is
            // rejected through ThrowUnexpectedSubtype instead of being silently written as the
            // base type without its extra members.
            if (object.ReferenceEquals(obj.GetType(), typeof(SBuyInventory)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SBuyInventory), obj.GetType());
            // Extension data always follows the known fields; for this type it is the whole
            // payload.
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        /// <summary>
        /// There is no switch here, so every incoming field counts as unknown and is stored as
        /// extension data on the instance.
        /// </summary>
        private static SBuyInventory Read(SBuyInventory obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            // ReadFieldHeader returns 0 once the current message or sub-item has no more fields,
            // which ends the loop; any positive value is a field number to handle.
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                // The instance is created only when a field is actually seen. A caller-supplied
                // obj is therefore filled in place, and a null obj gets a new one that NoteObject
                // registers with the reader before its data is stored.
                if (obj == null) { obj = new SBuyInventory(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                // Appending consumes the field's payload, which keeps the reader aligned on the
                // next header.
                reader.AppendExtensionData(obj);
            }
            // Handles an empty message: when no field arrived and no obj was passed in, an empty
            // instance is still created and registered, so callers never receive null.
            if (obj == null) { obj = new SBuyInventory(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// Fields 1 to 6 are written in order. The four strings are skipped when null, so null
        /// omits the field, while an empty string still writes a header with length 0. The date
        /// field is written even when it is 0: its header is (5&lt;&lt;3)|0 = 40, one byte, plus
        /// one varint byte for the value, two bytes in all.
        /// </summary>
        private static void Write(SBuySku obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SBuySku)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SBuySku), obj.GetType());
            { string productId = obj.productId; if (productId != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); ProtoWriter.WriteString(productId, (writer)); } }
            { string receipt = obj.receipt; if (receipt != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); ProtoWriter.WriteString(receipt, (writer)); } }
            { string price = obj.price; if (price != null) { ProtoWriter.WriteFieldHeader(3, WireType.String, writer); ProtoWriter.WriteString(price, (writer)); } }
            { string currency = obj.currency; if (currency != null) { ProtoWriter.WriteFieldHeader(4, WireType.String, writer); ProtoWriter.WriteString(currency, (writer)); } }
            { long date = obj.date; ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer); ProtoWriter.WriteInt64(date, (writer)); }
            { ClientPlatformInfo clientInfo = obj.clientInfo; if (clientInfo != null) { ProtoWriter.WriteFieldHeader(6, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(clientInfo, (writer)); Write(clientInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        /// <summary>
        /// Each case assigns a single member. If the same scalar or string field number appears
        /// twice, the later value wins, because nothing prevents the overwrite.
        /// </summary>
        private static SBuySku Read(SBuySku obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                // The case numbers must stay identical to the field numbers used by
                // Write(SBuySku); a mismatch would route values into the wrong members or into
                // extension data.
                switch (fieldNumber)
                {
                    case 1:
                        {
                            // The creation guard is repeated in every case because any field may
                            // be the first one to arrive.
                            if (obj == null) { obj = new SBuySku(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            { string productId = reader.ReadString(); if (productId != null) { obj.productId = productId; } }
                            // The continue statement returns to the header loop; the switch has no
                            // break paths.
                            continue;
                        }
                    case 2:
                        {
                            if (obj == null) { obj = new SBuySku(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            { string receipt = reader.ReadString(); if (receipt != null) { obj.receipt = receipt; } }
                            continue;
                        }
                    case 3:
                        {
                            if (obj == null) { obj = new SBuySku(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            { string price = reader.ReadString(); if (price != null) { obj.price = price; } }
                            continue;
                        }
                    case 4:
                        {
                            if (obj == null) { obj = new SBuySku(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            { string currency = reader.ReadString(); if (currency != null) { obj.currency = currency; } }
                            continue;
                        }
                    case 5:
                        {
                            if (obj == null) { obj = new SBuySku(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // Read as a signed 64-bit varint, mirroring WriteInt64; a negative
                            // date takes ten bytes on the wire.
                            obj.date = reader.ReadInt64();
                            continue;
                        }
                    case 6:
                        {
                            if (obj == null) { obj = new SBuySku(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            {
                                // The current clientInfo is passed in, so a second field 6 in the
                                // same stream merges into the existing object rather than
                                // replacing it.
                                var clientInfo = obj.clientInfo;
                                // StartSubItem reads the length prefix and bounds the reader, so
                                // the nested header loop stops at the end of the embedded message
                                // rather than the outer one.
                                SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                                clientInfo = Read(clientInfo, reader);
                                // EndSubItem restores the outer message's bounds and must run
                                // before the next outer header is read.
                                global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                // The member is assigned only when a value came back from the
                                // nested read.
                                if (clientInfo != null) { obj.clientInfo = clientInfo; }
                            }
                            continue;
                        }
                    // Unknown field numbers land here and are kept on the object; Write(SBuySku)
                    // re-emits them after fields 1 to 6.
                    default: { if (obj == null) { obj = new SBuySku(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            // For an empty message the result carries null strings, a date of 0 and no clientInfo.
            if (obj == null) { obj = new SBuySku(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// prototypeId is always written as an int32 varint. For example, 300 encodes as header
        /// byte 0x08 followed by 0xAC 0x02, since the low seven bits 0x2C get the continuation bit
        /// and the remaining 2 follows. A negative id is sign-extended to ten bytes.
        /// </summary>
        private static void Write(SCheatReceiveItem obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SCheatReceiveItem)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SCheatReceiveItem), obj.GetType());
            { int prototypeId = obj.prototypeId; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteInt32(prototypeId, (writer)); }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SCheatReceiveItem Read(SCheatReceiveItem obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SCheatReceiveItem(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // Read with ReadInt32 to mirror the int32 encoding used by Write.
                            obj.prototypeId = reader.ReadInt32();
                            continue;
                        }
                    // Any field other than 1 is preserved as extension data.
                    default: { if (obj == null) { obj = new SCheatReceiveItem(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SCheatReceiveItem(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// The boolean is always written, so false still produces the two bytes 0x08 0x00 (header
        /// (1&lt;&lt;3)|0, value 0) instead of being omitted.
        /// </summary>
        private static void Write(SExitPvP obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SExitPvP)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SExitPvP), obj.GetType());
            { bool dontWaitForOpponent = obj.dontWaitForOpponent; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteBoolean(dontWaitForOpponent, (writer)); }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SExitPvP Read(SExitPvP obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SExitPvP(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // Setting the member directly means a repeated field 1 leaves the last
                            // value read.
                            obj.dontWaitForOpponent = reader.ReadBoolean();
                            continue;
                        }
                    default: { if (obj == null) { obj = new SExitPvP(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SExitPvP(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// userAccessToken is written only when non-null. appId additionally depends on
        /// appIdSpecified, and localeInfo is written as a length-prefixed sub-item when present.
        /// </summary>
        private static void Write(SFacebookPlayer obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SFacebookPlayer)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SFacebookPlayer), obj.GetType());
            { string userAccessToken = obj.userAccessToken; if (userAccessToken != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); ProtoWriter.WriteString(userAccessToken, (writer)); } }
            // Presence of field 2 is governed by the flag, not only by the value: with
            // appIdSpecified false, even a non-null appId is left out.
            if (obj.appIdSpecified)
            { string appId = obj.appId; if (appId != null) { ProtoWriter.WriteFieldHeader(2, WireType.String, writer); ProtoWriter.WriteString(appId, (writer)); } }
            { LocaleInfo localeInfo = obj.localeInfo; if (localeInfo != null) { ProtoWriter.WriteFieldHeader(3, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(localeInfo, (writer)); Write(localeInfo, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SFacebookPlayer Read(SFacebookPlayer obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SFacebookPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            { string userAccessToken = reader.ReadString(); if (userAccessToken != null) { obj.userAccessToken = userAccessToken; } }
                            continue;
                        }
                    case 2:
                        {
                            if (obj == null) { obj = new SFacebookPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            { string appId = reader.ReadString(); if (appId != null) { obj.appId = appId; } }
                            // The flag is raised whenever field 2 is read, so a decoded message
                            // re-encodes appId. A message without field 2 leaves the flag as it
                            // was on obj.
                            obj.appIdSpecified = true;
                            continue;
                        }
                    case 3:
                        {
                            if (obj == null) { obj = new SFacebookPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            {
                                // The same merge-into-existing pattern as the other nested fields
                                // applies: the current localeInfo is handed to the LocaleInfo
                                // overload of Read.
                                var localeInfo = obj.localeInfo;
                                // The sub-item bounds keep the nested reader inside field 3's
                                // length prefix.
                                SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                                localeInfo = Read(localeInfo, reader);
                                global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                // localeInfo is replaced only with a non-null result.
                                if (localeInfo != null) { obj.localeInfo = localeInfo; }
                            }
                            continue;
                        }
                    default: { if (obj == null) { obj = new SFacebookPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SFacebookPlayer(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// Both booleans are always written, so win true and surrend false encode as 0x08 0x01 0x10
        /// 0x00, where 0x10 is the header (2&lt;&lt;3)|0 for field 2.
        /// </summary>
        private static void Write(SFakeEndPvP obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SFakeEndPvP)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SFakeEndPvP), obj.GetType());
            { bool win = obj.win; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteBoolean(win, (writer)); }
            { bool surrend = obj.surrend; ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer); ProtoWriter.WriteBoolean(surrend, (writer)); }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SFakeEndPvP Read(SFakeEndPvP obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SFakeEndPvP(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // Field 1 maps to win and field 2 to surrend; swapping the numbers
                            // here without changing Write would invert the two flags on decode.
                            obj.win = reader.ReadBoolean();
                            continue;
                        }
                    case 2:
                        {
                            if (obj == null) { obj = new SFakeEndPvP(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            obj.surrend = reader.ReadBoolean();
                            continue;
                        }
                    default: { if (obj == null) { obj = new SFakeEndPvP(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SFakeEndPvP(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// The nested move is written only when non-null. Without it, the encoded message holds
        /// nothing but extension data.
        /// </summary>
        private static void Write(SFakeMove obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SFakeMove)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SFakeMove), obj.GetType());
            { RuneMovement move = obj.move; if (move != null) { ProtoWriter.WriteFieldHeader(1, WireType.String, writer); SubItemToken token = ProtoWriter.StartSubItem(move, (writer)); Write(move, (writer)); ProtoWriter.EndSubItem(token, (writer)); } }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SFakeMove Read(SFakeMove obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SFakeMove(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            {
                                // The existing move, possibly null, is passed down, so repeated
                                // field 1 entries merge into one RuneMovement.
                                var move = obj.move;
                                // The length prefix read here bounds the nested RuneMovement read.
                                SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                                move = Read(move, reader);
                                // EndSubItem returns the reader to this message's bounds before
                                // the loop reads the next header.
                                global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                if (move != null) { obj.move = move; }
                            }
                            continue;
                        }
                    // Unknown fields are kept alongside move and written back after it.
                    default: { if (obj == null) { obj = new SFakeMove(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SFakeMove(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// A single always-written boolean as field 1; restore false encodes as 0x08 0x00.
        /// </summary>
        private static void Write(SFakePvPRestore obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SFakePvPRestore)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SFakePvPRestore), obj.GetType());
            { bool restore = obj.restore; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteBoolean(restore, (writer)); }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SFakePvPRestore Read(SFakePvPRestore obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SFakePvPRestore(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // The value is read as a varint boolean; the last occurrence wins.
                            obj.restore = reader.ReadBoolean();
                            continue;
                        }
                    default: { if (obj == null) { obj = new SFakePvPRestore(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SFakePvPRestore(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// Same single-boolean layout as the restore message, with sync as field 1, which is always
        /// present on the wire.
        /// </summary>
        private static void Write(SFakeSync obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SFakeSync)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SFakeSync), obj.GetType());
            { bool sync = obj.sync; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteBoolean(sync, (writer)); }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SFakeSync Read(SFakeSync obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SFakeSync(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // The value is assigned directly; there is no Specified flag, so
                            // absence and false decode the same way.
                            obj.sync = reader.ReadBoolean();
                            continue;
                        }
                    default: { if (obj == null) { obj = new SFakeSync(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SFakeSync(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// loaded is always written as field 1; a default instance therefore encodes as 0x08 0x00
        /// plus any extension data.
        /// </summary>
        private static void Write(SGameLoaded obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SGameLoaded)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SGameLoaded), obj.GetType());
            { bool loaded = obj.loaded; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteBoolean(loaded, (writer)); }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SGameLoaded Read(SGameLoaded obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SGameLoaded(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // When field 1 is missing from the input, loaded keeps whatever value
                            // obj already had, or the type default for a fresh instance.
                            obj.loaded = reader.ReadBoolean();
                            continue;
                        }
                    default: { if (obj == null) { obj = new SGameLoaded(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SGameLoaded(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// Both millisecond values are always written as int64 varints. For example, sendedMs of
        /// 1000 encodes as header 0x10 followed by 0xE8 0x07, since 1000 splits into low seven bits
        /// 0x68 with the continuation bit, then 7.
        /// </summary>
        private static void Write(SGameState obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SGameState)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SGameState), obj.GetType());
            { long pvpStartedMs = obj.pvpStartedMs; ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer); ProtoWriter.WriteInt64(pvpStartedMs, (writer)); }
            { long sendedMs = obj.sendedMs; ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer); ProtoWriter.WriteInt64(sendedMs, (writer)); }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SGameState Read(SGameState obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null) { obj = new SGameState(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // Field 1 is pvpStartedMs and field 2 is sendedMs; both use ReadInt64
                            // to match the signed 64-bit encoding.
                            obj.pvpStartedMs = reader.ReadInt64();
                            continue;
                        }
                    case 2:
                        {
                            if (obj == null) { obj = new SGameState(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // Since both values are signed, a negative value round-trips but takes
                            // ten bytes on the wire.
                            obj.sendedMs = reader.ReadInt64();
                            continue;
                        }
                    default: { if (obj == null) { obj = new SGameState(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            if (obj == null) { obj = new SGameState(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }
        /// <summary>
        /// giveUp uses field number 2, and nothing here writes field 1; the header byte is
        /// (2&lt;&lt;3)|0 = 0x10.
        /// </summary>
        private static void Write(SGiveUp obj, global::ProtoBuf.ProtoWriter writer)
        {
            if (object.ReferenceEquals(obj.GetType(), typeof(SGiveUp)) == false) TypeModel.ThrowUnexpectedSubtype(typeof(SGiveUp), obj.GetType());
            { bool giveUp = obj.giveUp; ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer); ProtoWriter.WriteBoolean(giveUp, (writer)); }
            ProtoWriter.AppendExtensionData(obj, (writer));
        }
        private static SGiveUp Read(SGiveUp obj, global::ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
            {
                switch (fieldNumber)
                {
                    // Only field 2 is recognised. A field 1 arriving from a sender is treated as
                    // unknown, kept in extension data, and written back after field 2 by
                    // Write(SGiveUp).
                    case 2:
                        {
                            if (obj == null) { obj = new SGiveUp(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                            // The last occurrence of field 2 determines giveUp.
                            obj.giveUp = reader.ReadBoolean();
                            continue;
                        }
                    default: { if (obj == null) { obj = new SGiveUp(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); } reader.AppendExtensionData(obj);; continue; }
                }
            }
            // An empty message still yields a registered instance with giveUp at its default.
            if (obj == null) { obj = new SGiveUp(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
            return obj;
        }

    }
