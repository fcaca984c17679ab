/// <summary>
/// A bare growable list: an array and a count, with no version checks, for short-lived
/// collections built in hot loops.
/// </summary>
public class QuickList<T>
{
    private T[] items;
    public int Count { get; private set; }

    public QuickList( int InitialCapacity )
    {
        items = new T[InitialCapacity > 0 ? InitialCapacity : 4];
        Count = 0;
    }

    public void Add( T Item )
    {
        if ( Count == items.Length )
        {
            T[] larger = new T[items.Length * 2];
            System.Array.Copy( items, larger, Count );
            items = larger;
        }
        items[Count++] = Item;
    }

    public T this[int Index]
    {
        get { return items[Index]; }
    }
}
