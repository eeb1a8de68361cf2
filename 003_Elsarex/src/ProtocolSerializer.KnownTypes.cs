/*
 * Dispatches protobuf-net serialization by integer type key, using per-type Write and Read
 * overloads of this partial class. The constructor fills knownTypes, and the position of a type in
 * that array is the key the two switch methods branch on: key n names the type at index n.
 * Serialize casts the boxed value to that type and passes it with the ProtoWriter to the matching
 * Write overload. Deserialize does the same with a ProtoReader and returns what the chosen Read
 * produces. Nine types are read through small helpers that replace a null incoming value with
 * default(T). The array order, both sets of case numbers and the choice of helpers are shared
 * state and must change together.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;
using Elsarex.Net.Protocol;

public sealed partial class ProtocolSerializer : TypeModel
{
	/// <summary>
	/// Does nothing but assign knownTypes, so an instance holds no per-call state and the switch
	/// methods depend on it only through the key numbering.
	/// </summary>
	public ProtocolSerializer()
	{
		// There are ninety-three entries, indexes 0 to 92, and each type's position is its key.
		// For example, Chest sits at index 12 and is handled by case 12 in both Serialize and
		// Deserialize. Inserting, removing or reordering an entry shifts every later key, so both
		// switches would have to be renumbered with it. Appending at the end and adding case 93 to
		// each switch leaves existing keys as they are.
		knownTypes = new System.Type[]{ 
			typeof(Elsarex.Net.Protocol.AccountChoice),
			typeof(Elsarex.Net.Protocol.CBindFacebook),
			typeof(Elsarex.Net.Protocol.CBuyChest),
			typeof(Elsarex.Net.Protocol.CBuyInventory),
			typeof(Elsarex.Net.Protocol.CBuySku),
			typeof(Elsarex.Net.Protocol.CCheatReceiveItem),
			typeof(Elsarex.Net.Protocol.CExitPvP),
			typeof(Elsarex.Net.Protocol.CFacebookPlayer),
			typeof(Elsarex.Net.Protocol.CFakeMove),
			typeof(Elsarex.Net.Protocol.CFakeStartPvP),
			typeof(Elsarex.Net.Protocol.CFakeSync),
			typeof(Elsarex.Net.Protocol.CGameState),
			typeof(Elsarex.Net.Protocol.Chest),
			typeof(Elsarex.Net.Protocol.CInternalError),
			typeof(Elsarex.Net.Protocol.CKnownPlayer),
			typeof(Elsarex.Net.Protocol.ClientPlatformInfo),
			typeof(Elsarex.Net.Protocol.ClientPlatformType),
			typeof(Elsarex.Net.Protocol.CMove),
			typeof(Elsarex.Net.Protocol.CNewPlayer),
			typeof(Elsarex.Net.Protocol.CNextTurn),
			typeof(Elsarex.Net.Protocol.CNoUpdate),
			typeof(Elsarex.Net.Protocol.CPing),
			typeof(Elsarex.Net.Protocol.CReadyToFight),
			typeof(Elsarex.Net.Protocol.CReforgeItem),
			typeof(Elsarex.Net.Protocol.CReturnPvpQueue),
			typeof(Elsarex.Net.Protocol.CSelectProfile),
			typeof(Elsarex.Net.Protocol.CSellItem),
			typeof(Elsarex.Net.Protocol.CSessionInvalid),
			typeof(Elsarex.Net.Protocol.CStartPvP),
			typeof(Elsarex.Net.Protocol.CTimeIsOver),
			typeof(Elsarex.Net.Protocol.CurrencyTag),
			typeof(Elsarex.Net.Protocol.CWrongPacket),
			typeof(Elsarex.Net.Protocol.CYouLose),
			typeof(Elsarex.Net.Protocol.CYouWin),
			typeof(Elsarex.Net.Protocol.ExitPvPReason),
			typeof(Elsarex.Net.Protocol.FieldMove),
			typeof(Elsarex.Net.Protocol.FieldTest),
			typeof(Elsarex.Net.Protocol.FieldTestCase),
			typeof(Elsarex.Net.Protocol.GameField),
			typeof(Elsarex.Net.Protocol.GameState),
			typeof(Elsarex.Net.Protocol.Hero),
			typeof(Elsarex.Net.Protocol.HeroClass),
			typeof(Elsarex.Net.Protocol.HeroData),
			typeof(Elsarex.Net.Protocol.HeroState),
			typeof(Elsarex.Net.Protocol.Init),
			typeof(Elsarex.Net.Protocol.Inventory),
			typeof(Elsarex.Net.Protocol.Item),
			typeof(Elsarex.Net.Protocol.ItemFormulaArgument),
			typeof(Elsarex.Net.Protocol.LocaleInfo),
			typeof(Elsarex.Net.Protocol.Modifier),
			typeof(Elsarex.Net.Protocol.MoveDirection),
			typeof(Elsarex.Net.Protocol.PlayerData),
			typeof(Elsarex.Net.Protocol.PlayerInfo),
			typeof(Elsarex.Net.Protocol.PlayerState),
			typeof(Elsarex.Net.Protocol.Position),
			typeof(Elsarex.Net.Protocol.PurchaseStatus),
			typeof(Elsarex.Net.Protocol.Rune),
			typeof(Elsarex.Net.Protocol.RuneChance),
			typeof(Elsarex.Net.Protocol.RuneMovement),
			typeof(Elsarex.Net.Protocol.RuneType),
			typeof(Elsarex.Net.Protocol.RuneWeight),
			typeof(Elsarex.Net.Protocol.SAnimationsOver),
			typeof(Elsarex.Net.Protocol.SBindFacebook),
			typeof(Elsarex.Net.Protocol.SBuyChest),
			typeof(Elsarex.Net.Protocol.SBuyInventory),
			typeof(Elsarex.Net.Protocol.SBuySku),
			typeof(Elsarex.Net.Protocol.SCheatReceiveItem),
			typeof(Elsarex.Net.Protocol.SExitPvP),
			typeof(Elsarex.Net.Protocol.SFacebookPlayer),
			typeof(Elsarex.Net.Protocol.SFakeEndPvP),
			typeof(Elsarex.Net.Protocol.SFakeMove),
			typeof(Elsarex.Net.Protocol.SFakePvPRestore),
			typeof(Elsarex.Net.Protocol.SFakeSync),
			typeof(Elsarex.Net.Protocol.SGameLoaded),
			typeof(Elsarex.Net.Protocol.SGameState),
			typeof(Elsarex.Net.Protocol.SGiveUp),
			typeof(Elsarex.Net.Protocol.SKnownPlayer),
			typeof(Elsarex.Net.Protocol.Slot),
			typeof(Elsarex.Net.Protocol.SMove),
			typeof(Elsarex.Net.Protocol.SNewPlayer),
			typeof(Elsarex.Net.Protocol.SPing),
			typeof(Elsarex.Net.Protocol.SPlayerInfo),
			typeof(Elsarex.Net.Protocol.SquadMemberData),
			typeof(Elsarex.Net.Protocol.SReadyToFight),
			typeof(Elsarex.Net.Protocol.SReforgeItem),
			typeof(Elsarex.Net.Protocol.SSelectProfile),
			typeof(Elsarex.Net.Protocol.SSellItem),
			typeof(Elsarex.Net.Protocol.SStartPvP),
			typeof(Elsarex.Net.Protocol.SStatisticsSession),
			typeof(Elsarex.Net.Protocol.StatisticsSessionInfo),
			typeof(Elsarex.Net.Protocol.SUpdate),
			typeof(Elsarex.Net.Protocol.WrongPacket),
			typeof(Elsarex.Net.Protocol.ZippedString) };
	}

	/// <summary>
	/// Called by the protobuf-net TypeModel base with the key of the object being written. value
	/// arrives as object and is unwrapped by the cast in the selected case, and that cast's static
	/// type chooses the Write overload at compile time. A key outside 0 to 92 matches no case, so
	/// the method returns without writing anything and without raising an error.
	/// </summary>
	protected override void Serialize(int key, object value, ProtoWriter writer)
	{
		// Each case must cast to the same type as knownTypes[key]. If value is of another type,
		// the cast throws InvalidCastException before any bytes reach the writer.
		switch(key)
		{
			case 0:
				// Key 0 is AccountChoice, and every key below follows the same cast-and-call
				// pattern. Each case returns at once, so exactly one Write runs per call.
				Write ((Elsarex.Net.Protocol.AccountChoice)value, writer);
				return;
			case 1:
				Write ((Elsarex.Net.Protocol.CBindFacebook)value, writer);
				return;
			case 2:
				Write ((Elsarex.Net.Protocol.CBuyChest)value, writer);
				return;
			case 3:
				Write ((Elsarex.Net.Protocol.CBuyInventory)value, writer);
				return;
			case 4:
				Write ((Elsarex.Net.Protocol.CBuySku)value, writer);
				return;
			case 5:
				Write ((Elsarex.Net.Protocol.CCheatReceiveItem)value, writer);
				return;
			case 6:
				Write ((Elsarex.Net.Protocol.CExitPvP)value, writer);
				return;
			case 7:
				Write ((Elsarex.Net.Protocol.CFacebookPlayer)value, writer);
				return;
			case 8:
				Write ((Elsarex.Net.Protocol.CFakeMove)value, writer);
				return;
			case 9:
				Write ((Elsarex.Net.Protocol.CFakeStartPvP)value, writer);
				return;
			case 10:
				Write ((Elsarex.Net.Protocol.CFakeSync)value, writer);
				return;
			case 11:
				Write ((Elsarex.Net.Protocol.CGameState)value, writer);
				return;
			case 12:
				Write ((Elsarex.Net.Protocol.Chest)value, writer);
				return;
			case 13:
				Write ((Elsarex.Net.Protocol.CInternalError)value, writer);
				return;
			case 14:
				Write ((Elsarex.Net.Protocol.CKnownPlayer)value, writer);
				return;
			case 15:
				Write ((Elsarex.Net.Protocol.ClientPlatformInfo)value, writer);
				return;
			case 16:
				// ClientPlatformType is written with a direct cast like the rest; the difference
				// is on the read side, where case 16 goes through ReadClientPlatformType instead.
				Write ((Elsarex.Net.Protocol.ClientPlatformType)value, writer);
				return;
			case 17:
				Write ((Elsarex.Net.Protocol.CMove)value, writer);
				return;
			case 18:
				Write ((Elsarex.Net.Protocol.CNewPlayer)value, writer);
				return;
			case 19:
				Write ((Elsarex.Net.Protocol.CNextTurn)value, writer);
				return;
			case 20:
				Write ((Elsarex.Net.Protocol.CNoUpdate)value, writer);
				return;
			case 21:
				Write ((Elsarex.Net.Protocol.CPing)value, writer);
				return;
			case 22:
				Write ((Elsarex.Net.Protocol.CReadyToFight)value, writer);
				return;
			case 23:
				Write ((Elsarex.Net.Protocol.CReforgeItem)value, writer);
				return;
			case 24:
				Write ((Elsarex.Net.Protocol.CReturnPvpQueue)value, writer);
				return;
			case 25:
				Write ((Elsarex.Net.Protocol.CSelectProfile)value, writer);
				return;
			case 26:
				Write ((Elsarex.Net.Protocol.CSellItem)value, writer);
				return;
			case 27:
				Write ((Elsarex.Net.Protocol.CSessionInvalid)value, writer);
				return;
			case 28:
				Write ((Elsarex.Net.Protocol.CStartPvP)value, writer);
				return;
			case 29:
				Write ((Elsarex.Net.Protocol.CTimeIsOver)value, writer);
				return;
			case 30:
				Write ((Elsarex.Net.Protocol.CurrencyTag)value, writer);
				return;
			case 31:
				Write ((Elsarex.Net.Protocol.CWrongPacket)value, writer);
				return;
			case 32:
				Write ((Elsarex.Net.Protocol.CYouLose)value, writer);
				return;
			case 33:
				Write ((Elsarex.Net.Protocol.CYouWin)value, writer);
				return;
			case 34:
				// ExitPvPReason is another key written directly but read through a helper,
				// ReadExitPvPReason in case 34, so the two switches are not mirror images.
				Write ((Elsarex.Net.Protocol.ExitPvPReason)value, writer);
				return;
			case 35:
				Write ((Elsarex.Net.Protocol.FieldMove)value, writer);
				return;
			case 36:
				Write ((Elsarex.Net.Protocol.FieldTest)value, writer);
				return;
			case 37:
				Write ((Elsarex.Net.Protocol.FieldTestCase)value, writer);
				return;
			case 38:
				Write ((Elsarex.Net.Protocol.GameField)value, writer);
				return;
			case 39:
				Write ((Elsarex.Net.Protocol.GameState)value, writer);
				return;
			case 40:
				Write ((Elsarex.Net.Protocol.Hero)value, writer);
				return;
			case 41:
				Write ((Elsarex.Net.Protocol.HeroClass)value, writer);
				return;
			case 42:
				Write ((Elsarex.Net.Protocol.HeroData)value, writer);
				return;
			case 43:
				Write ((Elsarex.Net.Protocol.HeroState)value, writer);
				return;
			case 44:
				Write ((Elsarex.Net.Protocol.Init)value, writer);
				return;
			case 45:
				Write ((Elsarex.Net.Protocol.Inventory)value, writer);
				return;
			case 46:
				Write ((Elsarex.Net.Protocol.Item)value, writer);
				return;
			case 47:
				Write ((Elsarex.Net.Protocol.ItemFormulaArgument)value, writer);
				return;
			case 48:
				Write ((Elsarex.Net.Protocol.LocaleInfo)value, writer);
				return;
			case 49:
				Write ((Elsarex.Net.Protocol.Modifier)value, writer);
				return;
			case 50:
				Write ((Elsarex.Net.Protocol.MoveDirection)value, writer);
				return;
			case 51:
				Write ((Elsarex.Net.Protocol.PlayerData)value, writer);
				return;
			case 52:
				Write ((Elsarex.Net.Protocol.PlayerInfo)value, writer);
				return;
			case 53:
				Write ((Elsarex.Net.Protocol.PlayerState)value, writer);
				return;
			case 54:
				Write ((Elsarex.Net.Protocol.Position)value, writer);
				return;
			case 55:
				Write ((Elsarex.Net.Protocol.PurchaseStatus)value, writer);
				return;
			case 56:
				Write ((Elsarex.Net.Protocol.Rune)value, writer);
				return;
			case 57:
				Write ((Elsarex.Net.Protocol.RuneChance)value, writer);
				return;
			case 58:
				Write ((Elsarex.Net.Protocol.RuneMovement)value, writer);
				return;
			case 59:
				Write ((Elsarex.Net.Protocol.RuneType)value, writer);
				return;
			case 60:
				Write ((Elsarex.Net.Protocol.RuneWeight)value, writer);
				return;
			case 61:
				Write ((Elsarex.Net.Protocol.SAnimationsOver)value, writer);
				return;
			case 62:
				Write ((Elsarex.Net.Protocol.SBindFacebook)value, writer);
				return;
			case 63:
				Write ((Elsarex.Net.Protocol.SBuyChest)value, writer);
				return;
			case 64:
				Write ((Elsarex.Net.Protocol.SBuyInventory)value, writer);
				return;
			case 65:
				Write ((Elsarex.Net.Protocol.SBuySku)value, writer);
				return;
			case 66:
				Write ((Elsarex.Net.Protocol.SCheatReceiveItem)value, writer);
				return;
			case 67:
				Write ((Elsarex.Net.Protocol.SExitPvP)value, writer);
				return;
			case 68:
				Write ((Elsarex.Net.Protocol.SFacebookPlayer)value, writer);
				return;
			case 69:
				Write ((Elsarex.Net.Protocol.SFakeEndPvP)value, writer);
				return;
			case 70:
				Write ((Elsarex.Net.Protocol.SFakeMove)value, writer);
				return;
			case 71:
				Write ((Elsarex.Net.Protocol.SFakePvPRestore)value, writer);
				return;
			case 72:
				Write ((Elsarex.Net.Protocol.SFakeSync)value, writer);
				return;
			case 73:
				Write ((Elsarex.Net.Protocol.SGameLoaded)value, writer);
				return;
			case 74:
				Write ((Elsarex.Net.Protocol.SGameState)value, writer);
				return;
			case 75:
				Write ((Elsarex.Net.Protocol.SGiveUp)value, writer);
				return;
			case 76:
				Write ((Elsarex.Net.Protocol.SKnownPlayer)value, writer);
				return;
			case 77:
				Write ((Elsarex.Net.Protocol.Slot)value, writer);
				return;
			case 78:
				Write ((Elsarex.Net.Protocol.SMove)value, writer);
				return;
			case 79:
				Write ((Elsarex.Net.Protocol.SNewPlayer)value, writer);
				return;
			case 80:
				Write ((Elsarex.Net.Protocol.SPing)value, writer);
				return;
			case 81:
				Write ((Elsarex.Net.Protocol.SPlayerInfo)value, writer);
				return;
			case 82:
				Write ((Elsarex.Net.Protocol.SquadMemberData)value, writer);
				return;
			case 83:
				Write ((Elsarex.Net.Protocol.SReadyToFight)value, writer);
				return;
			case 84:
				Write ((Elsarex.Net.Protocol.SReforgeItem)value, writer);
				return;
			case 85:
				Write ((Elsarex.Net.Protocol.SSelectProfile)value, writer);
				return;
			case 86:
				Write ((Elsarex.Net.Protocol.SSellItem)value, writer);
				return;
			case 87:
				Write ((Elsarex.Net.Protocol.SStartPvP)value, writer);
				return;
			case 88:
				Write ((Elsarex.Net.Protocol.SStatisticsSession)value, writer);
				return;
			case 89:
				Write ((Elsarex.Net.Protocol.StatisticsSessionInfo)value, writer);
				return;
			case 90:
				Write ((Elsarex.Net.Protocol.SUpdate)value, writer);
				return;
			case 91:
				// Key 91 is the last of the nine keys whose read path uses a helper,
				// ReadWrongPacket, while its write path is a plain cast.
				Write ((Elsarex.Net.Protocol.WrongPacket)value, writer);
				return;
			case 92:
				// Key 92 is the highest key, so any type appended to knownTypes needs a new case
				// after this one, and a matching case in Deserialize.
				Write ((Elsarex.Net.Protocol.ZippedString)value, writer);
				return;
		}
	}

	/// <summary>
	/// value may be null or an existing instance. It is handed unchanged to the Read overload or
	/// helper for knownTypes[key], and whatever that returns becomes the result, boxed to object.
	/// </summary>
	protected override object Deserialize(int key, object value, ProtoReader reader)
	{
		// Eighty-four keys cast value directly and call Read. The other nine (0, 16, 30, 34, 41,
		// 50, 55, 59 and 91) route through the ReadXxx helpers below, and any renumbering has to
		// keep that split attached to the right types.
		switch(key)
		{
			case 0:
				// Key 0 uses ReadAccountChoice instead of a cast, because the helper tests value
				// for null before converting it to the target type.
				return ReadAccountChoice(value, reader);
			case 1:
				// For the directly cast keys, a null value passes through a cast to a class type
				// as null. The Read overload then receives no existing instance and decides what
				// to return.
				return Read((Elsarex.Net.Protocol.CBindFacebook)value, reader);
			case 2:
				return Read((Elsarex.Net.Protocol.CBuyChest)value, reader);
			case 3:
				return Read((Elsarex.Net.Protocol.CBuyInventory)value, reader);
			case 4:
				return Read((Elsarex.Net.Protocol.CBuySku)value, reader);
			case 5:
				return Read((Elsarex.Net.Protocol.CCheatReceiveItem)value, reader);
			case 6:
				return Read((Elsarex.Net.Protocol.CExitPvP)value, reader);
			case 7:
				return Read((Elsarex.Net.Protocol.CFacebookPlayer)value, reader);
			case 8:
				return Read((Elsarex.Net.Protocol.CFakeMove)value, reader);
			case 9:
				return Read((Elsarex.Net.Protocol.CFakeStartPvP)value, reader);
			case 10:
				return Read((Elsarex.Net.Protocol.CFakeSync)value, reader);
			case 11:
				return Read((Elsarex.Net.Protocol.CGameState)value, reader);
			case 12:
				return Read((Elsarex.Net.Protocol.Chest)value, reader);
			case 13:
				return Read((Elsarex.Net.Protocol.CInternalError)value, reader);
			case 14:
				return Read((Elsarex.Net.Protocol.CKnownPlayer)value, reader);
			case 15:
				return Read((Elsarex.Net.Protocol.ClientPlatformInfo)value, reader);
			case 16:
				// Key 16 is read through ReadClientPlatformType, while its neighbours 15 and 17
				// use direct casts.
				return ReadClientPlatformType(value, reader);
			case 17:
				return Read((Elsarex.Net.Protocol.CMove)value, reader);
			case 18:
				return Read((Elsarex.Net.Protocol.CNewPlayer)value, reader);
			case 19:
				return Read((Elsarex.Net.Protocol.CNextTurn)value, reader);
			case 20:
				return Read((Elsarex.Net.Protocol.CNoUpdate)value, reader);
			case 21:
				return Read((Elsarex.Net.Protocol.CPing)value, reader);
			case 22:
				return Read((Elsarex.Net.Protocol.CReadyToFight)value, reader);
			case 23:
				return Read((Elsarex.Net.Protocol.CReforgeItem)value, reader);
			case 24:
				return Read((Elsarex.Net.Protocol.CReturnPvpQueue)value, reader);
			case 25:
				return Read((Elsarex.Net.Protocol.CSelectProfile)value, reader);
			case 26:
				return Read((Elsarex.Net.Protocol.CSellItem)value, reader);
			case 27:
				return Read((Elsarex.Net.Protocol.CSessionInvalid)value, reader);
			case 28:
				return Read((Elsarex.Net.Protocol.CStartPvP)value, reader);
			case 29:
				return Read((Elsarex.Net.Protocol.CTimeIsOver)value, reader);
			case 30:
				return ReadCurrencyTag(value, reader);
			case 31:
				return Read((Elsarex.Net.Protocol.CWrongPacket)value, reader);
			case 32:
				return Read((Elsarex.Net.Protocol.CYouLose)value, reader);
			case 33:
				return Read((Elsarex.Net.Protocol.CYouWin)value, reader);
			case 34:
				return ReadExitPvPReason(value, reader);
			case 35:
				return Read((Elsarex.Net.Protocol.FieldMove)value, reader);
			case 36:
				return Read((Elsarex.Net.Protocol.FieldTest)value, reader);
			case 37:
				return Read((Elsarex.Net.Protocol.FieldTestCase)value, reader);
			case 38:
				return Read((Elsarex.Net.Protocol.GameField)value, reader);
			case 39:
				return Read((Elsarex.Net.Protocol.GameState)value, reader);
			case 40:
				return Read((Elsarex.Net.Protocol.Hero)value, reader);
			case 41:
				return ReadHeroClass(value, reader);
			case 42:
				return Read((Elsarex.Net.Protocol.HeroData)value, reader);
			case 43:
				return Read((Elsarex.Net.Protocol.HeroState)value, reader);
			case 44:
				return Read((Elsarex.Net.Protocol.Init)value, reader);
			case 45:
				return Read((Elsarex.Net.Protocol.Inventory)value, reader);
			case 46:
				return Read((Elsarex.Net.Protocol.Item)value, reader);
			case 47:
				return Read((Elsarex.Net.Protocol.ItemFormulaArgument)value, reader);
			case 48:
				return Read((Elsarex.Net.Protocol.LocaleInfo)value, reader);
			case 49:
				return Read((Elsarex.Net.Protocol.Modifier)value, reader);
			case 50:
				return ReadMoveDirection(value, reader);
			case 51:
				return Read((Elsarex.Net.Protocol.PlayerData)value, reader);
			case 52:
				return Read((Elsarex.Net.Protocol.PlayerInfo)value, reader);
			case 53:
				return Read((Elsarex.Net.Protocol.PlayerState)value, reader);
			case 54:
				return Read((Elsarex.Net.Protocol.Position)value, reader);
			case 55:
				return ReadPurchaseStatus(value, reader);
			case 56:
				return Read((Elsarex.Net.Protocol.Rune)value, reader);
			case 57:
				return Read((Elsarex.Net.Protocol.RuneChance)value, reader);
			case 58:
				return Read((Elsarex.Net.Protocol.RuneMovement)value, reader);
			case 59:
				return ReadRuneType(value, reader);
			case 60:
				return Read((Elsarex.Net.Protocol.RuneWeight)value, reader);
			case 61:
				return Read((Elsarex.Net.Protocol.SAnimationsOver)value, reader);
			case 62:
				return Read((Elsarex.Net.Protocol.SBindFacebook)value, reader);
			case 63:
				return Read((Elsarex.Net.Protocol.SBuyChest)value, reader);
			case 64:
				return Read((Elsarex.Net.Protocol.SBuyInventory)value, reader);
			case 65:
				return Read((Elsarex.Net.Protocol.SBuySku)value, reader);
			case 66:
				return Read((Elsarex.Net.Protocol.SCheatReceiveItem)value, reader);
			case 67:
				return Read((Elsarex.Net.Protocol.SExitPvP)value, reader);
			case 68:
				return Read((Elsarex.Net.Protocol.SFacebookPlayer)value, reader);
			case 69:
				return Read((Elsarex.Net.Protocol.SFakeEndPvP)value, reader);
			case 70:
				return Read((Elsarex.Net.Protocol.SFakeMove)value, reader);
			case 71:
				return Read((Elsarex.Net.Protocol.SFakePvPRestore)value, reader);
			case 72:
				return Read((Elsarex.Net.Protocol.SFakeSync)value, reader);
			case 73:
				return Read((Elsarex.Net.Protocol.SGameLoaded)value, reader);
			case 74:
				return Read((Elsarex.Net.Protocol.SGameState)value, reader);
			case 75:
				return Read((Elsarex.Net.Protocol.SGiveUp)value, reader);
			case 76:
				return Read((Elsarex.Net.Protocol.SKnownPlayer)value, reader);
			case 77:
				return Read((Elsarex.Net.Protocol.Slot)value, reader);
			case 78:
				return Read((Elsarex.Net.Protocol.SMove)value, reader);
			case 79:
				return Read((Elsarex.Net.Protocol.SNewPlayer)value, reader);
			case 80:
				return Read((Elsarex.Net.Protocol.SPing)value, reader);
			case 81:
				return Read((Elsarex.Net.Protocol.SPlayerInfo)value, reader);
			case 82:
				return Read((Elsarex.Net.Protocol.SquadMemberData)value, reader);
			case 83:
				return Read((Elsarex.Net.Protocol.SReadyToFight)value, reader);
			case 84:
				return Read((Elsarex.Net.Protocol.SReforgeItem)value, reader);
			case 85:
				return Read((Elsarex.Net.Protocol.SSelectProfile)value, reader);
			case 86:
				return Read((Elsarex.Net.Protocol.SSellItem)value, reader);
			case 87:
				return Read((Elsarex.Net.Protocol.SStartPvP)value, reader);
			case 88:
				return Read((Elsarex.Net.Protocol.SStatisticsSession)value, reader);
			case 89:
				return Read((Elsarex.Net.Protocol.StatisticsSessionInfo)value, reader);
			case 90:
				return Read((Elsarex.Net.Protocol.SUpdate)value, reader);
			case 91:
				return ReadWrongPacket(value, reader);
			case 92:
				return Read((Elsarex.Net.Protocol.ZippedString)value, reader);
		}
		// Reached only when key is outside 0 to 92. For example, key 93 or -1 returns null without
		// touching the reader, so the caller must handle a null result.
		return null;
	}

	/// <summary>
	/// All nine helpers share one pattern. When value is null, the read starts from
	/// default(AccountChoice); otherwise value is unboxed and read into. Both branches end as
	/// object, so the result is whatever Read returns, boxed.
	/// </summary>
	internal static object ReadAccountChoice(object value, ProtoReader reader)
	{
		// Casting a null object to a value type throws NullReferenceException in C#. Testing for
		// null first lets a read with no prior instance start from the default value instead.
		return value==null?Read(default(Elsarex.Net.Protocol.AccountChoice), reader):(object)Read((Elsarex.Net.Protocol.AccountChoice)value, reader);
	}

	/// <summary>
	/// This helper is called only from case 16 of Deserialize. A non-null value must be a boxed
	/// ClientPlatformType, or the cast throws InvalidCastException.
	/// </summary>
	internal static object ReadClientPlatformType(object value, ProtoReader reader)
	{
		return value==null?Read(default(Elsarex.Net.Protocol.ClientPlatformType), reader):(object)Read((Elsarex.Net.Protocol.ClientPlatformType)value, reader);
	}

	/// <summary>
	/// This helper serves key 30. With a null value the read begins from default(CurrencyTag); with
	/// a boxed CurrencyTag it begins from that value. Either way Read is called exactly once.
	/// </summary>
	internal static object ReadCurrencyTag(object value, ProtoReader reader)
	{
		return value==null?Read(default(Elsarex.Net.Protocol.CurrencyTag), reader):(object)Read((Elsarex.Net.Protocol.CurrencyTag)value, reader);
	}

	/// <summary>
	/// Being internal and static, it needs no ProtocolSerializer instance and can be called from
	/// any code in the assembly that has to read an ExitPvPReason from a ProtoReader.
	/// </summary>
	internal static object ReadExitPvPReason(object value, ProtoReader reader)
	{
		return value==null?Read(default(Elsarex.Net.Protocol.ExitPvPReason), reader):(object)Read((Elsarex.Net.Protocol.ExitPvPReason)value, reader);
	}

	/// <summary>
	/// This helper serves key 41. Passing anything other than null or a boxed HeroClass makes the
	/// unboxing cast throw before the reader is used.
	/// </summary>
	internal static object ReadHeroClass(object value, ProtoReader reader)
	{
		return value==null?Read(default(Elsarex.Net.Protocol.HeroClass), reader):(object)Read((Elsarex.Net.Protocol.HeroClass)value, reader);
	}

	/// <summary>
	/// This helper serves key 50. A null value reads into default(MoveDirection), and a boxed
	/// MoveDirection is unboxed and read into.
	/// </summary>
	internal static object ReadMoveDirection(object value, ProtoReader reader)
	{
		return value==null?Read(default(Elsarex.Net.Protocol.MoveDirection), reader):(object)Read((Elsarex.Net.Protocol.MoveDirection)value, reader);
	}

	/// <summary>
	/// This helper serves key 55 and follows the same null-to-default rule, so a purchase status
	/// read with no prior value starts from default(PurchaseStatus).
	/// </summary>
	internal static object ReadPurchaseStatus(object value, ProtoReader reader)
	{
		return value==null?Read(default(Elsarex.Net.Protocol.PurchaseStatus), reader):(object)Read((Elsarex.Net.Protocol.PurchaseStatus)value, reader);
	}

	/// <summary>
	/// This helper serves key 59. The result is returned as object, so callers of Deserialize must
	/// unbox it back to RuneType.
	/// </summary>
	internal static object ReadRuneType(object value, ProtoReader reader)
	{
		return value==null?Read(default(Elsarex.Net.Protocol.RuneType), reader):(object)Read((Elsarex.Net.Protocol.RuneType)value, reader);
	}

	/// <summary>
	/// This is the last helper and serves key 91. Adding a new type that needs the same null
	/// handling means writing another helper like this one and pointing its Deserialize case at it.
	/// </summary>
	internal static object ReadWrongPacket(object value, ProtoReader reader)
	{
		return value==null?Read(default(Elsarex.Net.Protocol.WrongPacket), reader):(object)Read((Elsarex.Net.Protocol.WrongPacket)value, reader);
	}

}
