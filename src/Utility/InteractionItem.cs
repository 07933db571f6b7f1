using DrareVia.Enums;
using System;
using System.Collections.Generic;

namespace DrareVia.Utility
{
    /// <summary>
    /// Items are pooled: GetItem reuses a returned item when there is one, and PutItem returns an
    /// item to the pool and hands the same item back, so the caller can still remove it from its
    /// list.
    /// </summary>
    public sealed class InteractionItem
    {
        private static readonly Stack<InteractionItem> _pool = new Stack<InteractionItem>();
        private static readonly object _poolLocker = new object();

        private InteractionItem()
        {
        }

        public Guid Id { get; private set; }
        public InteractionType Type { get; private set; }
        public InteractionState State { get; private set; }

        public static InteractionItem GetItem(Guid id, InteractionType type, InteractionState state)
        {
            InteractionItem item;
            lock (_poolLocker)
            {
                item = _pool.Count > 0 ? _pool.Pop() : new InteractionItem();
            }

            item.Id = id;
            item.Type = type;
            item.State = state;
            return item;
        }

        /// <summary>
        /// A null item (none found) is handed back as is and not pooled.
        /// </summary>
        public static InteractionItem PutItem(InteractionItem item)
        {
            if (item != null)
            {
                lock (_poolLocker)
                {
                    _pool.Push(item);
                }
            }

            return item;
        }
    }
}
