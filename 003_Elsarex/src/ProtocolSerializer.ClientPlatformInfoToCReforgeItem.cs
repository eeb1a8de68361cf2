/*
 * Converts each protocol message to and from the protobuf wire format through a matched pair of
 * private static overloads, Write and Read, that differ only in their first parameter's type. A
 * nested message goes through the overload for its own type, wrapped in StartSubItem and
 * EndSubItem, so it travels as a length-prefixed child inside its parent. Every Read loops over
 * field headers until the end marker and creates its object lazily. A caller that passes null
 * therefore always gets an object back, and a caller that passes an existing object has the
 * incoming fields merged into it. Field numbers a Read does not recognise are stored as extension
 * data, and each Write appends them after the known fields. Enum values are mapped one by one to
 * fixed integers, and anything outside that table throws.
 */
using System;
using ProtoBuf.Meta;
using Elsarex.Net.Protocol;

public sealed partial class ProtocolSerializer : TypeModel
{
/// <summary>
/// Reads header after header until ReadFieldHeader returns 0, which marks the end of the current
/// message or sub-item. Field 1 is the platform, field 2 the app version and field 3 the dev-build
/// flag. If a field number repeats in the stream, each occurrence overwrites the previous one, so
/// the last one wins.
/// </summary>
private static global::Elsarex.Net.Protocol.ClientPlatformInfo Read(global::Elsarex.Net.Protocol.ClientPlatformInfo instance, global::ProtoBuf.ProtoReader source)
{
	// Declared once outside the loop and reused by every field-1 entry. The default branch below
	// does not assign it, because ThrowEnumException raises an exception for any value outside 0
	// to 4.
	global::Elsarex.Net.Protocol.ClientPlatformType platform = default(global::Elsarex.Net.Protocol.ClientPlatformType);
	int fieldNumber;
	while ((fieldNumber = source.ReadFieldHeader()) > 0)
	{
		switch (fieldNumber)
		{
		case 1:
		{
			// The object is built only when the first field arrives, so a caller may pass null.
			// NoteObject registers the new object with the reader before its fields are filled in.
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.ClientPlatformInfo();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// The wire integer is mapped case by case rather than cast. A value of 3 becomes
			// STANDALONE and 4 becomes WEB. A value of 7 reaches the default branch and
			// throws, so an unlisted number never ends up in the platform field.
			int platformValue = source.ReadInt32();
			switch (platformValue)
			{
			case 0:
				platform = global::Elsarex.Net.Protocol.ClientPlatformType.UNKNOWN;
				break;
			case 1:
				platform = global::Elsarex.Net.Protocol.ClientPlatformType.IOS;
				break;
			case 2:
				platform = global::Elsarex.Net.Protocol.ClientPlatformType.ANDROID;
				break;
			case 3:
				platform = global::Elsarex.Net.Protocol.ClientPlatformType.STANDALONE;
				break;
			case 4:
				platform = global::Elsarex.Net.Protocol.ClientPlatformType.WEB;
				break;
			default:
				source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.ClientPlatformType), platformValue);
				break;
			}
			instance.platform = platform;
			break;
		}
		case 2:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.ClientPlatformInfo();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			string text = source.ReadString();
			// A null string leaves whatever appVersion a passed-in instance already holds.
			if (text != null)
			{
				instance.appVersion = text;
			}
			break;
		}
		case 3:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.ClientPlatformInfo();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.devBuild = source.ReadBoolean();
			break;
		}
		default:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.ClientPlatformInfo();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// Any field number other than 1, 2 or 3 is kept as raw extension data on the instance
			// instead of being skipped, so unknown content from the sender is not lost.
			source.AppendExtensionData(instance);
			break;
		}
		}
	}
	// A message with no fields at all still produces a default object here, so this method never
	// returns null.
	if (instance == null)
	{
		instance = new global::Elsarex.Net.Protocol.ClientPlatformInfo();
		global::ProtoBuf.ProtoReader.NoteObject(instance, source);
	}
	return instance;
}

