/*
 * GradientStop holds an offset that is clamped into the range 0 to 1. GradientStopCollection is an
 * IList over a private List that passes every operation straight through, except that Add, Insert
 * and Remove reject null with ArgumentNullException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DrareVia.Styles
{
	public class GradientStop
	{
		float offset;
		public float Offset
		{
			get => offset;
			set
			{
				// Out-of-range values are clamped, not rejected, so 1.5 is stored as 1 and -0.2 is
				// stored as 0. NaN fails both comparisons and is stored unchanged.
				if (value > 1) { value = 1; }
				else if (value < 0) { value = 0; }
				offset = value;
			}
		}
	}

	public class GradientStopCollection : IList<GradientStop>
	{
		readonly IList<GradientStop> _internalList;

		public int Count
		{
			get { return _internalList.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public GradientStop this[int index]
		{
			get { return _internalList[index]; }
			// The indexer setter has no null check, unlike Add and Insert, so a null can be stored
			// through it.
			set { _internalList[index] = value; }
		}

		public GradientStopCollection()
		{
			_internalList = new List<GradientStop>();
		}

		public int IndexOf(GradientStop item)
		{
			return _internalList.IndexOf(item);
		}

		public void Insert(int index, GradientStop item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			_internalList.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			_internalList.RemoveAt(index);
		}

		public void Add(GradientStop item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			_internalList.Add(item);
		}

		public void Clear()
		{
			_internalList.Clear();
		}

		public bool Contains(GradientStop item)
		{
			return _internalList.Contains(item);
		}

		public void CopyTo(GradientStop[] array, int arrayIndex)
		{
			_internalList.CopyTo(array, arrayIndex);
		}

		public bool Remove(GradientStop item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			// Null is rejected here, even though List.Remove would simply return false for it.
			return _internalList.Remove(item);
		}

		public IEnumerator<GradientStop> GetEnumerator()
		{
			return _internalList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _internalList.GetEnumerator();
		}
	}
}
