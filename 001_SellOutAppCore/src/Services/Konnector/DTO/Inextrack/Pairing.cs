/*
 * Pairing details inside WarrantyInfo: an item code, a description and a reference, all strings.
 */
namespace SellOutApp.Core.Services.Konnector.DTO.Inextrack
{
    public class Pairing
    {
        public string ItemCodeWatch { get; set; }
        public string Description { get; set; }
        public string Reference { get; set; }
    }
}
