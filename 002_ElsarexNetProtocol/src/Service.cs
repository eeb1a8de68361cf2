/*
 * Declares the protobuf-net contracts exchanged over the protocol, each a plain mutable class
 * whose public properties carry the wire field numbers. Paired S and C messages are matched by
 * name: the session key pair, the init pair, and the currency-info pair. CInit and
 * CGetCurrencyInfo both embed repeated HardCurrency entries, so any change to HardCurrency reaches
 * both. Optional scalars keep a nullable backing field plus a Specified flag, so "absent" stays
 * distinct from zero. Every class holds an extension object, which keeps fields it does not
 * recognise.
 */
namespace Elsarex.Net.Protocol
{
  /// <summary>
  /// Its only field is marked required, so protobuf-net writes it even when it is false, and the
  /// encoded message is never empty.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SSessionKey")]
  public class SSessionKey : global::ProtoBuf.IExtensible
  {
    public SSessionKey() {}
    
    private bool _hello;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"hello", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool hello
    {
      get { return _hello; }
      set { _hello = value; }
    }
    /// <summary>
    /// Starts as null; GetExtensionObject creates it only when protobuf-net asks with
    /// createIfMissing true, for example when it meets a field number this class does not declare.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CSessionKey")]
  public class CSessionKey : global::ProtoBuf.IExtensible
  {
    public CSessionKey() {}
    
