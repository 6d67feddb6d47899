// Stand-in for NGUI's BetterList<T>: a growable array with a public size.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
    T[] buffer = new T[8];
    public int size;

    public T this[int i]
    {
        // Indices at or past size throw here; NGUI's indexer reads the backing array directly.
        get { if (i < 0 || i >= size) throw new IndexOutOfRangeException(); return buffer[i]; }
        set { if (i < 0 || i >= size) throw new IndexOutOfRangeException(); buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (size == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
        buffer[size++] = item;
    }

    public bool Remove(T item)
    {
        EqualityComparer<T> cmp = EqualityComparer<T>.Default;
        for (int i = 0; i < size; i++)
        {
            if (!cmp.Equals(buffer[i], item)) continue;
            size--;
            Array.Copy(buffer, i + 1, buffer, i, size - i);
            buffer[size] = default(T);
            return true;
        }
        return false;
    }

    public void Clear()
    {
        Array.Clear(buffer, 0, size);
        size = 0;
    }
}
