/*
 * Converts the game's network message objects to and from the protobuf wire format, one Write and
 * one Read overload per message type, all static and all inside this serializer model. A writer
 * emits each field as a tag and value, and nests each child message as a length-delimited sub-item
 * by calling the child type's own Write between StartSubItem and EndSubItem. A reader loops over
 * field headers until the message ends and switches on the field number. It creates the target
 * object lazily and registers it with the reader through NoteObject. Unknown field numbers are
 * stored as extension data on the object, and every writer appends them again at the end.
 */
using System;
using ProtoBuf.Meta;

public sealed partial class ProtocolSerializer : TypeModel {
	/// <summary>
	/// Reads a GameField until ReadFieldHeader returns 0 at the end of the current message or
	/// sub-item, filling fields in whatever order they arrive. The object is created on the first
	/// field seen, so a caller-supplied instance is merged into rather than replaced.
	/// </summary>
	private static global::Elsarex.Net.Protocol.GameField Read(global::Elsarex.Net.Protocol.GameField instance, global::ProtoBuf.ProtoReader source) { while (source.ReadFieldHeader() > 0) switch (source.FieldNumber) {
				case 1:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameField(), source);
					}
					// A runes list that already exists is extended rather than cleared, so merging
					// a second message adds its runes after the ones already present.
					var runes = instance.runes ?? new global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.Rune>();
					// The field number is saved because each Rune arrives under its own repeated
					// tag 1, and the loop below must stop at the first header with any other
					// number.
					int repeatedFieldNumber = source.FieldNumber;
					do {
						// The first Rune's header has already been consumed by the switch, so the
						// do-while reads one item before it checks for more. With three runes
						// followed by field 2, it adds three items, and TryReadFieldHeader then
						// leaves the field-2 header for the outer loop. Each Rune is read with a
						// null instance, so every entry is a new object.
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source); runes.Add(Read((global::Elsarex.Net.Protocol.Rune)null, source)); global::ProtoBuf.ProtoReader.EndSubItem(token, source);} while (source.TryReadFieldHeader(repeatedFieldNumber));
					break;
				case 2:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameField(), source);
					}
					// Each seed is a plain varint int32; if the same field appears twice, the
					// later value overwrites the earlier one.
					instance.generatorSeed = source.ReadInt32();
					break;
				case 3:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameField(), source);
					}
					instance.runesRandomSeed = source.ReadInt32();
					break;
				case 4:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameField(), source);
					}
					instance.abilitiesRandomSeed = source.ReadInt32();
					break;
				default:
					if (instance == null) {
						// The object still has to exist before unknown data can be attached to it,
						// even when an unknown field is the very first one read.
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameField(), source);
						source.AppendExtensionData(instance);
					} else {
						source.AppendExtensionData(instance);
					}
					break;
			}
			// An empty message yields no field headers, so this guarantees callers always get a
			// non-null GameField and never a null one.
			if (instance == null) {
				global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameField(), source);
			}
			return instance;
	}
	/// <summary>
	/// Writes GameState as up to three nested sub-messages, fields 1 to 3 in ascending order,
	/// followed by any preserved unknown fields.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.GameState instance, global::ProtoBuf.ProtoWriter dest) {
		// Only the exact GameState type is accepted; a derived instance throws here, because this
		// writer has no way to encode extra subtype members.
		if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.GameState)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.GameState), instance.GetType());

			// A null child is omitted entirely rather than written as an empty message, so on
			// reading it stays absent and the reader keeps whatever value it had.
			if(instance.playerState != null) { 
				var playerState = instance.playerState;
				// WireType.String marks a length-delimited payload; for field 1 the tag byte is
				// (1<<3)|2 = 10.
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
				// StartSubItem returns a token that EndSubItem must receive in the same nesting
				// order. Between the two calls the nested Write's bytes are framed with their
				// length prefix.
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(playerState, dest);
				Write(playerState, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.enemyState != null) { 
				var enemyState = instance.enemyState;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(enemyState, dest);
				Write(enemyState, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.fieldState != null) { 
				var fieldState = instance.fieldState;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(fieldState, dest);
				Write(fieldState, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		// Writing the stored unknown fields last lets a message pass through this code without
		// losing data that newer senders added.
		global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
	}
		/// <summary>
		/// Reads GameState by delegating each of the three nested fields to the Read overload for
		/// that field's type, framed by sub-item tokens.
		/// </summary>
		private static global::Elsarex.Net.Protocol.GameState Read(global::Elsarex.Net.Protocol.GameState instance, global::ProtoBuf.ProtoReader source) { while (source.ReadFieldHeader() > 0) switch (source.FieldNumber) {
				case 1:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						// The current child value is passed in, so, as with the Read methods shown
						// here, the nested reader updates that same object when one exists and
						// creates one only when it is null.
						var value = Read(instance.playerState, source);
						// EndSubItem must be called after the nested Read returns, so that the
						// outer reader resumes at the byte just past the child's length-prefixed
						// block.
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						// The field is assigned only for a non-null result, so an existing child
						// object is never cleared by this step.
						if (value != null) instance.playerState = value;
					}
					break;
				case 2:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.enemyState, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.enemyState = value;
					}
					break;
				case 3:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.fieldState, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.fieldState = value;
					}
					break;
				default:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameState(), source);
						source.AppendExtensionData(instance);
					} else {
						source.AppendExtensionData(instance);
					}
					break;
			}
			if (instance == null) {
				global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.GameState(), source);
			}
			return instance;
	}
	/// <summary>
	/// Writes a Hero as its optional nested heroData in field 1, then currentMana in field 2, then
	/// preserved unknown fields.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.Hero instance, global::ProtoBuf.ProtoWriter dest) {
		if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.Hero)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.Hero), instance.GetType());

			if(instance.heroData != null) { 
				var heroData = instance.heroData;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(heroData, dest);
				Write(heroData, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		// currentMana is written even when it is zero, unlike the nested field, which is skipped
		// when null. A negative value encodes as a 10-byte varint, because int32 varints are
		// sign-extended to 64 bits.
		var currentMana = instance.currentMana;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(currentMana, dest);
		global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
	}
		/// <summary>
		/// Reads a Hero, merging field 1 into any existing heroData and taking field 2 as the new
		/// currentMana.
		/// </summary>
		private static global::Elsarex.Net.Protocol.Hero Read(global::Elsarex.Net.Protocol.Hero instance, global::ProtoBuf.ProtoReader source) { while (source.ReadFieldHeader() > 0) switch (source.FieldNumber) {
				case 1:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.Hero(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.heroData, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.heroData = value;
					}
					break;
				case 2:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.Hero(), source);
					}
					instance.currentMana = source.ReadInt32();
					break;
				default:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.Hero(), source);
						source.AppendExtensionData(instance);
					} else {
						source.AppendExtensionData(instance);
					}
					break;
			}
			if (instance == null) {
				global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.Hero(), source);
			}
			return instance;
	}
	/// <summary>
	/// Writes a HeroClass as a complete field: tag 1 with varint wire type, followed by a fixed
	/// number from 0 to 6 chosen per member. The wire number comes from this switch, not from the
	/// enum's own numeric value.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.HeroClass value, ProtoBuf.ProtoWriter dest) {
		ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
		switch (value) {
			// For example, a WARLOCK value emits tag byte 8 ((1<<3)|0) and then the varint 1.
			case global::Elsarex.Net.Protocol.HeroClass.None: ProtoBuf.ProtoWriter.WriteInt32(0, dest);break;
			case global::Elsarex.Net.Protocol.HeroClass.Warrior: ProtoBuf.ProtoWriter.WriteInt32(1, dest);break;
			case global::Elsarex.Net.Protocol.HeroClass.Berserk: ProtoBuf.ProtoWriter.WriteInt32(2, dest);break;
			case global::Elsarex.Net.Protocol.HeroClass.Ranger: ProtoBuf.ProtoWriter.WriteInt32(3, dest);break;
			case global::Elsarex.Net.Protocol.HeroClass.Thief: ProtoBuf.ProtoWriter.WriteInt32(4, dest);break;
			case global::Elsarex.Net.Protocol.HeroClass.Wizard: ProtoBuf.ProtoWriter.WriteInt32(5, dest);break;
			case global::Elsarex.Net.Protocol.HeroClass.All: ProtoBuf.ProtoWriter.WriteInt32(6, dest);break;
			// A value outside the seven listed members is reported through ThrowEnumException, so
			// undefined casts of the enum are never written.
			default: ProtoBuf.ProtoWriter.ThrowEnumException(dest, value); break;
		}
	}
	/// <summary>
	/// Reads a raw int32 and compares it with each member's own numeric value cast to int. Unlike
	/// Write, it reads no tag; the caller must already have consumed the header. The incoming value
	/// parameter is not used.
	/// </summary>
	private static global::Elsarex.Net.Protocol.HeroClass Read(global::Elsarex.Net.Protocol.HeroClass value, global::ProtoBuf.ProtoReader source) { int raw = source.ReadInt32(); switch (raw) {
				case (int)global::Elsarex.Net.Protocol.HeroClass.None: return global::Elsarex.Net.Protocol.HeroClass.None;
				case (int)global::Elsarex.Net.Protocol.HeroClass.Warrior: return global::Elsarex.Net.Protocol.HeroClass.Warrior;
				case (int)global::Elsarex.Net.Protocol.HeroClass.Berserk: return global::Elsarex.Net.Protocol.HeroClass.Berserk;
				case (int)global::Elsarex.Net.Protocol.HeroClass.Ranger: return global::Elsarex.Net.Protocol.HeroClass.Ranger;
				case (int)global::Elsarex.Net.Protocol.HeroClass.Thief: return global::Elsarex.Net.Protocol.HeroClass.Thief;
				case (int)global::Elsarex.Net.Protocol.HeroClass.Wizard: return global::Elsarex.Net.Protocol.HeroClass.Wizard;
				case (int)global::Elsarex.Net.Protocol.HeroClass.All: return global::Elsarex.Net.Protocol.HeroClass.All;
				// Any raw number that matches no member, negative values included, is passed to
				// ThrowEnumException together with the enum type.
				default: source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.HeroClass), raw); return default(global::Elsarex.Net.Protocol.HeroClass);
			}
	}
	/// <summary>
	/// Writes HeroData as id, level and exp, which are always written, then one field-4 sub-message
	/// per slot, then preserved unknown fields.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.HeroData instance, global::ProtoBuf.ProtoWriter dest) {
		if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.HeroData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.HeroData), instance.GetType());

			// id is emitted even at 0, so the reader always receives field 1 from this writer.
			var id =  instance.id;
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			global::ProtoBuf.ProtoWriter.WriteInt32(id, dest);
		var level = instance.level;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(level, dest);
		var exp = instance.exp;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(exp, dest);
			// A null slots collection writes nothing, and so does an empty one; on reading, both
			// cases look the same, with no field 4.
			if (instance.slots != null) {
				var slots = instance.slots;
				var enumerator = slots.GetEnumerator();
				// The enumerator is disposed only if it implements IDisposable; the as-cast yields
				// null otherwise, and a using block accepts null.
				using (enumerator as global::System.IDisposable) while (enumerator.MoveNext()) { 
				var element = enumerator.Current;
				// Each slot gets its own header, tag byte (4<<3)|2 = 34, so three slots write
				// three separate tagged sub-messages rather than one packed block.
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(element, dest);
				// A null element inside slots reaches the Slot writer as it is; the rest of this
				// loop adds no null check of its own.
				Write(element, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
				}
			}
		global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
	}
		/// <summary>
		/// Reads HeroData; scalar fields overwrite, while repeated field 4 appends to the slots
		/// list.
		/// </summary>
		private static global::Elsarex.Net.Protocol.HeroData Read(global::Elsarex.Net.Protocol.HeroData instance, global::ProtoBuf.ProtoReader source) { while (source.ReadFieldHeader() > 0) switch (source.FieldNumber) {
				case 1:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroData(), source);
					}
					instance.id = source.ReadInt32();
					break;
				case 2:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroData(), source);
					}
					instance.level = source.ReadInt32();
					break;
				case 3:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroData(), source);
					}
					instance.exp = source.ReadInt32();
					break;
				case 4:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroData(), source);
					}
					// Existing slots are kept and new ones are added after them, which mirrors the
					// runes handling in the GameField reader.
					var slots = instance.slots ?? new global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.Slot>();
					int repeatedFieldNumber = source.FieldNumber;
					do {
						// Same repeated-field loop as for runes: it keeps reading Slot sub-items
						// while the next header is still field 4, and each Slot starts from a null
						// instance.
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source); slots.Add(Read((global::Elsarex.Net.Protocol.Slot)null, source)); global::ProtoBuf.ProtoReader.EndSubItem(token, source);} while (source.TryReadFieldHeader(repeatedFieldNumber));
					break;
				default:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroData(), source);
						source.AppendExtensionData(instance);
					} else {
						source.AppendExtensionData(instance);
					}
					break;
			}
			if (instance == null) {
				global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroData(), source);
			}
			return instance;
	}
	/// <summary>
	/// Writes HeroState as ten optional nested modifier messages, fields 1 to 10, then mana as
	/// field 11 and the preserved unknown fields.
	/// </summary>
	private static void Write(global::Elsarex.Net.Protocol.HeroState instance, global::ProtoBuf.ProtoWriter dest) {
		// The exact-type check applies here as well; a subclass of HeroState throws before any
		// bytes are written.
		if (instance.GetType() != typeof(global::Elsarex.Net.Protocol.HeroState)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.HeroState), instance.GetType());

			// Each modifier is independent; any combination may be null and is then simply left
			// out of the output.
			if(instance.modifierManaGetting != null) { 
				var modifier = instance.modifierManaGetting;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierManaGettingPersent != null) { 
				var modifier = instance.modifierManaGettingPersent;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierManaDeprive != null) { 
				var modifier = instance.modifierManaDeprive;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierManaDeprivePersent != null) { 
				var modifier = instance.modifierManaDeprivePersent;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierManaGettingForRunes != null) { 
				var modifier = instance.modifierManaGettingForRunes;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierManaGettingForRunesPersent != null) { 
				var modifier = instance.modifierManaGettingForRunesPersent;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierDamage != null) { 
				var modifier = instance.modifierDamage;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierDamagePersent != null) { 
				var modifier = instance.modifierDamagePersent;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierAbilityDamage != null) { 
				var modifier = instance.modifierAbilityDamage;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		if(instance.modifierAbilityDamagePersent != null) { 
				var modifier = instance.modifierAbilityDamagePersent;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.String, dest);
				var token = global::ProtoBuf.ProtoWriter.StartSubItem(modifier, dest);
				Write(modifier, dest);
				global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
			}
		// mana is always written; its tag is (11<<3)|0 = 88, still a single byte, because field
		// numbers up to 15 fit into one tag byte.
		var mana = instance.mana;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(mana, dest);
		// Unknown fields are appended after field 11, so on the wire they can come after every
		// known field.
		global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
	}
		/// <summary>
		/// Reads HeroState. Fields 1 to 10 merge into the existing modifier objects, and field 11
		/// replaces mana; fields may arrive in any order and can repeat.
		/// </summary>
		private static global::Elsarex.Net.Protocol.HeroState Read(global::Elsarex.Net.Protocol.HeroState instance, global::ProtoBuf.ProtoReader source) { while (source.ReadFieldHeader() > 0) switch (source.FieldNumber) {
				case 1:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						// When a modifier already exists, the nested reader updates it in place,
						// so modifier fields absent from the incoming message keep their old
						// values.
						var value = Read(instance.modifierManaGetting, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						// A null result leaves the existing modifier untouched instead of clearing
						// it.
						if (value != null) instance.modifierManaGetting = value;
					}
					break;
				case 2:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierManaGettingPersent, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierManaGettingPersent = value;
					}
					break;
				case 3:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierManaDeprive, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierManaDeprive = value;
					}
					break;
				case 4:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierManaDeprivePersent, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierManaDeprivePersent = value;
					}
					break;
				case 5:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierManaGettingForRunes, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierManaGettingForRunes = value;
					}
					break;
				case 6:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierManaGettingForRunesPersent, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierManaGettingForRunesPersent = value;
					}
					break;
				case 7:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierDamage, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierDamage = value;
					}
					break;
				case 8:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierDamagePersent, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierDamagePersent = value;
					}
					break;
				case 9:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierAbilityDamage, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierAbilityDamage = value;
					}
					break;
				case 10:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					} {
						var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
						var value = Read(instance.modifierAbilityDamagePersent, source);
						global::ProtoBuf.ProtoReader.EndSubItem(token, source);
						if (value != null) instance.modifierAbilityDamagePersent = value;
					}
					break;
				case 11:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
					}
					// mana is read as a varint int32, and the last occurrence in the message wins.
					instance.mana = source.ReadInt32();
					break;
				// Any field number outside 1 to 11 is kept as extension data, so it is not dropped
				// and can be written back out by the HeroState writer.
				default:
					if (instance == null) {
						global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
						source.AppendExtensionData(instance);
					} else {
						source.AppendExtensionData(instance);
					}
					break;
			}
			// This guarantees a non-null HeroState even when the sub-item contains no fields at
			// all, for example when it is zero-length.
			if (instance == null) {
				global::ProtoBuf.ProtoReader.NoteObject(instance = new global::Elsarex.Net.Protocol.HeroState(), source);
			}
			return instance;
	}
}
