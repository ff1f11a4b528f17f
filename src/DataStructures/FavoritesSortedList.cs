/*
 * Makes Clone return a FavoritesSortedList rather than a plain SortedList. It copies every entry
 * from a base clone while holding a lock on the source list.
 */
using System;
using System.Collections;

namespace Com.PeltaTia.DataStructures {
  [Serializable]
  public class FavoritesSortedList : SortedList {
    private SortedList BaseClone() {
      return (SortedList)base.Clone();
    }
    private void BaseAdd(object key, object value) {
      base.Add(key, value);
    }
    public override object Clone() {
      FavoritesSortedList favoritesClone = new FavoritesSortedList();
      lock (this) {
        SortedList thisClone = BaseClone();
        foreach (DictionaryEntry entry in thisClone) {
          favoritesClone.BaseAdd(entry.Key, entry.Value);
        }
        return favoritesClone;
      }
    }
  }
}
