/// <summary>
/// Contract through which implementers receive a TransactionInfo in PurchaseReceived, with nothing
/// returned.
/// </summary>
public interface IVerificationServiceIAP
{

    void PurchaseReceived(TransactionInfo transactionInfo);

}