/// <summary>
/// Writes its own field header, always field 1 with varint wire type, followed by the fixed number
/// for the value. It can therefore only serve where this enum occupies field 1. Example: OSXPlayer
/// emits the field-1 varint header and then the value 2.
/// </summary>
private static void Write(global::Elsarex.Net.Protocol.ClientPlatformType value, global::ProtoBuf.ProtoWriter dest)
{
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
	// A value cast from an unlisted integer, such as (ClientPlatformType)9, falls to the default
	// branch and throws instead of putting a number on the wire that the reading side's table
	// would reject.
	switch (value)
	{
	case global::Elsarex.Net.Protocol.ClientPlatformType.UNKNOWN:
		global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
		break;
	case global::Elsarex.Net.Protocol.ClientPlatformType.IOS:
		global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
		break;
	case global::Elsarex.Net.Protocol.ClientPlatformType.ANDROID:
		global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
		break;
	case global::Elsarex.Net.Protocol.ClientPlatformType.STANDALONE:
		global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
		break;
	case global::Elsarex.Net.Protocol.ClientPlatformType.WEB:
		global::ProtoBuf.ProtoWriter.WriteInt32(4, dest);
		break;
	default:
		global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, value);
		break;
	}
}

/// <summary>
/// Reads only the bare integer and never a header, so the caller must already have consumed the
/// field header. The incoming value parameter is not used. The result starts at the enum default
/// and is replaced by the mapped value, or the method throws for anything outside 0 to 4.
/// </summary>
private static global::Elsarex.Net.Protocol.ClientPlatformType Read(global::Elsarex.Net.Protocol.ClientPlatformType value, global::ProtoBuf.ProtoReader source)
{
	global::Elsarex.Net.Protocol.ClientPlatformType result = default(global::Elsarex.Net.Protocol.ClientPlatformType);
	int platformValue = source.ReadInt32();
	switch (platformValue)
	{
	case 0:
		result = global::Elsarex.Net.Protocol.ClientPlatformType.UNKNOWN;
		break;
	case 1:
		result = global::Elsarex.Net.Protocol.ClientPlatformType.IOS;
		break;
	case 2:
		result = global::Elsarex.Net.Protocol.ClientPlatformType.ANDROID;
		break;
	case 3:
		result = global::Elsarex.Net.Protocol.ClientPlatformType.STANDALONE;
		break;
	case 4:
		result = global::Elsarex.Net.Protocol.ClientPlatformType.WEB;
		break;
	default:
		source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.ClientPlatformType), platformValue);
		break;
	}
	return result;
}

/// <summary>
/// Fields 1 and 2, the move and the game state, are written as length-prefixed sub-messages only
/// when they are non-null. The two turn flags in fields 3 and 4 are written on every call, so even
/// two false flags cost four bytes on the wire.
/// </summary>
private static void Write(global::Elsarex.Net.Protocol.CMove instance, global::ProtoBuf.ProtoWriter dest)
{
	// Only the exact CMove type is accepted. An instance of a derived type throws here rather than
	// being written as its base type.
	if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CMove))
	{
		global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CMove), instance.GetType());
	}
	global::Elsarex.Net.Protocol.RuneMovement move = instance.move;
	global::ProtoBuf.SubItemToken token;
	if (move != null)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
		// StartSubItem and EndSubItem bracket the nested Write so that the child's byte length is
		// recorded as its prefix. The two calls must stay paired around that nested call, or the
		// output is malformed.
		token = global::ProtoBuf.ProtoWriter.StartSubItem(move, dest);
		Write(move, dest);
		global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
	}
	global::Elsarex.Net.Protocol.GameState gameState = instance.gameState;
	if (gameState != null)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
		token = global::ProtoBuf.ProtoWriter.StartSubItem(gameState, dest);
		Write(gameState, dest);
		global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
	}
	// Booleans always go out as varint 0 or 1, with no presence flag. A reader therefore cannot
	// tell an explicit false from a stream in which field 3 was left out.
	bool yourTurnNext = instance.yourTurnNext;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteBoolean(yourTurnNext, dest);
	bool yourTurnLast = instance.yourTurnLast;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteBoolean(yourTurnLast, dest);
	// Unknown fields that a Read captured are appended after all the known fields, so a message
	// passed through unchanged keeps data that this code does not model.
	global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
}

