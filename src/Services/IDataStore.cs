/*
 * Generic async store keyed by string id; writes report success as a bool, and listing can request
 * a forced refresh.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrareVia.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
