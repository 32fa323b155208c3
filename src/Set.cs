/*
 * An unordered collection without duplicates.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Wraps a HashSet, so adding an existing item or removing a missing one does nothing, and
/// enumeration order is undefined.
/// </summary>
public class Set<T> : IEnumerable<T>
{
    private HashSet<T> mItems = new HashSet<T>();

    public int Count { get { return mItems.Count; } }

    public void Add(T item) { mItems.Add(item); }
    public void Remove(T item) { mItems.Remove(item); }
    /// <summary>
    /// Writes from index 0 and throws if the array is shorter than Count.
    /// </summary>
    public void CopyTo(T[] array) { mItems.CopyTo(array); }

    public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
}
