/*
 * A List that raises Changed with the affected index when an item is set by index or appended with
 * Add.
 */
using System;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// new only hides List's members, so calls made through a List&lt;T&gt; or IList&lt;T&gt;
    /// reference, and Insert, Remove or AddRange, raise nothing.
    /// </summary>
    public class ObservedList<T> : List<T>
    {
        public event Action<int> Changed;

        public new T this[int index]
        {
            get { return base[index]; }
            set
            {
                base[index] = value;
                if (Changed != null)
                {
                    Changed(index);
                }
            }
        }

        public new void Add(T item)
        {
            base.Add(item);
            if (Changed != null)
            {
                Changed(Count - 1);
            }
        }
    }
}
