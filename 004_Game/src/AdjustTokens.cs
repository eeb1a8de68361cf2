/// <summary>
/// Holds the Adjust event tokens as public string constants, two per game event: an i_ field and an
/// a_ field named after the event. AnalyticsAgentAdjust finds them by reflection, building the
/// field name from a prefix and AnalyticsEventInfo.Name, so a field's name is its lookup key and
/// its value is the token passed to new AdjustEvent. Adding an event means adding a field whose
/// name matches the event name exactly. Renaming a field breaks the lookup for that event at run
/// time, not at compile time.
/// </summary>
public class AdjustTokens
{
	/// <summary>
	/// AnalyticsAgentAdjust always builds the a_ name, so for an event named EndSession it calls
	/// GetField("a_EndSession") and sends this field's value. Const fields are static, and these
	/// are public, so the BindingFlags.Public | BindingFlags.Static search finds them and
	/// GetValue(null) returns the literal.
	/// </summary>
	public const string i_EndSession = "4vu5ab";
	public const string a_EndSession = "i1qzjb";
	public const string i_SocialLogin = "sx5bhu";
	public const string a_SocialLogin = "otpqa3";
	/// <summary>
	/// StartFirstSession and StartSession are separate keys. The lookup is an exact, case-sensitive
	/// name match, so an event named startSession gets no field back.
	/// </summary>
	public const string i_StartFirstSession = "bc758l";
	public const string a_StartFirstSession = "p7p9m4";
	public const string i_StartSession = "o1olss";
	public const string a_StartSession = "j7tt13";
	/// <summary>
	/// The unnumbered TutorialStep field is its own key and is not a fallback for the numbered
	/// steps below: a TutorialStep7 event needs a_TutorialStep7, whether or not a_TutorialStep
	/// exists.
	/// </summary>
	public const string i_TutorialStep = "b46ayx";
	public const string a_TutorialStep = "1t04zw";
	public const string i_TutorialStep1 = "lvd7mn";
	public const string a_TutorialStep1 = "eykxcj";
	public const string i_TutorialStep2 = "k70p75";
	public const string a_TutorialStep2 = "k81apl";
	public const string i_TutorialStep3 = "gm3jv0";
	public const string a_TutorialStep3 = "avykpn";
	public const string i_TutorialStep4 = "rj49ko";
	public const string a_TutorialStep4 = "phqthr";
	public const string i_TutorialStep5 = "ghwf84";
	public const string a_TutorialStep5 = "tkdpae";
	public const string i_TutorialStep6 = "ctbm4o";
	public const string a_TutorialStep6 = "ma991b";
	/// <summary>
	/// If no field matches, Type.GetField returns null and the chained GetValue call throws
	/// NullReferenceException inside TrackEventInternal. Every event name sent to the Adjust agent
	/// therefore needs an a_ field here.
	/// </summary>
	public const string i_BuyHero = "u1u89o";
	public const string a_BuyHero = "mm4tid";
	/// <summary>
	/// a_InApp is the one field fetched by a fixed name rather than an event name.
	/// TrackPaymentInternal sends every purchase under it and tells products apart by the sku
	/// callback parameter, the revenue and the currency.
	/// </summary>
	public const string i_InApp = "mxkul2";
	public const string a_InApp = "2b6twq";
	public const string i_RestoreAttemptEvent = "2i2dp9";
	public const string a_RestoreAttemptEvent = "m9852c";
	public const string i_WatchAD = "als629";
	public const string a_WatchAD = "1uad7r";
	public const string i_ActivatePortal = "ji3kj7";
	public const string a_ActivatePortal = "tz252v";
	/// <summary>
	/// One token serves any set of parameters, because TrackEventInternal adds every entry of the
	/// event's Values dictionary as an Adjust callback parameter under the same token.
	/// </summary>
	public const string i_ChangeAmountPveEndBattles = "xhp88j";
	public const string a_ChangeAmountPveEndBattles = "otljoe";
	public const string i_ChangeAmountPveStars = "tpkodb";
	public const string a_ChangeAmountPveStars = "ybae52";
	public const string i_ChangeArenaOpponent = "bwp3zj";
	public const string a_ChangeArenaOpponent = "qcbb7g";
	public const string i_ChangeHeroItem = "wgmmo2";
	public const string a_ChangeHeroItem = "xvz7cs";
	public const string i_ChangeName = "1c08hs";
	public const string a_ChangeName = "jdoi3y";
	public const string i_DecreaseMoneyPlayer = "licooa";
	public const string a_DecreaseMoneyPlayer = "8ccfzo";
	public const string i_DecreaseGemsPlayer = "4pyczy";
	public const string a_DecreaseGemsPlayer = "ptkgxk";
	/// <summary>
	/// Arena, event and PvE battle ends each have their own pair. Nothing maps one event name onto
	/// another field, so the exact spelling, such as EndPveBattle, has to be used.
	/// </summary>
	public const string i_EndArenaBattle = "12scy8";
	public const string a_EndArenaBattle = "nk9smv";
	public const string i_EndEventBattle = "p4mkj0";
	public const string a_EndEventBattle = "44iwh6";
	public const string i_EndPveBattle = "f8vv5m";
	public const string a_EndPveBattle = "a1c11v";
	public const string i_EvolveHero = "lpknax";
	public const string a_EvolveHero = "6r8abt";
	public const string i_FoundArenaOpponent = "bbkpzr";
	public const string a_FoundArenaOpponent = "qnj461";
	public const string i_GetExtraChest = "ihi9cd";
	public const string a_GetExtraChest = "c903nx";
	public const string i_ObtainedAchievement = "5gr8w4";
	public const string a_ObtainedAchievement = "11sr8x";
	public const string i_ObtainedChest = "xngy2x";
	public const string a_ObtainedChest = "bkdfee";
	public const string i_ObtainedHeroesSet = "kf48i4";
	public const string a_ObtainedHeroesSet = "57hyyt";
	public const string i_ObtainedHeroLvl = "ls5pxr";
	public const string a_ObtainedHeroLvl = "b9b7i0";
	public const string i_ObtainedNewHero = "47017k";
	public const string a_ObtainedNewHero = "vv0bhs";
	public const string i_ObtainedNewItem = "gquib4";
	public const string a_ObtainedNewItem = "uvp45e";
	public const string i_ObtainedNewRank = "hoqpoi";
	public const string a_ObtainedNewRank = "uajhw1";
	public const string i_OpenChest = "h2w8zr";
	public const string a_OpenChest = "w6osl1";
	public const string i_OpenEventScreen = "qzmzf2";
	public const string a_OpenEventScreen = "amfl3h";
	public const string i_OpenInventorySlots = "r44mss";
	public const string a_OpenInventorySlots = "ma32h9";
	public const string i_OpenMap = "6cz0i6";
	public const string a_OpenMap = "bz6h61";
	public const string i_OpenPartySlot = "e9oeab";
	public const string a_OpenPartySlot = "z1s2f2";
	public const string i_OpenRatingScreen = "swo8k9";
	public const string a_OpenRatingScreen = "40braj";
	public const string i_ReforgeItem = "n3h33l";
	public const string a_ReforgeItem = "ejw480";
	public const string i_RefusedPvP = "qa4eh5";
	public const string a_RefusedPvP = "1nq6vs";
	public const string i_SaleItem = "20c29b";
	public const string a_SaleItem = "1yj4pf";
	public const string i_SearchArenaOpponent = "9723i7";
	public const string a_SearchArenaOpponent = "jb072h";
	public const string i_SkipAnimation = "uylhww";
	public const string a_SkipAnimation = "gja70a";
	public const string i_StartArenaBattle = "ndci6n";
	public const string a_StartArenaBattle = "p3u42i";
	public const string i_StartEventBattle = "59e8uj";
	public const string a_StartEventBattle = "uie6od";
	public const string i_StartPveBattle = "bc758l";