/// <summary>
/// Merges into the instance when one is passed in. Any field that is absent from the stream keeps
/// its current value on the object.
/// </summary>
private static global::Elsarex.Net.Protocol.CMove Read(global::Elsarex.Net.Protocol.CMove instance, global::ProtoBuf.ProtoReader source)
{
	int fieldNumber;
	while ((fieldNumber = source.ReadFieldHeader()) > 0)
	{
		switch (fieldNumber)
		{
		case 1:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CMove();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// The existing move is handed to the nested Read, and whatever it returns replaces the
			// field only when it is non-null.
			global::Elsarex.Net.Protocol.RuneMovement value = instance.move;
			// StartSubItem reads the child's length prefix and limits the nested Read to those
			// bytes, so its header loop stops at the child's boundary. EndSubItem then returns the
			// reader to the parent message.
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
			global::Elsarex.Net.Protocol.RuneMovement runeMovement = Read(value, source);
			global::ProtoBuf.ProtoReader.EndSubItem(token, source);
			if (runeMovement != null)
			{
				instance.move = runeMovement;
			}
			break;
		}
		case 2:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CMove();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// Same pattern as field 1: the current game state goes into the nested Read, and a
			// null result leaves the field unchanged.
			global::Elsarex.Net.Protocol.GameState value = instance.gameState;
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
			global::Elsarex.Net.Protocol.GameState gameState = Read(value, source);
			global::ProtoBuf.ProtoReader.EndSubItem(token, source);
			if (gameState != null)
			{
				instance.gameState = gameState;
			}
			break;
		}
		case 3:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CMove();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.yourTurnNext = source.ReadBoolean();
			break;
		}
		case 4:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CMove();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.yourTurnLast = source.ReadBoolean();
			break;
		}
		default:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CMove();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// Unrecognised field numbers are stored on the message instead of aborting the read.
			source.AppendExtensionData(instance);
			break;
		}
		}
	}
	if (instance == null)
	{
		instance = new global::Elsarex.Net.Protocol.CMove();
		global::ProtoBuf.ProtoReader.NoteObject(instance, source);
	}
	return instance;
}

/// <summary>
/// The session key is written on every call. The secure id, player info and init are written only
/// when non-null, so null members are simply absent from the output.
/// </summary>
private static void Write(global::Elsarex.Net.Protocol.CNewPlayer instance, global::ProtoBuf.ProtoWriter dest)
{
	if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CNewPlayer))
	{
		global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CNewPlayer), instance.GetType());
	}
	ulong sessionKey = instance.sessionKey;
	// Fixed64 always spends eight bytes on the key, so a key of 5 costs exactly as much as one
	// near ulong.MaxValue.
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Fixed64, dest);
	global::ProtoBuf.ProtoWriter.WriteUInt64(sessionKey, dest);
	string secureId = instance.secureId;
	// Only null is skipped. An empty string is still written, as a header followed by a zero
	// length.
	if (secureId != null)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
		global::ProtoBuf.ProtoWriter.WriteString(secureId, dest);
	}
	global::Elsarex.Net.Protocol.PlayerInfo playerInfo = instance.playerInfo;
	if (playerInfo != null)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
		global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(playerInfo, dest);
		Write(playerInfo, dest);
		global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
	}
	global::Elsarex.Net.Protocol.Init init = instance.init;
	if (init != null)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
		global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(init, dest);
		Write(init, dest);
		global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
	}
	global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
}

/// <summary>
/// Field 1 is read with ReadUInt64, which picks its decoding from the wire type in the header just
/// read. The Fixed64 form written above therefore comes back unchanged.
/// </summary>
private static global::Elsarex.Net.Protocol.CNewPlayer Read(global::Elsarex.Net.Protocol.CNewPlayer instance, global::ProtoBuf.ProtoReader source)
{
	int fieldNumber;
	while ((fieldNumber = source.ReadFieldHeader()) > 0)
	{
		switch (fieldNumber)
		{
		case 1:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNewPlayer();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.sessionKey = source.ReadUInt64();
			break;
		}
		case 2:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNewPlayer();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			string text = source.ReadString();
			if (text != null)
			{
				instance.secureId = text;
			}
			break;
		}
		case 3:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNewPlayer();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// The existing player info is passed to the nested Read, and a non-null result
			// replaces it.
			global::Elsarex.Net.Protocol.PlayerInfo value = instance.playerInfo;
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
			global::Elsarex.Net.Protocol.PlayerInfo playerInfo = Read(value, source);
			global::ProtoBuf.ProtoReader.EndSubItem(token, source);
			if (playerInfo != null)
			{
				instance.playerInfo = playerInfo;
			}
			break;
		}
		case 4:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNewPlayer();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// The same pattern applies to init: the current value goes into the nested Read
			// between StartSubItem and EndSubItem.
			global::Elsarex.Net.Protocol.Init value = instance.init;
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
			global::Elsarex.Net.Protocol.Init init = Read(value, source);
			global::ProtoBuf.ProtoReader.EndSubItem(token, source);
			if (init != null)
			{
				instance.init = init;
			}
			break;
		}
		default:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNewPlayer();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// Field numbers beyond 4 are kept as extension data on the instance.
			source.AppendExtensionData(instance);
			break;
		}
		}
	}
	if (instance == null)
	{
		instance = new global::Elsarex.Net.Protocol.CNewPlayer();
		global::ProtoBuf.ProtoReader.NoteObject(instance, source);
	}
	return instance;
}

