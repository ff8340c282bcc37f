/*
 * Tests ShopRepository over MemoryStorageRepository. Shops are stored through Update or Save, and
 * the tests then check four things: the selected shop falls back when its stored id is gone, saves
 * made one after another are all kept, a brand's shop is looked up within the same ShopMasterId
 * group, and Forget removes a shop. Stored returns the storage as well as the repository, so a
 * test can write keys directly or open a second repository over the same data.
 */
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using Xunit;

namespace SellOutApp.Tests.Core
{
    public class ShopRepositoryTests
    {
        static Shop NewShop(int id, string brand, int? master) =>
            new Shop { Id = id, Name = "Shop " + id, ERPNumber = "E" + id, ShopMasterId = master, Brand = new Brand { Code = brand } };

        /// <summary>
        /// Group001 and Group003 share master id 900, so they form one group. The two Alone shops
        /// have no master id.
        /// </summary>
        static readonly Shop Group001 = NewShop(1, "001", 900);
        static readonly Shop Group003 = NewShop(2, "003", 900);
        static readonly Shop Alone003 = NewShop(3, "003", null);
        static readonly Shop Alone001 = NewShop(4, "001", null);

        static async Task<(MemoryStorageRepository, ShopRepository)> Stored(params Shop[] shops)
        {
            var storage = new MemoryStorageRepository();
            var repository = new ShopRepository(storage);
            await repository.Update(shops.ToList());
            return (storage, repository);
        }

        [Fact]
        public async Task Selected_falls_back_to_the_first_shop_when_the_stored_id_is_gone()
        {
            var (storage, _) = await Stored(Group001, Group003);
            // The key "selected_shop_id" is written directly with id 99, which no stored shop has.
            // A fresh repository over this storage then selects the first stored shop, Group001.
            await storage.SaveAsync("selected_shop_id", 99);

            Assert.Equal(Group001, new ShopRepository(storage).Selected);
        }

        [Fact]
        public void Shops_saved_one_after_another_are_all_stored_when_Save_returns()
        {
            // Each write takes 50 ms. The two Save calls are not awaited, so GetShops lists both
            // shops only if each Save has stored its shop by the time it returns.
            var repository = new ShopRepository(new MemoryStorageRepository { WriteDelay = 50 });

            repository.Save(Group001);
            repository.Save(Group003);

            Assert.Equal(new[] { Group001, Group003 }, repository.GetShops());
        }

        [Fact]
        public async Task GetRelatedBrandShop_finds_the_shop_of_the_brand_in_the_same_group_only()
        {
            var (_, repository) = await Stored(Group001, Group003, Alone003, Alone001);

            Assert.Equal(Group003, repository.GetRelatedBrandShop(Group001, "003"));
            // Asking for the given shop's own brand returns that very instance (Same, not just
            // Equal).
            Assert.Same(Group001, repository.GetRelatedBrandShop(Group001, "001"));
            // Master id 0 forms a group of its own: no stored 003 shop has master 0 (Alone003's is
            // null), so the result is null.
            Assert.Null(repository.GetRelatedBrandShop(NewShop(5, "001", 0), "003"));
            Assert.Null(repository.GetRelatedBrandShop(Alone001, "003")); // no group: Alone003 is another shop
        }

        [Fact]
        public async Task Forget_removes_a_loaded_copy_and_the_selection_falls_back()
        {
            var (_, repository) = await Stored(Group001, Group003);
            repository.Selected = Group001;

            // Forget gets a loaded copy, not the Group001 instance, and still removes Group001.
            // The selection, which was Group001, then falls back to the remaining shop, Group003.
            await repository.Forget(repository.GetShops().First());

            Assert.Equal(new[] { Group003 }, repository.GetShops());
            Assert.Equal(Group003, repository.Selected);
        }
    }
}
