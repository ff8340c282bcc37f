namespace SellOutApp.Core.Model
{
    /// <summary>
    /// Kind of record sent to the back office as TransactionalDataDTO.Type.
    /// </summary>
    public enum ErpDataType
    {
        SellOut = 1
    }
}