/// <summary>
/// Both flags are always written, field 1 first and then field 2. Each takes a one-byte header and
/// a one-byte value, so yourTurn true with timerInterrupted false encodes to four bytes plus any
/// stored extension data.
/// </summary>
private static void Write(global::Elsarex.Net.Protocol.CNextTurn instance, global::ProtoBuf.ProtoWriter dest)
{
	if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CNextTurn))
	{
		global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CNextTurn), instance.GetType());
	}
	bool yourTurn = instance.yourTurn;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteBoolean(yourTurn, dest);
	bool timerInterrupted = instance.timerInterrupted;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteBoolean(timerInterrupted, dest);
	global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
}

/// <summary>
/// Only fields 1 and 2 are recognised. A flag missing from the stream stays at its prior value, or
/// at whatever a newly created CNextTurn starts with.
/// </summary>
private static global::Elsarex.Net.Protocol.CNextTurn Read(global::Elsarex.Net.Protocol.CNextTurn instance, global::ProtoBuf.ProtoReader source)
{
	int fieldNumber;
	while ((fieldNumber = source.ReadFieldHeader()) > 0)
	{
		switch (fieldNumber)
		{
		case 1:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNextTurn();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.yourTurn = source.ReadBoolean();
			break;
		}
		case 2:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNextTurn();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.timerInterrupted = source.ReadBoolean();
			break;
		}
		default:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNextTurn();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			source.AppendExtensionData(instance);
			break;
		}
		}
	}
	if (instance == null)
	{
		instance = new global::Elsarex.Net.Protocol.CNextTurn();
		global::ProtoBuf.ProtoReader.NoteObject(instance, source);
	}
	return instance;
}

/// <summary>
/// Emits the single ok flag as field 1 on every call, then any stored unknown fields.
/// </summary>
private static void Write(global::Elsarex.Net.Protocol.CNoUpdate instance, global::ProtoBuf.ProtoWriter dest)
{
	if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CNoUpdate))
	{
		global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CNoUpdate), instance.GetType());
	}
	bool ok = instance.ok;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteBoolean(ok, dest);
	global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
}

/// <summary>
/// Reads field 1 into ok and keeps every other field number as extension data. An empty stream
/// still yields a new object.
/// </summary>
private static global::Elsarex.Net.Protocol.CNoUpdate Read(global::Elsarex.Net.Protocol.CNoUpdate instance, global::ProtoBuf.ProtoReader source)
{
	int fieldNumber;
	while ((fieldNumber = source.ReadFieldHeader()) > 0)
	{
		switch (fieldNumber)
		{
		case 1:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNoUpdate();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.ok = source.ReadBoolean();
			break;
		}
		default:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CNoUpdate();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			source.AppendExtensionData(instance);
			break;
		}
		}
	}
	if (instance == null)
	{
		instance = new global::Elsarex.Net.Protocol.CNoUpdate();
		global::ProtoBuf.ProtoReader.NoteObject(instance, source);
	}
	return instance;
}

