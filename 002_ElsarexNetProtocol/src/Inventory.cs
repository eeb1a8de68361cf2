/*
 * An Inventory holds a capacity and a list of numbered slots, and each Slot may hold one Item. An
 * Item carries two ids, two optional integers and a list of keyed integer arguments. The optional
 * integers keep a nullable backing field, and protobuf-net checks it through the ShouldSerialize
 * methods, so an unset value is left off the wire rather than sent as zero. Lists have no setter
 * and are filled in place when a message is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace Elsarex.Net.Protocol
{
    [Serializable, ProtoContract(Name = "Inventory")]
    public class Inventory : IExtensible
    {
        public Inventory() { }

        /// <summary>
        /// capacity is sent on its own, and nothing here checks it against slots.Count, so a slot
        /// list of any length is accepted.
        /// </summary>
        private int _capacity;
        [ProtoMember(1, IsRequired = true, Name = "capacity", DataFormat = DataFormat.TwosComplement)]
        public int capacity
        {
            get { return _capacity; }
            set { _capacity = value; }
        }
        /// <summary>
        /// protobuf-net adds decoded slots to this same list. Merging into an existing object
        /// therefore appends to the slots already there instead of replacing them.
        /// </summary>
        private readonly List<Slot> _slots = new List<Slot>();
        [ProtoMember(2, Name = "slots", DataFormat = DataFormat.Default)]
        public List<Slot> slots
        {
            get { return _slots; }
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    [Serializable, ProtoContract(Name = "Slot")]
    public class Slot : IExtensible
    {
        public Slot() { }

        private int _slotId;
        [ProtoMember(1, IsRequired = true, Name = "slotId", DataFormat = DataFormat.TwosComplement)]
        public int slotId
        {
            get { return _slotId; }
            set { _slotId = value; }
        }
        /// <summary>
        /// When item is null it is not written, and it reads back as null, which is how a slot with
        /// no item travels.
        /// </summary>
        private Item _item;
        [DefaultValue(null)]
        [ProtoMember(2, IsRequired = false, Name = "item", DataFormat = DataFormat.Default)]
        public Item item
        {
            get { return _item; }
            set { _item = value; }
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    [Serializable, ProtoContract(Name = "Item")]
    public class Item : IExtensible
    {
        public Item() { }

        private int _prototypeId;
        [ProtoMember(1, IsRequired = true, Name = "prototypeId", DataFormat = DataFormat.TwosComplement)]
        public int prototypeId
        {
            get { return _prototypeId; }
            set { _prototypeId = value; }
        }
        private long _itemId;
        [ProtoMember(2, IsRequired = true, Name = "itemId", DataFormat = DataFormat.TwosComplement)]
        public long itemId
        {
            get { return _itemId; }
            set { _itemId = value; }
        }
        /// <summary>
        /// The nullable field records whether a value was sent. The public property reads 0 when
        /// the value is absent, so check owningHeroIdSpecified before treating 0 as a real hero id.
        /// </summary>
        private int? _owningHeroId;
        [ProtoMember(3, IsRequired = false, Name = "owningHeroId", DataFormat = DataFormat.TwosComplement)]
        public int owningHeroId
        {
            get { return _owningHeroId ?? default(int); }
            set { _owningHeroId = value; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool owningHeroIdSpecified
        {
            get { return _owningHeroId != null; }
            // Acts only when the flag changes. Setting true on an unset field stores 0, setting
            // false on a set field clears it, and repeating the current state does nothing.
            // Assigning the property itself always marks the value as specified.
            set { if (value == (_owningHeroId == null)) _owningHeroId = value ? this.owningHeroId : (int?)null; }
        }

        /// <summary>
        /// protobuf-net finds these two methods by their names, so renaming the property without
        /// renaming them leaves the optional handling unused.
        /// </summary>
        private bool ShouldSerializeowningHeroId() { return owningHeroIdSpecified; }
        private void ResetowningHeroId() { owningHeroIdSpecified = false; }
 
        /// <summary>
        /// Follows the same pattern as owningHeroId: an item sent without this field reads
        /// itemValue as 0, with itemValueSpecified false.
        /// </summary>
        private int? _itemValue;
        [ProtoMember(4, IsRequired = false, Name = "itemValue", DataFormat = DataFormat.TwosComplement)]
        public int itemValue
        {
            get { return _itemValue ?? default(int); }
            set { _itemValue = value; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool itemValueSpecified
        {
            get { return _itemValue != null; }
            set { if (value == (_itemValue == null)) _itemValue = value ? this.itemValue : (int?)null; }
        }

        private bool ShouldSerializeitemValue() { return itemValueSpecified; }
        private void ResetitemValue() { itemValueSpecified = false; }

        /// <summary>
        /// May be empty, and nothing here stops two arguments from having the same key.
        /// </summary>
        private readonly List<ItemFormulaArgument> _args = new List<ItemFormulaArgument>();
        [ProtoMember(5, Name = "args", DataFormat = DataFormat.Default)]
        public List<ItemFormulaArgument> args
        {
            get { return _args; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ItemFormulaArgument")]
    public class ItemFormulaArgument : global::ProtoBuf.IExtensible
    {
        public ItemFormulaArgument() { }
        
        /// <summary>
        /// Holds one named integer input for an item. argumentValue is a plain varint, so negative
        /// values take ten bytes.
        /// </summary>
        private string _key;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"key", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string key
        {
            get { return _key; }
            set { _key = value; }
        }
        private int _argumentValue;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"argumentValue", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int argumentValue
        {
            get { return _argumentValue; }
            set { _argumentValue = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
