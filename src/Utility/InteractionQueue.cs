/*
 * Keeps an ordered, lock-guarded list of interaction entries identified by Guid, each tagged with
 * a type flag and a state flag, and every method takes the same lock. Entries are created through
 * InteractionItem.GetItem when added and handed to InteractionItem.PutItem when removed by id.
 * Callers can fetch the oldest entry matching flag masks or check whether the newest entry of
 * given types carries a given id.
 */
using DrareVia.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrareVia.Utility
{
    public sealed class InteractionQueue
    {
        private readonly List<InteractionItem> _queue = new List<InteractionItem>();
        private readonly object _queueLocker = new object();

        public InteractionItem GetFirstItem(InteractionType type = InteractionType.User | InteractionType.Auto, InteractionState state = InteractionState.Regular | InteractionState.Removing)
        {
            lock (_queueLocker)
            {
                // HasFlag on the mask is true when the item's flag bits are all contained in it,
                // so the default masks, which combine both values of each flag, return the oldest
                // entry regardless of flags.
                return _queue.FirstOrDefault(i => type.HasFlag(i.Type) && state.HasFlag(i.State));
            }
        }

        public void Add(Guid id, InteractionType type, InteractionState state = InteractionState.Regular)
        {
            lock (_queueLocker)
            {
                _queue.Add(InteractionItem.GetItem(id, type, state));
            }
        }

        public void Remove(Guid id)
        {
            lock (_queueLocker)
            {
                var item = _queue.FirstOrDefault(i => i.Id == id);
                _queue.Remove(InteractionItem.PutItem(item));
            }
        }

        public bool CheckLastId(Guid id, InteractionType type = InteractionType.User | InteractionType.Auto)
        {
            lock (_queueLocker)
            {
                // Only entries whose type fits the mask are considered, and the newest of them is
                // compared by Id.
                return _queue.LastOrDefault(i => type.HasFlag(i.Type)).Id == id;
            }
        }
    }
}
