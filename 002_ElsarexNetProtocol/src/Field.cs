/*
 * Defines the wire contracts that protobuf-net uses to read and write board test cases and the
 * shared status and choice codes. A FieldTestCase holds a starting GameField, the expected final
 * GameField and an ordered list of FieldMove entries. Each FieldMove holds one swap from a source
 * cell to a destination cell and the board that should follow it. Both classes keep unknown
 * incoming fields in an extension object, so data from a newer schema is not lost when it is read
 * and written again. The enums fix the integer codes that both sides send for each named case. The
 * disabled warnings are missing XML comments, use of obsolete members and unneeded CLS-compliance
 * attributes.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using scg = global::System.Collections.Generic;
namespace Elsarex.Net.Protocol {
  #region Messages
  /// <summary>
  /// Contract name "FieldTestCase" is the schema name, so renaming the C# class does not change
  /// what goes over the wire.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"FieldTestCase")]
  public class FieldTestCase : global::ProtoBuf.IExtensible {
    private int _gameNumber;
    private GameField _start;
    private GameField _after;
    /// <summary>
    /// The list is created once and is readonly, so moves is never null and an empty test case
    /// serializes with no move entries.
    /// </summary>
    private readonly global::System.Collections.Generic.List<Elsarex.Net.Protocol.FieldMove> _moves = new global::System.Collections.Generic.List<Elsarex.Net.Protocol.FieldMove>();
    /// <summary>
    /// Holds fields the contract does not declare; it stays null until protobuf-net asks for it
    /// with createIfMissing set to true.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Tag 3, not declaration order, decides this field's place on the wire. IsRequired makes the
    /// value be written even when it is zero. TwosComplement encodes it as a plain varint, so a
    /// negative number takes ten bytes.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"gameNumber", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int gameNumber {
      get { return _gameNumber; }
      set { _gameNumber = value; }
    }
    /// <summary>
    /// start is tag 1 and after is tag 2. Changing either tag number breaks data written with the
    /// old numbers.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"start", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public GameField start {
      get { return _start; }
      set { _start = value; }
    }
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"after", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public GameField after {
      get { return _after; }
      set { _after = value; }
    }
    /// <summary>
    /// Repeated field with no IsRequired, so a test case with no moves is valid. Entries keep their
    /// list order, which is the order the moves are applied in.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(4, Name=@"moves", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<Elsarex.Net.Protocol.FieldMove> moves {
      // Get-only, so protobuf-net adds decoded moves into this existing list instead of replacing
      // it. Callers also fill it with Add.
      get { return _moves; }
    }
    
    /// <summary>
    /// Explicit implementation, so the extension store is reached only through the IExtensible
    /// interface and not from the public surface of the class.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }

  /// <summary>
  /// One move in a test case. It goes from (srcRow, srcColumn) to (dstRow, dstColumn), and after
  /// holds the board expected once that move has resolved.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContractAttribute(Name=@"FieldMove")]
  public class FieldMove : global::ProtoBuf.IExtensible {
    private int _dstRow;
    private int _dstColumn;
    private int _srcRow;
    private int _srcColumn;
    private GameField _after;
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Tag numbers are spread across the fields, not in declaration order: dstRow 1, after 2,
    /// srcRow 3, srcColumn 4, dstColumn 5. Keep them unchanged when reordering the properties.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"dstRow", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int dstRow {
      get { return _dstRow; }
      set { _dstRow = value; }
    }
    [global::ProtoBuf.ProtoMemberAttribute(5, IsRequired = true, Name=@"dstColumn", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int dstColumn {
      get { return _dstColumn; }
      set { _dstColumn = value; }
    }
    [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"srcRow", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int srcRow {
      get { return _srcRow; }
      set { _srcRow = value; }
    }
    [global::ProtoBuf.ProtoMemberAttribute(4, IsRequired = true, Name=@"srcColumn", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int srcColumn {
      get { return _srcColumn; }
      set { _srcColumn = value; }
    }
    /// <summary>
    /// Required board state after this single move. The last move's after can be compared with the
    /// test case's own after.
    /// </summary>
    [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"after", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public GameField after {
      get { return _after; }
      set { _after = value; }
    }
    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }

  #endregion
  
  #region Enums
  /// <summary>
  /// No member has the value 0, so a variable of this type that was never set holds a value with no
  /// name.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"AccountChoice")]
  public enum AccountChoice {
    
    [global::ProtoBuf.ProtoEnum(Name=@"USE_CURRENT_ACCOUNT", Value=1)]
    USE_CURRENT_ACCOUNT = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"USE_OLD_ACCOUNT", Value=2)]
    USE_OLD_ACCOUNT = 2
  }
  
  /// <summary>
  /// UNKNOWN is 0, so a field that is unset or defaulted reads as UNKNOWN and not as a real
  /// platform.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"ClientPlatformType")]
  public enum ClientPlatformType {
    
    [global::ProtoBuf.ProtoEnum(Name=@"UNKNOWN", Value=0)]
    UNKNOWN = 0,
            
    [global::ProtoBuf.ProtoEnum(Name=@"IOS", Value=1)]
    IOS = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"ANDROID", Value=2)]
    ANDROID = 2,
            
    [global::ProtoBuf.ProtoEnum(Name=@"STANDALONE", Value=3)]
    STANDALONE = 3,
            
    [global::ProtoBuf.ProtoEnum(Name=@"WEB", Value=4)]
    WEB = 4
  }
  
  [global::ProtoBuf.ProtoContract(Name=@"CurrencyTag")]
  public enum CurrencyTag {
    
    [global::ProtoBuf.ProtoEnum(Name=@"SALE", Value=1)]
    SALE = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"BEST_DEAL", Value=2)]
    BEST_DEAL = 2,
            
    [global::ProtoBuf.ProtoEnum(Name=@"DEFAULT", Value=3)]
    DEFAULT = 3
  }
  
  [global::ProtoBuf.ProtoContract(Name=@"ExitPvPReason")]
  public enum ExitPvPReason {
    
    [global::ProtoBuf.ProtoEnum(Name=@"OPPONENT_NOT_FOUND", Value=1)]
    OPPONENT_NOT_FOUND = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"INVALID_PROFILE", Value=2)]
    INVALID_PROFILE = 2,
            
    [global::ProtoBuf.ProtoEnum(Name=@"CLIENT_EXIT_REQUEST", Value=3)]
    CLIENT_EXIT_REQUEST = 3,
            
    [global::ProtoBuf.ProtoEnum(Name=@"OPPONENT_REFUSED", Value=4)]
    OPPONENT_REFUSED = 4,
            
    [global::ProtoBuf.ProtoEnum(Name=@"CLIENT_REFUSE_REQUEST", Value=5)]
    CLIENT_REFUSE_REQUEST = 5
  }
  
  /// <summary>
  /// None (0) and All (6) sit at either end of the class codes. Code that loops over real classes
  /// needs to skip both.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"HeroClass")]
  public enum HeroClass {
    
    [global::ProtoBuf.ProtoEnum(Name=@"None", Value=0)]
    None = 0,
            
    [global::ProtoBuf.ProtoEnum(Name=@"Warrior", Value=1)]
    Warrior = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"Berserk", Value=2)]
    Berserk = 2,
            
    [global::ProtoBuf.ProtoEnum(Name=@"Ranger", Value=3)]
    Ranger = 3,
            
    [global::ProtoBuf.ProtoEnum(Name=@"Thief", Value=4)]
    Thief = 4,
            
    [global::ProtoBuf.ProtoEnum(Name=@"Wizard", Value=5)]
    Wizard = 5,
            
    [global::ProtoBuf.ProtoEnum(Name=@"All", Value=6)]
    All = 6
  }
  
  /// <summary>
  /// Codes run 1 to 4 clockwise from TOP. The numbers, not the member names, are what is sent.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"MoveDirection")]
  public enum MoveDirection {
    
    [global::ProtoBuf.ProtoEnum(Name=@"TOP", Value=1)]
    TOP = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"RIGHT", Value=2)]
    RIGHT = 2,
            
    [global::ProtoBuf.ProtoEnum(Name=@"BOTTOM", Value=3)]
    BOTTOM = 3,
            
    [global::ProtoBuf.ProtoEnum(Name=@"LEFT", Value=4)]
    LEFT = 4
  }
  
  /// <summary>
  /// PURCHASE_OK is 1 and every other member is a kind of failure, so success can be checked by
  /// equality with a single value.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"PurchaseStatus")]
  public enum PurchaseStatus {
    
    [global::ProtoBuf.ProtoEnum(Name=@"PURCHASE_OK", Value=1)]
    PURCHASE_OK = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"MALFORMED_RECEIPT", Value=2)]
    MALFORMED_RECEIPT = 2,
            
    [global::ProtoBuf.ProtoEnum(Name=@"AUTH_ERROR", Value=3)]
    AUTH_ERROR = 3,
            
    [global::ProtoBuf.ProtoEnum(Name=@"ALREADY_BOUGHT", Value=4)]
    ALREADY_BOUGHT = 4,
            
    /// <summary>
    /// The member name and its Name string are spelled the same way. Changing only the C# name
    /// keeps wire value 5 and leaves the contract name as written.
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name=@"NOT_ENOUGH_MONEY_FOR_PURCHACE", Value=5)]
    NOT_ENOUGH_MONEY_FOR_PURCHACE = 5,
            
    [global::ProtoBuf.ProtoEnum(Name=@"ITEM_NOT_FOUND", Value=6)]
    ITEM_NOT_FOUND = 6
  }
  
  [global::ProtoBuf.ProtoContract(Name=@"RuneType")]
  public enum RuneType {
    
    [global::ProtoBuf.ProtoEnum(Name=@"SIMPLE_RUNE", Value=1)]
    SIMPLE_RUNE = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"VERTICAL", Value=2)]
    VERTICAL = 2,
            
    [global::ProtoBuf.ProtoEnum(Name=@"HORIZONTAL", Value=3)]
    HORIZONTAL = 3,
            
    [global::ProtoBuf.ProtoEnum(Name=@"EXPLOSIVE", Value=4)]
    EXPLOSIVE = 4,
            
    [global::ProtoBuf.ProtoEnum(Name=@"WILD", Value=5)]
    WILD = 5,
            
    [global::ProtoBuf.ProtoEnum(Name=@"CLEANUP", Value=6)]
    CLEANUP = 6
  }
  
  /// <summary>
  /// Reasons a request was refused. Values run from 1 to 14, and no member has the value 8.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name=@"WrongPacket")]
  public enum WrongPacket {
    
    [global::ProtoBuf.ProtoEnum(Name=@"ALREADY_AUTHORIZED", Value=1)]
    ALREADY_AUTHORIZED = 1,
            
    [global::ProtoBuf.ProtoEnum(Name=@"NOT_IMPLEMENTED", Value=2)]
    NOT_IMPLEMENTED = 2,
            
    [global::ProtoBuf.ProtoEnum(Name=@"NOT_ENOUGH_MONEY", Value=3)]
    NOT_ENOUGH_MONEY = 3,
            
    [global::ProtoBuf.ProtoEnum(Name=@"ONLY_POST_ALLOWED", Value=4)]
    ONLY_POST_ALLOWED = 4,
            
    [global::ProtoBuf.ProtoEnum(Name=@"NO_SUCH_SERVER", Value=5)]
    NO_SUCH_SERVER = 5,
            
    [global::ProtoBuf.ProtoEnum(Name=@"PLAYER_NOT_FOUND", Value=6)]
    PLAYER_NOT_FOUND = 6,
            
    [global::ProtoBuf.ProtoEnum(Name=@"WRONG_MOVE", Value=7)]
    WRONG_MOVE = 7,
            
    [global::ProtoBuf.ProtoEnum(Name=@"CHEATS_NOT_ALLOWED", Value=9)]
    CHEATS_NOT_ALLOWED = 9,
            
    /// <summary>
    /// Wire value 10. The Name string must stay exactly as written to match the other side's schema
    /// name.
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name=@"WRONG_TOCKEN", Value=10)]
    WRONG_TOCKEN = 10,
            
    [global::ProtoBuf.ProtoEnum(Name=@"WRONG_BET", Value=11)]
    WRONG_BET = 11,
            
    [global::ProtoBuf.ProtoEnum(Name=@"NOT_AUTHORIZED", Value=12)]
    NOT_AUTHORIZED = 12,
            
    [global::ProtoBuf.ProtoEnum(Name=@"NOT_YOUR_TURN", Value=13)]
    NOT_YOUR_TURN = 13,
            
    [global::ProtoBuf.ProtoEnum(Name=@"NOT_IN_GAME", Value=14)]
    NOT_IN_GAME = 14
  }
  
  #endregion
  
}

#endregion Designer generated code
