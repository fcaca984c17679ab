#undef ZENMEVEL_DEBUG_DATA_STRUCTURES




//Do not use instances of this if you're going to cache existing pointers anywhere.
//This should only be used in cases where you really do need to make heavy use of the UpdateList methods

public class PoolList<ItemType> where ItemType : class
{
    /// <summary>
    /// Ring buffer: items live from indexOfFirstValidItem up to, but not including,
    /// indexToPutNextItem, wrapping at the end. One slot is always left empty so that equal indices
    /// mean empty, so the pool holds at most maximumSize - 1 items.
    /// </summary>
    private ItemType[] internalArray;

    private int maximumValidIndex;
    private int indexOfFirstValidItem;
    private int indexToPutNextItem;

    private int AddItem_firstValidItemIndexAtBeginningOfMethodCall;
    private int GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall;
    private ItemType GetAndRemoveItem_result;


    public PoolList( int maximumSize )
    {
        // A size below 2 would leave no usable slot once one is kept empty.
        if ( maximumSize < 2 )
            maximumSize = 2;
        internalArray = new ItemType[maximumSize];
        maximumValidIndex = maximumSize - 1;
        indexOfFirstValidItem = 0;
        indexToPutNextItem = 0;
    }

    public void AddItem( ItemType item )
    {
        AddItem_firstValidItemIndexAtBeginningOfMethodCall = indexOfFirstValidItem;

        // Full when the write index sits just behind the read index, including the wrapped case;
        // the item is then dropped without notice.
        if ( indexToPutNextItem == AddItem_firstValidItemIndexAtBeginningOfMethodCall - 1 ||
             ( indexToPutNextItem == maximumValidIndex && AddItem_firstValidItemIndexAtBeginningOfMethodCall == 0 ) )
        {//the pool is full, so nothing to do
            //purposefully blank
        }
        else
        {
            internalArray[indexToPutNextItem] = item;
            if ( indexToPutNextItem == maximumValidIndex )
                indexToPutNextItem = 0;
            else
                indexToPutNextItem++;
        }
    }

    public ItemType GetAndRemoveItem()
    {
        GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall = indexToPutNextItem;
        // Equal indices mean the pool is empty, and null is returned.
        if ( GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall == indexOfFirstValidItem )
        {//uh oh, nothing in the pool
            return null;
        }
        else
        {
            // The slot is not cleared, so the array keeps a reference to the removed item until it
            // is overwritten.
            GetAndRemoveItem_result = internalArray[indexOfFirstValidItem];
            if ( indexOfFirstValidItem == maximumValidIndex )
                indexOfFirstValidItem = 0;
            else
                indexOfFirstValidItem++;


            return GetAndRemoveItem_result;
        }
    }

    public int Debug_PoolItemCount
    {
        get
        {
            // Example with size 8: first 6, next 2 gives 7 + 1 - 6 + 2 = 4 items, slots 6, 7, 0
            // and 1.
            if ( indexOfFirstValidItem == indexToPutNextItem )
                return 0;
            else if ( indexOfFirstValidItem < indexToPutNextItem )
                return indexToPutNextItem - indexOfFirstValidItem;
            else
                return maximumValidIndex + 1 - indexOfFirstValidItem + indexToPutNextItem;
        }
    }
}
