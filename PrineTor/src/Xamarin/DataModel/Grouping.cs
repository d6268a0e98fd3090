using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Grupo de una lista agrupada.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items)
            : base(items)
        {
            Key = key;
        }
    }
}
