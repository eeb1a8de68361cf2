namespace HAPClient
{
    using Protocol;



    [Handle(typeof(DeliveryConfirmation))]
    internal static class HandlerDeliveryConfirmation
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        private static void Handle(DeliveryConfirmation message, object client)
        {
            //these message must be handling on other level
        }
    }
}