/// <summary>
/// The server build is skipped when null. The four numeric fields are written only when their
/// Specified flag is set. For example, users 0 with usersSpecified true is sent as a header plus 0,
/// while a cleared flag sends nothing at all.
/// </summary>
private static void Write(global::Elsarex.Net.Protocol.CPing instance, global::ProtoBuf.ProtoWriter dest)
{
	if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CPing))
	{
		global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CPing), instance.GetType());
	}
	string serverBuild = instance.serverBuild;
	if (serverBuild != null)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
		global::ProtoBuf.ProtoWriter.WriteString(serverBuild, dest);
	}
	if (instance.usersSpecified)
	{
		int users = instance.users;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(users, dest);
	}
	if (instance.cpuUsageSpecified)
	{
		// The floats use Fixed32, four bytes each. A ping with all three usage figures specified
		// carries twelve value bytes plus three header bytes.
		float cpuUsage = instance.cpuUsage;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Fixed32, dest);
		global::ProtoBuf.ProtoWriter.WriteSingle(cpuUsage, dest);
	}
	if (instance.memoryUsageSpecified)
	{
		float memoryUsage = instance.memoryUsage;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Fixed32, dest);
		global::ProtoBuf.ProtoWriter.WriteSingle(memoryUsage, dest);
	}
	if (instance.memoryTotalSpecified)
	{
		float memoryTotal = instance.memoryTotal;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Fixed32, dest);
		global::ProtoBuf.ProtoWriter.WriteSingle(memoryTotal, dest);
	}
	global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
}

/// <summary>
/// Each numeric field that arrives also sets its Specified flag. Presence on the wire is thereby
/// carried into the object, and a later Write emits exactly the numeric fields that were received.
/// </summary>
private static global::Elsarex.Net.Protocol.CPing Read(global::Elsarex.Net.Protocol.CPing instance, global::ProtoBuf.ProtoReader source)
{
	int fieldNumber;
	while ((fieldNumber = source.ReadFieldHeader()) > 0)
	{
		switch (fieldNumber)
		{
		case 1:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CPing();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			string text = source.ReadString();
			if (text != null)
			{
				instance.serverBuild = text;
			}
			break;
		}
		case 2:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CPing();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.users = source.ReadInt32();
			// Setting the flag here is what lets a received 0 be told apart from a field that
			// never came. Without it, the Write above would drop the value.
			instance.usersSpecified = true;
			break;
		}
		case 3:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CPing();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.cpuUsage = source.ReadSingle();
			instance.cpuUsageSpecified = true;
			break;
		}
		case 4:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CPing();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.memoryUsage = source.ReadSingle();
			instance.memoryUsageSpecified = true;
			break;
		}
		case 5:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CPing();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.memoryTotal = source.ReadSingle();
			instance.memoryTotalSpecified = true;
			break;
		}
		default:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CPing();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			source.AppendExtensionData(instance);
			break;
		}
		}
	}
	if (instance == null)
	{
		instance = new global::Elsarex.Net.Protocol.CPing();
		global::ProtoBuf.ProtoReader.NoteObject(instance, source);
	}
	return instance;
}

/// <summary>
/// Writes the ready flag and the enemy id, then the enemy name when non-null, then each enemy hero
/// as its own field-4 sub-message, then win streak, rank and grade. All the integers go out as
/// varints even when they are zero.
/// </summary>
private static void Write(global::Elsarex.Net.Protocol.CReadyToFight instance, global::ProtoBuf.ProtoWriter dest)
{
	if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CReadyToFight))
	{
		global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CReadyToFight), instance.GetType());
	}
	bool areYouReady = instance.areYouReady;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteBoolean(areYouReady, dest);
	int enemyId = instance.enemyId;
	// WriteInt32 with varint encoding keeps small positive ids to one or two bytes, but a negative
	// id such as -1 takes ten bytes.
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteInt32(enemyId, dest);
	string enemyName = instance.enemyName;
	if (enemyName != null)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
		global::ProtoBuf.ProtoWriter.WriteString(enemyName, dest);
	}
	System.Collections.Generic.List<global::Elsarex.Net.Protocol.SquadMemberData> list = instance.enemyHeroes;
	// A null list and an empty list both write nothing, so the two cannot be told apart on the
	// wire. Each element is its own field-4 entry rather than part of one packed block.
	if (list != null)
	{
		foreach (global::Elsarex.Net.Protocol.SquadMemberData item in list)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
			global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
			Write(item, dest);
			global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
	}
	int enemyWinstrick = instance.enemyWinstrick;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteInt32(enemyWinstrick, dest);
	int enemyRank = instance.enemyRank;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteInt32(enemyRank, dest);
	int enemyGrade = instance.enemyGrade;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteInt32(enemyGrade, dest);
	global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
}

