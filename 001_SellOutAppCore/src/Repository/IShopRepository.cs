using System.Collections.Generic;
using System.Threading.Tasks;
using SellOutApp.Core.Model;

namespace SellOutApp.Core.Repository
{
    public interface IShopRepository
    {
        /// <summary>
        /// The chosen shop, or the first stored one.
        /// </summary>
        Shop Selected { get; set; }

        void Save(Shop shop);

        Task Update(IEnumerable<Shop> shops);

        IList<Shop> GetShops();

        /// <summary>
        /// The shop of the given brand that shares selectedShop's ShopMasterId, or null.
        /// </summary>
        Shop GetRelatedBrandShop(Shop selectedShop, string brandCode);

        Task Forget(Shop shop);
    }
}
