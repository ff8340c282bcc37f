namespace SellOutApp.Core.WarrantyCheck
{
    /// <summary>
    /// One event of a watch's warranty ("Begin Warranty", "End Warranty", a repair, ...), as
    /// shown: texts only.
    /// </summary>
    public class GenericEventDto
    {
        public string Type { get; set; }

        public string DateString { get; set; }

        public string ItemLocationString { get; set; }

        public string ItemNationString { get; set; }
    }
}
