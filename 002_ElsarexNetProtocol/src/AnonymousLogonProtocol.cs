/*
 * Defines the messages of the new-player and returning-player handshakes. The CNewPlayer and
 * CKnownPlayer messages carry a fixed 64-bit session key, a PlayerInfo and an Init block, and
 * CNewPlayer adds a secureId string. The SNewPlayer and SKnownPlayer replies return locale,
 * platform and player info plus a list of config strings, while SPlayerInfo carries a PlayerInfo
 * alone. PlayerInfo sits at a different tag in almost every type here, so similar-looking messages
 * cannot be read as one another.
 */
using System;
using System.Collections.Generic;
namespace Elsarex.Net.Protocol
{  
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"SNewPlayer")]
    /// <summary>
    ///S->C: gets sent to the client to confirm its current params and localeInfo on the new player creation for the tracking,analytics and configurational purposes
    /// </summary>
    public class SNewPlayer : global::ProtoBuf.IExtensible
    {
        public SNewPlayer() {}
        
        /// <summary>
        /// All four single fields are required. localeInfo, playerInfo and clientInfo are nested
        /// messages, each written with a length prefix.
        /// </summary>
        private LocaleInfo _localeInfo;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"localeInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public LocaleInfo localeInfo
        {
            get { return _localeInfo; }
            set { _localeInfo = value; }
        }
        private PlayerInfo _playerInfo;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"playerInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }
        /// <summary>
        /// A plain 64-bit varint, and this type does not fix its unit.
        /// </summary>
        private long _firstDate;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"firstDate", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long firstDate
        {
            get { return _firstDate; }
            set { _firstDate = value; }
        }
        private ClientPlatformInfo _clientInfo;
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"clientInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public ClientPlatformInfo clientInfo
        {
            get { return _clientInfo; }
            set { _clientInfo = value; }
        }
        /// <summary>
        /// Decoded strings are appended to this list in the order they were sent. An empty list
        /// writes nothing at all, so the receiver cannot tell no configs from an absent field.
        /// </summary>
        private readonly List<string> _configs = new List<string>();
        [global::ProtoBuf.ProtoMember(5, Name = @"configs", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<string> configs
        {
            get { return _configs; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CNewPlayer")]
    /// <summary>
    ///C->S: creates a new player, used in both anonymous and any other registrations
    /// </summary>
    public class CNewPlayer : global::ProtoBuf.IExtensible
    {
        public CNewPlayer() {
            
        }
        
        /// <summary>
        /// FixedSize makes the key a fixed64: always eight little-endian bytes on the wire,
        /// whatever its value, unlike the varint fields elsewhere.
        /// </summary>
        private ulong _sessionKey;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"sessionKey", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public ulong sessionKey
        {
            get { return _sessionKey; }
            set { _sessionKey = value; }
        }
        /// <summary>
        /// Required here, but CKnownPlayer has no such field. SKnownPlayer carries its own secureId
        /// at tag 1.
        /// </summary>
        private string _secureId;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"secureId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string secureId
        {
            get { return _secureId; }
            set { _secureId = value; }
        }
        private PlayerInfo _playerInfo;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"playerInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }
        /// <summary>
        /// The same Init type appears in CKnownPlayer, but there it sits at tag 3 instead of 4.
        /// </summary>
        private Init _init;
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"init", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Init init
        {
            get { return _init; }
            set { _init = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Holds the same kinds of data as SNewPlayer, minus firstDate and plus secureId, with the tags
    /// rearranged: clientInfo is at 3 and playerInfo at 4. The two replies therefore cannot be read
    /// as each other.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SKnownPlayer")]
    /// <summary>
    ///S->C: gets sent to the client to confirm its current params and localeInfo (after the logon or after the login)
    /// </summary>
    public class SKnownPlayer : global::ProtoBuf.IExtensible
    {
        public SKnownPlayer() {}
        
        private string _secureId;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"secureId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string secureId
        {
            get { return _secureId; }
            set { _secureId = value; }
        }
        private LocaleInfo _localeInfo;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"localeInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public LocaleInfo localeInfo
        {
            get { return _localeInfo; }
            set { _localeInfo = value; }
        }
        private ClientPlatformInfo _clientInfo;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"clientInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public ClientPlatformInfo clientInfo
        {
            get { return _clientInfo; }
            set { _clientInfo = value; }
        }
        private PlayerInfo _playerInfo;
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"playerInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }
        /// <summary>
        /// Filled in place on read and written only when it has entries, as in SNewPlayer.
        /// </summary>
        private readonly List<string> _configs = new List<string>();
        [global::ProtoBuf.ProtoMember(5, Name=@"configs", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<string> configs
        {
            get { return _configs; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
  
    /// <summary>
    /// Has the same shape as CNewPlayer without secureId, so playerInfo and init move down one tag.
    /// A CNewPlayer body read as this type would misread field 2.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CKnownPlayer")]
    /// <summary>
    ///C->S: Used in both logon and login operation
    /// </summary>
    public class CKnownPlayer : global::ProtoBuf.IExtensible
    {
        public CKnownPlayer() {}
        
        /// <summary>
        /// A fixed64, always eight bytes, matching CNewPlayer.
        /// </summary>
        private ulong _sessionKey;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"sessionKey", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        public ulong sessionKey
        {
            get { return _sessionKey; }
            set { _sessionKey = value; }
        }
        private PlayerInfo _playerInfo;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"playerInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }
        private Init _init;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"init", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Init init
        {
            get { return _init; }
            set { _init = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    } 
  
    /// <summary>
    /// The body is one tag, one length prefix and the PlayerInfo bytes, since this is the only
    /// field.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SPlayerInfo")]
    /// <summary>
    ///S->C Player info notification It gets sent to the client when the server wants to reload client's config
    /// </summary>
    public class SPlayerInfo : global::ProtoBuf.IExtensible
    {
        public SPlayerInfo() {}
        
        private PlayerInfo _playerInfo;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"playerInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }
        /// <summary>
        /// Unknown fields are held here and written back out, as in the other messages.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
  
}
