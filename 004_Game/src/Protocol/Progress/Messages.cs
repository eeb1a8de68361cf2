/*
 * Defines four progress requests for the treasury and the winstreak, none of which carries data of
 * its own. Each constructor sets NeedResponse to true, so every one of them expects a reply; they
 * differ only by type.
 */
using System;

namespace Protocol.Progress
{
    public sealed class TreasuryQuery : Message
    {
        [Newtonsoft.Json.JsonConstructor]
        public TreasuryQuery()
        {
            NeedResponse = true;
        }
    }

    public sealed class TreasurySlotUnlock : Message
    {
        [Newtonsoft.Json.JsonConstructor]
        public TreasurySlotUnlock()
        {
            NeedResponse = true;
        }
    }

    public sealed class WinstreakDrop : Message
    {
        [Newtonsoft.Json.JsonConstructor]
        public WinstreakDrop()
        {
            NeedResponse = true;
        }
    }

    public sealed class WinstreakQuery : Message
    {
        [Newtonsoft.Json.JsonConstructor]
        public WinstreakQuery()
        {
            NeedResponse = true;
        }
    }
}
