using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class ListExtensions
{
    /// <summary>
    /// Puts the items of the list in a random order.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        Random.Shared.Shuffle(CollectionsMarshal.AsSpan(list));
    }
}
