/*
 * Base for networked battles. Subclasses handle the server's win and lose packets and call
 * WaitServer to raise OnWaitingServer while awaiting the server. SendPvpRequest serialises the
 * local profile into a PvP start envelope and sends it.
 */
using System;

using Protocol;
using Elsarex.Net.Protocol;

namespace Battle
{
    public abstract class GameOnline : Game
    {
        public GameOnline(bool useBot) : base(useBot) { }

        public event System.Action<bool> OnWaitingServer = (a) => { };

        public static Local.PlayerProgress LastEnemy { get; internal set; }


        public abstract void YouWin(CYouWin packet);


        public abstract void YouLose(CYouLose packet);

        public static void SendPvpRequest()
        {
            new SStartPvPEnvelope(Local.Manager.SerializeProfile(Local.PlayerProgress.Instance)).Send();
        }

        protected void WaitServer(bool wait)
        {
            OnWaitingServer(wait);
        }
    }
}
