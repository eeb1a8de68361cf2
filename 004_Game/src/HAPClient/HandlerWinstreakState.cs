/*
 * On a WinstreakState message, the local streak takes the message's end date and step only when
 * the dropped-streak check returns false.
 */
namespace HAPClient
{
    using Protocol;
    using Protocol.Progress;



    [Handle(typeof(WinstreakState))]
    internal static class HandlerWinstreakState
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(WinstreakState message)
        {
            //Check dropped streak
            if (!ClientBase<Progress.ClientProgress>.Instance.CheckAndSendDroppedWinstreak())
                Local.PlayerProgress.Instance.ActualizeWinstreak(message.EndDate, message.Step);
        }
    }
}
