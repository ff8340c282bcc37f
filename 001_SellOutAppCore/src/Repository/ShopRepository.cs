/*
 * Keeps the paired shop list and the selected shop id in the storage layer under two fixed keys.
 * The selected id is cached in a field and read from storage while that field is 0; Selected then
 * resolves the id against the current shop list. Save, Update and Forget each rewrite the whole
 * stored list.
 */
using SellOutApp.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SellOutApp.Core.Repository
{
    public class ShopRepository : IShopRepository
    {
        private readonly IStorageRepository _storageRepository;

        private static string KEY_shopsList => "shops_list";
        private static string KEY_selectedShopId => "selected_shop_id";

        /// <summary>
        /// 0 means the id is not loaded or no shop is chosen. The getter reads storage again as
        /// long as it stays 0.
        /// </summary>
        private int selectedShopId;

        public ShopRepository(IStorageRepository storageRepository)
        {
            _storageRepository = storageRepository;
        }

        public Shop Selected
        {
            get
            {
                if (this.selectedShopId == 0)
                {
                    try
                    {
                        this.selectedShopId = Task.Run(() => _storageRepository.LoadAsync<int>(key: KEY_selectedShopId)).Result;
                    }
                    catch
                    {
                        this.selectedShopId = 0;
                    }
                }

                var shops = this.GetShops();
                // Falls back to the first shop when the id matches none: a stored id of 9 with
                // shops 3 and 7 gives shop 3. With no shops the result is null.
                var shop = shops.FirstOrDefault(s => s?.Id == this.selectedShopId) ?? shops.FirstOrDefault();

                return shop;
            }
            set
            {
                // A null value takes the first stored shop's id, or 0 when there are no shops.
                this.selectedShopId = value?.Id ?? (this.GetShops()?.FirstOrDefault()?.Id ?? 0);
                this._storageRepository.SaveAsync(key: KEY_selectedShopId, this.selectedShopId);
            }
        }

        public void Save(Shop shop)
        {
            var shops = GetShops();
            // Appends without checking for an existing shop with the same Id.
            shops.Add(shop);
            // Waits for the write, so the next Save or GetShops reads this list and a failed write
            // reaches the caller.
            Task.Run(() => _storageRepository.SaveAsync(key: KEY_shopsList, value: shops)).Wait();
        }

        public async Task Update(IEnumerable<Shop> shops)
        {
            await _storageRepository.SaveAsync(key: KEY_shopsList, shops);
        }

        public IList<Shop> GetShops()
        {
            try
            {
                return Task.Run(() => _storageRepository.LoadAsync<List<Shop>>(key: KEY_shopsList)).Result;
            }
            catch
            {
                // Any load failure yields an empty list, so callers never see the exception.
                return new List<Shop>();
            }
        }

        public Shop GetRelatedBrandShop(Shop selectedShop, string brandCode)
        {
            // selectedShop and its Brand must not be null. A shop whose master id is null or 0 has
            // no related shops. For a shop with master 12 and brand A, asking for brand B returns
            // the shop with master 12 and brand B, or null.
            if (selectedShop.Brand.Code == brandCode)
            {
                return selectedShop;
            }
            else if ((selectedShop.ShopMasterId ?? 0) == 0)
            {
                return null;
            }

            return GetShops()
                .Where(s => s.ShopMasterId == selectedShop.ShopMasterId
                            && s.Brand?.Code == brandCode)
                .FirstOrDefault();
        }

        public async Task Forget(Shop shop)
        {
            // Clearing the cached id makes the next Selected read go back to storage.
            this.selectedShopId = this.selectedShopId == shop.Id ? 0 : this.selectedShopId;
            var shops = this.GetShops();
            // If the shop is not in the list, the list is unchanged but is still written back.
            shops.Remove(shop);

            await _storageRepository.SaveAsync(key: KEY_shopsList, value: shops);
        }
    }
}
