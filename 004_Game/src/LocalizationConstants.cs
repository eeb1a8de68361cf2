/// <summary>
/// Central list of text keys as const strings, plus a nested Keys class holding placeholder tokens
/// written in braces. Because they are const, the values are copied into calling code at compile
/// time, so changing one needs every referencing assembly rebuilt. Several names share the same
/// value, and some values differ from their names, so trace text by the value rather than the
/// constant's name.
/// </summary>
public static class LocalizationConstants
{

    public const string UNKNOWN = "unknown";

    public const string FB_INVITE_FRIENDS = "fbInviteFriends";

    public const string FIRST_NAME_DIALOG_TOP = "firstNameDialogTop";
    public const string FIRST_NAME_DALOG_BOT = "firstNameDialogBot";

    public const string NAME_DIALOG_TOP = "nameDialogTop";
    public const string NAME_DIALOG_BOT = "nameDialogBot";
    public const string NAME_DIALOG_ENTER = "nameDialogEnter";
    public const string NAME_DIALOG_BUTTON = "nameDialogButton";

    /// <summary>
    /// These two carry the same values as FIRST_START_AUTH_TEXT and AUTH_CONNECT_BUTTON below, so
    /// each pair is interchangeable.
    /// </summary>
    public const string AUTH_DIALOG_TEXT = "firstStartAuthText";
    public const string AUTH_DIALOG_BUTTON = "firstStartAuthButton";

    public const string MARKET_LABLEL = "marketLabel";
    public const string COIN_PACK_1 = "coinPack1";
    public const string COIN_PACK_2 = "coinPack2";
    public const string COIN_PACK_3 = "coinPack3";

    public const string DEMO_TEXT = "demoText";

    public const string PAUSE_TEXT = "pauseText";

    public const string FIRST_START_AUTH_TEXT = "firstStartAuthText";
    /// <summary>
    /// The value does not follow the constant's name. The same holds for the no-internet text
    /// below, whose value ends in 2, and for DEVELOPERS_WINDOW_NAME.
    /// </summary>
    public const string FIRST_START_AUTH_OK_TEXT = "firstAuthorizedText";
    public const string FIRST_START_AUTH_SKIPPED_TEXT = "firstAuthSkippedText";
    public const string AUTH_TEXT_ON_START = "authText";
    public const string AUTH_CONNECT_BUTTON = "firstStartAuthButton";
    public const string AUTH_LATER_BUTTON = "firstStartLaterButton";

    public const string RATE_ME_MESSAGE = "rateMeMessage";
    public const string RATE_ME_BUTTON_TEXT = "rateMeButtonText";

    public const string SYSTEM_WAIT_FRAME_CONNECT_TO_FB = "loadingSystemFrameConnectFB";
    public const string SYSTEM_WAIT_FRAME_PLAYER_REGISTRATION = "loadingSystemFrameRegistration";
    public const string SYSTEM_WAIT_FRAME_GET_PLAYER_PROFILE = "loadingSystemFrameReceiveProfile";

    public const string LOADING_GAME_SCREEN_PROGRESS = "loadingGameScreenProgress";

    public const string RECONNECT_WINDOW_MESSAGE = "reconnectWindowMessage";
    public const string RECONNECT_WINDOW_BUTTON = "reconnectWindowButton";

    public const string POPUP_NOT_ENOUGH_COINS_TITLE = "popupNotEnoughCoinsTitle";
    public const string POPUP_NOT_ENOUGH_COINS_TEXT = "popupNotEnoughCoinsText";
    public const string POPUP_NOT_ENOUGH_COINS_TEXT_NO_INTERNET = "popupNotEnoughCoinsText2";
    public const string POPUP_NOT_ENOUGH_COINS_BUTTON = "popupNotEnoughCoinsButton";

    public const string DEVELOPERS_WINDOW_TITLE = "developersWindowTitle";
    public const string DEVELOPERS_WINDOW_NAME = "developersWindowCompany";
    public const string DEVELOPERS_WINDOW_URL = "developersWindowCompanyUrl";

    /// <summary>
    /// Each token includes its braces. FB_NAME's value mixes upper and lower case, unlike the other
    /// tokens.
    /// </summary>
    public static class Keys
    {

        public const string COUNT = "{count}";
        public const string COINS = "{coins}";
        public const string XP = "{xp}";
        public const string PLACE = "{place}";
        public const string FRIENDS = "{friends}";
        public const string DEVICE_NAME = "{device_name}";
        public const string FB_NAME = "{FB_name}";
        public const string PREV_TIME = "{prev_time}";
        public const string LAST_TIME = "{last_time}";
        public const string NUMBER_END = "{num_end}";
        public const string PERCENT = "{percent}";
        public const string PRICE = "{price}";

    }

}
