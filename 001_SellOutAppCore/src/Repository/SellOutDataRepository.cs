/*
 * Keeps sell-out records in the storage layer under each record's TransactionId. The list,
 * delete-all and unsent-count operations load every stored record and filter it in memory.
 */
using SellOutApp.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SellOutApp.Core.Repository
{
    public class SellOutDataRepository : ISellOutDataRepository
    {
        private readonly IStorageRepository _storageRepository;

        public SellOutDataRepository(IStorageRepository storageRepository)
        {
            _storageRepository = storageRepository;
        }

        public async Task Save(SellOutData sellOutData)
        {
            await _storageRepository.SaveAsync(sellOutData.TransactionId, sellOutData);
        }

        public IEnumerable<SellOutData> GetSellOuts()
        {
            // Runs the load on the thread pool and blocks until it finishes. A failure surfaces
            // from Result as an AggregateException.
            return Task.Run(() => _storageRepository.GetAllAsync<SellOutData>()).Result;
        }

        public async Task Delete(SellOutData sellOutData)
        {
            await _storageRepository.DeleteAsync<SellOutData>(key: sellOutData.TransactionId);
        }

        public async Task DeleteAll(SyncStatus? status = null)
        {
            var sellouts = await _storageRepository.GetAllAsync<SellOutData>();

            // With no status, every loaded record is deleted. With a status, only records whose
            // SyncStatus matches are deleted, so Sent removes the sent ones and keeps the rest.
            await _storageRepository.DeleteAsync<SellOutData>(sellouts
                .Where(x => (status.HasValue ? x.SyncStatus == status.Value : true))
                .Select(i => i.TransactionId));
        }
        public async Task<int> CountNotSentItems()
        {
            var sellouts = await _storageRepository.GetAllAsync<SellOutData>();
            // Counts every status other than Sent.
            return sellouts.Count(x => x.SyncStatus != SyncStatus.Sent);
        }
    }
}
