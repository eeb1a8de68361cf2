/*
 * Encodes and decodes a set of protocol message types by hand with protobuf-net's ProtoWriter and
 * ProtoReader, using one private static Write and Read overload per type. Overload resolution on
 * the parameter type picks the right pair, including for nested messages. Each Write checks the
 * exact runtime type, emits its fields in ascending field-number order, and ends by re-emitting
 * any unknown fields kept from an earlier read. Each Read loops over field headers until the
 * current message or sub-item ends, and creates its target lazily so that a null argument still
 * yields an instance. Nested messages are framed by StartSubItem and EndSubItem tokens that must
 * be paired around the nested call, and every enum field goes through a switch that throws on
 * values it does not list.
 */
using Elsarex.Net.Protocol;
using System;
using System.Text;
public sealed partial class ProtocolSerializer : global::ProtoBuf.Meta.TypeModel {
	private static void Write(global::Elsarex.Net.Protocol.Rune obj, global::ProtoBuf.ProtoWriter dest) {
		// Only the exact Rune type is accepted; a subclass instance throws ThrowUnexpectedSubtype,
		// since only Rune's own fields are encoded. A null obj fails here on GetType before
		// anything is written.
		if((object)(obj.GetType()) != (object)(typeof(global::Elsarex.Net.Protocol.Rune))) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.Rune), obj.GetType());
		{
			// color is written unconditionally, even when it equals HeroClass.None, so a reader
			// always finds field 1 on the wire.
			global::Elsarex.Net.Protocol.HeroClass val = obj.color;
			// Field 1 with varint wire type gives the tag byte (1 << 3) | 0 = 0x08, and the enum's
			// integer value follows as a varint.
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			switch(val)
			{
				case global::Elsarex.Net.Protocol.HeroClass.None:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.None, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Warrior:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Warrior, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Berserk:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Berserk, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Ranger:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Ranger, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Thief:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Thief, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Wizard:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Wizard, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.All:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.All, dest);
					break;
				default:
					// The header for field 1 is already in dest when an unlisted value reaches
					// this branch, so after the throw dest holds a partial message.
					global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, val);
					break;
			}
		}
		{
			global::Elsarex.Net.Protocol.RuneType val = obj.type;
			// The field 2 tag byte is (2 << 3) | 0 = 0x10; like color, type is always written.
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			switch(val)
			{
				case global::Elsarex.Net.Protocol.RuneType.SIMPLE_RUNE:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.SIMPLE_RUNE, dest);
					break;
				case global::Elsarex.Net.Protocol.RuneType.VERTICAL:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.VERTICAL, dest);
					break;
				case global::Elsarex.Net.Protocol.RuneType.HORIZONTAL:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.HORIZONTAL, dest);
					break;
				case global::Elsarex.Net.Protocol.RuneType.EXPLOSIVE:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.EXPLOSIVE, dest);
					break;
				case global::Elsarex.Net.Protocol.RuneType.WILD:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.WILD, dest);
					break;
				case global::Elsarex.Net.Protocol.RuneType.CLEANUP:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.CLEANUP, dest);
					break;
				default:
					global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, val);
					break;
			}
		}
		// Writes back any unrecognised fields the reader stored on obj, after the known fields, so
		// a message that is read and written again keeps fields this code does not decode.
		global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
	}

	/// <summary>
	/// Merges fields from source into obj, which may be null. Fields can arrive in any order and
	/// may repeat, and for a repeated field the last value wins because each case simply assigns.
	/// </summary>
	private static global::Elsarex.Net.Protocol.Rune Read(global::Elsarex.Net.Protocol.Rune obj, global::ProtoBuf.ProtoReader source) {
		int fieldNumber;
		// ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends the
		// loop; a positive result is the field number, not the raw tag byte.
		while ((fieldNumber = source.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
				{
					// Every branch repeats this lazy creation so that whichever field comes first
					// allocates the instance, and NoteObject registers it with the reader before
					// any field is stored on it.
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.Rune();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					// Enum fields are read as int32 varints and mapped case by case instead of
					// cast, so only listed HeroClass values can reach obj.color.
					int enumValue = source.ReadInt32();
					switch(enumValue)
					{
						case (int)global::Elsarex.Net.Protocol.HeroClass.None:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.None;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Warrior:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Warrior;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Berserk:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Berserk;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Ranger:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Ranger;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Thief:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Thief;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Wizard:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Wizard;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.All:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.All;
							break;
						default:
							// An unlisted number throws with the enum type and the raw value;
							// fields already assigned earlier in this loop stay on obj.
							source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.HeroClass), enumValue);
							break;
					}
					break;
				}
				case 2:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.Rune();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					int enumValue = source.ReadInt32();
					switch(enumValue)
					{
						case (int)global::Elsarex.Net.Protocol.RuneType.SIMPLE_RUNE:
							obj.type = global::Elsarex.Net.Protocol.RuneType.SIMPLE_RUNE;
							break;
						case (int)global::Elsarex.Net.Protocol.RuneType.VERTICAL:
							obj.type = global::Elsarex.Net.Protocol.RuneType.VERTICAL;
							break;
						case (int)global::Elsarex.Net.Protocol.RuneType.HORIZONTAL:
							obj.type = global::Elsarex.Net.Protocol.RuneType.HORIZONTAL;
							break;
						case (int)global::Elsarex.Net.Protocol.RuneType.EXPLOSIVE:
							obj.type = global::Elsarex.Net.Protocol.RuneType.EXPLOSIVE;
							break;
						case (int)global::Elsarex.Net.Protocol.RuneType.WILD:
							obj.type = global::Elsarex.Net.Protocol.RuneType.WILD;
							break;
						case (int)global::Elsarex.Net.Protocol.RuneType.CLEANUP:
							obj.type = global::Elsarex.Net.Protocol.RuneType.CLEANUP;
							break;
						default:
							source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.RuneType), enumValue);
							break;
					}
					break;
				}
				// Any other field number is not decoded but captured into obj's extension data,
				// which the matching Write re-emits through AppendExtensionData.
				default:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.Rune();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					source.AppendExtensionData(obj);
					break;
				}
			}
		}
		// An empty message reads no headers, so without this block a null obj would come back as
		// null; here it becomes a new Rune from the parameterless constructor.
		if(obj == null)
		{
			obj = new global::Elsarex.Net.Protocol.Rune();
			global::ProtoBuf.ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Encodes RuneChance as color in field 1 and weight in field 2, with the same field numbers
	/// and wire types that RuneWeight uses, so both types produce the same bytes for the same
	/// values.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.RuneChance obj, global::ProtoBuf.ProtoWriter dest) {
		if((object)(obj.GetType()) != (object)(typeof(global::Elsarex.Net.Protocol.RuneChance))) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.RuneChance), obj.GetType());
		{
			global::Elsarex.Net.Protocol.HeroClass val = obj.color;
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			switch(val)
			{
				case global::Elsarex.Net.Protocol.HeroClass.None:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.None, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Warrior:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Warrior, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Berserk:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Berserk, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Ranger:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Ranger, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Thief:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Thief, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Wizard:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Wizard, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.All:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.All, dest);
					break;
				default:
					global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, val);
					break;
			}
		}
		{
			// weight is always written, including zero. For weight 300 the output is 0x10 and then
			// 0xAC 0x02: the low seven bits of 300 are 0x2C, which becomes 0xAC with the
			// continuation bit set, and 300 >> 7 = 2 gives 0x02. A negative weight is
			// sign-extended and takes ten bytes as an int32 varint.
			int weight = obj.weight;
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			global::ProtoBuf.ProtoWriter.WriteInt32(weight, dest);
		}
		global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
	}

	/// <summary>
	/// Decodes RuneChance with the same lazy creation, last-value-wins and empty-message rules as
	/// the Rune reader.
	/// </summary>
	private static global::Elsarex.Net.Protocol.RuneChance Read(global::Elsarex.Net.Protocol.RuneChance obj, global::ProtoBuf.ProtoReader source) {
		int fieldNumber;
		while ((fieldNumber = source.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneChance();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					int enumValue = source.ReadInt32();
					switch(enumValue)
					{
						case (int)global::Elsarex.Net.Protocol.HeroClass.None:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.None;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Warrior:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Warrior;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Berserk:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Berserk;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Ranger:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Ranger;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Thief:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Thief;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Wizard:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Wizard;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.All:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.All;
							break;
						default:
							source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.HeroClass), enumValue);
							break;
					}
					break;
				}
				case 2:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneChance();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					// weight accepts any int32 with no range check, so zero or negative values
					// pass through unchanged.
					obj.weight = source.ReadInt32();
					break;
				}
				default:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneChance();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					source.AppendExtensionData(obj);
					break;
				}
			}
		}
		if(obj == null)
		{
			obj = new global::Elsarex.Net.Protocol.RuneChance();
			global::ProtoBuf.ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Writes position as length-delimited field 1 and direction as varint field 3; no field
	/// numbered 2 is ever produced.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.RuneMovement obj, global::ProtoBuf.ProtoWriter dest) {
		if((object)(obj.GetType()) != (object)(typeof(global::Elsarex.Net.Protocol.RuneMovement))) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.RuneMovement), obj.GetType());
		{
			global::Elsarex.Net.Protocol.Position val = obj.position;
			// A null position is left out entirely, so on reading, the target's position keeps
			// whatever value the instance already held.
			if(val != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
				// The paired tokens bracket the nested Position so it goes out with its byte
				// length in front; the tag for field 1 with wire type String is (1 << 3) | 2 =
				// 0x0A. Tokens must be closed in the order they were opened.
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(val, dest);
				Write(val, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		}
		{
			// direction is written even when position was skipped, so every RuneMovement carries
			// at least this field.
			global::Elsarex.Net.Protocol.MoveDirection val = obj.direction;
			// Field 3 with varint wire type gives the tag byte (3 << 3) | 0 = 0x18.
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
			switch(val)
			{
				case global::Elsarex.Net.Protocol.MoveDirection.TOP:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.MoveDirection.TOP, dest);
					break;
				case global::Elsarex.Net.Protocol.MoveDirection.BOTTOM:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.MoveDirection.BOTTOM, dest);
					break;
				case global::Elsarex.Net.Protocol.MoveDirection.LEFT:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.MoveDirection.LEFT, dest);
					break;
				case global::Elsarex.Net.Protocol.MoveDirection.RIGHT:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.MoveDirection.RIGHT, dest);
					break;
				default:
					global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, val);
					break;
			}
		}
		global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
	}

	/// <summary>
	/// Decodes RuneMovement; a field 2 on the wire has no case and goes to the default branch as
	/// extension data.
	/// </summary>
	private static global::Elsarex.Net.Protocol.RuneMovement Read(global::Elsarex.Net.Protocol.RuneMovement obj, global::ProtoBuf.ProtoReader source) {
		int fieldNumber;
		while ((fieldNumber = source.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneMovement();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					// The current position is handed to the Position reader as the merge target,
					// so incoming bytes are read against the existing instance, or against null
					// when none is set.
					global::Elsarex.Net.Protocol.Position val = obj.position;
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
					val = Read(val, source);
					// EndSubItem returns the reader to the outer message's bounds before the loop
					// reads the next header.
					global::ProtoBuf.ProtoReader.EndSubItem(token, source);
					// Only a non-null result is stored, so a nested read never clears an existing
					// position.
					if(val != null) obj.position = val;
					break;
				}
				case 3:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneMovement();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					int enumValue = source.ReadInt32();
					switch(enumValue)
					{
						case (int)global::Elsarex.Net.Protocol.MoveDirection.TOP:
							obj.direction = global::Elsarex.Net.Protocol.MoveDirection.TOP;
							break;
						case (int)global::Elsarex.Net.Protocol.MoveDirection.BOTTOM:
							obj.direction = global::Elsarex.Net.Protocol.MoveDirection.BOTTOM;
							break;
						case (int)global::Elsarex.Net.Protocol.MoveDirection.LEFT:
							obj.direction = global::Elsarex.Net.Protocol.MoveDirection.LEFT;
							break;
						case (int)global::Elsarex.Net.Protocol.MoveDirection.RIGHT:
							obj.direction = global::Elsarex.Net.Protocol.MoveDirection.RIGHT;
							break;
						default:
							source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.MoveDirection), enumValue);
							break;
					}
					break;
				}
				// Also receives field 2, since RuneMovement has no case for it.
				default:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneMovement();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					source.AppendExtensionData(obj);
					break;
				}
			}
		}
		if(obj == null)
		{
			obj = new global::Elsarex.Net.Protocol.RuneMovement();
			global::ProtoBuf.ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Writes a bare RuneType value as varint field 1, outside any Rune; an unlisted value throws
	/// after the header has already been written.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.RuneType obj, global::ProtoBuf.ProtoWriter dest) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch(obj)
		{
			case global::Elsarex.Net.Protocol.RuneType.SIMPLE_RUNE:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.SIMPLE_RUNE, dest);
				break;
			case global::Elsarex.Net.Protocol.RuneType.VERTICAL:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.VERTICAL, dest);
				break;
			case global::Elsarex.Net.Protocol.RuneType.HORIZONTAL:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.HORIZONTAL, dest);
				break;
			case global::Elsarex.Net.Protocol.RuneType.EXPLOSIVE:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.EXPLOSIVE, dest);
				break;
			case global::Elsarex.Net.Protocol.RuneType.WILD:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.WILD, dest);
				break;
			case global::Elsarex.Net.Protocol.RuneType.CLEANUP:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.RuneType.CLEANUP, dest);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, obj);
				break;
		}
	}

	/// <summary>
	/// Reads a single int32 varint with no field-header loop and returns the matching RuneType; any
	/// listed value replaces the incoming obj.
	/// </summary>
	private static global::Elsarex.Net.Protocol.RuneType Read(global::Elsarex.Net.Protocol.RuneType obj, global::ProtoBuf.ProtoReader source) {
		int enumValue = source.ReadInt32();
		switch(enumValue)
		{
			case (int)global::Elsarex.Net.Protocol.RuneType.SIMPLE_RUNE:
				obj = global::Elsarex.Net.Protocol.RuneType.SIMPLE_RUNE;
				break;
			case (int)global::Elsarex.Net.Protocol.RuneType.VERTICAL:
				obj = global::Elsarex.Net.Protocol.RuneType.VERTICAL;
				break;
			case (int)global::Elsarex.Net.Protocol.RuneType.HORIZONTAL:
				obj = global::Elsarex.Net.Protocol.RuneType.HORIZONTAL;
				break;
			case (int)global::Elsarex.Net.Protocol.RuneType.EXPLOSIVE:
				obj = global::Elsarex.Net.Protocol.RuneType.EXPLOSIVE;
				break;
			case (int)global::Elsarex.Net.Protocol.RuneType.WILD:
				obj = global::Elsarex.Net.Protocol.RuneType.WILD;
				break;
			case (int)global::Elsarex.Net.Protocol.RuneType.CLEANUP:
				obj = global::Elsarex.Net.Protocol.RuneType.CLEANUP;
				break;
			default:
				source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.RuneType), enumValue);
				break;
		}
		return obj;
	}

	/// <summary>
	/// Same layout as the RuneChance writer: color as field 1 and weight as field 2, both always
	/// written.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.RuneWeight obj, global::ProtoBuf.ProtoWriter dest) {
		if((object)(obj.GetType()) != (object)(typeof(global::Elsarex.Net.Protocol.RuneWeight))) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.RuneWeight), obj.GetType());
		{
			global::Elsarex.Net.Protocol.HeroClass val = obj.color;
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			switch(val)
			{
				case global::Elsarex.Net.Protocol.HeroClass.None:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.None, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Warrior:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Warrior, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Berserk:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Berserk, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Ranger:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Ranger, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Thief:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Thief, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.Wizard:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.Wizard, dest);
					break;
				case global::Elsarex.Net.Protocol.HeroClass.All:
					global::ProtoBuf.ProtoWriter.WriteInt32((int)global::Elsarex.Net.Protocol.HeroClass.All, dest);
					break;
				default:
					global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, val);
					break;
			}
		}
		{
			int weight = obj.weight;
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			global::ProtoBuf.ProtoWriter.WriteInt32(weight, dest);
		}
		global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
	}

	/// <summary>
	/// Decodes RuneWeight; unknown field numbers are kept as extension data, and an empty message
	/// yields a new instance rather than null.
	/// </summary>
	private static global::Elsarex.Net.Protocol.RuneWeight Read(global::Elsarex.Net.Protocol.RuneWeight obj, global::ProtoBuf.ProtoReader source) {
		int fieldNumber;
		while ((fieldNumber = source.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneWeight();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					int enumValue = source.ReadInt32();
					switch(enumValue)
					{
						case (int)global::Elsarex.Net.Protocol.HeroClass.None:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.None;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Warrior:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Warrior;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Berserk:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Berserk;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Ranger:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Ranger;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Thief:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Thief;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.Wizard:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.Wizard;
							break;
						case (int)global::Elsarex.Net.Protocol.HeroClass.All:
							obj.color = global::Elsarex.Net.Protocol.HeroClass.All;
							break;
						default:
							source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.HeroClass), enumValue);
							break;
					}
					break;
				}
				case 2:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneWeight();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					// A later field 2 overwrites an earlier one; no summing or range check is
					// applied.
					obj.weight = source.ReadInt32();
					break;
				}
				default:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.RuneWeight();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					source.AppendExtensionData(obj);
					break;
				}
			}
		}
		if(obj == null)
		{
			obj = new global::Elsarex.Net.Protocol.RuneWeight();
			global::ProtoBuf.ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Writes a single boolean field 1 that is always present, so even false goes out as the two
	/// bytes 0x08 0x00.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.SAnimationsOver obj, global::ProtoBuf.ProtoWriter dest) {
		if((object)(obj.GetType()) != (object)(typeof(global::Elsarex.Net.Protocol.SAnimationsOver))) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.SAnimationsOver), obj.GetType());
		{
			bool val = obj.nothing;
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			// The boolean is encoded as varint 1 for true and varint 0 for false.
			global::ProtoBuf.ProtoWriter.WriteBoolean(val, dest);
		}
		global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
	}

	/// <summary>
	/// Decodes SAnimationsOver; with no fields on the wire the result is a new instance whose
	/// nothing keeps its constructed value.
	/// </summary>
	private static global::Elsarex.Net.Protocol.SAnimationsOver Read(global::Elsarex.Net.Protocol.SAnimationsOver obj, global::ProtoBuf.ProtoReader source) {
		int fieldNumber;
		while ((fieldNumber = source.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.SAnimationsOver();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					// If field 1 appears more than once, the last value read is kept.
					obj.nothing = source.ReadBoolean();
					break;
				}
				default:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.SAnimationsOver();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					source.AppendExtensionData(obj);
					break;
				}
			}
		}
		if(obj == null)
		{
			obj = new global::Elsarex.Net.Protocol.SAnimationsOver();
			global::ProtoBuf.ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Writes userAccessToken as field 1 and appId as field 2, both as length-delimited strings; a
	/// null string is skipped rather than written with zero length.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.SBindFacebook obj, global::ProtoBuf.ProtoWriter dest) {
		if((object)(obj.GetType()) != (object)(typeof(global::Elsarex.Net.Protocol.SBindFacebook))) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.SBindFacebook), obj.GetType());
		{
			string val = obj.userAccessToken;
			if(val != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
				global::ProtoBuf.ProtoWriter.WriteString(val, dest);
			}
		}
		// appId goes out only when appIdSpecified is true and appId is non-null, so a set flag
		// with a null appId writes nothing for field 2.
		if(obj.appIdSpecified)
		{
			string val = obj.appId;
			if(val != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
				global::ProtoBuf.ProtoWriter.WriteString(val, dest);
			}
		}
		global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
	}

	/// <summary>
	/// Decodes SBindFacebook; presence of appId is recorded in appIdSpecified, so passing the
	/// result back through Write emits field 2 again.
	/// </summary>
	private static global::Elsarex.Net.Protocol.SBindFacebook Read(global::Elsarex.Net.Protocol.SBindFacebook obj, global::ProtoBuf.ProtoReader source) {
		int fieldNumber;
		while ((fieldNumber = source.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.SBindFacebook();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					string val = source.ReadString();
					// The null check keeps any existing userAccessToken if the read gives null.
					if(val != null) obj.userAccessToken = val;
					break;
				}
				case 2:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.SBindFacebook();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					string val = source.ReadString();
					if(val != null) obj.appId = val;
					// The flag is set whenever field 2 appears on the wire, whatever the string's
					// contents, which is what lets Write send appId again for this instance.
					obj.appIdSpecified = true;
					break;
				}
				default:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.SBindFacebook();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					source.AppendExtensionData(obj);
					break;
				}
			}
		}
		if(obj == null)
		{
			obj = new global::Elsarex.Net.Protocol.SBindFacebook();
			global::ProtoBuf.ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}

	/// <summary>
	/// Writes amount as varint field 1, always present, and then playerInfo as nested
	/// length-delimited field 2 only when it is non-null.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.SBuyChest obj, global::ProtoBuf.ProtoWriter dest) {
		if((object)(obj.GetType()) != (object)(typeof(global::Elsarex.Net.Protocol.SBuyChest))) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.SBuyChest), obj.GetType());
		{
			// An amount of 0 still costs two bytes, 0x08 0x00, and a negative amount takes ten
			// bytes as a sign-extended int32 varint.
			int amount = obj.amount;
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			global::ProtoBuf.ProtoWriter.WriteInt32(amount, dest);
		}
		{
			global::Elsarex.Net.Protocol.PlayerInfo val = obj.playerInfo;
			if(val != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
				// The nested PlayerInfo is framed by the paired StartSubItem and EndSubItem
				// tokens, with the PlayerInfo overload of Write producing its body; the tag byte
				// is (2 << 3) | 2 = 0x12.
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(val, dest);
				Write(val, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		}
		global::ProtoBuf.ProtoWriter.AppendExtensionData(obj, dest);
	}

	/// <summary>
	/// Decodes SBuyChest with the same per-field lazy creation and extension-data handling as the
	/// other readers.
	/// </summary>
	private static global::Elsarex.Net.Protocol.SBuyChest Read(global::Elsarex.Net.Protocol.SBuyChest obj, global::ProtoBuf.ProtoReader source) {
		int fieldNumber;
		while ((fieldNumber = source.ReadFieldHeader()) > 0) {
			switch(fieldNumber) {
				case 1:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.SBuyChest();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					obj.amount = source.ReadInt32();
					break;
				}
				case 2:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.SBuyChest();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					// The current playerInfo is passed in as the merge target, so a repeated field
					// 2 is decoded against the instance from the first occurrence rather than
					// against null.
					global::Elsarex.Net.Protocol.PlayerInfo val = obj.playerInfo;
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
					val = Read(val, source);
					global::ProtoBuf.ProtoReader.EndSubItem(token, source);
					// A null result leaves the existing playerInfo in place.
					if(val != null) obj.playerInfo = val;
					break;
				}
				default:
				{
					if(obj == null)
					{
						obj = new global::Elsarex.Net.Protocol.SBuyChest();
						global::ProtoBuf.ProtoReader.NoteObject(obj, source);
					}
					source.AppendExtensionData(obj);
					break;
				}
			}
		}
		// A message with no fields still returns a new SBuyChest instead of null, so callers
		// always receive an instance.
		if(obj == null)
		{
			obj = new global::Elsarex.Net.Protocol.SBuyChest();
			global::ProtoBuf.ProtoReader.NoteObject(obj, source);
		}
		return obj;
	}
}
