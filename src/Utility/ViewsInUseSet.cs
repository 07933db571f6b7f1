/*
 * Reference-counted set of views: each add raises a per-view counter and each remove lowers it,
 * and the view leaves the set only when its count reaches zero. The batch methods raise
 * CollectionChanged once per call with the whole sequence passed in, including nulls and views
 * whose count merely changed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DrareVia.Utility
{
    public sealed class ViewsInUseSet
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private readonly Dictionary<View, int> _viewsSet = new Dictionary<View, int>();

        /// <summary>
        /// Snapshot list of the distinct views that currently have a positive count.
        /// </summary>
        public IReadOnlyList<View> Views => _viewsSet.Keys?.ToList();

        public void AddRange(IEnumerable<View> views)
        {
            foreach (var view in views.Where(x => x != null))
            {
                Add(view);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, views));
        }

        public void RemoveRange(IEnumerable<View> views)
        {
            foreach (var view in views)
            {
                Remove(view);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, views));
        }

        public bool Contains(View view)
        {
            return (view != null) && _viewsSet.ContainsKey(view);
        }

        private void Add(View view)
        {
            // Example: adding the same view in two AddRange calls leaves its count at 2, so a
            // single RemoveRange containing it keeps it in Views.
            _viewsSet[view] = Contains(view) ? _viewsSet[view] + 1 : 1;
        }

        private void Remove(View view)
        {
            // Null views and views that are not present are ignored.
            if (!Contains(view))
            {
                return;
            }

            var count = _viewsSet[view] - 1;

            if(count > 0)
            {
                _viewsSet[view] = count;
                return;
            }

            // The count fell to zero, so the view leaves Views and Contains returns false for it
            // afterwards.
            _viewsSet.Remove(view);
        }
    }
}
