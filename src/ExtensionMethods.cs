/*
 * General helpers for dictionaries, lists, strings and types.
 */
using System.Collections.Generic;

public static class ExtensionMethods
{
    /// <summary>
    /// The keys and values come out index-aligned, in the dictionary's enumeration order.
    /// </summary>
    public static void CopyTo<K, V>(this Dictionary<K, V> dictionary, out K[] keys, out V[] values)
    {
        keys = new K[dictionary.Count];
        values = new V[dictionary.Count];
        int i = 0;
        foreach (KeyValuePair<K, V> kvp in dictionary)
        {
            keys[i] = kvp.Key;
            values[i] = kvp.Value;
            i++;
        }
    }

    public static void CopyFrom<K, V>(this Dictionary<K, V> dictionary, K[] keys, V[] values)
    {
        if (keys == null || values == null)
        {
            return;
        }

        // Pairs up to the shorter array and overwrites existing keys. For example, keys {a,b,c}
        // with values {1,2} set a=1 and b=2 and ignore c. Null arrays do nothing.
        int count = System.Math.Min(keys.Length, values.Length);
        for (int i = 0; i < count; i++)
        {
            dictionary[keys[i]] = values[i];
        }
    }

    public static void Update<K, V>(this IDictionary<K, V> dictionary, K key, V value)
    {
        dictionary[key] = value;
    }

    public static void Update<K, V>(this IDictionary<K, V> dictionary, KeyValuePair<K, V> kvp)
    {
        dictionary[kvp.Key] = kvp.Value;
    }

    public static V GetValueOrDefault<K, V>(this Dictionary<K, V> dictionary, K key)
    {
        V value;
        // A null dictionary or a missing key both give default(V).
        if (dictionary != null && dictionary.TryGetValue(key, out value))
        {
            return value;
        }
        return default(V);
    }

    public static bool IsEmpty<T>(this ICollection<T> collection)
    {
        return collection.Count == 0;
    }

    public static T GetFirst<T>(this IList<T> list)
    {
        return list.Count > 0 ? list[0] : default(T);
    }

    public static T GetLast<T>(this IList<T> list)
    {
        return list.Count > 0 ? list[list.Count - 1] : default(T);
    }

    /// <summary>
    /// For value types, the item never compares to null, so it is always added.
    /// </summary>
    public static void AddIfNotNull<T>(this ICollection<T> collection, T item)
    {
        if (item != null)
        {
            collection.Add(item);
        }
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        // Fisher–Yates shuffle. Random.Range's int maximum is exclusive, so j falls between 0 and
        // i. For a list of 3, i=2 picks j from 0 to 2, then i=1 picks from 0 to 1.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T value = list[i];
            list[i] = list[j];
            list[j] = value;
        }
    }

    public static string RemoveSubstring(this string text, string substring)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(substring))
        {
            return text;
        }
        // Removes every occurrence; for example, "a-b-c" with "-" becomes "abc".
        return text.Replace(substring, string.Empty);
    }

    public static bool ImplementsInterface(this System.Type type, System.Type interfaceType)
    {
        // Returns false for a non-interface or for the interface itself. An interface that derives
        // from another, such as IList<int> and ICollection<int>, counts as implementing it.
        return interfaceType.IsInterface && type != interfaceType && interfaceType.IsAssignableFrom(type);
    }
}
