/// <summary>
/// Read-only record of one transaction. The four-argument constructor sets the info text, product
/// ID, non-consumable flag and purchase JSON once. The empty constructor leaves empty strings and
/// false, and nothing can change the values afterwards.
/// </summary>
public class TransactionInfo
{
    private bool isNonConsumable = false;
    private string transactionInfo = string.Empty;
    private string productId = string.Empty;
    private string purchaseInfoJSON = string.Empty;

    public TransactionInfo() { }

    public TransactionInfo(
        string transactionInfo,
        string productId,
        bool inNonConsumableProduct,
        string purchaseInfoJSON)
    {
        this.transactionInfo = transactionInfo;
        this.productId = productId;
        this.isNonConsumable = inNonConsumableProduct;
        this.purchaseInfoJSON = purchaseInfoJSON;
    }

    public string TransactionInfoString
    {
        get { return transactionInfo; }
    }

    public string ProductId
    {
        get { return productId; }
    }

    public bool IsNonConsumable
    {
        get { return isNonConsumable; }
    }

    public string PurchaseInfoJSON
    {
        get { return purchaseInfoJSON; }
    }

}
