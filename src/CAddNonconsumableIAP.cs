/// <summary>
/// Command to the server: A non-consumable store purchase (avatar code) to grant and confirm.
/// </summary>
public class CAddNonconsumableIAP
{
    public short ProductId;
    public string TransactionId;

    public CAddNonconsumableIAP()
    {
    }

    public CAddNonconsumableIAP(short product_id, string transaction_id)
    {
        ProductId = product_id;
        TransactionId = transaction_id;
    }
}
