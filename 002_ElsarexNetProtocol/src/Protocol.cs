#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace Elsarex.Net.Protocol
{

    /// <summary>
    /// Both fields are optional, so either may be absent from a message, and the Specified flags
    /// tell a received zero or empty value apart from an absent one.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"LocaleInfo")]
    public class LocaleInfo : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Null means the language field was not present; an empty string that was actually
        /// received is stored as empty, not null, so the two cases stay distinct.
        /// </summary>
        private string _language;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"language", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string language
        {
            // Reads never return null because an absent value reads as the empty string, so check
            // languageSpecified instead of comparing against empty.
            get => _language ?? "";
            set => _language = value;
        }
        /// <summary>
        /// Hidden from property grids and left out of XmlSerializer output; it only reports or
        /// changes whether the backing field holds a value.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Xml.Serialization.XmlIgnore]
        public bool languageSpecified
        {
            get => _language != null;
            set
            {
                // Acts only when the requested state differs from the current one. Setting true
                // while unset stores this.language, which is the empty string because the getter
                // maps null to empty. Setting false clears the field to null, and setting true on
                // a value that is already set leaves it untouched.
                if (value == (_language == null))
                    _language = value ? this.language : null;
            }
        }
        /// <summary>
        /// protobuf-net finds this by naming convention before writing tag 1, so an unset language
        /// is left out of the output entirely.
        /// </summary>
        private bool ShouldSerializelanguage() => languageSpecified;
        /// <summary>
        /// Found by the same naming convention; restoring the unset state clears the backing field
        /// to null.
        /// </summary>
        private void Resetlanguage() => languageSpecified = false;

        /// <summary>
        /// Nullable so that an absent timeZone can be told apart from a received 0. TwosComplement
        /// writes a plain varint, so a negative offset costs ten bytes where a small positive one
        /// costs one.
        /// </summary>
        private int? _timeZone;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"timeZone", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int timeZone
        {
            // An absent value reads as 0, so only timeZoneSpecified shows whether a 0 was actually
            // received.
            get => _timeZone.GetValueOrDefault();
            set => _timeZone = value;
        }
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Xml.Serialization.XmlIgnore]
        public bool timeZoneSpecified
        {
            get => _timeZone != null;
            set
            {
                // Example: with the field unset, timeZoneSpecified = true stores 0 and tag 2 is
                // then written. With the field holding 3, timeZoneSpecified = false nulls it and
                // tag 2 is skipped on output.
                if (value == (_timeZone == null))
                    _timeZone = value ? this.timeZone : (int?)null;
            }
        }
        private bool ShouldSerializetimeZone() => timeZoneSpecified;
        private void ResettimeZone() => timeZoneSpecified = false;

        /// <summary>
        /// Holds fields whose tags this class does not declare. It stays null until
        /// Extensible.GetExtensionObject is called with createIfMissing true, which protobuf-net
        /// does when it meets an unknown tag, and the kept fields are written back out on the next
        /// serialization.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// All three fields are required, so each is always written, including a false devBuild and an
    /// enumeration value of 0.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ClientPlatformInfo")]
    public class ClientPlatformInfo : global::ProtoBuf.IExtensible
    {
        private ClientPlatformType _platform;
        /// <summary>
        /// The enumeration is written as its integer value in varint form.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"platform", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public ClientPlatformType platform
        {
            get => _platform;
            set => _platform = value;
        }
        private string _appVersion;
        /// <summary>
        /// Required but a reference type: unlike language, there is no mapping from null to empty,
        /// so the property reads null until a value is assigned or deserialized.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"appVersion", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string appVersion
        {
            get => _appVersion;
            set => _appVersion = value;
        }
        private bool _devBuild;
        /// <summary>
        /// As a required bool, false is still sent as an explicit tag followed by a 0 byte.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"devBuild", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public bool devBuild
        {
            get => _devBuild;
            set => _devBuild = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Wraps one byte array as a message so that it can be carried in repeated fields, where it is
    /// written as a length-prefixed bytes field. The class holds the bytes only and performs no
    /// compression or decompression itself.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ZippedString")]
    public class ZippedString : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// The setter keeps the caller's array reference, so later changes to that array show up in
        /// the next serialization of this object.
        /// </summary>
        private byte[] _data;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"data", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public byte[] data
        {
            get => _data;
            set => _data = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// The pvp flag is required. The five lists are repeated fields that may each be empty, and an
    /// empty list writes nothing for its tag.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Init")]
    public class Init : global::ProtoBuf.IExtensible
    {
        private bool _pvp;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"pvp", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public bool pvp
        {
            get => _pvp;
            set => _pvp = value;
        }
        /// <summary>
        /// Getter-only and created up front, so the property is never null. protobuf-net appends
        /// decoded items to this existing list, so deserializing into an instance that already has
        /// items adds to them.
        /// </summary>
        private readonly global::System.Collections.Generic.List<ZippedString> _configs = new global::System.Collections.Generic.List<ZippedString>();
        [global::ProtoBuf.ProtoMember(2, Name = @"configs", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<ZippedString> configs => _configs;

        /// <summary>
        /// Uses the same repeated pattern as configs under tag 3, and the list order is the order
        /// of the elements in the message.
        /// </summary>
        private readonly global::System.Collections.Generic.List<ZippedString> _instances = new global::System.Collections.Generic.List<ZippedString>();
        [global::ProtoBuf.ProtoMember(3, Name = @"instances", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<ZippedString> instances => _instances;

        private readonly global::System.Collections.Generic.List<ZippedString> _area = new global::System.Collections.Generic.List<ZippedString>();
        [global::ProtoBuf.ProtoMember(4, Name = @"area", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<ZippedString> area => _area;

        private readonly global::System.Collections.Generic.List<ZippedString> _languages = new global::System.Collections.Generic.List<ZippedString>();
        [global::ProtoBuf.ProtoMember(5, Name = @"languages", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<ZippedString> languages => _languages;

        private readonly global::System.Collections.Generic.List<ZippedString> _localizations = new global::System.Collections.Generic.List<ZippedString>();
        [global::ProtoBuf.ProtoMember(6, Name = @"localizations", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<ZippedString> localizations => _localizations;

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Thirteen required scalars, so a complete profile is always sent and every counter appears
    /// even when it is zero.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"PlayerData")]
    public class PlayerData : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Every int here is a TwosComplement varint: a value of 100 takes one byte, 300 takes two,
        /// and -1 takes ten.
        /// </summary>
        private int _grade;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"grade", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int grade
        {
            get => _grade;
            set => _grade = value;
        }
        private int _rank;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"rank", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int rank
        {
            get => _rank;
            set => _rank = value;
        }
        private int _honor;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"honor", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int honor
        {
            get => _honor;
            set => _honor = value;
        }
        private int _softMoney;
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"softMoney", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int softMoney
        {
            get => _softMoney;
            set => _softMoney = value;
        }
        private int _hardMoney;
        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"hardMoney", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int hardMoney
        {
            get => _hardMoney;
            set => _hardMoney = value;
        }
        private int _lifes;
        [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"lifes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int lifes
        {
            get => _lifes;
            set => _lifes = value;
        }
        /// <summary>
        /// A 64-bit varint; nothing in the type states its unit or reference point, so sender and
        /// receiver must agree on that outside this contract.
        /// </summary>
        private long _lifesTimer;
        [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"lifesTimer", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long lifesTimer
        {
            get => _lifesTimer;
            set => _lifesTimer = value;
        }
        /// <summary>
        /// Required string with no default, so it reads null on a new instance until it is set.
        /// </summary>
        private string _name;
        [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string name
        {
            get => _name;
            set => _name = value;
        }
        private long _winstrickTimer;
        [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name = @"winstrickTimer", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long winstrickTimer
        {
            get => _winstrickTimer;
            set => _winstrickTimer = value;
        }
        private int _winstrickLen;
        [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name = @"winstrickLen", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int winstrickLen
        {
            get => _winstrickLen;
            set => _winstrickLen = value;
        }
        private int _winCount;
        [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name = @"winCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int winCount
        {
            get => _winCount;
            set => _winCount = value;
        }
        private int _pvpCount;
        [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name = @"pvpCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int pvpCount
        {
            get => _pvpCount;
            set => _pvpCount = value;
        }
        private int _maxWinStreak;
        [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name = @"maxWinStreak", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int maxWinStreak
        {
            get => _maxWinStreak;
            set => _maxWinStreak = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Nests PlayerData and Inventory as required length-delimited sub-messages, followed by the
    /// squad, further HeroData entries and an optional timestamp.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"PlayerInfo")]
    public class PlayerInfo : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Required sub-message, but a newly constructed PlayerInfo holds null here until a
        /// PlayerData is assigned.
        /// </summary>
        private PlayerData _playerData;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"playerData", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PlayerData playerData
        {
            get => _playerData;
            set => _playerData = value;
        }
        private Inventory _inventory;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"inventory", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Inventory inventory
        {
            get => _inventory;
            set => _inventory = value;
        }
        /// <summary>
        /// Sent independently of squadMembers; nothing here checks that the list length stays
        /// within this value.
        /// </summary>
        private int _maxSquadSize;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"maxSquadSize", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int maxSquadSize
        {
            get => _maxSquadSize;
            set => _maxSquadSize = value;
        }
        /// <summary>
        /// Each SquadMemberData carries its own positionInSquad, so element order in this list and
        /// squad position are separate facts.
        /// </summary>
        private readonly global::System.Collections.Generic.List<SquadMemberData> _squadMembers = new global::System.Collections.Generic.List<SquadMemberData>();
        [global::ProtoBuf.ProtoMember(4, Name = @"squadMembers", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<SquadMemberData> squadMembers => _squadMembers;

        /// <summary>
        /// Holds HeroData entries apart from the squad; SquadMemberData uses the same HeroData
        /// type, so a hero record has one shape in both places.
        /// </summary>
        private readonly global::System.Collections.Generic.List<HeroData> _otherOpenedHeroes = new global::System.Collections.Generic.List<HeroData>();
        [global::ProtoBuf.ProtoMember(5, Name = @"otherOpenedHeroes", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<HeroData> otherOpenedHeroes => _otherOpenedHeroes;

        /// <summary>
        /// Optional in the same way as timeZone: null means absent and reads as 0, and
        /// ShouldSerializetimestamp leaves tag 6 out while it is unset.
        /// </summary>
        private long? _timestamp;
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"timestamp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long timestamp
        {
            get => _timestamp.GetValueOrDefault();
            set => _timestamp = value;
        }
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Xml.Serialization.XmlIgnore]
        public bool timestampSpecified
        {
            get => _timestamp != null;
            set
            {
                // Only a change of state acts: setting true while unset stores 0L, and setting
                // false nulls the value.
                if (value == (_timestamp == null))
                    _timestamp = value ? this.timestamp : (long?)null;
            }
        }
        private bool ShouldSerializetimestamp() => timestampSpecified;
        private void Resettimestamp() => timestampSpecified = false;

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Pairs a position with an optional hero, so a squad entry can exist with no hero attached.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"SquadMemberData")]
    public class SquadMemberData : global::ProtoBuf.IExtensible
    {
        private int _positionInSquad;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"positionInSquad", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int positionInSquad
        {
            get => _positionInSquad;
            set => _positionInSquad = value;
        }
        /// <summary>
        /// Not required and defaulting to null, so a null heroData is simply not written and reads
        /// back as null; callers must check it before use.
        /// </summary>
        private HeroData _heroData;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"heroData", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public HeroData heroData
        {
            get => _heroData;
            set => _heroData = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// A required HeroClass value paired with a required integer weight.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RuneChance")]
    public class RuneChance : global::ProtoBuf.IExtensible
    {
        private HeroClass _color;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"color", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public HeroClass color
        {
            get => _color;
            set => _color = value;
        }
        /// <summary>
        /// Nothing here limits the range, so zero and negative weights are encoded like any other
        /// int.
        /// </summary>
        private int _weight;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"weight", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int weight
        {
            get => _weight;
            set => _weight = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Holds the rune list plus three independent integer seeds, all required, so the receiver gets
    /// every seed even when it is 0.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"GameField")]
    public class GameField : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Rune elements kept in message order; an empty list sends no tag 1 at all.
        /// </summary>
        private readonly global::System.Collections.Generic.List<Rune> _runes = new global::System.Collections.Generic.List<Rune>();
        [global::ProtoBuf.ProtoMember(1, Name = @"runes", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<Rune> runes => _runes;

        /// <summary>
        /// Seeds are plain ints; a negative seed is a valid value but costs ten bytes as a
        /// TwosComplement varint.
        /// </summary>
        private int _generatorSeed;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"generatorSeed", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int generatorSeed
        {
            get => _generatorSeed;
            set => _generatorSeed = value;
        }
        private int _runesRandomSeed;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"runesRandomSeed", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int runesRandomSeed
        {
            get => _runesRandomSeed;
            set => _runesRandomSeed = value;
        }
        private int _abilitiesRandomSeed;
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"abilitiesRandomSeed", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int abilitiesRandomSeed
        {
            get => _abilitiesRandomSeed;
            set => _abilitiesRandomSeed = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Both members are enumerations written as integers, and both are required.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Rune")]
    public class Rune : global::ProtoBuf.IExtensible
    {
        private HeroClass _color;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"color", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public HeroClass color
        {
            get => _color;
            set => _color = value;
        }
        private RuneType _type;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public RuneType type
        {
            get => _type;
            set => _type = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Wraps a required HeroData with a required currentMana, so a Hero message always carries a
    /// full hero record alongside the mana value.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Hero")]
    public class Hero : global::ProtoBuf.IExtensible
    {
        private HeroData _heroData;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"heroData", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public HeroData heroData
        {
            get => _heroData;
            set => _heroData = value;
        }
        private int _currentMana;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"currentMana", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int currentMana
        {
            get => _currentMana;
            set => _currentMana = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Required id, level and exp, plus a repeated list of Slot elements that may be empty.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"HeroData")]
    public class HeroData : global::ProtoBuf.IExtensible
    {
        private int _id;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int id
        {
            get => _id;
            set => _id = value;
        }
        private int _level;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int level
        {
            get => _level;
            set => _level = value;
        }
        private int _exp;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"exp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int exp
        {
            get => _exp;
            set => _exp = value;
        }
        /// <summary>
        /// Getter-only list that is never null; Slot items are appended during deserialization in
        /// message order.
        /// </summary>
        private readonly global::System.Collections.Generic.List<Slot> _slots = new global::System.Collections.Generic.List<Slot>();
        [global::ProtoBuf.ProtoMember(4, Name = @"slots", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<Slot> slots => _slots;

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Two required ints sent together, so a Modifier with both set to 0 still writes both tags.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Modifier")]
    public class Modifier : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// positive and negative are separate fields, not a signed total, and this class does not
        /// combine them.
        /// </summary>
        private int _positive;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"positive", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int positive
        {
            get => _positive;
            set => _positive = value;
        }
        private int _negative;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"negative", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int negative
        {
            get => _negative;
            set => _negative = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Ten required Modifier sub-messages at tags 1 to 10 plus a required mana int at tag 11.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"HeroState")]
    public class HeroState : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Each Modifier is its own length-delimited sub-message, and a HeroState built with new
        /// holds null in all ten until they are assigned.
        /// </summary>
        private Modifier _modifierManaGetting;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"modifierManaGetting", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierManaGetting
        {
            get => _modifierManaGetting;
            set => _modifierManaGetting = value;
        }
        private Modifier _modifierManaGettingPersent;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"modifierManaGettingPersent", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierManaGettingPersent
        {
            get => _modifierManaGettingPersent;
            set => _modifierManaGettingPersent = value;
        }
        private Modifier _modifierManaDeprive;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"modifierManaDeprive", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierManaDeprive
        {
            get => _modifierManaDeprive;
            set => _modifierManaDeprive = value;
        }
        private Modifier _modifierManaDeprivePersent;
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"modifierManaDeprivePersent", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierManaDeprivePersent
        {
            get => _modifierManaDeprivePersent;
            set => _modifierManaDeprivePersent = value;
        }
        private Modifier _modifierManaGettingForRunes;
        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"modifierManaGettingForRunes", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierManaGettingForRunes
        {
            get => _modifierManaGettingForRunes;
            set => _modifierManaGettingForRunes = value;
        }
        private Modifier _modifierManaGettingForRunesPersent;
        [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"modifierManaGettingForRunesPersent", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierManaGettingForRunesPersent
        {
            get => _modifierManaGettingForRunesPersent;
            set => _modifierManaGettingForRunesPersent = value;
        }
        private Modifier _modifierDamage;
        [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"modifierDamage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierDamage
        {
            get => _modifierDamage;
            set => _modifierDamage = value;
        }
        private Modifier _modifierDamagePersent;
        [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"modifierDamagePersent", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierDamagePersent
        {
            get => _modifierDamagePersent;
            set => _modifierDamagePersent = value;
        }
        private Modifier _modifierAbilityDamage;
        [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name = @"modifierAbilityDamage", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierAbilityDamage
        {
            get => _modifierAbilityDamage;
            set => _modifierAbilityDamage = value;
        }
        private Modifier _modifierAbilityDamagePersent;
        [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name = @"modifierAbilityDamagePersent", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierAbilityDamagePersent
        {
            get => _modifierAbilityDamagePersent;
            set => _modifierAbilityDamagePersent = value;
        }
        private int _mana;
        [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name = @"mana", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int mana
        {
            get => _mana;
            set => _mana = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    /// <summary>
    /// Six required Modifier sub-messages, a repeated HeroState list and two required health ints.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"PlayerState")]
    public class PlayerState : global::ProtoBuf.IExtensible
    {
        private Modifier _modifierAttack;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"modifierAttack", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierAttack
        {
            get => _modifierAttack;
            set => _modifierAttack = value;
        }
        private Modifier _modifierAttackPersent;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"modifierAttackPersent", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierAttackPersent
        {
            get => _modifierAttackPersent;
            set => _modifierAttackPersent = value;
        }
        private Modifier _modifierDefence;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"modifierDefence", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierDefence
        {
            get => _modifierDefence;
            set => _modifierDefence = value;
        }
        private Modifier _modifierDefencePersent;
        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"modifierDefencePersent", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierDefencePersent
        {
            get => _modifierDefencePersent;
            set => _modifierDefencePersent = value;
        }
        private Modifier _modifierExperience;
        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"modifierExperience", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierExperience
        {
            get => _modifierExperience;
            set => _modifierExperience = value;
        }
        private Modifier _modifierExperiencePersent;
        [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"modifierExperiencePersent", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Modifier modifierExperiencePersent
        {
            get => _modifierExperiencePersent;
            set => _modifierExperiencePersent = value;
        }
        /// <summary>
        /// Tag 9 is declared ahead of tags 7 and 8; fields are matched by tag, not by position, so
        /// this placement does not affect compatibility, and any added field must use a tag other
        /// than 1 through 9.
        /// </summary>
        private readonly global::System.Collections.Generic.List<HeroState> _heroesState = new global::System.Collections.Generic.List<HeroState>();
        [global::ProtoBuf.ProtoMember(9, Name = @"heroesState", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<HeroState> heroesState => _heroesState;

        /// <summary>
        /// health and healthMax are separate required ints, and nothing here keeps health at or
        /// below healthMax.
        /// </summary>
        private int _health;
        [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"health", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int health
        {
            get => _health;
            set => _health = value;
        }
        private int _healthMax;
        [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"healthMax", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int healthMax
        {
            get => _healthMax;
            set => _healthMax = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
