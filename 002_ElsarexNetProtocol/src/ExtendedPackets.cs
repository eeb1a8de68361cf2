/*
 * Defines message contracts that protobuf-net turns into bytes and back, one class per message,
 * with nothing here calling another class. Each wire value is identified by its ProtoMember tag
 * number and not by the order the members are declared in, so several classes list tag 2 before
 * tag 1 without any effect on the encoding. Optional scalars are kept in nullable backing fields
 * and paired with a Specified property plus ShouldSerialize and Reset methods, so presence
 * survives a round trip. Every class also keeps an extension store that holds tags it does not
 * declare.
 */
namespace Elsarex.Net.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Carries two required values, exp under tag 1 and isSurrend under tag 2. Both are written on
    /// every send, so a reader always receives both even when they hold 0 or false.
    /// </summary>
    [Serializable, ProtoContract(Name="CYouLose")]
    public class CYouLose : IExtensible
    {
        private int _exp;
        private bool _isSurrend;
        /// <summary>
        /// Starts as null and is filled only when the protobuf-net Extensible helper is asked to
        /// create it. It keeps fields this contract does not declare, so they can be written out
        /// again unchanged.
        /// </summary>
        private IExtension extensionObject;

        /// <summary>
        /// Because IsRequired is set, a false value is still emitted as tag 2 rather than being
        /// skipped as a default.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="isSurrend", DataFormat=DataFormat.Default)]
        public bool isSurrend
        {
            get
            {
                return this._isSurrend;
            }
            set
            {
                this._isSurrend = value;
            }
        }

        /// <summary>
        /// TwosComplement makes this a plain varint: a value of 100 takes one byte, but a negative
        /// value such as -1 is sign-extended to 64 bits and takes ten bytes.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="exp", DataFormat=DataFormat.TwosComplement)]
        public int exp
        {
            get
            {
                return this._exp;
            }
            set
            {
                this._exp = value;
            }
        }
        /// <summary>
        /// Passes the field by reference so the helper can store a newly created extension in it.
        /// If createIfMissing is false and nothing was stored, the field stays null and no object
        /// is allocated.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// A single required flag under tag 1. Its wire form is never empty, because IsRequired writes
    /// the field even when it is false.
    /// </summary>
    [Serializable, ProtoContract(Name="CNoUpdate")]
    public class CNoUpdate : IExtensible
    {
        private bool _ok;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="ok", DataFormat=DataFormat.Default)]
        public bool ok
        {
            get
            {
                return this._ok;
            }
            set
            {
                this._ok = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Declares only tag 2 and leaves tag 1 unused. If any tag 1 value arrives it has no property
    /// to land in, so it goes to the extension store.
    /// </summary>
    [Serializable, ProtoContract(Name="SGiveUp")]
    public class SGiveUp : IExtensible
    {
        private bool _giveUp;
        private IExtension extensionObject;

        [ProtoMember(2, IsRequired=true, Name="giveUp", DataFormat=DataFormat.Default)]
        public bool giveUp
        {
            get
            {
                return this._giveUp;
            }
            set
            {
                this._giveUp = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Holds one required flag under tag 1. Since it is always written, the payload is never zero
    /// length whatever value nothing holds.
    /// </summary>
    [Serializable, ProtoContract(Name="SAnimationsOver")]
    public class SAnimationsOver : IExtensible
    {
        private bool _nothing;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="nothing", DataFormat=DataFormat.Default)]
        public bool nothing
        {
            get
            {
                return this._nothing;
            }
            set
            {
                this._nothing = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// One required flag, timeIsOver, under tag 1, with the same extension handling as the other
    /// contracts.
    /// </summary>
    [Serializable, ProtoContract(Name="CTimeIsOver")]
    public class CTimeIsOver : IExtensible
    {
        private bool _timeIsOver;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="timeIsOver", DataFormat=DataFormat.Default)]
        public bool timeIsOver
        {
            get
            {
                return this._timeIsOver;
            }
            set
            {
                this._timeIsOver = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Sends a single required int under tag 1, encoded as an unsigned-style varint. The value is
    /// written as given and is not range checked here.
    /// </summary>
    [Serializable, ProtoContract(Name="SCheatReceiveItem")]
    public class SCheatReceiveItem : IExtensible
    {
        private int _prototypeId;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="prototypeId", DataFormat=DataFormat.TwosComplement)]
        public int prototypeId
        {
            get
            {
                return this._prototypeId;
            }
            set
            {
                this._prototypeId = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Pairs a required ok flag with an item that may be absent. The item is the only
    /// reference-typed member, and protobuf-net leaves a null reference off the wire.
    /// </summary>
    [Serializable, ProtoContract(Name="CCheatReceiveItem")]
    public class CCheatReceiveItem : IExtensible
    {
        private Item _item;
        private bool _ok;
        private IExtension extensionObject;

        /// <summary>
        /// DefaultValue(null) together with IsRequired=false means an unset item writes nothing
        /// under tag 3. A reader then sees item as null, for example a message with ok false and no
        /// item.
        /// </summary>
        [DefaultValue((string) null), ProtoMember(2, IsRequired=false, Name="item", DataFormat=DataFormat.Default)]
        public Item item
        {
            get
            {
                return this._item;
            }
            set
            {
                this._item = value;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="ok", DataFormat=DataFormat.Default)]
        public bool ok
        {
            get
            {
                return this._ok;
            }
            set
            {
                this._ok = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// A long item id under tag 1 and the playerInfo value under tag 2, both always written.
    /// </summary>
    [Serializable, ProtoContract(Name="SSellItem")]
    public class SSellItem : IExtensible
    {
        /// <summary>
        /// Written as a 64-bit varint. Large ids can take up to ten bytes, and negative ones always
        /// take ten.
        /// </summary>
        private long _itemId;
        private PlayerInfo _playerInfo;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="itemId", DataFormat=DataFormat.TwosComplement)]
        public long itemId
        {
            get
            {
                return this._itemId;
            }
            set
            {
                this._itemId = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="playerInfo", DataFormat=DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get
            {
                return this._playerInfo;
            }
            set
            {
                this._playerInfo = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Returns a required flag and status, plus a money figure that is present only when the sender
    /// set it. Because the figure is nullable, the reader can tell a balance of 0 apart from no
    /// balance at all.
    /// </summary>
    [Serializable, ProtoContract(Name="CSellItem")]
    public class CSellItem : IExtensible
    {
        private bool _profileOk;
        private PurchaseStatus _status;
        /// <summary>
        /// Null means tag 3 is absent. Any assigned value, including 0, makes it present.
        /// </summary>
        private int? _playerMoney;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="profileOk", DataFormat=DataFormat.Default)]
        public bool profileOk
        {
            get
            {
                return this._profileOk;
            }
            set
            {
                this._profileOk = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="status", DataFormat=DataFormat.TwosComplement)]
        public PurchaseStatus status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }

        /// <summary>
        /// The getter turns absence into 0. The setter always wraps the value, so assigning 0 still
        /// marks the field as present and sends it.
        /// </summary>
        [ProtoMember(3, IsRequired=false, Name="playerMoney", DataFormat=DataFormat.TwosComplement)]
        public int playerMoney
        {
            get
            {
                int? nullable = this._playerMoney;
                return (!nullable.HasValue ? 0 : nullable.Value);
            }
            set
            {
                this._playerMoney = new int?(value);
            }
        }

        /// <summary>
        /// Reports whether _playerMoney holds a value. It is hidden from XML serialization and
        /// property grids, so only presence tracking uses it.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public bool playerMoneySpecified
        {
            get
            {
                int? nullable = this._playerMoney;
                return nullable.HasValue;
            }
            set
            {
                // This branch runs only when the requested state differs from the current one.
                // Setting true on a null field stores the getter's 0, so the field becomes present
                // with 0. Setting false on a field holding 250 clears it to null. Setting true on
                // 250 changes nothing.
                if (value == (this._playerMoney == null))
                {
                    this._playerMoney = value ? new int?(this.playerMoney) : null;
                }
            }
        }
        /// <summary>
        /// protobuf-net looks for this ShouldSerialize-named method and writes tag 3 only when it
        /// returns true. It mirrors playerMoneySpecified exactly.
        /// </summary>
        private bool ShouldSerializeplayerMoney()
        {
            return this.playerMoneySpecified;
        }
        /// <summary>
        /// Clears presence through the Specified setter, which nulls the backing field. The getter
        /// then reads 0 and nothing is written under tag 3.
        /// </summary>
        private void ResetplayerMoney()
        {
            this.playerMoneySpecified = false;
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Uses the same two required tags as SSellItem: a long item id under tag 1 and the playerInfo
    /// value under tag 2.
    /// </summary>
    [Serializable, ProtoContract(Name="SReforgeItem")]
    public class SReforgeItem : IExtensible
    {
        private long _itemId;
        private PlayerInfo _playerInfo;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="itemId", DataFormat=DataFormat.TwosComplement)]
        public long itemId
        {
            get
            {
                return this._itemId;
            }
            set
            {
                this._itemId = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="playerInfo", DataFormat=DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get
            {
                return this._playerInfo;
            }
            set
            {
                this._playerInfo = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Has three values: a required profileOk under tag 1, an optional reforgeOk under tag 2 and an
    /// optional item under tag 3.
    /// </summary>
    [Serializable, ProtoContract(Name="CReforgeItem")]
    public class CReforgeItem : IExtensible
    {
        private bool _profileOk;
        /// <summary>
        /// A three-state flag: null means not sent, while true and false are both sent explicitly.
        /// </summary>
        private bool? _reforgeOk;
        private Item _item;
        private IExtension extensionObject;

        [DefaultValue((string) null), ProtoMember(3, IsRequired=false, Name="item", DataFormat=DataFormat.Default)]
        public Item item
        {
            get
            {
                return this._item;
            }
            set
            {
                this._item = value;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="profileOk", DataFormat=DataFormat.Default)]
        public bool profileOk
        {
            get
            {
                return this._profileOk;
            }
            set
            {
                this._profileOk = value;
            }
        }

        /// <summary>
        /// Returns false both when the sender sent false and when it sent nothing. Only
        /// reforgeOkSpecified tells the two apart.
        /// </summary>
        [ProtoMember(2, IsRequired=false, Name="reforgeOk", DataFormat=DataFormat.Default)]
        public bool reforgeOk
        {
            get
            {
                bool? nullable = this._reforgeOk;
                return ((nullable.HasValue ? nullable.Value : false) ? true : false);
            }
            set
            {
                this._reforgeOk = new bool?(value);
            }
        }

        [Browsable(false), XmlIgnore]
        public bool reforgeOkSpecified
        {
            get
            {
                bool? nullable = this._reforgeOk;
                return nullable.HasValue;
            }
            set
            {
                // Works like the playerMoney presence switch. Turning presence on when the value
                // is unset stores false, which is the getter's fallback, so false is then written
                // under tag 2. Turning it off drops tag 2.
                if (value == (this._reforgeOk == null))
                {
                    this._reforgeOk = value ? new bool?(this.reforgeOk) : null;
                }
            }
        }
        /// <summary>
        /// Lets protobuf-net skip tag 2 whenever _reforgeOk is null.
        /// </summary>
        private bool ShouldSerializereforgeOk()
        {
            return this.reforgeOkSpecified;
        }
        private void ResetreforgeOk()
        {
            this.reforgeOkSpecified = false;
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Required amount under tag 1, an int varint that is not range checked here, plus the
    /// playerInfo value under tag 2.
    /// </summary>
    [Serializable, ProtoContract(Name="SBuyChest")]
    public class SBuyChest : IExtensible
    {
        private int _amount;
        private PlayerInfo _playerInfo;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="amount", DataFormat=DataFormat.TwosComplement)]
        public int amount
        {
            get
            {
                return this._amount;
            }
            set
            {
                this._amount = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="playerInfo", DataFormat=DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get
            {
                return this._playerInfo;
            }
            set
            {
                this._playerInfo = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// A required status under tag 1 followed by any number of chests under tag 2.
    /// </summary>
    [Serializable, ProtoContract(Name="CBuyChest")]
    public class CBuyChest : IExtensible
    {
        /// <summary>
        /// The list is created once and is readonly, so chests is never null. Callers fill it with
        /// Add, and deserialization adds incoming entries to this same instance.
        /// </summary>
        private readonly List<Chest> _chests = new List<Chest>();
        private PurchaseStatus _status;
        private IExtension extensionObject;

        /// <summary>
        /// A repeated member with no IsRequired. Each element is written under tag 2, and an empty
        /// list writes nothing, so a reader cannot tell an empty list from an absent one.
        /// </summary>
        [ProtoMember(2, Name="chests", DataFormat=DataFormat.Default)]
        public List<Chest> chests
        {
            get
            {
                return this._chests;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="status", DataFormat=DataFormat.TwosComplement)]
        public PurchaseStatus status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Declares no members, so it serializes to zero bytes unless extension data was attached. Only
    /// the message type tells the receiver anything.
    /// </summary>
    [Serializable, ProtoContract(Name="SBuyInventory")]
    public class SBuyInventory : IExtensible
    {
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Carries just a required status enum under tag 1.
    /// </summary>
    [Serializable, ProtoContract(Name="CBuyInventory")]
    public class CBuyInventory : IExtensible
    {
        private PurchaseStatus _status;
        private IExtension extensionObject;

        /// <summary>
        /// TwosComplement on an enum writes the underlying integer of the value as a varint.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="status", DataFormat=DataFormat.TwosComplement)]
        public PurchaseStatus status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Six required values. The four strings are sent as text, with no parsing or format checks in
    /// this class.
    /// </summary>
    [Serializable, ProtoContract(Name="SBuySku")]
    public class SBuySku : IExtensible
    {
        private string _productId;
        private string _receipt;
        /// <summary>
        /// price is kept as a string, so any number formatting is up to the sender and the reader.
        /// </summary>
        private string _price;
        private string _currency;
        /// <summary>
        /// A 64-bit varint. This class does not fix the unit or the epoch of the value.
        /// </summary>
        private long _date;
        private ClientPlatformInfo _clientInfo;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="productId", DataFormat=DataFormat.Default)]
        public string productId
        {
            get
            {
                return this._productId;
            }
            set
            {
                this._productId = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="receipt", DataFormat=DataFormat.Default)]
        public string receipt
        {
            get
            {
                return this._receipt;
            }
            set
            {
                this._receipt = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="price", DataFormat=DataFormat.Default)]
        public string price
        {
            get
            {
                return this._price;
            }
            set
            {
                this._price = value;
            }
        }

        [ProtoMember(4, IsRequired=true, Name="currency", DataFormat=DataFormat.Default)]
        public string currency
        {
            get
            {
                return this._currency;
            }
            set
            {
                this._currency = value;
            }
        }

        [ProtoMember(5, IsRequired=true, Name="date", DataFormat=DataFormat.TwosComplement)]
        public long date
        {
            get
            {
                return this._date;
            }
            set
            {
                this._date = value;
            }
        }

        [ProtoMember(6, IsRequired=true, Name="clientInfo", DataFormat=DataFormat.Default)]
        public ClientPlatformInfo clientInfo
        {
            get
            {
                return this._clientInfo;
            }
            set
            {
                this._clientInfo = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Returns status under tag 1 together with the productId and receipt strings under tags 2 and
    /// 3, all three required.
    /// </summary>
    [Serializable, ProtoContract(Name="CBuySku")]
    public class CBuySku : IExtensible
    {
        private PurchaseStatus _status;
        private string _productId;
        private string _receipt;
        private IExtension extensionObject;

        [ProtoMember(2, IsRequired=true, Name="productId", DataFormat=DataFormat.Default)]
        public string productId
        {
            get
            {
                return this._productId;
            }
            set
            {
                this._productId = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="receipt", DataFormat=DataFormat.Default)]
        public string receipt
        {
            get
            {
                return this._receipt;
            }
            set
            {
                this._receipt = value;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="status", DataFormat=DataFormat.TwosComplement)]
        public PurchaseStatus status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Holds only a repeated list under tag 1, so a message with no sessions writes zero bytes.
    /// </summary>
    [Serializable, ProtoContract(Name="SStatisticsSession")]
    public class SStatisticsSession : IExtensible
    {
        /// <summary>
        /// Readonly and created at construction, so sessions never returns null. Deserialized
        /// entries are appended to this same list.
        /// </summary>
        private readonly List<StatisticsSessionInfo> _sessions = new List<StatisticsSessionInfo>();
        private IExtension extensionObject;

        [ProtoMember(1, Name="sessions", DataFormat=DataFormat.Default)]
        public List<StatisticsSessionInfo> sessions
        {
            get
            {
                return this._sessions;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// A required clientBuild string under tag 1 and an optional serverState flag under tag 2.
    /// </summary>
    [Serializable, ProtoContract(Name="SPing")]
    public class SPing : IExtensible
    {
        /// <summary>
        /// Null means tag 2 is not sent. The public getter reports that case as false.
        /// </summary>
        private bool? _serverState;
        private string _clientBuild;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="clientBuild", DataFormat=DataFormat.Default)]
        public string clientBuild
        {
            get
            {
                return this._clientBuild;
            }
            set
            {
                this._clientBuild = value;
            }
        }

        [ProtoMember(2, IsRequired=false, Name="serverState", DataFormat=DataFormat.Default)]
        public bool serverState
        {
            get
            {
                bool? nullable = this._serverState;
                // Turns absence into false through the ternary. This is the same result as an
                // explicit false, so serverStateSpecified is needed to tell them apart.
                return ((nullable.HasValue ? nullable.Value : false) ? true : false);
            }
            set
            {
                this._serverState = new bool?(value);
            }
        }

        [Browsable(false), XmlIgnore]
        public bool serverStateSpecified
        {
            get
            {
                bool? nullable = this._serverState;
                return nullable.HasValue;
            }
            set
            {
                // Uses the same presence switch as the other optional members. Setting true on an
                // unset field stores false, and setting false drops the field.
                if (value == (this._serverState == null))
                {
                    this._serverState = value ? new bool?(this.serverState) : null;
                }
            }
        }
        /// <summary>
        /// protobuf-net writes tag 2 only when this returns true.
        /// </summary>
        private bool ShouldSerializeserverState()
        {
            return this.serverStateSpecified;
        }
        private void ResetserverState()
        {
            this.serverStateSpecified = false;
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// A required serverBuild under tag 1 and four optional figures under tags 2 to 5, each with
    /// its own nullable backing field and presence switch. The members are declared in the order 3,
    /// 5, 4, 2, 1, but the wire uses the tag numbers.
    /// </summary>
    [Serializable, ProtoContract(Name="CPing")]
    public class CPing : IExtensible
    {
        private string _serverBuild;
        private int? _users;
        /// <summary>
        /// Each nullable float separates a figure that was never set from a real reading of 0.
        /// </summary>
        private float? _cpuUsage;
        private float? _memoryUsage;
        private float? _memoryTotal;
        private IExtension extensionObject;

        /// <summary>
        /// FixedSize writes each float as four bytes whatever its value, so every present figure
        /// adds a tag byte plus four.
        /// </summary>
        [ProtoMember(3, IsRequired=false, Name="cpuUsage", DataFormat=DataFormat.FixedSize)]
        public float cpuUsage
        {
            get
            {
                float? nullable = this._cpuUsage;
                // An absent cpuUsage reads as 0f. A reader must check cpuUsageSpecified before
                // treating 0 as a measured value.
                return (!nullable.HasValue ? 0f : nullable.Value);
            }
            set
            {
                this._cpuUsage = new float?(value);
            }
        }

        [XmlIgnore, Browsable(false)]
        public bool cpuUsageSpecified
        {
            get
            {
                float? nullable = this._cpuUsage;
                return nullable.HasValue;
            }
            set
            {
                // Turning presence on when cpuUsage is unset stores 0f and then writes it. Turning
                // it off nulls the field, and no tag 3 is sent.
                if (value == (this._cpuUsage == null))
                {
                    this._cpuUsage = value ? new float?(this.cpuUsage) : null;
                }
            }
        }
        private bool ShouldSerializecpuUsage()
        {
            return this.cpuUsageSpecified;
        }
        private void ResetcpuUsage()
        {
            this.cpuUsageSpecified = false;
        }

        /// <summary>
        /// Tag 5, although it is declared before tag 4. Assigning any value, 0f included, marks it
        /// present.
        /// </summary>
        [ProtoMember(5, IsRequired=false, Name="memoryTotal", DataFormat=DataFormat.FixedSize)]
        public float memoryTotal
        {
            get
            {
                float? nullable = this._memoryTotal;
                return (!nullable.HasValue ? 0f : nullable.Value);
            }
            set
            {
                this._memoryTotal = new float?(value);
            }
        }

        [Browsable(false), XmlIgnore]
        public bool memoryTotalSpecified
        {
            get
            {
                float? nullable = this._memoryTotal;
                return nullable.HasValue;
            }
            set
            {
                // Follows the same rules as the cpuUsage presence switch, acting on _memoryTotal
                // under tag 5.
                if (value == (this._memoryTotal == null))
                {
                    this._memoryTotal = value ? new float?(this.memoryTotal) : null;
                }
            }
        }
        private bool ShouldSerializememoryTotal()
        {
            return this.memoryTotalSpecified;
        }
        private void ResetmemoryTotal()
        {
            this.memoryTotalSpecified = false;
        }

        /// <summary>
        /// Tag 4. The getter falls back to 0f when nothing was received.
        /// </summary>
        [ProtoMember(4, IsRequired=false, Name="memoryUsage", DataFormat=DataFormat.FixedSize)]
        public float memoryUsage
        {
            get
            {
                float? nullable = this._memoryUsage;
                return (!nullable.HasValue ? 0f : nullable.Value);
            }
            set
            {
                this._memoryUsage = new float?(value);
            }
        }

        [XmlIgnore, Browsable(false)]
        public bool memoryUsageSpecified
        {
            get
            {
                float? nullable = this._memoryUsage;
                return nullable.HasValue;
            }
            set
            {
                // Changes state only when the request differs from the current presence, and
                // otherwise leaves _memoryUsage as it is.
                if (value == (this._memoryUsage == null))
                {
                    this._memoryUsage = value ? new float?(this.memoryUsage) : null;
                }
            }
        }
        private bool ShouldSerializememoryUsage()
        {
            return this.memoryUsageSpecified;
        }
        private void ResetmemoryUsage()
        {
            this.memoryUsageSpecified = false;
        }
        /// <summary>
        /// Tag 2 is an int varint. Absence reads as 0, and usersSpecified tells whether a count was
        /// actually sent.
        /// </summary>
        [ProtoMember(2, IsRequired=false, Name="users", DataFormat=DataFormat.TwosComplement)]
        public int users
        {
            get
            {
                int? nullable = this._users;
                return (!nullable.HasValue ? 0 : nullable.Value);
            }
            set
            {
                this._users = new int?(value);
            }
        }

        [XmlIgnore, Browsable(false)]
        public bool usersSpecified
        {
            get
            {
                int? nullable = this._users;
                return nullable.HasValue;
            }
            set
            {
                // Setting presence on when users is unset stores the getter's 0, which means a
                // count of 0 is sent.
                if (value == (this._users == null))
                {
                    this._users = value ? new int?(this.users) : null;
                }
            }
        }
        private bool ShouldSerializeusers()
        {
            return this.usersSpecified;
        }
        private void Resetusers()
        {
            this.usersSpecified = false;
        }

        /// <summary>
        /// The only required member of this message, so every reply carries at least tag 1, even
        /// when none of the optional figures are set.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="serverBuild", DataFormat=DataFormat.Default)]
        public string serverBuild
        {
            get
            {
                return this._serverBuild;
            }
            set
            {
                this._serverBuild = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Carries one required enum value under tag 1, written as a varint of its underlying integer.
    /// </summary>
    [Serializable, ProtoContract(Name="CWrongPacket")]
    public class CWrongPacket : IExtensible
    {
        private WrongPacket _description;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="description", DataFormat=DataFormat.TwosComplement)]
        public WrongPacket description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// One required flag under tag 1, always written even when needReauth is false.
    /// </summary>
    [Serializable, ProtoContract(Name="CSessionInvalid")]
    public class CSessionInvalid : IExtensible
    {
        private bool _needReauth;
        private IExtension extensionObject;

        [ProtoMember(1, IsRequired=true, Name="needReauth", DataFormat=DataFormat.Default)]
        public bool needReauth
        {
            get
            {
                return this._needReauth;
            }
            set
            {
                this._needReauth = value;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Holds only a repeated list under tag 1. An empty list writes nothing.
    /// </summary>
    [Serializable, ProtoContract(Name="FieldTest")]
    public class FieldTest : IExtensible
    {
        /// <summary>
        /// Created once and never replaced, so tests is never null. Callers and deserialization
        /// both add to this instance.
        /// </summary>
        private readonly List<FieldTestCase> _tests = new List<FieldTestCase>();
        private IExtension extensionObject;

        [ProtoMember(1, Name="tests", DataFormat=DataFormat.Default)]
        public List<FieldTestCase> tests
        {
            get
            {
                return this._tests;
            }
        }
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
