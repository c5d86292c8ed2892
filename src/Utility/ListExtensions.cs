using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// Drops the items past the first maxCount.
    /// </summary>
    public static void Truncate<T>(this List<T> list, int maxCount)
    {
        if (list.Count > maxCount)
        {
            list.RemoveRange(maxCount, list.Count - maxCount);
        }
    }
}
