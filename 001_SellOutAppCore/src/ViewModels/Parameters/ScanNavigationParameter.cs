/*
 * Pairs a shop's user data with a warranty operation in one mutable object.
 */
using SellOutApp.Core.Model;

namespace SellOutApp.Core.ViewModels.Parameters
{
    public class ScanNavigationParameter
    {
        public ShopUserData ShopUserData { get; set; }
        public WarrantyOperation Operation { get; set; }
    }
}
