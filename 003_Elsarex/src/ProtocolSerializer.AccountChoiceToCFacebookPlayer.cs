/*
 * Converts several network protocol messages and enums to and from the protobuf wire format with
 * protobuf-net's ProtoWriter and ProtoReader. Each message has a Write that emits its fields in
 * field-number order and a Read that loops over incoming field headers until the reader reports
 * none left. Enums are mapped to fixed wire integers in both directions, and any other value goes
 * to ThrowEnumException. Nested messages are framed by StartSubItem/EndSubItem and passed to the
 * Write or Read overload for their type. Read creates its instance on the first field it meets,
 * and unknown fields are kept as extension data so that Write can emit them again.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using Elsarex.Net.Protocol;

public sealed partial class ProtocolSerializer : TypeModel
{
	private readonly Type[] knownTypes;
	/// <summary>
	/// Writes its own field 1 header as a varint, then maps USE_CURRENT_ACCOUNT to 1 and
	/// USE_OLD_ACCOUNT to 2; any other value is passed to ThrowEnumException instead of being
	/// written.
	/// </summary>
	private static void Write(AccountChoice value, ProtoWriter writer)
	{
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		switch (value)
		{
		case AccountChoice.USE_CURRENT_ACCOUNT:
		{
			ProtoWriter.WriteInt32(1, writer);
			break;
		}
		case AccountChoice.USE_OLD_ACCOUNT:
		{
			ProtoWriter.WriteInt32(2, writer);
			break;
		}
		default:
		{
			ProtoWriter.ThrowEnumException(writer, value);
			break;
		}
		}
	}

	/// <summary>
	/// Unlike the matching Write, this reads no field header, so the reader must already sit on the
	/// value; the incoming value argument is ignored and the result comes only from the integer
	/// read.
	/// </summary>
	private static AccountChoice Read(AccountChoice value, ProtoReader reader)
	{
		// Initialised only so the variable is definitely assigned; the unknown-integer branch
		// reaches ThrowEnumException rather than choosing a value.
		AccountChoice accountChoice = default(AccountChoice);
		int enumValue = reader.ReadInt32();
		switch (enumValue)
		{
		case 1:
		{
			accountChoice = AccountChoice.USE_CURRENT_ACCOUNT;
			break;
		}
		case 2:
		{
			accountChoice = AccountChoice.USE_OLD_ACCOUNT;
			break;
		}
		default:
		{
			reader.ThrowEnumException(typeof(AccountChoice), enumValue);
			break;
		}
		}
		return accountChoice;
	}

	private static void Write(CBindFacebook value, ProtoWriter writer)
	{
		// Only the exact type is accepted, because this method writes no fields that a derived
		// type might add.
		if (value.GetType() != typeof(CBindFacebook))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(CBindFacebook), value.GetType());
		}
		// ok is written even when false, so the field is always present on the wire.
		bool ok = value.ok;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		ProtoWriter.WriteBoolean(ok, writer);
		PlayerData existingPlayerData = value.existingPlayerData;
		// A null nested player record is left off entirely, and a later Read then keeps whatever
		// existingPlayerData the target already has.
		if (existingPlayerData != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			// The token marks where the nested message starts, so EndSubItem can close it with its
			// length prefix.
			SubItemToken token = ProtoWriter.StartSubItem(existingPlayerData, writer);
			Write(existingPlayerData, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		// Field 3 needs both the specified flag and a non-null string; an unset flag suppresses
		// the field even when a code is stored.
		if (value.facebookUserCodeSpecified)
		{
			string facebookUserCode = value.facebookUserCode;
			if (facebookUserCode != null)
			{
				ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
				ProtoWriter.WriteString(facebookUserCode, writer);
			}
		}
		// Fields this code does not know, captured by an earlier Read, are re-emitted after the
		// known ones.
		ProtoWriter.AppendExtensionData(value, writer);
	}

	/// <summary>
	/// A non-null value is merged into rather than replaced; a null value is created on the first
	/// field and registered with NoteObject before its fields are filled.
	/// </summary>
	private static CBindFacebook Read(CBindFacebook value, ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			if (field == 1)
			{
				if (value == null)
				{
					CBindFacebook created = new CBindFacebook();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				value.ok = reader.ReadBoolean();
			}
			else if (field == 2)
			{
				if (value == null)
				{
					CBindFacebook created = new CBindFacebook();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				// The current nested record is handed to Read so incoming fields merge into it,
				// and the result replaces it only when non-null.
				PlayerData playerData = value.existingPlayerData;
				SubItemToken token = ProtoReader.StartSubItem(reader);
				PlayerData readPlayerData = Read(playerData, reader);
				ProtoReader.EndSubItem(token, reader);
				if (readPlayerData != null)
				{
					value.existingPlayerData = readPlayerData;
				}
			}
			else if (field == 3)
			{
				if (value == null)
				{
					CBindFacebook created = new CBindFacebook();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.facebookUserCode = text;
				}
				// The flag is set whenever field 3 arrives, so a message read with an empty code
				// still writes field 3 back out.
				value.facebookUserCodeSpecified = true;
			}
			else
			{
				// Any other field number is stored as extension data instead of failing the read.
				if (value == null)
				{
					CBindFacebook created = new CBindFacebook();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				reader.AppendExtensionData(value);
			}
		}
		// A message with no fields still yields a new registered instance, so this method never
		// returns null.
		if (value == null)
		{
			CBindFacebook instance = new CBindFacebook();
			ProtoReader.NoteObject(instance, reader);
			value = instance;
		}
		return value;
	}

	private static void Write(CBuyChest value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(CBuyChest))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(CBuyChest), value.GetType());
		}
		PurchaseStatus status = value.status;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		WritePurchaseStatus(status, writer);
		// Each chest goes out as its own field 2 record rather than as one packed block; three
		// chests give three field 2 records.
		List<Chest> chests = value.chests;
		if (chests != null)
		{
			List<Chest> list = chests;
			for (int i = 0; i < list.Count; i++)
			{
				Chest chest = list[i];
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(chest, writer);
				Write(chest, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
		}
		ProtoWriter.AppendExtensionData(value, writer);
	}

	private static CBuyChest Read(CBuyChest value, ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			if (field == 1)
			{
				if (value == null)
				{
					CBuyChest created = new CBuyChest();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				value.status = ReadPurchaseStatus(reader);
			}
			else if (field == 2)
			{
				if (value == null)
				{
					CBuyChest created = new CBuyChest();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				// Each chest read below is added to the list already held by the message, or to a
				// new list when there is none.
				List<Chest> list = value.chests;
				if (list == null)
				{
					list = new List<Chest>();
				}
				// The field number is kept so TryReadFieldHeader can take further field 2 records
				// that follow straight on; three adjacent chests are read in one pass of this
				// loop.
				int fieldNumber = reader.FieldNumber;
				do
				{
					SubItemToken token = ProtoReader.StartSubItem(reader);
					// Each element is read with null, so every chest is a fresh object rather than
					// a merge.
					Chest chest = Read((Chest)null, reader);
					ProtoReader.EndSubItem(token, reader);
					list.Add(chest);
				}
				while (reader.TryReadFieldHeader(fieldNumber));
			}
			else
			{
				if (value == null)
				{
					CBuyChest created = new CBuyChest();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				reader.AppendExtensionData(value);
			}
		}
		if (value == null)
		{
			CBuyChest instance = new CBuyChest();
			ProtoReader.NoteObject(instance, reader);
			value = instance;
		}
		return value;
	}

	private static void Write(CBuyInventory value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(CBuyInventory))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(CBuyInventory), value.GetType());
		}
		// Only the status is written, under field 1, with the shared PurchaseStatus mapping.
		PurchaseStatus status = value.status;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		WritePurchaseStatus(status, writer);
		ProtoWriter.AppendExtensionData(value, writer);
	}

	private static CBuyInventory Read(CBuyInventory value, ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			if (field == 1)
			{
				if (value == null)
				{
					CBuyInventory created = new CBuyInventory();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				// A missing field 1 leaves status at whatever the existing or newly created
				// instance holds.
				value.status = ReadPurchaseStatus(reader);
			}
			else
			{
				if (value == null)
				{
					CBuyInventory created = new CBuyInventory();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				reader.AppendExtensionData(value);
			}
		}
		if (value == null)
		{
			CBuyInventory instance = new CBuyInventory();
			ProtoReader.NoteObject(instance, reader);
			value = instance;
		}
		return value;
	}

	private static void Write(CBuySku value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(CBuySku))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(CBuySku), value.GetType());
		}
		PurchaseStatus status = value.status;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		WritePurchaseStatus(status, writer);
		// productId and receipt are optional: a null string writes no field, so a reader keeps its
		// existing value.
		string productId = value.productId;
		if (productId != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			ProtoWriter.WriteString(productId, writer);
		}
		string receipt = value.receipt;
		if (receipt != null)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
			ProtoWriter.WriteString(receipt, writer);
		}
		ProtoWriter.AppendExtensionData(value, writer);
	}

	private static CBuySku Read(CBuySku value, ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			if (field == 1)
			{
				if (value == null)
				{
					CBuySku created = new CBuySku();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				value.status = ReadPurchaseStatus(reader);
			}
			else if (field == 2)
			{
				if (value == null)
				{
					CBuySku created = new CBuySku();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				// A null result keeps the stored product id, so merging never clears a field that
				// was already set.
				string text = reader.ReadString();
				if (text != null)
				{
					value.productId = text;
				}
			}
			else if (field == 3)
			{
				if (value == null)
				{
					CBuySku created = new CBuySku();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.receipt = text;
				}
			}
			else
			{
				if (value == null)
				{
					CBuySku created = new CBuySku();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				reader.AppendExtensionData(value);
			}
		}
		if (value == null)
		{
			CBuySku instance = new CBuySku();
			ProtoReader.NoteObject(instance, reader);
			value = instance;
		}
		return value;
	}

	private static void Write(CCheatReceiveItem value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(CCheatReceiveItem))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(CCheatReceiveItem), value.GetType());
		}
		bool ok = value.ok;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		ProtoWriter.WriteBoolean(ok, writer);
		// The item is framed the same way as other nested messages and left out entirely when
		// null.
		Item item = value.item;
		if (item != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			SubItemToken token = ProtoWriter.StartSubItem(item, writer);
			Write(item, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		ProtoWriter.AppendExtensionData(value, writer);
	}

	private static CCheatReceiveItem Read(CCheatReceiveItem value, ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			if (field == 1)
			{
				if (value == null)
				{
					CCheatReceiveItem created = new CCheatReceiveItem();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				value.ok = reader.ReadBoolean();
			}
			else if (field == 2)
			{
				if (value == null)
				{
					CCheatReceiveItem created = new CCheatReceiveItem();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				// The existing item is merged into, as with the other nested fields in this group.
				Item item = value.item;
				SubItemToken token = ProtoReader.StartSubItem(reader);
				Item readItem = Read(item, reader);
				ProtoReader.EndSubItem(token, reader);
				if (readItem != null)
				{
					value.item = readItem;
				}
			}
			else
			{
				if (value == null)
				{
					CCheatReceiveItem created = new CCheatReceiveItem();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				reader.AppendExtensionData(value);
			}
		}
		if (value == null)
		{
			CCheatReceiveItem instance = new CCheatReceiveItem();
			ProtoReader.NoteObject(instance, reader);
			value = instance;
		}
		return value;
	}

	private static void Write(CExitPvP value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(CExitPvP))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(CExitPvP), value.GetType());
		}
		ExitPvPReason reason = value.reason;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		// Reasons go out as 1 to 5 in declaration order; an unmapped value goes to
		// ThrowEnumException and is not written.
		switch (reason)
		{
		case ExitPvPReason.OPPONENT_NOT_FOUND:
		{
			ProtoWriter.WriteInt32(1, writer);
			break;
		}
		case ExitPvPReason.INVALID_PROFILE:
		{
			ProtoWriter.WriteInt32(2, writer);
			break;
		}
		case ExitPvPReason.CLIENT_EXIT_REQUEST:
		{
			ProtoWriter.WriteInt32(3, writer);
			break;
		}
		case ExitPvPReason.OPPONENT_REFUSED:
		{
			ProtoWriter.WriteInt32(4, writer);
			break;
		}
		case ExitPvPReason.CLIENT_REFUSE_REQUEST:
		{
			ProtoWriter.WriteInt32(5, writer);
			break;
		}
		default:
		{
			ProtoWriter.ThrowEnumException(writer, reason);
			break;
		}
		}
		ProtoWriter.AppendExtensionData(value, writer);
	}

	private static CExitPvP Read(CExitPvP value, ProtoReader reader)
	{
		// Declared outside the loop, so if field 1 appears twice the last value read is the one
		// stored.
		ExitPvPReason exitPvPReason = default(ExitPvPReason);
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			if (field == 1)
			{
				if (value == null)
				{
					CExitPvP created = new CExitPvP();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				// The wire integer is mapped back with the same table the writer uses; for example
				// 4 yields OPPONENT_REFUSED.
				int enumValue = reader.ReadInt32();
				switch (enumValue)
				{
				case 1:
				{
					exitPvPReason = ExitPvPReason.OPPONENT_NOT_FOUND;
					break;
				}
				case 2:
				{
					exitPvPReason = ExitPvPReason.INVALID_PROFILE;
					break;
				}
				case 3:
				{
					exitPvPReason = ExitPvPReason.CLIENT_EXIT_REQUEST;
					break;
				}
				case 4:
				{
					exitPvPReason = ExitPvPReason.OPPONENT_REFUSED;
					break;
				}
				case 5:
				{
					exitPvPReason = ExitPvPReason.CLIENT_REFUSE_REQUEST;
					break;
				}
				default:
				{
					reader.ThrowEnumException(typeof(ExitPvPReason), enumValue);
					break;
				}
				}
				value.reason = exitPvPReason;
			}
			else
			{
				if (value == null)
				{
					CExitPvP created = new CExitPvP();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				// A message holding only unknown fields still produces an instance, with reason
				// left unchanged.
				reader.AppendExtensionData(value);
			}
		}
		if (value == null)
		{
			CExitPvP instance = new CExitPvP();
			ProtoReader.NoteObject(instance, reader);
			value = instance;
		}
		return value;
	}

	private static void Write(CFacebookPlayer value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(CFacebookPlayer))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(CFacebookPlayer), value.GetType());
		}
		// Field 1 holds the nested player info here, unlike the bind message where field 1 is the
		// boolean.
		PlayerInfo playerInfo = value.playerInfo;
		if (playerInfo != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			SubItemToken token = ProtoWriter.StartSubItem(playerInfo, writer);
			Write(playerInfo, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		if (value.facebookUserCodeSpecified)
		{
			// Gated the same way as in the bind message: the flag must be set and the code
			// non-null for field 2 to be written.
			string facebookUserCode = value.facebookUserCode;
			if (facebookUserCode != null)
			{
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				ProtoWriter.WriteString(facebookUserCode, writer);
			}
		}
		ProtoWriter.AppendExtensionData(value, writer);
	}

	private static CFacebookPlayer Read(CFacebookPlayer value, ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			if (field == 1)
			{
				if (value == null)
				{
					CFacebookPlayer created = new CFacebookPlayer();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				PlayerInfo playerInfo = value.playerInfo;
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// Incoming player info fields merge into the current object; a null result leaves
				// playerInfo as it was.
				PlayerInfo readPlayerInfo = Read(playerInfo, reader);
				ProtoReader.EndSubItem(token, reader);
				if (readPlayerInfo != null)
				{
					value.playerInfo = readPlayerInfo;
				}
			}
			else if (field == 2)
			{
				if (value == null)
				{
					CFacebookPlayer created = new CFacebookPlayer();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.facebookUserCode = text;
				}
				// Set even when the read string is null, matching the bind message's handling of
				// its code.
				value.facebookUserCodeSpecified = true;
			}
			else
			{
				if (value == null)
				{
					CFacebookPlayer created = new CFacebookPlayer();
					ProtoReader.NoteObject(created, reader);
					value = created;
				}
				reader.AppendExtensionData(value);
			}
		}
		if (value == null)
		{
			CFacebookPlayer instance = new CFacebookPlayer();
			ProtoReader.NoteObject(instance, reader);
			value = instance;
		}
		return value;
	}

	/// <summary>
	/// Writes only the integer, so every caller writes the field 1 varint header first; statuses
	/// map to 1 to 6 in declaration order.
	/// </summary>
	private static void WritePurchaseStatus(PurchaseStatus status, ProtoWriter writer)
	{
		switch (status)
		{
		case PurchaseStatus.PURCHASE_OK:
		{
			ProtoWriter.WriteInt32(1, writer);
			break;
		}
		case PurchaseStatus.MALFORMED_RECEIPT:
		{
			ProtoWriter.WriteInt32(2, writer);
			break;
		}
		case PurchaseStatus.AUTH_ERROR:
		{
			ProtoWriter.WriteInt32(3, writer);
			break;
		}
		case PurchaseStatus.ALREADY_BOUGHT:
		{
			ProtoWriter.WriteInt32(4, writer);
			break;
		}
		case PurchaseStatus.NOT_ENOUGH_MONEY_FOR_PURCHACE:
		{
			ProtoWriter.WriteInt32(5, writer);
			break;
		}
		case PurchaseStatus.ITEM_NOT_FOUND:
		{
			ProtoWriter.WriteInt32(6, writer);
			break;
		}
		default:
		{
			ProtoWriter.ThrowEnumException(writer, status);
			break;
		}
		}
	}

	/// <summary>
	/// Shared by the three purchase messages once field 1 has been read; for example 5 yields
	/// NOT_ENOUGH_MONEY_FOR_PURCHACE, and any integer outside 1 to 6 goes to ThrowEnumException.
	/// </summary>
	private static PurchaseStatus ReadPurchaseStatus(ProtoReader reader)
	{
		PurchaseStatus purchaseStatus = default(PurchaseStatus);
		int enumValue = reader.ReadInt32();
		switch (enumValue)
		{
		case 1:
		{
			purchaseStatus = PurchaseStatus.PURCHASE_OK;
			break;
		}
		case 2:
		{
			purchaseStatus = PurchaseStatus.MALFORMED_RECEIPT;
			break;
		}
		case 3:
		{
			purchaseStatus = PurchaseStatus.AUTH_ERROR;
			break;
		}
		case 4:
		{
			purchaseStatus = PurchaseStatus.ALREADY_BOUGHT;
			break;
		}
		case 5:
		{
			purchaseStatus = PurchaseStatus.NOT_ENOUGH_MONEY_FOR_PURCHACE;
			break;
		}
		case 6:
		{
			purchaseStatus = PurchaseStatus.ITEM_NOT_FOUND;
			break;
		}
		default:
		{
			reader.ThrowEnumException(typeof(PurchaseStatus), enumValue);
			break;
		}
		}
		return purchaseStatus;
	}
}
