namespace HAPClient.Balancer
{
    internal interface IServerAddressReceiver
    {
        void ReceiveServerInfo(Protocol.ServerAddress.Address address);

        void FailedServerInfo(Protocol.ServerType serverType);
    }
}
