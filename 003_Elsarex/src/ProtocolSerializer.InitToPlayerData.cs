  /*
   * Hand-written protobuf-net encoders and decoders for several network messages and one enum, all
   * overloads of the ProtocolSerializer type model. Each Write overload first checks the exact
   * runtime type, then emits every known field as a tag followed by its value in ascending
   * field-number order. Nested messages go through the matching Write overload between
   * StartSubItem and EndSubItem, and the output ends by re-emitting unknown fields kept from an
   * earlier read. Each Read overload loops over field headers until the reader reports the end of
   * the current message, creating the target object lazily and storing unrecognized fields as
   * extension data. Calls such as Write(item, writer) resolve by the static type of the argument
   * to another overload of this class, so each nested message type needs its own pair.
   */
  using System;
  using ProtoBuf;
  using Elsarex.Net.Protocol;
  
  
  /// <summary>
  ///Protocol serializer.
  ///</summary>
  public sealed partial class ProtocolSerializer : ProtoBuf.Meta.TypeModel {
    
    /// <summary>
    /// Encodes a PlayerData as thirteen fields. Every integer and timer field is written even when
    /// it is zero, so default values still cost bytes on the wire; name is the only field that can
    /// be left out, and only when it is null. Example: grade = 5 produces the header byte 8 (field
    /// 1 shifted left three bits, wire type 0) followed by the varint byte 5.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.PlayerData instance, ProtoBuf.ProtoWriter writer) {
      // Compares the exact runtime type rather than using a type test. This layout knows only
      // PlayerData's own fields, so a derived instance would lose its extra state.
      // ThrowUnexpectedSubtype raises the error before any byte has been written.
      if ((object)instance.GetType() != typeof(global::Elsarex.Net.Protocol.PlayerData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.PlayerData), instance.GetType());
      int grade = instance.grade;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
      // WriteInt32 uses a plain varint: a small non-negative value takes one byte, while a
      // negative value is sign-extended to 64 bits and always takes ten bytes.
      ProtoBuf.ProtoWriter.WriteInt32(grade, writer);
      int rank = instance.rank;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(rank, writer);
      int honor = instance.honor;
      ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(honor, writer);
      int softMoney = instance.softMoney;
      ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(softMoney, writer);
      int hardMoney = instance.hardMoney;
      ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(hardMoney, writer);
      int lifes = instance.lifes;
      ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(lifes, writer);
      // Both timers are 64-bit and go through WriteInt64, so values beyond the int range survive.
      // The same varint rule applies, taking from one to ten bytes depending on size and sign.
      global::System.Int64 lifesTimer = instance.lifesTimer;
      ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt64(lifesTimer, writer);
      global::System.String name = instance.name;
      // A null name leaves field 8 out of the output entirely, so a decoder sees the same bytes as
      // for a message without that field. An empty string is still written, as header byte 66
      // (field 8, wire type 2) followed by a length byte of 0.
      if (name != null) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.String, writer);
        ProtoBuf.ProtoWriter.WriteString(name, writer);
      }
      global::System.Int64 winstrickTimer = instance.winstrickTimer;
      ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt64(winstrickTimer, writer);
      int winstrickLen = instance.winstrickLen;
      ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(winstrickLen, writer);
      int winCount = instance.winCount;
      ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(winCount, writer);
      int pvpCount = instance.pvpCount;
      ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(pvpCount, writer);
      int maxWinStreak = instance.maxWinStreak;
      ProtoBuf.ProtoWriter.WriteFieldHeader(13, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(maxWinStreak, writer);
      // Fields that this code does not know, captured when the object was decoded, are appended
      // after field 13. This lets them survive a decode and re-encode even though nothing here
      // interprets them.
      ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
    }
    
    /// <summary>
    /// Decodes an Init message. The instance argument may be null; an object is then created on the
    /// first field, or at the end if the message has no fields, so the result is never null. Fields
    /// may arrive in any order, and each case handles one field number on its own.
    /// </summary>
    private static global::Elsarex.Net.Protocol.Init Read(global::Elsarex.Net.Protocol.Init instance, ProtoBuf.ProtoReader reader) {
      int field;
      // ReadFieldHeader returns zero once the current message or sub-item is exhausted, which ends
      // the loop. Any positive value is the field number of the next entry.
      while ((field = reader.ReadFieldHeader()) > 0)
        switch (field) {
          case 1:
            // An instance passed in by the caller is filled in place; only a null one is replaced.
            // NoteObject registers the new object with the reader before any of its content,
            // including nested items, is read.
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Init(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            // Reads the varint written by WriteBoolean, in which 1 stands for true and 0 for
            // false.
            instance.pvp = reader.ReadBoolean();
            continue;
          case 2:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Init(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> configs = instance.configs;
            if (configs == null) configs = new global::System.Collections.Generic.List<ZippedString>();
            // The field number is saved so the do-while can keep consuming consecutive entries
            // with the same tag without going back through the switch. TryReadFieldHeader advances
            // only when the next header matches that number; otherwise it leaves the header for
            // the outer ReadFieldHeader.
            int configsFieldNumber = reader.FieldNumber;
            do {
              // StartSubItem reads the element's length prefix and limits the reader to that many
              // bytes, so the nested Read stops at the element's end. The token must go back to
              // EndSubItem, which restores the outer limit.
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
              // Passing null asks the nested Read for a new element each time rather than an
              // existing object to fill.
              global::Elsarex.Net.Protocol.ZippedString item = Read((global::Elsarex.Net.Protocol.ZippedString)null, reader);
              ProtoBuf.ProtoReader.EndSubItem(token, reader);
              configs.Add(item);
            } while (reader.TryReadFieldHeader(configsFieldNumber));
            continue;
          // Cases 3 to 6 repeat the pattern of case 2 for the instances, area, languages and
          // localizations lists. Each uses its own field number and its own list, and nothing else
          // differs.
          case 3:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Init(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> instances = instance.instances;
            if (instances == null) instances = new global::System.Collections.Generic.List<ZippedString>();
            int instancesFieldNumber = reader.FieldNumber;
            do {
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
              global::Elsarex.Net.Protocol.ZippedString item = Read((global::Elsarex.Net.Protocol.ZippedString)null, reader);
              ProtoBuf.ProtoReader.EndSubItem(token, reader);
              instances.Add(item);
            } while (reader.TryReadFieldHeader(instancesFieldNumber));
            continue;
          case 4:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Init(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> area = instance.area;
            if (area == null) area = new global::System.Collections.Generic.List<ZippedString>();
            int areaFieldNumber = reader.FieldNumber;
            do {
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
              global::Elsarex.Net.Protocol.ZippedString item = Read((global::Elsarex.Net.Protocol.ZippedString)null, reader);
              ProtoBuf.ProtoReader.EndSubItem(token, reader);
              area.Add(item);
            } while (reader.TryReadFieldHeader(areaFieldNumber));
            continue;
          case 5:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Init(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> languages = instance.languages;
            if (languages == null) languages = new global::System.Collections.Generic.List<ZippedString>();
            int languagesFieldNumber = reader.FieldNumber;
            do {
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
              global::Elsarex.Net.Protocol.ZippedString item = Read((global::Elsarex.Net.Protocol.ZippedString)null, reader);
              ProtoBuf.ProtoReader.EndSubItem(token, reader);
              languages.Add(item);
            } while (reader.TryReadFieldHeader(languagesFieldNumber));
            continue;
          case 6:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Init(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> localizations = instance.localizations;
            if (localizations == null) localizations = new global::System.Collections.Generic.List<ZippedString>();
            int localizationsFieldNumber = reader.FieldNumber;
            do {
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
              global::Elsarex.Net.Protocol.ZippedString item = Read((global::Elsarex.Net.Protocol.ZippedString)null, reader);
              ProtoBuf.ProtoReader.EndSubItem(token, reader);
              localizations.Add(item);
            } while (reader.TryReadFieldHeader(localizationsFieldNumber));
            continue;
          default:
            // An unrecognized field number also creates the object, because the field's bytes are
            // kept in the instance's extension data rather than dropped. The Write overload
            // appends them again later.
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Init(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.AppendExtensionData(instance);
            continue;
        }
      // Reached when the message had no fields at all. An empty Init still decodes to a new
      // object, never null.
      if (instance == null) { instance = new global::Elsarex.Net.Protocol.Init(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    
    /// <summary>
    /// Writes pvp unconditionally as field 1, then each of the five ZippedString lists as a
    /// repeated, non-packed field, with one length-delimited entry and its own tag per element. A
    /// null list and an empty list both produce no bytes, so a decoder cannot tell them apart.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.Init instance, ProtoBuf.ProtoWriter writer) {
      if ((object)instance.GetType() != typeof(global::Elsarex.Net.Protocol.Init)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.Init), instance.GetType());
      bool pvp = instance.pvp;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteBoolean(pvp, writer);
      global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> configs = instance.configs;
      if (configs != null) {
        global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString>.Enumerator enumerator;
        // The struct enumerator is disposed by the using block. List's enumerator throws if the
        // list is modified while it is being written.
        using (enumerator = configs.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            global::Elsarex.Net.Protocol.ZippedString item = enumerator.Current;
            // Wire type String means length-delimited, the encoding protobuf uses for nested
            // messages. For field 2 it gives the header byte 18.
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            // StartSubItem opens a length-prefixed block and returns a token. EndSubItem, given
            // the same token, closes the block after the nested Write has produced the body, so
            // the prefix matches the body's size. The two calls must stay paired and properly
            // nested.
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
          }
        }
      }
      // The next four blocks repeat the configs loop for instances, area, languages and
      // localizations with field numbers 3 to 6. Their header bytes are 26, 34, 42 and 50.
      global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> instances = instance.instances;
      if (instances != null) {
        global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString>.Enumerator enumerator;
        using (enumerator = instances.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            global::Elsarex.Net.Protocol.ZippedString item = enumerator.Current;
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
          }
        }
      }
      global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> area = instance.area;
      if (area != null) {
        global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString>.Enumerator enumerator;
        using (enumerator = area.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            global::Elsarex.Net.Protocol.ZippedString item = enumerator.Current;
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
          }
        }
      }
      global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> languages = instance.languages;
      if (languages != null) {
        global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString>.Enumerator enumerator;
        using (enumerator = languages.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            global::Elsarex.Net.Protocol.ZippedString item = enumerator.Current;
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
          }
        }
      }
      global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString> localizations = instance.localizations;
      if (localizations != null) {
        global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ZippedString>.Enumerator enumerator;
        using (enumerator = localizations.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            global::Elsarex.Net.Protocol.ZippedString item = enumerator.Current;
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
          }
        }
      }
      // Extension data goes last, after field 6, in the same place as in the other message
      // writers.
      ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
    }
    
    /// <summary>
    /// Encodes a MoveDirection as field 1 holding a fixed wire number: TOP is 1, RIGHT 2, BOTTOM 3
    /// and LEFT 4. Because the mapping compares the value with each named member, these wire
    /// numbers do not depend on the numeric values the enum assigns. Any other value, such as an
    /// integer cast to the enum, goes to ThrowEnumException.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.MoveDirection value, ProtoBuf.ProtoWriter writer) {
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
      // Example: RIGHT is written as header byte 8 followed by byte 2.
      if (value == global::Elsarex.Net.Protocol.MoveDirection.TOP) {
        ProtoBuf.ProtoWriter.WriteInt32(1, writer);
      }
      else if (value == global::Elsarex.Net.Protocol.MoveDirection.RIGHT) {
        ProtoBuf.ProtoWriter.WriteInt32(2, writer);
      }
      else if (value == global::Elsarex.Net.Protocol.MoveDirection.BOTTOM) {
        ProtoBuf.ProtoWriter.WriteInt32(3, writer);
      }
      else if (value == global::Elsarex.Net.Protocol.MoveDirection.LEFT) {
        ProtoBuf.ProtoWriter.WriteInt32(4, writer);
      }
      else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
    }
    
    /// <summary>
    /// Unlike the message readers, this reads no field header: the caller must already have
    /// consumed it, leaving the reader on the value. The varint is mapped back with the inverse of
    /// the Write table, so 3 decodes to BOTTOM. 0, and any number outside 1 to 4, goes to
    /// ThrowEnumException.
    /// </summary>
    private static global::Elsarex.Net.Protocol.MoveDirection Read(global::Elsarex.Net.Protocol.MoveDirection value, ProtoBuf.ProtoReader reader) {
      global::Elsarex.Net.Protocol.MoveDirection result = default(global::Elsarex.Net.Protocol.MoveDirection);
      int enumValue = reader.ReadInt32();
      if (enumValue == 1) {
        result = global::Elsarex.Net.Protocol.MoveDirection.TOP;
      }
      else if (enumValue == 2) {
        result = global::Elsarex.Net.Protocol.MoveDirection.RIGHT;
      }
      else if (enumValue == 3) {
        result = global::Elsarex.Net.Protocol.MoveDirection.BOTTOM;
      }
      else if (enumValue == 4) {
        result = global::Elsarex.Net.Protocol.MoveDirection.LEFT;
      }
      else reader.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.MoveDirection), enumValue);
      return result;
    }
    
    /// <summary>
    /// Writes capacity unconditionally as field 1, then each Slot in slots as its own
    /// length-delimited field 2 entry (header byte 18). Example: capacity 3 with two slots gives
    /// the bytes 8 and 3, followed by two blocks tagged 18. A null slots list adds nothing.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.Inventory instance, ProtoBuf.ProtoWriter writer) {
      if ((object)instance.GetType() != typeof(global::Elsarex.Net.Protocol.Inventory)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.Inventory), instance.GetType());
      int capacity = instance.capacity;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(capacity, writer);
      global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.Slot> slots = instance.slots;
      if (slots != null) {
        global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.Slot>.Enumerator enumerator;
        using (enumerator = slots.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            global::Elsarex.Net.Protocol.Slot item = enumerator.Current;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
          }
        }
      }
      ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
    }
    
    /// <summary>
    /// Uses the same lazy-creation loop as the other readers. Field 1 overwrites capacity each time
    /// it appears, so if it is repeated the last value wins.
    /// </summary>
    private static global::Elsarex.Net.Protocol.Inventory Read(global::Elsarex.Net.Protocol.Inventory instance, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
        switch (field) {
          case 1:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Inventory(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.capacity = reader.ReadInt32();
            continue;
          case 2:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Inventory(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.Slot> slots = instance.slots;
            if (slots == null) slots = new global::System.Collections.Generic.List<Slot>();
            // Consecutive field 2 entries are consumed in one pass through this case. Entries
            // separated by other fields come back into the case separately.
            int repeatedFieldNumber = reader.FieldNumber;
            do {
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
              global::Elsarex.Net.Protocol.Slot item = Read((global::Elsarex.Net.Protocol.Slot)null, reader);
              ProtoBuf.ProtoReader.EndSubItem(token, reader);
              slots.Add(item);
            } while (reader.TryReadFieldHeader(repeatedFieldNumber));
            continue;
          default:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Inventory(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.AppendExtensionData(instance);
            continue;
        }
      if (instance == null) { instance = new global::Elsarex.Net.Protocol.Inventory(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    
    /// <summary>
    /// prototypeId and itemId are always written. owningHeroId and itemValue are written only when
    /// their Specified flags are set, which is how absence is told apart from zero. Example: with
    /// owningHeroIdSpecified true and owningHeroId 0 the writer still emits header 24 and byte 0,
    /// while with the flag false it emits nothing even for a nonzero value.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.Item instance, ProtoBuf.ProtoWriter writer) {
      if ((object)instance.GetType() != typeof(global::Elsarex.Net.Protocol.Item)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.Item), instance.GetType());
      int prototypeId = instance.prototypeId;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(prototypeId, writer);
      global::System.Int64 itemId = instance.itemId;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt64(itemId, writer);
      if (instance.owningHeroIdSpecified) {
        int owningHeroId = instance.owningHeroId;
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteInt32(owningHeroId, writer);
      }
      if (instance.itemValueSpecified) {
        int itemValue = instance.itemValue;
        ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteInt32(itemValue, writer);
      }
      // Each formula argument becomes a separate length-delimited field 5 entry with header byte
      // 42. A null args list adds nothing.
      global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ItemFormulaArgument> args = instance.args;
      if (args != null) {
        global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ItemFormulaArgument>.Enumerator enumerator;
        using (enumerator = args.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            global::Elsarex.Net.Protocol.ItemFormulaArgument item = enumerator.Current;
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
            Write(item, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
          }
        }
      }
      ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
    }
    
    /// <summary>
    /// Fields 3 and 4 set their Specified flags as soon as they are seen, so presence read here is
    /// presence written by the Write overload. The flags of fields that never arrive keep whatever
    /// value the instance started with.
    /// </summary>
    private static global::Elsarex.Net.Protocol.Item Read(global::Elsarex.Net.Protocol.Item instance, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
        switch (field) {
          case 1:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Item(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.prototypeId = reader.ReadInt32();
            continue;
          case 2:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Item(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.itemId = reader.ReadInt64();
            continue;
          case 3:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Item(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.owningHeroId = reader.ReadInt32();
            instance.owningHeroIdSpecified = true;
            continue;
          case 4:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Item(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.itemValue = reader.ReadInt32();
            instance.itemValueSpecified = true;
            continue;
          case 5:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Item(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.ItemFormulaArgument> args = instance.args;
            if (args == null) args = new global::System.Collections.Generic.List<ItemFormulaArgument>();
            // The do-while gathers consecutive field 5 entries; each one is bounded by its own
            // sub-item token.
            int repeatedFieldNumber = reader.FieldNumber;
            do {
              ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
              global::Elsarex.Net.Protocol.ItemFormulaArgument item = Read((global::Elsarex.Net.Protocol.ItemFormulaArgument)null, reader);
              ProtoBuf.ProtoReader.EndSubItem(token, reader);
              args.Add(item);
            } while (reader.TryReadFieldHeader(repeatedFieldNumber));
            continue;
          default:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Item(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.AppendExtensionData(instance);
            continue;
        }
      if (instance == null) { instance = new global::Elsarex.Net.Protocol.Item(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    
    /// <summary>
    /// key is optional by nullness: a null key leaves out field 1, while argumentValue is always
    /// written as field 2 with header byte 16.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.ItemFormulaArgument instance, ProtoBuf.ProtoWriter writer) {
      if ((object)instance.GetType() != typeof(global::Elsarex.Net.Protocol.ItemFormulaArgument)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.ItemFormulaArgument), instance.GetType());
      global::System.String key = instance.key;
      if (key != null) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
        ProtoBuf.ProtoWriter.WriteString(key, writer);
      }
      int argumentValue = instance.argumentValue;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(argumentValue, writer);
      ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
    }
    
    /// <summary>
    /// key is assigned only when ReadString returns a non-null value. argumentValue is overwritten
    /// each time field 2 appears.
    /// </summary>
    private static global::Elsarex.Net.Protocol.ItemFormulaArgument Read(global::Elsarex.Net.Protocol.ItemFormulaArgument instance, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
        switch (field) {
          case 1:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.ItemFormulaArgument(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.String key = reader.ReadString();
            if (key != null) instance.key = key;
            continue;
          case 2:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.ItemFormulaArgument(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.argumentValue = reader.ReadInt32();
            continue;
          default:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.ItemFormulaArgument(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.AppendExtensionData(instance);
            continue;
        }
      if (instance == null) { instance = new global::Elsarex.Net.Protocol.ItemFormulaArgument(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    
    /// <summary>
    /// Field 1 needs both languageSpecified and a non-null language, while field 2 needs only
    /// timeZoneSpecified. With both flags false, the body holds nothing except any extension data.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.LocaleInfo instance, ProtoBuf.ProtoWriter writer) {
      if ((object)instance.GetType() != typeof(global::Elsarex.Net.Protocol.LocaleInfo)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.LocaleInfo), instance.GetType());
      if (instance.languageSpecified) {
        global::System.String language = instance.language;
        if (language != null) {
          ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
          ProtoBuf.ProtoWriter.WriteString(language, writer);
        }
      }
      if (instance.timeZoneSpecified) {
        int timeZone = instance.timeZone;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteInt32(timeZone, writer);
      }
      ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
    }
    
    /// <summary>
    /// Field 1 sets languageSpecified whenever the field is present, even in the branch where
    /// ReadString yields null and language keeps its previous value. timeZone is a plain varint, so
    /// a negative value reads back exactly as it was written.
    /// </summary>
    private static global::Elsarex.Net.Protocol.LocaleInfo Read(global::Elsarex.Net.Protocol.LocaleInfo instance, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
        switch (field) {
          case 1:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.LocaleInfo(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            global::System.String language = reader.ReadString();
            if (language != null) instance.language = language;
            instance.languageSpecified = true;
            continue;
          case 2:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.LocaleInfo(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.timeZone = reader.ReadInt32();
            instance.timeZoneSpecified = true;
            continue;
          default:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.LocaleInfo(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.AppendExtensionData(instance);
            continue;
        }
      if (instance == null) { instance = new global::Elsarex.Net.Protocol.LocaleInfo(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
    
    /// <summary>
    /// Both counters are written every time: positive as field 1 and negative as field 2. Example:
    /// positive 2 and negative 1 encode as the bytes 8, 2, 16, 1.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.Modifier instance, ProtoBuf.ProtoWriter writer) {
      if ((object)instance.GetType() != typeof(global::Elsarex.Net.Protocol.Modifier)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.Modifier), instance.GetType());
      int positive = instance.positive;
      ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(positive, writer);
      int negative = instance.negative;
      ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
      ProtoBuf.ProtoWriter.WriteInt32(negative, writer);
      ProtoBuf.ProtoWriter.AppendExtensionData(instance, writer);
    }
    
    /// <summary>
    /// Mirrors that Write overload. A message with no fields yields a new Modifier, not null, and a
    /// field sent more than once ends up with the last value read.
    /// </summary>
    private static global::Elsarex.Net.Protocol.Modifier Read(global::Elsarex.Net.Protocol.Modifier instance, ProtoBuf.ProtoReader reader) {
      int field;
      while ((field = reader.ReadFieldHeader()) > 0)
        switch (field) {
          case 1:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Modifier(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.positive = reader.ReadInt32();
            continue;
          case 2:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Modifier(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            instance.negative = reader.ReadInt32();
            continue;
          default:
            if (instance == null) { instance = new global::Elsarex.Net.Protocol.Modifier(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
            reader.AppendExtensionData(instance);
            continue;
        }
      if (instance == null) { instance = new global::Elsarex.Net.Protocol.Modifier(); ProtoBuf.ProtoReader.NoteObject(instance, reader); }
      return instance;
    }
  }
