/*
 * Lists a chest's contents as two independent repeated fields: hero prototype ids and full Item
 * messages. Both are read-only lists that protobuf-net fills in place.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

namespace Elsarex.Net.Protocol {
  [Serializable, ProtoContract(Name = "Chest")]
  public class Chest : IExtensible {
      public Chest() {}

    /// <summary>
    /// The field is not marked packed, so each id is written with its own tag. Either list may be
    /// empty, and then nothing is written for it.
    /// </summary>
    private readonly List<int> _heroPrototypeId = new List<int>();
    [ProtoMember(1, Name="heroPrototypeId", DataFormat = DataFormat.TwosComplement)]
    public List<int> heroPrototypeId {
        get { return _heroPrototypeId; }
    }

    private readonly List<Item> _items = new List<Item>();
    [ProtoMember(2, Name="items", DataFormat = DataFormat.Default)]
    public List<Item> items {
        get { return _items; }
    }

    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }
}
