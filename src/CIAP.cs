/// <summary>
/// Command to the server: A consumable store purchase (gold pack code) to grant and confirm.
/// </summary>
public class CIAP
{
    public short ProductId;
    public string TransactionId;

    public CIAP()
    {
    }

    public CIAP(short product_id, string transaction_id)
    {
        ProductId = product_id;
        TransactionId = transaction_id;
    }
}
