/*
 * Declares the protobuf-net message contracts for online battles, each a plain data holder whose
 * properties are bound to fixed field numbers. protobuf-net reads and writes fields by those
 * numbers alone, so the ProtoMember numbers, not the property or Name strings, form the wire
 * contract that both ends must agree on. The classes share no state and never call each other;
 * they only nest the same shared types (PlayerInfo, RuneMovement, GameField, GameState,
 * SquadMemberData and others) inside their fields. Many come in S and C pairs that either reuse
 * one shape or extend it, such as SMove and CMove or SFakeSync and CFakeSync. Every class keeps an
 * extension slot, so fields read from the wire that no member maps to are kept for a later write
 * instead of being lost.
 */
namespace Elsarex.Net.Protocol
{
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CSelectProfile")]
	public partial class CSelectProfile : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Required nested message at field 1, written as a length-prefixed sub-message. The getter
		/// hands back the stored reference as is, so it stays null until a caller or
		/// deserialization sets it.
		/// </summary>
		private PlayerInfo _playerInfo;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"playerInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public PlayerInfo playerInfo
		{
			get { return _playerInfo; }
			set { _playerInfo = value; }
		}
		/// <summary>
		/// A null here is the only record that the code is absent. The public getter hides that by
		/// returning an empty string, so only facebookUserCodeSpecified can tell an unset code from
		/// one set to "".
		/// </summary>
		private string _facebookUserCode;
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"facebookUserCode", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string facebookUserCode
		{
			get { return _facebookUserCode ?? ""; }
			set { _facebookUserCode = value; }
		}
		/// <summary>
		/// Presence flag over the backing field: reading it tests for null, and writing it acts
		/// only when the flag would actually change. XmlIgnore and Browsable(false) keep it out of
		/// XML output and property editors, leaving protobuf-net as its user.
		/// </summary>
		[global::System.Xml.Serialization.XmlIgnore]
		[global::System.ComponentModel.Browsable(false)]
		public bool facebookUserCodeSpecified
		{
			get { return _facebookUserCode != null; }
			// Traced: setting true while the field is null stores the getter's "", so the code
			// becomes present but empty. Setting false while a code is present clears it to null.
			// Setting the flag to the value it already has does nothing, so a present code is
			// never overwritten by this setter.
			set { if (value == (_facebookUserCode == null)) _facebookUserCode = value ? this.facebookUserCode : (string) null; }
		}
		/// <summary>
		/// protobuf-net finds ShouldSerialize methods by name, so field 2 is written only when a
		/// code is present; the Reset method returns it to absent. Renaming either method breaks
		/// that name-based link.
		/// </summary>
		private bool ShouldSerializefacebookUserCode() { return facebookUserCodeSpecified; }
		private void ResetfacebookUserCode() { facebookUserCodeSpecified = false; }
		
