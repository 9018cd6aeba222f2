using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JetBrains.Annotations;

[Serializable]
public class PriorityQueue<TPriority, TValue> : ICollection<KeyValuePair<TPriority, TValue>>,
                                                 ICollection
    where TPriority : IEquatable<TPriority>, IComparable<TPriority>
{
    /// <summary>
    /// Binary min-heap stored from index 1; index 0 holds a dummy entry, so Parent(i) = i/2 and the
    /// children are 2i and 2i+1. With items at 1..5, the parent of 5 is 2.
    /// </summary>
    private readonly List<KeyValuePair<TPriority, TValue>> heap;

    /// <summary>
    ///     The default constructor.
    /// </summary>
    public PriorityQueue()
    {
        heap = new List<KeyValuePair<TPriority, TValue>> { new KeyValuePair<TPriority, TValue>() };
    }

    /// <summary>
    ///     A constructor for creating a pre-allocated heap but keeps the list empty at start.
    /// </summary>
    /// <param name="capacity">The capacity of the heap.</param>
    public PriorityQueue(int capacity)
    {
        heap = new List<KeyValuePair<TPriority, TValue>>(capacity) { new KeyValuePair<TPriority, TValue>() };
    }

    /// <summary>
    ///     Gets the number of items within the heap.
    /// </summary>
    public int Count
    {
        // The dummy entry at index 0 is excluded, so Count is also the index of the last item.
        get { return heap.Count - 1; }
    }

    /// <summary>
    /// Enqueue a node to the priority queue.  Lower values are placed in front.
    /// </summary>
    public void Enqueue([NotNull] TPriority priority, [CanBeNull] TValue item)
    {
        // For value-type priorities such as float this check is never true.
        if (priority == null)
        {
            throw new ArgumentNullException("priority");
        }

        int itemIndex = heap.Count;
        heap.Add(new KeyValuePair<TPriority, TValue>(priority, item));
        PercolateUp(itemIndex, heap[itemIndex]);
    }

    /// <summary>
    /// Dequeue the front node from the priority queue.
    /// </summary>
    public TValue Dequeue()
    {
        // On an empty queue, heap[1] is out of range and throws.
        TValue frontItem = heap[1].Value;
        KeyValuePair<TPriority, TValue> lastItem = heap[Count];
        // Removes the last slot. The old last item then sinks down from the root, filling the hole
        // left by the front item.
        heap.RemoveAt(Count);

        if (heap.Count > 1)
        {
            PercolateDown(1, lastItem);
        }

        return frontItem;
    }

    /// <summary>
    /// Returns the head of the queue, without removing it (use Dequeue() for that).
    /// </summary>
    [Pure]
    public TValue Peek()
    {
        return heap[1].Value;
    }

    /// <summary>
    /// Returns true if an element exists in the queue.
    /// </summary>
    [Pure]
    public bool Contains(TValue item)
    {
        // Index 0 is the dummy slot, so only indices of 1 or more count as found.
        return this.FindIndex(item) > 0;
    }

    /// <summary>
    /// Returns the priority if the given item.
    /// If there are more than one item with the given vaue in the kvp, then the first
    /// one will have its priority returned.
    /// </summary>
    /// <exception cref="ArgumentException">If the item is not found.</exception>
    [NotNull, Pure]
    public TPriority GetPriority(TValue item)
    {
        int itemIndex = this.FindIndex(item);
        if (itemIndex < 1)
        {
            throw new ArgumentException("The given value was not found in the queue.");
        }

        return heap[itemIndex].Key;
    }

    /// <summary>
    /// Finds the index of the first occurrence of the given item.
    /// </summary>
    /// <returns>The index of the first matching item or -1 if the item was not found.</returns>
    [Pure]
    private int FindIndex(TValue item)
    {
        for (int i = 1; i < heap.Count; ++i)
            if (Equals(item, heap[i].Value))
            {
                return i;
            }

        return -1;
    }

    /// <summary>
    /// Updates the priority of the first occurrence of the given item.
    /// </summary>
    /// <param name="item">The item to change.</param>
    /// <param name="newPriority">The value's new priority.</param>
    /// <returns>True if an item was updated and false if the item wasn't found.</returns>
    public bool UpdatePriority(TValue item, [NotNull] TPriority newPriority)
    {
        if (newPriority == null)
        {
            throw new ArgumentNullException("newPriority");
        }

        int itemIndex = this.FindIndex(item);
        if (itemIndex <= 0)
        {
            return false;
        }

        // An equal priority needs no move, because the item's heap position stays valid.
        if (!heap[itemIndex].Key.Equals(newPriority))
        {
            KeyValuePair<TPriority, TValue> changedItem = new KeyValuePair<TPriority, TValue>(newPriority,
                                                                                              heap[itemIndex].Value);
            KeyValuePair<TPriority, TValue> oldItem = heap[itemIndex];

            // A lower value means a higher priority here, so a smaller new key moves the item up.
            if (newPriority.CompareTo(oldItem.Key) < 0)
            {
                // The new priority is higher. Percolate up.
                PercolateUp(itemIndex, changedItem);
            }
            else
            {
                // The new priority is lower. Percolate down.
                PercolateDown(itemIndex, changedItem);
            }
        }

        return true;
    }

    /// <summary>
    /// Removes the first occurrence of an item from the queue.
    /// </summary>
    /// <returns>True if the item is successfully removed; otherwise, false. This method also returns false if item was not found.</returns>
    public bool Remove(TValue item)
    {
        int itemIndex = this.FindIndex(item);

        if (itemIndex <= 0)
        {
            return false;
        }

        RemoveAt(itemIndex);
        return true;
    }

    /// <summary>
    /// Clears the priority queue - removing all values.
    /// </summary>
    public void Clear()
    {
        // Only thing is to clear the heap and to initialize it with the default empty value.
        heap.Clear();
        // The dummy entry at index 0 must be restored, or Count and the index arithmetic would be
        // off by one.
        heap.Add(new KeyValuePair<TPriority, TValue>());
    }

    /// <summary>
    /// Returns the string representation of this <see cref="PriorityQueue{TPriority,TValue}"/>.
    /// </summary>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 1; i < heap.Count; i++)
        {
            builder.AppendFormat("\n->(P: {0} - V: {1})", heap[i].Key, heap[i].Value);
        }

        builder.AppendFormat("\nCount: {0}", Count);

        return builder.ToString();
    }

    /// <summary>
    /// Returns an IEnumerator{KeyValuePair{TPriority, TValue}} over this <see cref="PriorityQueue{TPriority,TValue}"/>
    /// </summary>
    public IEnumerator<KeyValuePair<TPriority, TValue>> GetEnumerator()
    {
        IEnumerator<KeyValuePair<TPriority, TValue>> enumerator = heap.GetEnumerator();
        // Skips the dummy at index 0. Items come out in heap order, not priority order.
        enumerator.MoveNext();
        return enumerator;
    }

    public void RemoveAt(int index)
    {
        // Overwriting with the last item and then shrinking keeps the array compact. When index is
        // the last slot, the shrink alone removes it and the early return below applies.
        heap[index] = heap[Count];
        heap.RemoveAt(Count);

        if (index >= heap.Count)
            return;

        // If the new item at index has a lower priority than it's parent, then we percolate it up. Else we can percolate it down.
        if (!IsRoot(index) && HigherPriority(heap[index], heap[Parent(index)]))
            PercolateUp(index, heap[index]);
        else
            PercolateDown(index, heap[index]);
    }

    private void PercolateUp(int index, KeyValuePair<TPriority, TValue> item)
    {
        var itemToBubbleUp = item;
        while (!IsRoot(index))
        {
            // Take the parent node
            int parentNodeIndex = Parent(index);
            if (!HigherPriority(itemToBubbleUp, heap[parentNodeIndex]))
            {
                break; // Parent node has a higher than or equal to value -> stop bubbling
            }

            heap[index] = heap[parentNodeIndex];
            index = parentNodeIndex;
        }

        heap[index] = itemToBubbleUp;
    }

    private void PercolateDown(int index, KeyValuePair<TPriority, TValue> item)
    {
        while (true)
        {
            // Left child
            int firstChildIndex = index * 2;

            // Right child
            int secondChildIndex = firstChildIndex + 1;

            // A child only moves up when it is strictly smaller than item, so ties stop the sift
            // and keep it stable.
            bool validFirstChild = firstChildIndex < heap.Count && HigherPriority(heap[firstChildIndex], item);
            if (secondChildIndex < heap.Count)
            {
                // When both children beat item, the smaller one wins the slot, which keeps the
                // heap property for the other child.
                if (validFirstChild
                        ? HigherPriority(heap[secondChildIndex], heap[firstChildIndex])
                        : HigherPriority(heap[secondChildIndex], item))
                {
                    heap[index] = heap[secondChildIndex];
                    index = secondChildIndex;
                    continue;
                }
            }

            if (!validFirstChild)
            {
                break;
            }

            heap[index] = heap[firstChildIndex];
            index = firstChildIndex;
        }

        heap[index] = item;
    }

    private static bool HigherPriority(KeyValuePair<TPriority, TValue> leftItem,
                                       KeyValuePair<TPriority, TValue> rightItem)
    {
        return leftItem.Key.CompareTo(rightItem.Key) < 0;
    }

    /// <summary>Whether the index given is the root index.</summary>
    /// <param name="index">The index to check.</param>
    /// <returns>true if index is the root; otherwise, false.</returns>
    private static bool IsRoot(int index)
    {
        return index == 1;
    }

    /// <summary>
    /// Returns the index of the given element's parent.
    /// </summary>
    private static int Parent(int index)
    {
        return index / 2;
    }

    bool ICollection<KeyValuePair<TPriority, TValue>>.Remove(KeyValuePair<TPriority, TValue> item)
    {
        int itemIndex = FindIndex(item.Value);
        if (itemIndex <= 0 || !heap[itemIndex].Key.Equals(item.Key))
        {
            return false;
        }

        RemoveAt(itemIndex);
        return true;
    }

    void ICollection<KeyValuePair<TPriority, TValue>>.Add(KeyValuePair<TPriority, TValue> item)
    {
        Enqueue(item.Key, item.Value);
    }

    bool ICollection<KeyValuePair<TPriority, TValue>>.Contains(KeyValuePair<TPriority, TValue> item)
    {
        int itemIndex = FindIndex(item.Value);
        return itemIndex > 0 && heap[itemIndex].Key.Equals(item.Key) && Equals(heap[itemIndex].Value, item.Value);
    }

    bool ICollection<KeyValuePair<TPriority, TValue>>.IsReadOnly
    {
        get { return ((ICollection<KeyValuePair<TPriority, TValue>>)heap).IsReadOnly; }
    }

    object ICollection.SyncRoot
    {
        get { return ((ICollection)heap).SyncRoot; }
    }

    bool ICollection.IsSynchronized
    {
        get { return ((ICollection)heap).IsSynchronized; }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    void ICollection.CopyTo(Array array, int index)
    {
        ((ICollection)heap.GetRange(1, Count)).CopyTo(array, index);
    }

    void ICollection<KeyValuePair<TPriority, TValue>>.CopyTo(KeyValuePair<TPriority, TValue>[] array, int arrayIndex)
    {
        // Skips the dummy at index 0, so the array gets Count entries.
        heap.CopyTo(1, array, arrayIndex, Count);
    }
}
