

/*
 * Processes the end of a PvP match. On a loading screen without a game it sends the player back to
 * the hub. Otherwise it waits for the online game through ClientPvP.InvokeForGameOnline and then
 * applies the result, the rewards and the treasury. In both cases a GameEndReceived
 * acknowledgement for the session goes out through the progress client at once, before any
 * deferred handling runs. HandleMessage opens the same path to HandlerConnectionStatus.
 */
using UI.DialogWindows;
using Game.Battle;
using Match3.Game.Interfaces;
using HAPClient.Progress;
using System;
using Match3.Field;

namespace HAPClient.PvP
{
    [Handle(typeof(Protocol.PvP.GameEnd))]
    class HandlerGameEnd
    {

        /// <summary>
        /// Set only by FinishHandling, and it keeps its value until the next game end is handled.
        /// </summary>
        public static Protocol.PvP.GameEnd LastGameEndInfo { get; set; }
	    public static void HandleMessage(Protocol.PvP.GameEnd message)
	    {
	        Handle(message);
	    }

	    [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(Protocol.PvP.GameEnd message)
        {
            if (!StateManager.IsSwitching
                && (StateManager.CurrentState == StateManager.State.LoadingPvP
                    || StateManager.CurrentState == StateManager.State.LoadingEventPVP)
                && !(Session.Instance is GameOnlinePvP))
            {//если появились сообщения о завершении сессии на экране загрузки - выходим
                OnFail();
            }
            else
            {
                // Handling may be deferred until the battle exists, with OnFail as the fallback.
                ClientPvP.Instance.InvokeForGameOnline(
                    game => FinishHandling(game, message),
                    "HandlerGameEnd",
                    OnFail);
            }
            // The acknowledgement is sent even if handling is deferred or later fails.
            Protocol.Common.GameEndReceived gameEndReceived = new Protocol.Common.GameEndReceived(message.SessionId);
            gameEndReceived.OnConfirm += OnGameEndReceivedConfirm;
            ClientProgress.Instance.Send(new Protocol.Message[] { gameEndReceived });
        }
        private static void OnGameEndReceivedConfirm(Protocol.Message message, Protocol.Message[] responses)
        {
            var gameEndReceived = message as Protocol.Common.GameEndReceived;
            if (gameEndReceived != null)
            {
                Debug.LogF("Confirm for GameEndReceived of pvp-session id = {0}", gameEndReceived.SessionId);
            }
        }
        private static void FinishHandling(GameOnlinePvP game, Protocol.PvP.GameEnd gameEndInfo)
        {
            LastGameEndInfo = gameEndInfo;
            // Treasury errors are caught and logged, so they cannot stop the GameEnd call below.
            try
            {
                if (LastGameEndInfo != null && LastGameEndInfo.Reward != null)
                {
                    var gottenTreasury = LastGameEndInfo.Reward.Treasury;
                    if (gottenTreasury != null)
                    {
                        TreasuryController.Instance.NewTreasuryStatusReceived(gottenTreasury);
                    }
                }
            }
            catch (Exception error)
            {
                Debug.LogErrorF("Error while applying new treasury on online game end: {0}", error);
            }
            var rewardList = ClientUtils.ConvertNetRewardToLocalReward(gameEndInfo.Reward);
            // A refund happens only for an internal error before the start threshold. For example,
            // an InternalError after the threshold ends the game without a refund.
            game.GameEnd(
                gameEndInfo.Status == Protocol.PvP.GameEnd.StatusType.InternalError && !GameOnlinePvP.IsStartTresholdTimePassed,
                gameEndInfo.Status == Protocol.PvP.GameEnd.StatusType.Victory,
                rewardList,
                gameEndInfo.Surrender);

        }

        private static void OnFail()
        {
            // Lives are returned only when the match ended before its start threshold.
            if (!GameOnlinePvP.IsStartTresholdTimePassed)
            {
                LoadingPvP.GiveBackPlayerLifes();
            }
            StateManager.SetState(StateManager.State.Hub);
            var connectionLostWindow = UnityEngine.Object.Instantiate(UI.WindowPrefabs.Instance.noConnectionWindowPrefab);
            connectionLostWindow.ShowConnectionLostSorry(true);
        }
    }
}