    private ulong _sessionKey;
    /// <summary>
    /// FixedSize encodes the ulong as a fixed 64-bit field, so it always takes eight bytes. A key
    /// of 1 and a key near ulong.MaxValue cost the same, and both sides must agree on this format.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"sessionKey", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public ulong sessionKey
    {
      get { return _sessionKey; }
      set { _sessionKey = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SInit")]
  public class SInit : global::ProtoBuf.IExtensible
  {
    public SInit() {}
    
    private bool _init;
    /// <summary>
    /// Required, so a false value is still written rather than left out.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"init", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool init
    {
      get { return _init; }
      set { _init = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CInit")]
  public class CInit : global::ProtoBuf.IExtensible
  {
    public CInit() {}
    
    private bool _pvp;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"pvp", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool pvp
    {
      get { return _pvp; }
      set { _pvp = value; }
    }
    private string _abilities;
    /// <summary>
    /// The string payload passes through as an opaque value; this class does not parse or check its
    /// contents.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"abilities", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string abilities
    {
      get { return _abilities; }
      set { _abilities = value; }
    }
    private string _items;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"items", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string items
    {
      get { return _items; }
      set { _items = value; }
    }
    /// <summary>
    /// This list is readonly and has no setter, so deserialization appends into the existing
    /// instance. Each element is written as its own field-4 entry, so an empty list writes nothing,
    /// and empty and absent look the same to the reader.
    /// </summary>
    private readonly global::System.Collections.Generic.List<string> _heroes = new global::System.Collections.Generic.List<string>();
    [global::ProtoBuf.ProtoMember(4, Name=@"heroes", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<string> heroes
    {
      get { return _heroes; }
    }
  
    private string _settings;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"settings", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string settings
    {
      get { return _settings; }
      set { _settings = value; }
    }
    private readonly global::System.Collections.Generic.List<string> _areas = new global::System.Collections.Generic.List<string>();
    [global::ProtoBuf.ProtoMember(6, Name=@"areas", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<string> areas
    {
      get { return _areas; }
    }
  
    private readonly global::System.Collections.Generic.List<string> _instances = new global::System.Collections.Generic.List<string>();
    [global::ProtoBuf.ProtoMember(7, Name=@"instances", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<string> instances
    {
      get { return _instances; }
    }
  
    /// <summary>
    /// Each HardCurrency is written as a length-prefixed nested message under field 8. The list
    /// keeps the order in which the entries arrived.
    /// </summary>
    private readonly global::System.Collections.Generic.List<HardCurrency> _currencies = new global::System.Collections.Generic.List<HardCurrency>();
    [global::ProtoBuf.ProtoMember(8, Name=@"currencies", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<HardCurrency> currencies
    {
      get { return _currencies; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  /// <summary>
  /// In this class a nullable backing field with a Specified flag marks each optional field, while
  /// the required fields are always written.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"HardCurrency")]
  public class HardCurrency : global::ProtoBuf.IExtensible
  {
    public HardCurrency() {}
    
    private int _id;
    /// <summary>
    /// TwosComplement writes a plain varint. Small positive ids take one byte, but any negative
    /// value takes ten bytes.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int id
    {
      get { return _id; }
      set { _id = value; }
    }
    private int _amount;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"amount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int amount
    {
      get { return _amount; }
      set { _amount = value; }
    }
    /// <summary>
    /// A null backing value means the field was not received, or has been cleared, and it will not
    /// be written.
    /// </summary>
    private int? _additionalPercent;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"additionalPercent", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int additionalPercent
    {
      // The getter returns 0 when the field is absent, so callers must check
      // additionalPercentSpecified to tell "absent" from an actual 0.
      get { return _additionalPercent ?? default(int); }
      set { _additionalPercent = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool additionalPercentSpecified
    {
      get { return _additionalPercent != null; }
      // The setter acts only when the requested state differs from the current one. Setting true
      // while null stores the current getter value (0), making the field present with 0. Setting
      // false while a value is held resets it to null. Any other call leaves the value unchanged.
      set { if (value == (_additionalPercent == null)) _additionalPercent = value ? this.additionalPercent : (int?)null; }
    }
    /// <summary>
    /// protobuf-net finds ShouldSerializeX and ResetX by naming convention, so they work even
    /// though they are private. Renaming the property without renaming these methods would break
    /// the optional handling.
    /// </summary>
    private bool ShouldSerializeadditionalPercent() { return additionalPercentSpecified; }
    private void ResetadditionalPercent() { additionalPercentSpecified = false; }
  
    private CurrencyTag _tag;
    /// <summary>
    /// Required, so the tag value is written as a varint even when it is the type's default.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"tag", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public CurrencyTag tag
    {
      get { return _tag; }
      set { _tag = value; }
    }
    /// <summary>
    /// This uses the same presence pattern with a 64-bit varint. Reading promoExpirationUTC without
    /// checking promoExpirationUTCSpecified gives 0 for a missing value.
    /// </summary>
    private long? _promoExpirationUTC;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"promoExpirationUTC", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long promoExpirationUTC
    {
      get { return _promoExpirationUTC ?? default(long); }
      set { _promoExpirationUTC = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool promoExpirationUTCSpecified
    {
      get { return _promoExpirationUTC != null; }
      set { if (value == (_promoExpirationUTC == null)) _promoExpirationUTC = value ? this.promoExpirationUTC : (long?)null; }
    }
    private bool ShouldSerializepromoExpirationUTC() { return promoExpirationUTCSpecified; }
    private void ResetpromoExpirationUTC() { promoExpirationUTCSpecified = false; }
  
    /// <summary>
    /// This is optional like the promotion expiry, and it is set or cleared on its own. Presence of
    /// one of these two fields does not imply presence of the other.
    /// </summary>
    private int? _amountAfterPromoExpiration;
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"amountAfterPromoExpiration", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int amountAfterPromoExpiration
    {
      get { return _amountAfterPromoExpiration ?? default(int); }
      set { _amountAfterPromoExpiration = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool amountAfterPromoExpirationSpecified
    {
      get { return _amountAfterPromoExpiration != null; }
      set { if (value == (_amountAfterPromoExpiration == null)) _amountAfterPromoExpiration = value ? this.amountAfterPromoExpiration : (int?)null; }
    }
    private bool ShouldSerializeamountAfterPromoExpiration() { return amountAfterPromoExpirationSpecified; }
    private void ResetamountAfterPromoExpiration() { amountAfterPromoExpirationSpecified = false; }
  
    private string _appleProductId;
    /// <summary>
    /// Required string; its contents are not checked here.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"appleProductId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string appleProductId
    {
      get { return _appleProductId; }
      set { _appleProductId = value; }
    }
    private int _rarity;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"rarity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int rarity
    {
      get { return _rarity; }
      set { _rarity = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SGetCurrencyInfo")]
  public class SGetCurrencyInfo : global::ProtoBuf.IExtensible
  {
    public SGetCurrencyInfo() {}
    
    /// <summary>
    /// This optional bool is the message's only field. When it is not specified, the message
    /// encodes to zero bytes, and the getter reports false.
    /// </summary>
    private bool? _nothing;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"nothing", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool nothing
    {
      get { return _nothing ?? false; }
      set { _nothing = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool nothingSpecified
    {
      get { return _nothing != null; }
      // The same state-change rule as in HardCurrency applies: true while null stores false as
      // present, and false while present clears the value.
      set { if (value == (_nothing == null)) _nothing = value ? this.nothing : (bool?)null; }
    }
    private bool ShouldSerializenothing() { return nothingSpecified; }
    private void Resetnothing() { nothingSpecified = false; }
    
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CGetCurrencyInfo")]
  public class CGetCurrencyInfo : global::ProtoBuf.IExtensible
  {
    public CGetCurrencyInfo() {}
    
    /// <summary>
    /// Uses the same HardCurrency contract as CInit.currencies, but at field number 1.
    /// Deserialization appends into this readonly list.
    /// </summary>
    private readonly global::System.Collections.Generic.List<HardCurrency> _currencies = new global::System.Collections.Generic.List<HardCurrency>();
    [global::ProtoBuf.ProtoMember(1, Name=@"currencies", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<HardCurrency> currencies
    {
      get { return _currencies; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
