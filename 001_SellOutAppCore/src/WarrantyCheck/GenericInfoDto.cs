namespace SellOutApp.Core.WarrantyCheck
{
    /// <summary>
    /// The watch a warranty check found.
    /// </summary>
    public class GenericInfoDto
    {
        /// <summary>
        /// The serial number; empty for a warranty card not yet paired with a watch.
        /// </summary>
        public string Id { get; set; }

        public string Reference { get; set; }

        /// <summary>
        /// The warranty card id.
        /// </summary>
        public string SecondId { get; set; }

        /// <summary>
        /// Null: warranty not activated; false: expired; true: active.
        /// </summary>
        public bool? WarrantyStatus { get; set; }
    }
}
