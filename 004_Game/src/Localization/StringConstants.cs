/*
 * Holds the localization keys used by dialogs and loading frames, and maps inspector-selectable
 * game variable ids to their current values. LocalizerTextComponent keeps an array of these ids
 * and calls GetGameVariableValueById for each one on every apply. The values are therefore read
 * fresh from the progress and portal settings singletons each time.
 */
using Local;
using Game.Common;
using Game.Settings;

namespace Localization
{
    public static class StringConstants
    {
        /// <summary>
        /// The string values are what get looked up, so a field can be renamed freely, but changing
        /// a value changes which text is found.
        /// </summary>
        public const string FB_INVITE_FRIENDS = "fbInviteFriends";
        /// <summary>
        /// "Привет. Мы очень рады тебя видеть! Назови себя" First line of the dialog
        /// </summary>
        public const string FIRST_NAME_DIALOG_TOP = "firstNameDialogTop";
        /// <summary>
        /// "и присоединяйся к миллионам игроков на лучших локациях вселенной!" Second line of the dialog
        /// </summary>
        public const string FIRST_NAME_DALOG_BOT = "firstNameDialogBot";
        /// <summary>
        /// "Дорогой землянин, чтобы начать игру введи свое имя." First line of the dialog
        /// </summary>
        public const string NAME_DIALOG_TOP = "nameDialogTop";
        /// <summary>
        /// Пользуйся клавиатурой. Second line of the dialog
        /// </summary>
        public const string NAME_DIALOG_BOT = "nameDialogBot";
        /// <summary>
        /// Enter a name (virtual keyboard)
        /// </summary>
        public const string NAME_DIALOG_ENTER = "nameDialogEnter";
        /// <summary>
        /// Confim name entering button 
        /// </summary>
        public const string NAME_DIALOG_BUTTON = "nameDialogButton";
        /// <summary>
        /// "Подключение к Facebook на долгие мили вперёд!" - the first line of the guide in account registration
        /// </summary>
        public const string AUTH_DIALOG_TEXT = "firstStartAuthText";
        /// <summary>
        /// Auhtorize button value
        /// </summary>
        public const string AUTH_DIALOG_BUTTON = "firstStartAuthButton";
        /// <summary>
        /// Lable in market panel (host projects only)
        /// </summary>
        public const string MARKET_LABLEL = "marketLabel";
        /// <summary>
        /// Three coin pack keys that differ only in their trailing number.
        /// </summary>
        public const string COIN_PACK_1 = "coinPack1";
        public const string COIN_PACK_2 = "coinPack2";
        public const string COIN_PACK_3 = "coinPack3";
        /// <summary>
        /// Demo text (host projects only)
        /// </summary>
        public const string DEMO_TEXT = "demoText";
        /// <summary>
        /// System text, about connect to FB
        /// </summary>
        public const string SYSTEM_WAIT_FRAME_CONNECT_TO_FB = "loadingSystemFrameConnectFB";
        /// <summary>
        /// System text, about registering player
        /// </summary>
        public const string SYSTEM_WAIT_FRAME_PLAYER_REGISTRATION = "loadingSystemFrameRegistration";
        /// <summary>
        /// System text, about receiving player profile
        /// </summary>
        public const string SYSTEM_WAIT_FRAME_GET_PLAYER_PROFILE = "loadingSystemFrameReceiveProfile";

        /// <summary>
        /// Returns the value boxed as an object, for use as a format argument. Empty gives an empty
        /// string, so its placeholder prints nothing. Any id without a case returns null.
        /// </summary>
        public static object GetGameVariableValueById(GameVariablesIds varId)
        {
            object value = null;
            switch (varId)
            {
                case GameVariablesIds.Empty:
                    value = string.Empty;
                    break;
                // Cost and gold are read at call time, so a label applied later shows the newer
                // number.
                case GameVariablesIds.PortalActivationCost:
                    value = PortalSettings.Instance.Cost;
                    break;
                case GameVariablesIds.CurrentGold:
                    value = PlayerProgress.Instance.Gold;
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Unity stores serialized enum fields by number, so changing an existing number would
        /// change which variable saved inspector arrays select; 2 is unassigned.
        /// </summary>
        public enum GameVariablesIds
        {
            Empty = 0,
            CurrentGold = 1,
            PortalActivationCost = 3
        }
    }
}
