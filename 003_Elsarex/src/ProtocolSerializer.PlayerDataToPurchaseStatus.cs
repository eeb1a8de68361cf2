/*
 * Converts a player's profile, full player record, in-battle state, board position and purchase
 * outcome between objects and the protobuf wire format, using paired static Read and Write
 * overloads on this serializer model. Each Write emits known fields in ascending field number. It
 * wraps nested messages in StartSubItem/EndSubItem so they carry a length prefix, then appends any
 * unknown fields kept from an earlier read. Each Read loops over field headers until the current
 * message or sub-item ends, creates its target on the first field, registers it with NoteObject,
 * and merges each field into it. Overloads are chosen by the argument's static type, so a nested
 * call always reaches the matching message's reader or writer. Warning CS1591 about missing XML
 * documentation is silenced for the whole file and restored at its end.
 */
#pragma warning disable 1591
using Elsarex.Net.Protocol;

  public sealed partial class ProtocolSerializer : global::ProtoBuf.Meta.TypeModel
  {
    /// <summary>
    /// Reads fields 1 to 13 into a PlayerData. When an existing instance is passed, fields absent
    /// from the stream keep their previous values. When null is passed, a fresh object is built,
    /// even for an empty record.
    /// </summary>
    private static global::Elsarex.Net.Protocol.PlayerData Read(global::Elsarex.Net.Protocol.PlayerData instance, global::ProtoBuf.ProtoReader source)
    {
      int fieldNumber;
      // ReadFieldHeader returns 0 at the end of the message or of the enclosing sub-item, which
      // ends the loop. Wire order does not matter, and if a field number repeats, the last value
      // read wins.
      while((fieldNumber = source.ReadFieldHeader()) > 0)
      {
        switch(fieldNumber)
        {
          case 1:
            // The object is created only when the first field arrives, and NoteObject registers it
            // with the reader right away. Every case below repeats this guard because any field
            // may come first.
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.grade = source.ReadInt32();
            break;
          case 2:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.rank = source.ReadInt32();
            break;
          case 3:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.honor = source.ReadInt32();
            break;
          case 4:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.softMoney = source.ReadInt32();
            break;
          case 5:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.hardMoney = source.ReadInt32();
            break;
          case 6:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.lifes = source.ReadInt32();
            break;
          case 7:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // Both timers (fields 7 and 9) are read as 64-bit integers; every other numeric field
            // of this record is a 32-bit integer.
            instance.lifesTimer = source.ReadInt64();
            break;
          case 8:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var name = source.ReadString();
              // A null string leaves the name already held by the instance untouched instead of
              // clearing it.
              if (name != null)
              {
                  instance.name = name;
              }
            }
            break;
          case 9:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.winstrickTimer = source.ReadInt64();
            break;
          case 10:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.winstrickLen = source.ReadInt32();
            break;
          case 11:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.winCount = source.ReadInt32();
            break;
          case 12:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.pvpCount = source.ReadInt32();
            break;
          case 13:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerData(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.maxWinStreak = source.ReadInt32();
            break;
          // Unknown field numbers, for example a field 14 from a sender with a wider schema, are
          // not dropped. AppendExtensionData keeps their raw bytes on the instance so a later
          // write can emit them again.
          default:
            if(instance == null)
            {
              instance = new global::Elsarex.Net.Protocol.PlayerData();
              global::ProtoBuf.ProtoReader.NoteObject(instance, source);
            }
            source.AppendExtensionData(instance);
            break;
        }
      }
      // An empty record yields a default object, so this method never returns null.
      if(instance == null)
      {
        instance = new global::Elsarex.Net.Protocol.PlayerData();
        global::ProtoBuf.ProtoReader.NoteObject(instance, source);
      }
      return instance;
    }

    /// <summary>
    /// Writes a PlayerInfo. The exact-type check makes a subclass instance throw, because the wire
    /// format carries no marker for subtypes.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.PlayerInfo instance, global::ProtoBuf.ProtoWriter dest)
    {
      global::System.Type type = instance.GetType();
      if (type != typeof(global::Elsarex.Net.Protocol.PlayerInfo))
          ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.PlayerInfo), type);

      
      // A null sub-message is omitted entirely. On reading, the matching property of the target is
      // then left as it was.
      if (instance.playerData != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
        // The nested record is framed by a length prefix. Field 1 with wire type String starts
        // with tag byte 0x0A, then the length, then the PlayerData bytes. Each token must go to
        // its own EndSubItem, in nesting order.
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(instance.playerData, dest);
        Write(instance.playerData, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
      if (instance.inventory != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(instance.inventory, dest);
        Write(instance.inventory, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
        {
          // maxSquadSize is written even when it is 0, which costs two bytes: tag 0x18 and value
          // 0. A reader therefore always overwrites it.
          int val = instance.maxSquadSize;
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
          global::ProtoBuf.ProtoWriter.WriteInt32(val, dest);
        }
      // Each squad member becomes a separate field 4 record with tag 0x22; there is no count and
      // no packing. Two members give two records one after another, and an empty list writes
      // nothing, exactly like null.
      if (instance.squadMembers != null)
      {
        var list = instance.squadMembers;
        for (var i = 0; i < list.Count; ++i)
        {
          var item = list[i];
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
          global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
          Write(item, dest);
          global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
      }
      // Opened heroes follow the same pattern as field 5 records with tag 0x2A, in list order.
      if (instance.otherOpenedHeroes != null)
      {
        var list = instance.otherOpenedHeroes;
        for (var i = 0; i < list.Count; ++i)
        {
          var item = list[i];
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, dest);
          global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
          Write(item, dest);
          global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
      }
      // The timestamp is written only when its flag is set, so an explicit 0 can be told apart
      // from an absent value.
      if (instance.timestampSpecified)
      {
          long val = instance.timestamp;
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
          global::ProtoBuf.ProtoWriter.WriteInt64(val, dest);
      }
      // Extension data comes last, so fields kept from an earlier read follow the known fields.
      global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// Reads a PlayerInfo. Nested records are merged into the sub-objects the instance already
    /// holds, and repeated records are appended.
    /// </summary>
    private static global::Elsarex.Net.Protocol.PlayerInfo Read(global::Elsarex.Net.Protocol.PlayerInfo instance, global::ProtoBuf.ProtoReader source)
    {
      int fieldNumber;
      while((fieldNumber = source.ReadFieldHeader()) > 0)
      {
        switch(fieldNumber)
        {
          case 1:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var current = instance.playerData;
              // StartSubItem reads the length prefix and limits the reader to that many bytes. The
              // inner ReadFieldHeader loop therefore stops at the sub-item's end, and EndSubItem
              // returns reading to the enclosing message.
              var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
              // The current playerData is passed in, so its fields are merged rather than
              // replaced. If it is null, the nested Read creates a new one.
              var value = Read(current, source);
              global::ProtoBuf.ProtoReader.EndSubItem(token, source);
              if (value != null)
              {
                  instance.playerData = value;
              }
            }
            break;
          case 2:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var current = instance.inventory;
              var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
              // Same merge as field 1, applied to the inventory the instance already holds.
              var value = Read(current, source);
              global::ProtoBuf.ProtoReader.EndSubItem(token, source);
              if (value != null)
              {
                  instance.inventory = value;
              }
            }
            break;
          case 3:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // Read as a 32-bit integer. No range check is made, so a negative or zero squad size
            // is accepted as sent.
            instance.maxSquadSize = source.ReadInt32();
            break;
          case 4:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var squadMembers = instance.squadMembers;
              if (squadMembers == null)
              {
                  squadMembers = new global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.SquadMemberData>();
              }
              {
                  // Remembers the current field number (4) so the loop below can collect the
                  // records that follow it directly.
                  var repeatedFieldNumber = source.FieldNumber;
                  // The first record was reached through the switch; each further record with the
                  // same number is consumed by TryReadFieldHeader. With three members in a row,
                  // two come through the loop, and the false result leaves the next, different
                  // header for the outer loop.
                  do
                  {
                      var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                      // Casting null selects the SquadMemberData overload and asks for a new
                      // object per element, so no element is merged into another.
                      var item = Read((global::Elsarex.Net.Protocol.SquadMemberData)null, source);
                      global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                      // Decoded members are added after whatever squadMembers already holds, with no
                      // de-duplication. Reading the same record twice into one instance doubles
                      // the entries.
                      squadMembers.Add(item);
                  } while (source.TryReadFieldHeader(repeatedFieldNumber));
              }
            }
            break;
          case 5:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var otherOpenedHeroes = instance.otherOpenedHeroes;
              if (otherOpenedHeroes == null)
              {
                  otherOpenedHeroes = new global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.HeroData>();
              }
              {
                  // Collects consecutive field 5 records in the same way as field 4.
                  var repeatedFieldNumber = source.FieldNumber;
                  do
                  {
                      var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                      // Each hero is decoded into a new HeroData and added after any entries
                      // otherOpenedHeroes already holds.
                      var item = Read((global::Elsarex.Net.Protocol.HeroData)null, source);
                      global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                      otherOpenedHeroes.Add(item);
                  } while (source.TryReadFieldHeader(repeatedFieldNumber));
              }
            }
            break;
          case 6:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerInfo(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // Read as a 64-bit integer, matching the WriteInt64 used for field 6.
            instance.timestamp = source.ReadInt64();
            // The flag is set along with the value, so a later Write emits field 6 again even when
            // the value is 0.
            instance.timestampSpecified = true;
            break;
          default:
            if(instance == null)
            {
              instance = new global::Elsarex.Net.Protocol.PlayerInfo();
              global::ProtoBuf.ProtoReader.NoteObject(instance, source);
            }
            // Unknown fields are stored on the instance, so a newer sender's data survives a read
            // and write cycle.
            source.AppendExtensionData(instance);
            break;
        }
      }
      if(instance == null)
      {
        instance = new global::Elsarex.Net.Protocol.PlayerInfo();
        global::ProtoBuf.ProtoReader.NoteObject(instance, source);
      }
      return instance;
    }

    /// <summary>
    /// Writes a PlayerState: six optional modifier sub-messages as fields 1 to 6, health and
    /// healthMax always, and hero states as repeated field 9.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.PlayerState instance, global::ProtoBuf.ProtoWriter dest)
    {
      global::System.Type type = instance.GetType();
      if (type != typeof(global::Elsarex.Net.Protocol.PlayerState))
          ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.PlayerState), type);

      
      // Each modifier is written only when present. All six go through the Write overload of their
      // declared type, each under its own field number.
      if (instance.modifierAttack != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(instance.modifierAttack, dest);
        Write(instance.modifierAttack, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
      if (instance.modifierAttackPersent != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(instance.modifierAttackPersent, dest);
        Write(instance.modifierAttackPersent, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
      if (instance.modifierDefence != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(instance.modifierDefence, dest);
        Write(instance.modifierDefence, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
      if (instance.modifierDefencePersent != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(instance.modifierDefencePersent, dest);
        Write(instance.modifierDefencePersent, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
      if (instance.modifierExperience != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(instance.modifierExperience, dest);
        Write(instance.modifierExperience, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
      if (instance.modifierExperiencePersent != null)
      {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, dest);
        global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(instance.modifierExperiencePersent, dest);
        Write(instance.modifierExperiencePersent, dest);
        global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
      }
        {
          // Health is always written as a varint. WriteInt32 sign-extends negative values, so
          // health -1 takes ten bytes while 100 takes one.
          int val = instance.health;
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, dest);
          global::ProtoBuf.ProtoWriter.WriteInt32(val, dest);
        }
        {
          int val = instance.healthMax;
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, dest);
          global::ProtoBuf.ProtoWriter.WriteInt32(val, dest);
        }
      // Each hero state becomes a separate field 9 record with tag 0x4A; an empty or null list
      // writes nothing.
      if (instance.heroesState != null)
      {
        var list = instance.heroesState;
        for (var i = 0; i < list.Count; ++i)
        {
          var item = list[i];
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.String, dest);
          global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, dest);
          Write(item, dest);
          global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
      }
      // Extension data kept from an earlier read is written after all known fields.
      global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// Reads a PlayerState, merging modifier records into the modifier objects the instance already
    /// holds and appending hero states.
    /// </summary>
    private static global::Elsarex.Net.Protocol.PlayerState Read(global::Elsarex.Net.Protocol.PlayerState instance, global::ProtoBuf.ProtoReader source)
    {
      int fieldNumber;
      while((fieldNumber = source.ReadFieldHeader()) > 0)
      {
        switch(fieldNumber)
        {
          case 1:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var current = instance.modifierAttack;
              var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
              // The current modifierAttack is passed in, so a partial record updates only the
              // fields it carries.
              var value = Read(current, source);
              global::ProtoBuf.ProtoReader.EndSubItem(token, source);
              if (value != null)
              {
                  instance.modifierAttack = value;
              }
            }
            break;
          case 2:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var current = instance.modifierAttackPersent;
              var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
              // Same merge for the attack percentage modifier (field 2).
              var value = Read(current, source);
              global::ProtoBuf.ProtoReader.EndSubItem(token, source);
              if (value != null)
              {
                  instance.modifierAttackPersent = value;
              }
            }
            break;
          case 3:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var current = instance.modifierDefence;
              var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
              // Same merge for the defence modifier (field 3).
              var value = Read(current, source);
              global::ProtoBuf.ProtoReader.EndSubItem(token, source);
              if (value != null)
              {
                  instance.modifierDefence = value;
              }
            }
            break;
          case 4:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var current = instance.modifierDefencePersent;
              var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
              // Same merge for the defence percentage modifier (field 4).
              var value = Read(current, source);
              global::ProtoBuf.ProtoReader.EndSubItem(token, source);
              if (value != null)
              {
                  instance.modifierDefencePersent = value;
              }
            }
            break;
          case 5:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var current = instance.modifierExperience;
              var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
              // Same merge for the experience modifier (field 5).
              var value = Read(current, source);
              global::ProtoBuf.ProtoReader.EndSubItem(token, source);
              if (value != null)
              {
                  instance.modifierExperience = value;
              }
            }
            break;
          case 6:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var current = instance.modifierExperiencePersent;
              var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
              // Same merge for the experience percentage modifier (field 6).
              var value = Read(current, source);
              global::ProtoBuf.ProtoReader.EndSubItem(token, source);
              if (value != null)
              {
                  instance.modifierExperiencePersent = value;
              }
            }
            break;
          case 7:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // Health and healthMax are read independently; nothing checks that health stays at or
            // below healthMax.
            instance.health = source.ReadInt32();
            break;
          case 8:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.healthMax = source.ReadInt32();
            break;
          case 9:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.PlayerState(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            {
              var heroesState = instance.heroesState;
              if (heroesState == null)
              {
                  heroesState = new global::System.Collections.Generic.List<global::Elsarex.Net.Protocol.HeroState>();
              }
              {
                  // Collects consecutive field 9 records, one HeroState per record.
                  var repeatedFieldNumber = source.FieldNumber;
                  do
                  {
                      var token = global::ProtoBuf.ProtoReader.StartSubItem(source);
                      // Each record is decoded into a new HeroState, and the result is added after
                      // any entries heroesState already holds.
                      var item = Read((global::Elsarex.Net.Protocol.HeroState)null, source);
                      global::ProtoBuf.ProtoReader.EndSubItem(token, source);
                      heroesState.Add(item);
                  } while (source.TryReadFieldHeader(repeatedFieldNumber));
              }
            }
            break;
          default:
            if(instance == null)
            {
              instance = new global::Elsarex.Net.Protocol.PlayerState();
              global::ProtoBuf.ProtoReader.NoteObject(instance, source);
            }
            // Unknown fields are kept on the instance for a later write.
            source.AppendExtensionData(instance);
            break;
        }
      }
      if(instance == null)
      {
        instance = new global::Elsarex.Net.Protocol.PlayerState();
        global::ProtoBuf.ProtoReader.NoteObject(instance, source);
      }
      return instance;
    }

    /// <summary>
    /// Writes a Position. Both coordinates are always written; for x = 3 and y = 5 the bytes are 08
    /// 03 10 05, followed by any extension data.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.Position instance, global::ProtoBuf.ProtoWriter dest)
    {
      global::System.Type type = instance.GetType();
      if (type != typeof(global::Elsarex.Net.Protocol.Position))
          ThrowUnexpectedSubtype(typeof(global::Elsarex.Net.Protocol.Position), type);

        {
          int val = instance.x;
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
          global::ProtoBuf.ProtoWriter.WriteInt32(val, dest);
        }
        {
          int val = instance.y;
          global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
          global::ProtoBuf.ProtoWriter.WriteInt32(val, dest);
        }
      global::ProtoBuf.ProtoWriter.AppendExtensionData(instance, dest);
    }
    /// <summary>
    /// Reads a Position. A coordinate missing from the stream keeps its prior value on a passed
    /// instance, or its default on a new one.
    /// </summary>
    private static global::Elsarex.Net.Protocol.Position Read(global::Elsarex.Net.Protocol.Position instance, global::ProtoBuf.ProtoReader source)
    {
      int fieldNumber;
      while((fieldNumber = source.ReadFieldHeader()) > 0)
      {
        switch(fieldNumber)
        {
          case 1:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.Position(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            // Read as a 32-bit integer with no bounds check, so coordinates outside the board pass
            // through unchanged.
            instance.x = source.ReadInt32();
            break;
          case 2:
            if(object.ReferenceEquals(instance, null)) { instance = new global::Elsarex.Net.Protocol.Position(); global::ProtoBuf.ProtoReader.NoteObject(instance, source); }
            instance.y = source.ReadInt32();
            break;
          default:
            if(instance == null)
            {
              instance = new global::Elsarex.Net.Protocol.Position();
              global::ProtoBuf.ProtoReader.NoteObject(instance, source);
            }
            source.AppendExtensionData(instance);
            break;
        }
      }
      if(instance == null)
      {
        instance = new global::Elsarex.Net.Protocol.Position();
        global::ProtoBuf.ProtoReader.NoteObject(instance, source);
      }
      return instance;
    }

    /// <summary>
    /// Maps each named PurchaseStatus member to a fixed wire number from 1 to 6, so the wire values
    /// do not depend on how the members are declared. Any other value, such as an integer cast to
    /// the enum, goes to ThrowEnumException.
    /// </summary>
    private static void Write(global::Elsarex.Net.Protocol.PurchaseStatus value, global::ProtoBuf.ProtoWriter dest)
    {
        // The value is written as field 1 with wire type Variant, so it is framed like a one-field
        // message.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
        if (value == global::Elsarex.Net.Protocol.PurchaseStatus.PURCHASE_OK) { global::ProtoBuf.ProtoWriter.WriteInt32(1, dest); }
        else if (value == global::Elsarex.Net.Protocol.PurchaseStatus.MALFORMED_RECEIPT) { global::ProtoBuf.ProtoWriter.WriteInt32(2, dest); }
        else if (value == global::Elsarex.Net.Protocol.PurchaseStatus.AUTH_ERROR) { global::ProtoBuf.ProtoWriter.WriteInt32(3, dest); }
        else if (value == global::Elsarex.Net.Protocol.PurchaseStatus.ALREADY_BOUGHT) { global::ProtoBuf.ProtoWriter.WriteInt32(4, dest); }
        else if (value == global::Elsarex.Net.Protocol.PurchaseStatus.NOT_ENOUGH_MONEY_FOR_PURCHACE) { global::ProtoBuf.ProtoWriter.WriteInt32(5, dest); }
        else if (value == global::Elsarex.Net.Protocol.PurchaseStatus.ITEM_NOT_FOUND) { global::ProtoBuf.ProtoWriter.WriteInt32(6, dest); }
        else global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, value);
    }

    /// <summary>
    /// Maps wire numbers 1 to 6 back to the named members. For example, 3 becomes
    /// PURCHASE_ERROR_WRONG_PRICE and 6 becomes PURCHASE_ERROR_WRONG_BALANCE. The result depends
    /// only on the integer read.
    /// </summary>
    private static global::Elsarex.Net.Protocol.PurchaseStatus Read(global::Elsarex.Net.Protocol.PurchaseStatus value, global::ProtoBuf.ProtoReader source)
    {
        global::Elsarex.Net.Protocol.PurchaseStatus val = default(global::Elsarex.Net.Protocol.PurchaseStatus);
        // The integer is read once and every case returns at once, so the switch decides the
        // result alone.
        int enumValue = source.ReadInt32();
        switch (enumValue)
        {
            case 1: return global::Elsarex.Net.Protocol.PurchaseStatus.PURCHASE_OK;
            case 2: return global::Elsarex.Net.Protocol.PurchaseStatus.MALFORMED_RECEIPT;
            case 3: return global::Elsarex.Net.Protocol.PurchaseStatus.AUTH_ERROR;
            case 4: return global::Elsarex.Net.Protocol.PurchaseStatus.ALREADY_BOUGHT;
            case 5: return global::Elsarex.Net.Protocol.PurchaseStatus.NOT_ENOUGH_MONEY_FOR_PURCHACE;
            case 6: return global::Elsarex.Net.Protocol.PurchaseStatus.ITEM_NOT_FOUND;
            // Any other number, such as 0 or 7, goes to ThrowEnumException. The trailing return of
            // the default value only satisfies C#'s rule that every path returns a value.
            default: source.ThrowEnumException(typeof(global::Elsarex.Net.Protocol.PurchaseStatus), enumValue); return val;
        }
    }

  }


#pragma warning restore 1591
