using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Like a dictionary, but also keeps a list so we can have less garbage access and such in the list
/// </summary>
/// <typeparam name="K"></typeparam>
/// <typeparam name="T"></typeparam>
public class ZenmevelSparseLookup<K, T> {
    public ZenmevelSparseLookup() : this(0) {
    }

    /// <summary>
    /// The dictionary and list share the same pair objects. The list keeps insertion order until
    /// Sort is called.
    /// </summary>
    readonly Dictionary<K,ZenmevelSparseLookupPair<K,T>> internalCollection = null;
    readonly List<ZenmevelSparseLookupPair<K,T>> internalList = null;
    public ZenmevelSparseLookup(int Capacity) {
        if ( Capacity > 0 ) {
            internalCollection = new Dictionary<K,ZenmevelSparseLookupPair<K,T>>(Capacity);
            internalList = new List<ZenmevelSparseLookupPair<K,T>>( Capacity );
        } else {
            internalCollection = new Dictionary<K,ZenmevelSparseLookupPair<K,T>>();
            internalList = new List<ZenmevelSparseLookupPair<K,T>>();
        }
    }

    /// <summary>
    /// For afterserver Version of Support..  Just CreateNew because lazy anyway.
    /// </summary>
    /// <returns></returns>
    public static ZenmevelSparseLookup<K, T> Create() {
        ZenmevelSparseLookup<K, T> referenceListLookup = new ZenmevelSparseLookup<K,T>( 0 );
        return referenceListLookup;
    }

    /// <summary>
    /// For afterserver Version of Support..  Just CreateNew because lazy anyway.
    /// </summary>
    /// <returns></returns>
    public static ZenmevelSparseLookup<K, T> Create( int Capacity ) {
        ZenmevelSparseLookup<K, T> referenceListLookup = new ZenmevelSparseLookup<K,T>( Capacity );
        return referenceListLookup;
    }

    #region accessors
    /// <summary>
    /// Add on a pair; will overwrite existing key
    /// </summary>
    public void AddPair(K Key, T Item) {
        ZenmevelSparseLookupPair<K,T> pair;
        if (internalCollection.ContainsKey(Key)) {
            pair = internalCollection[Key];
            // Changing the existing pair updates the list's entry too, without any list work.
            pair.Value = Item;
        } else {
            pair = new ZenmevelSparseLookupPair<K,T>();
            pair.Key = Key;
            pair.Value = Item;
            internalCollection[Key] = pair;
            internalList.Add(pair);
        }
    }

    /// <summary>
    /// Get by key
    /// </summary>
    public T GetItemForKey(K Key) {
        // A missing key returns default(T), the same as a stored default. Use GetHasKey to tell
        // them apart.
        if (!internalCollection.ContainsKey(Key)) return default(T);
        return internalCollection[Key].Value;
    }

    /// <summary>
    /// Check for key
    /// </summary>
    public bool GetHasKey(K Key) {
        return internalCollection.ContainsKey( Key );
    }

    /// <summary>
    /// gets number of pairs
    /// </summary>
    public int GetPairCount() {
        // Matches the list count as long as pairs change only through these methods.
        return internalCollection.Count;
    }

    /// <summary>
    /// Get pair
    /// </summary>
    public ZenmevelSparseLookupPair<K,T> GetPairByIndex(int Index) {
        // Returns the live pair. Changing its Key would desync the dictionary. An out-of-range
        // index throws.
        return internalList[Index];
    }

    /// <summary>
    /// Empties the dictionary and the lookup-list
    /// </summary>
    public void Clear() {
        internalCollection.Clear();
        internalList.Clear();
    }

    /// <summary>
    /// Removes the pair from both collection and list
    /// </summary>
    public void RemovePairByKey( K Key ) {
        internalCollection.Remove( Key );
        // A linear scan that removes only the first match. An absent key leaves both collections
        // unchanged.
        for ( int i = 0; i < internalList.Count; i++ ) {
            if ( internalList[i].Key.Equals( Key ) ) {
                internalList.RemoveAt( i );
                return;
            }
        }
    }

    /// <summary>
    /// Inserts or overwrites
    /// </summary>
    public void SetItemForKey(K Key, T Item) {
        // For a new key, AddPair already stores the value, so the assignment below just repeats
        // it.
        if (!internalCollection.ContainsKey(Key)) AddPair(Key, Item);
        internalCollection[Key].Value = Item;
    }

    public void Sort(System.Comparison<ZenmevelSparseLookupPair<K,T>> Comparer) {
        // Reorders only the list. Key lookups and the count are unaffected, but GetPairByIndex
        // order changes.
        internalList.Sort(Comparer);
    }


    /// <summary>
    /// Gets and sets the items referenced
    /// </summary>
    public T this[K key] {
        get {
            return GetItemForKey(key);
        }
        set {
            SetItemForKey(key, value);
        }
    }

    public bool GetHasAnyKeys() {
        return internalList.Count > 0;
    }

    #endregion
}

public class ZenmevelSparseLookupPair<K, T> {
    public K Key;
    public T Value;
}
