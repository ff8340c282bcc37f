namespace SellOutApp.Core.Model
{
    /// <summary>
    /// One product found by the RMIS product search.
    /// </summary>
    public class WatchData
    {
        public string Reference { get; set; }

        public string BrandCode { get; set; }
    }
}