/// <summary>
/// Field 4 may appear many times. The case below drains a whole run of consecutive field-4 entries
/// at once instead of re-entering the switch for each hero.
/// </summary>
private static global::Elsarex.Net.Protocol.CReadyToFight Read(global::Elsarex.Net.Protocol.CReadyToFight instance, global::ProtoBuf.ProtoReader source)
{
	int fieldNumber;
	while ((fieldNumber = source.ReadFieldHeader()) > 0)
	{
		switch (fieldNumber)
		{
		case 1:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CReadyToFight();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.areYouReady = source.ReadBoolean();
			break;
		}
		case 2:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CReadyToFight();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.enemyId = source.ReadInt32();
			break;
		}
		case 3:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CReadyToFight();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			string text = source.ReadString();
			if (text != null)
			{
				instance.enemyName = text;
			}
			break;
		}
		case 4:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CReadyToFight();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// The loop needs a list to append to. An existing enemyHeroes list is used when
			// present, so entries from a repeated run are added after the ones it already holds.
			System.Collections.Generic.List<global::Elsarex.Net.Protocol.SquadMemberData> list = instance.enemyHeroes;
			if (list == null)
			{
				list = new System.Collections.Generic.List<global::Elsarex.Net.Protocol.SquadMemberData>();
			}
			// Records the current field number, so the loop below knows which header to look for
			// next.
			int repeatedFieldNumber = source.FieldNumber;
			// TryReadFieldHeader consumes the next header only when it carries that same field
			// number and otherwise leaves it for the outer loop. Example: headers 4, 4, 4, 5 read
			// three heroes here, and then field 5 is handled by the outer switch.
			do
			{
				global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
				// Passing null makes each hero a fresh object, so list entries never share state.
				global::Elsarex.Net.Protocol.SquadMemberData item = Read((global::Elsarex.Net.Protocol.SquadMemberData)null, source);
				global::ProtoBuf.ProtoReader.EndSubItem(token, source);
				list.Add(item);
			}
			while (source.TryReadFieldHeader(repeatedFieldNumber));
			break;
		}
		case 5:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CReadyToFight();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.enemyWinstrick = source.ReadInt32();
			break;
		}
		case 6:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CReadyToFight();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.enemyRank = source.ReadInt32();
			break;
		}
		case 7:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CReadyToFight();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			instance.enemyGrade = source.ReadInt32();
			break;
		}
		default:
		{
			if (instance == null)
			{
				instance = new global::Elsarex.Net.Protocol.CReadyToFight();
				global::ProtoBuf.ProtoReader.NoteObject(instance, source);
			}
			// Any field number from 8 upward is stored as extension data.
			source.AppendExtensionData(instance);
			break;
		}
		}
	}
	if (instance == null)
	{
		instance = new global::Elsarex.Net.Protocol.CReadyToFight();
		global::ProtoBuf.ProtoReader.NoteObject(instance, source);
	}
	return instance;
}

/// <summary>
/// The profile flag is always written as field 1. The item goes out as a field-3 sub-message when
/// non-null, followed by any stored unknown fields.
/// </summary>
private static void Write(global::Elsarex.Net.Protocol.CReforgeItem instance, global::ProtoBuf.ProtoWriter dest)
{
	if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.CReforgeItem))
	{
		global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.CReforgeItem), instance.GetType());
	}
	bool profileOk = instance.profileOk;
	global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
	global::ProtoBuf.ProtoWriter.WriteBoolean(profileOk, dest);
	// The reforge result is written only when reforgeOkSpecified is set, so an unset result is
	// absent from the output rather than sent as false.
	if (instance.reforgeOkSpecified)
	{
		bool reforgeOk = instance.reforgeOk;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteBoolean(reforgeOk, dest);
	}
	global::Elsarex.Net.Protocol.Item item = instance.item;
	if (item != null)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
		global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
		Write(item, dest);
		global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
	}
	// Extension data goes after the item, keeping the known fields in ascending order 1, 2, 3.
	global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
}
}
