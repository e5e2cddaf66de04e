/*
 * Keeps an ordered list of key-value choices. Add appends without checking for duplicate keys, and
 * keys are compared with ==. As a result, Get_Value and Remove both act on the first entry whose
 * key matches, and Get_List returns the list itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Doublsb.Dialog
{
    public class DialogSelect
    {
        List<DialogSelectItem> ItemList;
        public DialogSelect() { ItemList = new List<DialogSelectItem>(); }
        public int Count { get { return ItemList.Count; } }
        public DialogSelectItem GetByIndex(int index)
        {
            return ItemList[index];
        }
        public List<DialogSelectItem> Get_List()
        {
            return ItemList;
        }
        public string Get_Value(string Key)
        {
            // The key must be present: otherwise Find returns null and reading Value throws
            // NullReferenceException.
            return ItemList.Find((var) => { return var.isSameKey(Key); }).Value;
        }
        public void Clear() { ItemList.Clear(); }
        public void Add(string Key, string Value) { ItemList.Add(new DialogSelectItem(Key, Value)); }
        public void Remove(string Key)
        {
            var item = ItemList.Find((var) => { return var.isSameKey(Key); });
            if (item != null)
            {
                ItemList.Remove(item);
            }
        }
    }
    public class DialogSelectItem
    {
        public string Key;
        public string Value;

        public bool isSameKey(string key)
        {
            return Key == key;
        }

        public DialogSelectItem(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
