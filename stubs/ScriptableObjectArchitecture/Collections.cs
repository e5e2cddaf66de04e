// Stand-in for ScriptableObjectArchitecture collections: an asset holding a live list; Add skips items already present unless duplicates are allowed.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjectArchitecture
{
    public class Collection<T> : ScriptableObject, IEnumerable<T>
    {
        [SerializeField] List<T> _list = new List<T>();

        public IList List => _list;
        public int Count => _list.Count;
        public T this[int index] => _list[index];

        public void Add(T item) => Add(item, false);
        public void Add(T item, bool allowDuplicates) { if (allowDuplicates || !_list.Contains(item)) _list.Add(item); }
        public void Remove(T item) => _list.Remove(item);
        public bool Contains(T item) => _list.Contains(item);
        public void Clear() => _list.Clear();

        public IEnumerator<T> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }

    public class IntCollection : Collection<int> { }
    public class StringCollection : Collection<string> { }
    public class GameObjectCollection : Collection<GameObject> { }
}
