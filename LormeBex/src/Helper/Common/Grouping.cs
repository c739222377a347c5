using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LormeBex.Helper.Common
{
    /// <summary>
    /// One group of a grouped ListView: its key and its items.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items) : base(items)
        {
            Key = key;
        }
    }
}
