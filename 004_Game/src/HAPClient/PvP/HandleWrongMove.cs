
/*
 * Handles the server rejecting one of the player's moves: it requests a full game resync and then
 * logs the reason and both cells.
 */
namespace HAPClient.PvP
{
    [Handle(typeof(Protocol.PvP.WrongMove))]
    class HandleWrongMove
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        static void Handle(Protocol.PvP.WrongMove message, ClientPvP client)
        {
            // SynchronizeGame sends the request only while an unfinished online game exists.
            ClientPvP.Instance.SynchronizeGame();
            Logger.Warning("[HandleWrongMove](Handle): Reason: {0}, Move from ({1}, {2}) to ({3}, {4}).", message.Reason, message.Move.From.X, message.Move.From.Y, message.Move.To.X, message.Move.To.Y);
        }
    }
}