		/// <summary>
		/// Holds wire fields that no member of this class maps to, so they are written back out
		/// unchanged. It stays null until protobuf-net requests it with createIfMissing set to
		/// true.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		/// <summary>
		/// Implemented explicitly, so the slot is reachable only through IExtensible and not as a
		/// public member of the message. The ref argument lets the helper create the slot lazily
		/// and store it back into the field.
		/// </summary>
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SReadyToFight")]
	public partial class SReadyToFight : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Required bool, so protobuf-net writes it even when false. ready = false goes out as the
		/// two bytes 08 00: key (1 &lt;&lt; 3) | 0 = 8, then the varint 0. Several other messages
		/// here have this same one-bool-at-field-1 shape, so their bytes are interchangeable and
		/// the receiver must know the message type from elsewhere.
		/// </summary>
		private bool _ready;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ready", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool ready
		{
			get { return _ready; }
			set { _ready = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CReadyToFight")]
	public partial class CReadyToFight : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Same shape as SReadyToFight's field 1, but this class goes on to carry the opponent's
		/// details in fields 2 to 7.
		/// </summary>
		private bool _areYouReady;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"areYouReady", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool areYouReady
		{
			get { return _areYouReady; }
			set { _areYouReady = value; }
		}
		/// <summary>
		/// TwosComplement writes a plain varint. An id of 300 takes two bytes, but any negative id
		/// takes ten, because its sign-extended 64-bit form is encoded.
		/// </summary>
		private int _enemyId;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"enemyId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyId
		{
			get { return _enemyId; }
			set { _enemyId = value; }
		}
		/// <summary>
		/// Required string, written as length-prefixed UTF-8. Unlike facebookUserCode, the getter
		/// does no null coalescing, so it returns null until a value is set or read.
		/// </summary>
		private string _enemyName;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"enemyName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string enemyName
		{
			get { return _enemyName; }
			set { _enemyName = value; }
		}
		/// <summary>
		/// The list is created with the instance and never replaced, so protobuf-net fills it by
		/// adding items. Each element goes out as its own field-4 entry, and an empty list writes
		/// nothing at all. Merging wire data into an instance that already holds heroes appends to
		/// them rather than replacing them.
		/// </summary>
		private readonly global::System.Collections.Generic.List<SquadMemberData> _enemyHeroes = new global::System.Collections.Generic.List<SquadMemberData>();
		[global::ProtoBuf.ProtoMember(4, Name=@"enemyHeroes", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<SquadMemberData> enemyHeroes
		{
			get { return _enemyHeroes; }
		}
		
		/// <summary>
		/// Fields 5 to 7 are required ints written even when zero, so a receiver cannot tell an
		/// unset streak, rank or grade from a real 0.
		/// </summary>
		private int _enemyWinstrick;
		[global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"enemyWinstrick", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyWinstrick
		{
			get { return _enemyWinstrick; }
			set { _enemyWinstrick = value; }
		}
		private int _enemyRank;
		[global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"enemyRank", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyRank
		{
			get { return _enemyRank; }
			set { _enemyRank = value; }
		}
		private int _enemyGrade;
		[global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"enemyGrade", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyGrade
		{
			get { return _enemyGrade; }
			set { _enemyGrade = value; }
		}
		/// <summary>
		/// Extension slot for unmapped fields, as in every message here.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CFakeStartPvP")]
	public partial class CFakeStartPvP : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Opens the practice-match start, which repeats the opponent details of CReadyToFight
		/// without an enemyId and adds board and timing data.
		/// </summary>
		private string _enemyName;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"enemyName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string enemyName
		{
			get { return _enemyName; }
			set { _enemyName = value; }
		}
		/// <summary>
		/// Heroes sit at field 2 here but at field 4 in CReadyToFight and field 3 in CStartPvP.
		/// Values must therefore be copied between these messages property by property, never by
		/// field number.
		/// </summary>
		private readonly global::System.Collections.Generic.List<SquadMemberData> _enemyHeroes = new global::System.Collections.Generic.List<SquadMemberData>();
		[global::ProtoBuf.ProtoMember(2, Name=@"enemyHeroes", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<SquadMemberData> enemyHeroes
		{
			get { return _enemyHeroes; }
		}
		
		/// <summary>
		/// Required nested board message. It is never created by this class, so a new instance
		/// holds null until one is assigned.
		/// </summary>
		private GameField _field;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"field", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public GameField field
		{
			get { return _field; }
			set { _field = value; }
		}
		/// <summary>
		/// Weights only; this message has no runeChances list, unlike CStartPvP.
		/// </summary>
		private readonly global::System.Collections.Generic.List<RuneWeight> _runeWeights = new global::System.Collections.Generic.List<RuneWeight>();
		[global::ProtoBuf.ProtoMember(4, Name=@"runeWeights", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<RuneWeight> runeWeights
		{
			get { return _runeWeights; }
		}
		
		/// <summary>
		/// Fields 5 to 7 keep the same numbers as in CReadyToFight, while CStartPvP moves the same
		/// three values to 8 to 10.
		/// </summary>
		private int _enemyWinstrick;
		[global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"enemyWinstrick", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyWinstrick
		{
			get { return _enemyWinstrick; }
			set { _enemyWinstrick = value; }
		}
		private int _enemyRank;
		[global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"enemyRank", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyRank
		{
			get { return _enemyRank; }
			set { _enemyRank = value; }
		}
		private int _enemyGrade;
		[global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"enemyGrade", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyGrade
		{
			get { return _enemyGrade; }
			set { _enemyGrade = value; }
		}
		/// <summary>
		/// Required 64-bit varint. Small positive values stay short: 1 takes one byte, while a
		/// value near 2^40 needs 41 bits and so takes six bytes.
		/// </summary>
		private long _serverTime;
		[global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"serverTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long serverTime
		{
			get { return _serverTime; }
			set { _serverTime = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SFakeEndPvP")]
	public partial class SFakeEndPvP : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// win and surrend are two independent required bools. Nothing in the class ties them
		/// together, so every combination of the two can be encoded.
		/// </summary>
		private bool _win;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"win", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool win
		{
			get { return _win; }
			set { _win = value; }
		}
		private bool _surrend;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"surrend", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool surrend
		{
			get { return _surrend; }
			set { _surrend = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SFakeMove")]
	public partial class SFakeMove : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// The practice move carries only the movement. Its counterpart CFakeMove reuses field 1
		/// for the same type and adds a time at field 2.
		/// </summary>
		private RuneMovement _move;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"move", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public RuneMovement move
		{
			get { return _move; }
			set { _move = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CFakeMove")]
	public partial class CFakeMove : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Same field 1 as SFakeMove, so the movement part of both messages encodes identically.
		/// </summary>
		private RuneMovement _move;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"move", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public RuneMovement move
		{
			get { return _move; }
			set { _move = value; }
		}
		/// <summary>
		/// Required long, always written even when zero.
		/// </summary>
		private long _serverTime;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"serverTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long serverTime
		{
			get { return _serverTime; }
			set { _serverTime = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SFakeSync")]
	public partial class SFakeSync : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Single required bool at field 1, wire-identical to the other one-flag messages here.
		/// </summary>
		private bool _sync;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"sync", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool sync
		{
			get { return _sync; }
			set { _sync = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CFakeSync")]
	public partial class CFakeSync : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Here the time sits at field 1, whereas it sits at field 8 in CFakeStartPvP and field 2
		/// in CFakeMove.
		/// </summary>
		private long _serverTime;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"serverTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long serverTime
		{
			get { return _serverTime; }
			set { _serverTime = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SFakePvPRestore")]
	public partial class SFakePvPRestore : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// One required bool at field 1; it is written even when false.
		/// </summary>
		private bool _restore;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"restore", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool restore
		{
			get { return _restore; }
			set { _restore = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SStartPvP")]
	public partial class SStartPvP : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Field 1 is a required PlayerInfo, exactly as in CSelectProfile. A CSelectProfile with no
		/// facebookUserCode therefore encodes to the same bytes as an SStartPvP holding the same
		/// PlayerInfo.
		/// </summary>
		private PlayerInfo _info;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"info", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public PlayerInfo info
		{
			get { return _info; }
			set { _info = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CStartPvP")]
	public partial class CStartPvP : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Required varint id; negative values take ten bytes on the wire, as in CReadyToFight.
		/// </summary>
		private int _enemyId;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"enemyId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyId
		{
			get { return _enemyId; }
			set { _enemyId = value; }
		}
		private string _enemyName;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"enemyName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string enemyName
		{
			get { return _enemyName; }
			set { _enemyName = value; }
		}
		private readonly global::System.Collections.Generic.List<SquadMemberData> _enemyHeroes = new global::System.Collections.Generic.List<SquadMemberData>();
		[global::ProtoBuf.ProtoMember(3, Name=@"enemyHeroes", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<SquadMemberData> enemyHeroes
		{
			get { return _enemyHeroes; }
		}
		
		/// <summary>
		/// Required nested board, null until assigned, as in CFakeStartPvP.
		/// </summary>
		private GameField _field;
		[global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"field", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public GameField field
		{
			get { return _field; }
			set { _field = value; }
		}
		/// <summary>
		/// Repeated field 5 with one entry per RuneChance. It sits beside runeWeights at field 7,
		/// so a sender fills the two lists separately, and either may go out empty.
		/// </summary>
		private readonly global::System.Collections.Generic.List<RuneChance> _runeChances = new global::System.Collections.Generic.List<RuneChance>();
		[global::ProtoBuf.ProtoMember(5, Name=@"runeChances", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<RuneChance> runeChances
		{
			get { return _runeChances; }
		}
		
		/// <summary>
		/// Required int, written even when zero.
		/// </summary>
		private int _gameNumber;
		[global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"gameNumber", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int gameNumber
		{
			get { return _gameNumber; }
			set { _gameNumber = value; }
		}
		/// <summary>
		/// Same element type as CFakeStartPvP.runeWeights but numbered 7 here instead of 4.
		/// </summary>
		private readonly global::System.Collections.Generic.List<RuneWeight> _runeWeights = new global::System.Collections.Generic.List<RuneWeight>();
		[global::ProtoBuf.ProtoMember(7, Name=@"runeWeights", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<RuneWeight> runeWeights
		{
			get { return _runeWeights; }
		}
		
		/// <summary>
		/// Opponent streak, rank and grade use fields 8 to 10 in this message only.
		/// </summary>
		private int _enemyWinstrick;
		[global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"enemyWinstrick", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyWinstrick
		{
			get { return _enemyWinstrick; }
			set { _enemyWinstrick = value; }
		}
		private int _enemyRank;
		[global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"enemyRank", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyRank
		{
			get { return _enemyRank; }
			set { _enemyRank = value; }
		}
		private int _enemyGrade;
		[global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"enemyGrade", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int enemyGrade
		{
			get { return _enemyGrade; }
			set { _enemyGrade = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SGameLoaded")]
	public partial class SGameLoaded : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Another single required bool at field 1.
		/// </summary>
		private bool _loaded;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"loaded", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool loaded
		{
			get { return _loaded; }
			set { _loaded = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RuneWeight")]
	public partial class RuneWeight : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// The HeroClass value is encoded as an integer varint, so both ends must map the same
		/// numbers to the same members.
		/// </summary>
		private HeroClass _color;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"color", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public HeroClass color
		{
			get { return _color; }
			set { _color = value; }
		}
		/// <summary>
		/// Required int with no range check in this class; zero and negative weights encode as
		/// readily as positive ones.
		/// </summary>
		private int _weight;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"weight", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int weight
		{
			get { return _weight; }
			set { _weight = value; }
		}
		/// <summary>
		/// Extension slot; RuneWeight is nested inside lists, so each list element keeps its own
		/// unmapped fields.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SExitPvP")]
	public partial class SExitPvP : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Required bool at field 1, always written even when false.
		/// </summary>
		private bool _dontWaitForOpponent;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"dontWaitForOpponent", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool dontWaitForOpponent
		{
			get { return _dontWaitForOpponent; }
			set { _dontWaitForOpponent = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CExitPvP")]
	public partial class CExitPvP : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Required enum at field 1, sent as its integer value, so reordering the members of
		/// ExitPvPReason changes what the receiving end decodes.
		/// </summary>
		private ExitPvPReason _reason;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"reason", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public ExitPvPReason reason
		{
			get { return _reason; }
			set { _reason = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CReturnPvpQueue")]
	public partial class CReturnPvpQueue : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// The nullable backing field is what records presence. The getter turns null into false,
		/// so nothing reads false both when the field is absent and when false was sent.
		/// </summary>
		private bool? _nothing;
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"nothing", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool nothing
		{
			get { return _nothing ?? default(bool); }
			set { _nothing = value; }
		}
		/// <summary>
		/// Presence flag over the nullable field, hidden from XML output and property editors like
		/// facebookUserCodeSpecified.
		/// </summary>
		[global::System.Xml.Serialization.XmlIgnore]
		[global::System.ComponentModel.Browsable(false)]
		public bool nothingSpecified
		{
			get { return _nothing != null; }
			// Traced: setting true while the field is null stores false, so the field becomes
			// present and goes out as 08 00. Setting false clears it back to null. Setting the
			// flag to its current value changes nothing.
			set { if (value == (_nothing == null)) _nothing = value ? this.nothing : (bool?)null; }
		}
		/// <summary>
		/// protobuf-net finds this method by name, so field 1 is written only when the flag is set.
		/// </summary>
		private bool ShouldSerializenothing() { return nothingSpecified; }
		private void Resetnothing() { nothingSpecified = false; }
		
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SUpdate")]
	public partial class SUpdate : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// One required bool at field 1, sharing its byte layout with SReadyToFight.
		/// </summary>
		private bool _upd;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"upd", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool upd
		{
			get { return _upd; }
			set { _upd = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CNextTurn")]
	public partial class CNextTurn : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Two independent required bools. Both are always written, so the encoded body is a fixed
		/// four bytes: 08 0x 10 0x.
		/// </summary>
		private bool _yourTurn;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"yourTurn", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool yourTurn
		{
			get { return _yourTurn; }
			set { _yourTurn = value; }
		}
		private bool _timerInterrupted;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"timerInterrupted", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool timerInterrupted
		{
			get { return _timerInterrupted; }
			set { _timerInterrupted = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SMove")]
	public partial class SMove : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Carries only the movement. CMove keeps that same field 1 and adds the resulting state
		/// and turn flags.
		/// </summary>
		private RuneMovement _move;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"move", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public RuneMovement move
		{
			get { return _move; }
			set { _move = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CMove")]
	public partial class CMove : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Field 1 matches SMove, so the movement part of an SMove body parses unchanged as a CMove
		/// movement. The required fields 2 to 4 would still be missing in that case.
		/// </summary>
		private RuneMovement _move;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"move", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public RuneMovement move
		{
			get { return _move; }
			set { _move = value; }
		}
		/// <summary>
		/// Required nested state sent along with the move. It stays null until assigned.
		/// </summary>
		private GameState _gameState;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"gameState", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public GameState gameState
		{
			get { return _gameState; }
			set { _gameState = value; }
		}
		/// <summary>
		/// yourTurnNext and yourTurnLast are separate required bools, and nothing here keeps them
		/// consistent with each other or with CNextTurn.yourTurn.
		/// </summary>
		private bool _yourTurnNext;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"yourTurnNext", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool yourTurnNext
		{
			get { return _yourTurnNext; }
			set { _yourTurnNext = value; }
		}
		private bool _yourTurnLast;
		[global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"yourTurnLast", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool yourTurnLast
		{
			get { return _yourTurnLast; }
			set { _yourTurnLast = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SGameState")]
	public partial class SGameState : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Both timestamps are required 64-bit varints. This class never derives one from the
		/// other, so any elapsed time must be computed by the code that reads them.
		/// </summary>
		private long _pvpStartedMs;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"pvpStartedMs", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long pvpStartedMs
		{
			get { return _pvpStartedMs; }
			set { _pvpStartedMs = value; }
		}
		/// <summary>
		/// Written even when zero, like pvpStartedMs.
		/// </summary>
		private long _sendedMs;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"sendedMs", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long sendedMs
		{
			get { return _sendedMs; }
			set { _sendedMs = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CGameState")]
	public partial class CGameState : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Carries the same GameState type as CMove, but at field 1 instead of field 2.
		/// </summary>
		private GameState _gameState;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"gameState", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public GameState gameState
		{
			get { return _gameState; }
			set { _gameState = value; }
		}
		/// <summary>
		/// Required bool, written even when false.
		/// </summary>
		private bool _yourTurn;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"yourTurn", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool yourTurn
		{
			get { return _yourTurn; }
			set { _yourTurn = value; }
		}
		/// <summary>
		/// Required long varint; a value of 30000 takes three bytes, since it needs 15 bits and
		/// each byte holds 7.
		/// </summary>
		private long _timerMs;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"timerMs", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long timerMs
		{
			get { return _timerMs; }
			set { _timerMs = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CYouWin")]
	public partial class CYouWin : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Required int, written even when zero. A negative value would take ten bytes, since the
		/// field uses the TwosComplement format.
		/// </summary>
		private int _exp;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"exp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int exp
		{
			get { return _exp; }
			set { _exp = value; }
		}
		/// <summary>
		/// Required bool, independent of exp and reward.
		/// </summary>
		private bool _isSurrend;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"isSurrend", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool isSurrend
		{
			get { return _isSurrend; }
			set { _isSurrend = value; }
		}
		/// <summary>
		/// Optional, with null as its declared default. protobuf-net writes field 3 only when a
		/// Chest is set, and a message read without it leaves reward null, so readers must check it
		/// before use.
		/// </summary>
		private Chest _reward;
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"reward", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(null)]
		public Chest reward
		{
			get { return _reward; }
			set { _reward = value; }
		}
		/// <summary>
		/// Extension slot, the same in every message in this namespace.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	
}
