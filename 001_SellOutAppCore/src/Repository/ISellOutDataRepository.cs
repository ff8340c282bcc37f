using System.Collections.Generic;
using System.Threading.Tasks;
using SellOutApp.Core.Model;

namespace SellOutApp.Core.Repository
{
    public interface ISellOutDataRepository
    {
        Task Save(SellOutData sellOutData);

        IEnumerable<SellOutData> GetSellOuts();

        Task Delete(SellOutData sellOutData);

        /// <summary>
        /// Deletes every record, or only those with the given status.
        /// </summary>
        Task DeleteAll(SyncStatus? status = null);

        Task<int> CountNotSentItems();
    }
}