	public const string a_StartPveBattle = "5fqv2n";
	
	/// <summary>
	/// These purchase-named fields are reached only through TrackEventInternal, for example when an
	/// event named BuyGems30 resolves to a_BuyGems30. Payments passed to TrackPayment go through
	/// a_InApp instead.
	/// </summary>
	public const string i_BuyGems30	= "s5fhl3";
	public const string a_BuyGems30 = "liz09k";
	public const string i_BuyGems165 = "x1qj8v";
	public const string a_BuyGems165 = "yv4jqg";
	public const string i_BuyGems345 = "pzvhzn";
	public const string a_BuyGems345 = "ywkvch";
	public const string i_BuyGems720 = "o0j9s0";
	public const string a_BuyGems720 = "voasup";
	public const string i_BuyGems2000 = "cgzcbd";
	public const string a_BuyGems2000 = "v8i8it";
	public const string i_BuyStarterPack = "sv1g29";
	public const string a_BuyStarterPack = "q9632n";
	public const string i_BuyPromoPack1	= "hr57f7";
	public const string a_BuyPromoPack1 = "6x4m3m";
	public const string i_BuyPromoPack2	= "ef9py8";
	public const string a_BuyPromoPack2 = "lgnx9y";
	public const string i_BuyPromoPack3	= "6nz782";
	public const string a_BuyPromoPack3 = "4rmk2c";
	public const string i_BuyPromoPack4	= "e9cdap";
	public const string a_BuyPromoPack4 = "cki8cl";
	public const string i_BuyPromoPack5	= "1igc7v";
	public const string a_BuyPromoPack5 = "4f04ji";
	/// <summary>
	/// BuyGold without an amount and the amount-suffixed fields are distinct keys, because the
	/// digits are part of the field name the lookup must match.
	/// </summary>
	public const string i_BuyGold = "29k8q0";
	public const string a_BuyGold = "fk9hc9";
	public const string i_BuyGold850 = "j4mret";
	public const string a_BuyGold850 = "sjhg9l";
	public const string i_BuyGold1900 = "grnkhr";
	public const string a_BuyGold1900 = "boks3s";
	public const string i_BuyGold3900 = "lqh0f7";
	public const string a_BuyGold3900 = "2v5xnf";
	public const string i_BuyGold10500 = "c36tn4";
	public const string a_BuyGold10500 = "gllhb3";
	public const string i_ActivatePortalGem = "uro1k9";
	public const string a_ActivatePortalGem = "d2x3n2";
	/// <summary>
	/// The new suffix is part of the key, so an event named TutorialStep1new resolves to
	/// a_TutorialStep1new and never to a_TutorialStep1. Both sets of tutorial names can be sent
	/// side by side.
	/// </summary>
	public const string i_TutorialStep1new = "nwmu1x";
	public const string a_TutorialStep1new = "n1etki";
	public const string i_TutorialStep2new = "fu9azy";
	public const string a_TutorialStep2new = "bl9sze";
	public const string i_TutorialStep3new = "5vknpl";
	public const string a_TutorialStep3new = "cazqxo";
	public const string i_TutorialStep4new = "dg8s65";
	public const string a_TutorialStep4new = "v5uw3m";
	public const string i_TutorialStep5new = "5q9c0i";
	public const string a_TutorialStep5new = "vrzy8b";
	public const string i_TutorialStep6new = "tc9unr";
	public const string a_TutorialStep6new = "uzrzlf";

