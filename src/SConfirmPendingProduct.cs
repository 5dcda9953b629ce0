/// <summary>
/// Server message: A store purchase was granted: the store transaction can be closed.
/// </summary>
public class SConfirmPendingProduct
{
    public string ProductId;

    public void Execute()
    {
        IAPManager.GetInstance().ConfirmPendingProduct(ProductId);
    }
}
