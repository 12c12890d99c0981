/// <summary>
/// Outcome of a shop purchase as passed to BuyCurrencyDelegate: purchased, cancelled or failed.
/// </summary>
public enum ShopPurchaseStatus
{
    Purchased,
    Cancelled,
    Failed
}