	/// <summary>
	/// Step numbers have no padding, so the event name must be TutorialStep7, not TutorialStep07,
	/// for the reflection lookup to find the field.
	/// </summary>
	public const string i_TutorialStep7 = "nfa049";
	public const string a_TutorialStep7 = "pmh6rx";
	public const string i_TutorialStep8 = "x24zn3";
	public const string a_TutorialStep8 = "vz5n15";
	public const string i_TutorialStep9 = "ss2t2x";
	public const string a_TutorialStep9 = "83xho3";
	public const string i_TutorialStep10 = "70cnr6";
	public const string a_TutorialStep10 = "n3igtx";
	public const string i_TutorialStep11 = "ywvanw";
	public const string a_TutorialStep11 = "rubxuz";
	public const string i_TutorialStep12 = "azw7mj";
	public const string a_TutorialStep12 = "ksjske";
	public const string i_TutorialStep13 = "ezf4ab";
	public const string a_TutorialStep13 = "vn4309";
	public const string i_TutorialStep14 = "uh3lne";
	public const string a_TutorialStep14 = "ms3hsw";
	public const string i_TutorialStep15 = "ab04az";
	public const string a_TutorialStep15 = "5kzvxf";

	public const string i_TutorialStep16 = "l5eilv";
	public const string a_TutorialStep16 = "9ynxkn";
	public const string i_TutorialStep17 = "gpercn";
	public const string a_TutorialStep17 = "8mj2ae";
	public const string i_TutorialStep18 = "cl90af";
	public const string a_TutorialStep18 = "vct4ht";
	public const string i_TutorialStep19 = "fekn77";
	public const string a_TutorialStep19 = "zcxhyi";
	public const string i_TutorialStep20 = "en18sd";
	public const string a_TutorialStep20 = "tsi5gh";
	public const string i_TutorialStep21 = "u3pg4g";
	public const string a_TutorialStep21 = "3q83jd";
	public const string i_TutorialStep22 = "r00a3d";
	public const string a_TutorialStep22 = "qrqp6j";
	public const string i_TutorialStep23 = "x4dvwg";
	public const string a_TutorialStep23 = "pzo6ae";
	public const string i_TutorialStep24 = "nxrzn3";
	public const string a_TutorialStep24 = "n88tqh";



	/// <summary>
	/// Steps continue up to TutorialStep31. A later step has no field and throws on lookup until a
	/// pair is added here.
	/// </summary>
	public const string i_TutorialStep25 = "mghqzr";
	public const string a_TutorialStep25 = "cmry8y";
	public const string i_TutorialStep26 = "1bsn23";
	public const string a_TutorialStep26 = "ejc8rx";
	public const string i_TutorialStep27 = "ogmq8r";
	public const string a_TutorialStep27 = "lvdxii";
	public const string i_TutorialStep28 = "9875ru";
	public const string a_TutorialStep28 = "41ni0e";
	public const string i_TutorialStep29 = "h0rdky";
	public const string a_TutorialStep29 = "3e36qa";
	public const string i_TutorialStep30 = "rpd23g";
	public const string a_TutorialStep30 = "fmiydb";
	public const string i_TutorialStep31 = "my9cjo";
	public const string a_TutorialStep31 = "uuzc9u";
	/// <summary>
	/// The area number is part of the name, so only an event named exactly CompletedArea10 has a
	/// token. Other area numbers need their own pair.
	/// </summary>
	public const string i_CompletedArea10 = "ud6cls";
	public const string a_CompletedArea10 = "5tzsl2";
}
