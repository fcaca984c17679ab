using System;
using System.Text;

/// <summary>
/// This is by far the most performance intense usage of string-writing that I've got.  Everything uses this to save text.  Anything
/// from file saving to serializing to a newly joined player.  Therein, I do NOT want to create a zillion strings as that will obviously
/// generate a crapton of memory garbage.  So I made this instead.
/// 
/// Since it had to be performant anyway, I figure sharing it between network and file communications would be a good idea since they're similar
/// I wanted to still have a few file-specific things, though!  So we still have all the stuff in ZenmevelDataStreamDenseText
/// </summary>
public class ZenmevelSerializationBuffer {
    /// <summary>
    /// Only the first indexOfNextCharacter chars are live. The array grows but never shrinks, and
    /// Clear leaves old characters in place past the index.
    /// </summary>
    private char[] buffer;
    private int indexOfNextCharacter;

    /// <summary>
    /// An int needs at most 10 digits plus a sign, 11 chars, so 16 leaves room. It also sizes the
    /// digit scratch array below.
    /// </summary>
    private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16;//we should only use Int32 for things that we expect to fit on 16-bit ints.  note that even if we were sending large numbers, the 16 isn't because of the large number option, though
    /// <summary>
    /// A long needs at most 19 digits plus a sign, 20 chars, within 32.
    /// </summary>
    private const int MAX_CHARACTER_LENGTH_OF_64_BIT_INT = 32;//oh SWEET POTATO CHIPS
    /// <summary>
    /// Per-instance scratch space. Digits land here lowest first and are then copied out in
    /// reverse.
    /// </summary>
    private char[] temporaryInt32ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_32_BIT_INT];
    private char[] temporaryInt64ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_64_BIT_INT];

    //this is for protecting us from increasing the same instance twice, and thus having memory corruption in INSPACE
    private static readonly ZenmevelSerializationBuffer temporaryBuffer = new ZenmevelSerializationBuffer();
    /// <summary>
    /// Guards the shared static instance. Every Acquire must be followed by exactly one Release.
    /// </summary>
    private static bool temporaryBufferIsAvailable = true;

    public ZenmevelSerializationBuffer() {
        // Starts at 512 chars and is doubled by ResizeForAdditionalLength as needed.
        buffer = new char[512];
        indexOfNextCharacter = 0;
    }

    #region 1 - Set up public adders
    /// <summary>
    /// We want to make sure this function is the one that gets called... thus, no type-converter here, just a direct connection on the params we want to handle.
    /// This avoids float conversions for custom enums, etc.
    /// 
    /// Note that from a speed perspective, we ALWAYS want to use a specific typing, if possible - meaning there's no reason to use AddItem since the compiler won't know what an object is, and will have to do a dynamic lookup
    /// </summary>
    /// <param name="Item"></param>
    public ZenmevelSerializationBuffer AddItem( int Item ) {
        CheckForAddingDelimiter();
        return InternalAdd( Item, 0 );
    }

    public ZenmevelSerializationBuffer AddItem( long Item ) {
        CheckForAddingDelimiter();
        return InternalAdd( Item );
    }

    public ZenmevelSerializationBuffer AddItem( bool Item ) {
        CheckForAddingDelimiter();
        return InternalAdd( Item );
    }

    public ZenmevelSerializationBuffer AddItem( float Item ) {
        CheckForAddingDelimiter();
        return InternalAdd( Item );
    }

    public ZenmevelSerializationBuffer AddItem( char Item ) {
        CheckForAddingDelimiter();
        return InternalAdd( Item );
    }

    public ZenmevelSerializationBuffer AddItem( string Item ) {
        CheckForAddingDelimiter();
        return InternalAdd( Item );
    }
    #endregion

    #region 2 - Set Up Our Proper Buffer Adding and, if necessary, Reallocating
    /// <summary>
    /// Commas go only between items, e.g. AddItem(5).AddItem(true) gives "i5,b1". A comma also
    /// follows anything written by AddRaw if more items come after it.
    /// </summary>
    private void CheckForAddingDelimiter() {
        if ( indexOfNextCharacter > 0 ) InternalAdd(','); //for the first one, we really don't need to worry about a ',' as none exists
    }

    
    /// <summary>
    /// That we even have to do this in our own custom string buffer instead of just StringBuilder.Concat is a f&!@ crime...
    /// </summary>
    /// <param name="Item"></param>
    private ZenmevelSerializationBuffer InternalAdd( int Item, int numberOfLeadingZeroes ) {
        // The type prefix goes through the char overload, which does its own room check. The check
        // below then covers only the digits.
        InternalAdd('i');
        //perform the removal of one of the size checks that is generally a huge performance hit, and should never be needed
        //in theory, we checked on the way in, and aren't going to add more than, say, 3 digits and a delimiter to our buffer
        if ( indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_32_BIT_INT < buffer.Length ) { 
            //we're fine
        } else {
            // Reserving the full 16 up front lets the digit writes below index the array without
            // any per-char bounds checks.
            ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_32_BIT_INT );
        }
        if ( Item == 0 ) {
            // Zero always writes at least one '0', e.g. 0 with 3 leading zeroes gives "i000".
            if ( numberOfLeadingZeroes < 1 ) numberOfLeadingZeroes=1;
            for ( int i = 0; i < numberOfLeadingZeroes; i++ )
                buffer[indexOfNextCharacter++] = '0';
        } else {
            if ( Item < 0 ) {
                buffer[indexOfNextCharacter++] = '-';
                Item = -Item;
            }
            if (Item < 0) { //either a larger-than-small or small+fast path
                buffer[indexOfNextCharacter++] = '0';
            } else {
                int counter;
                char workingChar;
                // Leading zeroes are prepended, not padded to a width, e.g. 7 with 2 gives "i007".
                for ( int i = 0; i < numberOfLeadingZeroes; i++ )
                    buffer[indexOfNextCharacter++] = '0';
                counter = 0;
                // Digits come out lowest first, e.g. 305 yields '5','0','3'. The loop below
                // reverses them.
                while ( Item > 0 ) {
                    switch ( Item % 10 ) {
                        case 0: workingChar = ('0') ; break;
                        case 1: workingChar = ('1') ; break;
                        case 2: workingChar = ('2') ; break;
                        case 3: workingChar = ('3') ; break;
                        case 4: workingChar = ('4') ; break;
                        case 5: workingChar = ('5') ; break;
                        case 6: workingChar = ('6') ; break;
                        case 7: workingChar = ('7') ; break;
                        case 8: workingChar = ('8') ; break;
                        case 9: workingChar = ('9') ; break;
                        // Item is positive here, so Item % 10 is always 0 to 9.
                        default: workingChar = '0'; break;
                    }
                    temporaryInt32ReadingArray[counter++] = workingChar;
                    Item /= 10;
                }
                for ( int i = counter-1; i >= 0; i-- ) {
                    buffer[indexOfNextCharacter++] = temporaryInt32ReadingArray[i];
                }
            }
        }
        return this;
    }

    private ZenmevelSerializationBuffer InternalAdd( long Item ) {
        InternalAdd('I');
        //perform the removal of one of the size checks that is generally a huge performance hit, and should never be needed
        //in theory, we checked on the way in, and aren't going to add more than, say, 3 digits and a delimiter to our buffer
        if ( indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_64_BIT_INT < buffer.Length ) { 
            //we're fine
        } else {
            ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_64_BIT_INT );
        }
        // Unlike the int path, zero here is always exactly one '0'.
        if ( Item == 0L ) {
            buffer[indexOfNextCharacter++] = '0';
        } else {
            if ( Item < 0L ) {
                buffer[indexOfNextCharacter++] = '-';
                Item = -Item;
            }
            int counter;
            char workingChar;
            counter = 0;
            while ( Item > 0L ) {
                switch ( Item % 10L ) {
                    case 0L: workingChar = ('0') ; break;
                    case 1L: workingChar = ('1') ; break;
                    case 2L: workingChar = ('2') ; break;
                    case 3L: workingChar = ('3') ; break;
                    case 4L: workingChar = ('4') ; break;
                    case 5L: workingChar = ('5') ; break;
                    case 6L: workingChar = ('6') ; break;
                    case 7L: workingChar = ('7') ; break;
                    case 8L: workingChar = ('8') ; break;
                    case 9L: workingChar = ('9') ; break;
                    default: workingChar = '0'; break;
                }
                temporaryInt64ReadingArray[counter++] = workingChar;
                Item /= 10L;
            }
            for ( int i = counter-1; i >= 0; i-- ) {
                buffer[indexOfNextCharacter++] = temporaryInt64ReadingArray[i];
            }
        }
        return this;
    }

    private ZenmevelSerializationBuffer InternalAdd( float Item ) {
        return InternalAdd( Item, 4 );
    }

    /// <summary>
    /// In my torture tests, and heavily abusing the every-turn float saving to test this function, almost all the float time
    /// was actually in String.Format inside of ToString... which is a bit, bizarre, to be honest.  As a result, now we just
    /// call .ToString and move on with our lives.
    /// 
    /// I actually experimented with a custom codepath for floats, and it never got even less garbage-heavy than this ToString path,
    /// and was often more performance intensive...
    /// </summary>
    /// <param name="Item"></param>
    /// <param name="NumberOfPlacesAfterTheDecimal"></param>
    private ZenmevelSerializationBuffer InternalAdd( float Item, int NumberOfPlacesAfterTheDecimal ) {
        InternalAdd('f');
        // This resolves to the string overload, so a float is nested as a length-prefixed string,
        // e.g. 1.5 gives "fsi3,1.5".
        InternalAdd(Item.ToString());
        return this;
    }

    /// <summary>
    /// The test is index+1 &lt; Length, so at least one slot always stays free after the write.
    /// </summary>
    private ZenmevelSerializationBuffer InternalAdd( char Item) {
        //if we are out of characters, get more
        if ( indexOfNextCharacter+1 < buffer.Length ) { 
            //we're fine
        } else {
            ResizeForAdditionalLength(1);
        }
        buffer[indexOfNextCharacter++] = Item;
        return this;
    }


    /// <summary>
    /// In this case, we don't actually want any delimiters, as this will always have 1 character representative
    /// </summary>
    /// <param name="Item"></param>
    private ZenmevelSerializationBuffer InternalAdd( bool Item ) {
        InternalAdd('b');
        // A bool is always exactly two chars, "b1" or "b0", with no length field.
        return InternalAdd( Item ? '1' : '0' );
    }

    /// <summary>
    /// This one's a bit more complicated, as we want to know how long the string is, and then append it.
    /// Since currently everything should always be fixed with delimiters, there's no reason we can't just put a 
    /// int then delim at the front, then read until expected length has been built.
    /// </summary>
    /// <param name="Item"></param>
    private ZenmevelSerializationBuffer InternalAdd( string Item ) {
        InternalAdd('s');
        // Null and empty both write "si0", so a reader cannot tell them apart.
        if ( Item == null || Item.Length <= 0 ) return InternalAdd( 0, 0 );
        int length = Item.Length;
        // "abc" gives "si3,abc". The comma ends the length, and the text is not escaped, so a
        // reader must take exactly that many chars rather than split on commas.
        InternalAdd(length, 0).InternalAdd(',');
        return AddRaw(Item);
    }

    /// <summary>
    /// Adds a raw string to the buffer with no type preceding, and no delimiters after!
    /// This is used exclusively for strings that have a known standard length, and need to go in exact - such as file headers.
    /// You only want to use this if you know what you're doing, and the item being worked with is guaranteed to parse out in its entirety exactly
    /// as opposed to splitting along a known character like ','
    /// </summary>
    /// <param name="RawString"></param>
    public ZenmevelSerializationBuffer AddRaw( string RawString ) {
        // A null RawString throws here. Nothing is prefixed and no comma is added afterwards.
        int len = RawString.Length;
        if ( indexOfNextCharacter+len < buffer.Length ) {
            //we're fine
        } else {
            ResizeForAdditionalLength(len);
        }
        for ( int i = 0; i < len; i++ ) {
            buffer[indexOfNextCharacter++] = RawString[i];
        }
        return this;
    }

    private void ResizeForAdditionalLength( int NeedsToAccomodateThisMuchMore ) {
        int power = 1;
        // Keeps doubling until the new content fits with a spare slot. For example, length 512
        // with index 500 and need 32 gives 532 < 1024, so the buffer becomes 1024.
        while ( indexOfNextCharacter+NeedsToAccomodateThisMuchMore >= (buffer.Length << power) )
            power++;
        ResizeTo( buffer.Length << power );
    }

    private void ResizeTo( int NewSize ) {
        // GetTotalMemory(false) does not force a collection first. A full collect runs only when
        // the heap reports over 500 MB before the new array is allocated.
        if ( GC.GetTotalMemory( false ) > 500L * 1024 * 1024 ) GC.Collect();
        char[] newBuffer = new char[NewSize];
        // Copies the whole old array, including stale chars past the index.
        for ( int i = 0; i < buffer.Length; i++ ) newBuffer[i] = buffer[i];
        buffer = newBuffer;
    }
    #endregion

    #region 3 - Misc Utility Functions


    public override string ToString() {
        // Only the live range becomes the string. The rest of the array is ignored.
        return new string( buffer, 0, indexOfNextCharacter );
    }

    /// <summary>
    /// This makes it so that we can re-use an ZenmevelSerializationBuffer without needing to create a new one - which is definitely slower, given that we no longer need to recreate the large buffer inside!
    /// </summary>
    public void Clear() {
        // Only the index resets, so the grown array is reused and no allocation happens.
        indexOfNextCharacter = 0;
    }

    /// <summary>
    /// To determine if we have anything to send out the network.
    /// </summary>
    /// <returns></returns>
    public bool GetIsEmpty() {
        return indexOfNextCharacter == 0;
    }

    /// <summary>
    /// Returns the low-level number of appended characters since the .Clear() or since the buffer was originally created.
    /// 
    /// Note that because we also change the buffer size internally, at some point the total number of 'used' characters
    /// might go down instead of up.
    /// 
    /// This will NOT wrap around and start at 0.
    /// </summary>
    public int GetLength() {
        return indexOfNextCharacter;
    }

    /// <summary>
    /// This is purely for debugging crazy lengths.  Do not call in the middle of a normal serialization
    /// </summary>
    public string DebugOnly_GetStringAfterLength( int Length ) {
        int extra = indexOfNextCharacter - Length;
        // Returns the chars from position Length up to the end of the live range, or "" when
        // nothing lies past Length.
        if ( extra <= 0 ) return "";
        char[] buff = new char[extra];
        for ( int i = 0; i < extra; i++ )
            buff[i] = buffer[Length + i];
        return new string( buff );
    }

    /// <summary>
    /// This is just for debugging; do not use for normal compression.
    /// 
    /// The reason for this is because the actual length of the buffer is MUCH
    /// larger than the string of the buffer, as we over-allocate for memory
    /// reuse purposes.
    /// </summary>
    public string DebugOnly_GetInternalBuffer() {
        // Covers the whole array, including stale chars left past the index by earlier use and
        // Clear.
        return new string( buffer );
    }
    #endregion

    #region 4 - Temporary Buffer Use
    /// <summary>
    /// This makes it so that anywhere we just want to jam something together for temporary use, we can
    /// access a pre-made temporary ZenmevelSerializationBuffer instance.  This obviously helps avoid
    /// garbage from various usages.
    /// 
    /// Note that you must call ReleaseTemporaryBuffer at the end of using it!
    /// This will throw exceptions if you call it after it's already released later on,
    /// or if you call it without calling this right beforehand.
    /// </summary>
    /// <returns></returns>
    public static ZenmevelSerializationBuffer AcquireTemporaryBuffer() {
        if (!temporaryBufferIsAvailable) {
            // Releasing clears the shared buffer, so the current holder loses its contents before
            // the exception is thrown.
            ReleaseTemporaryBuffer(); //release as much as possible so that the next call to this can be made, as an extra layer of protection
            throw new Exception("ZenmevelSerializationBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance.");
        }
        temporaryBufferIsAvailable = false;
        return temporaryBuffer;
    }
    /// <summary>
    /// This makes it so that anywhere we just want to jam something together for temporary use, we can
    /// access a pre-made temporary ZenmevelSerializationBuffer instance.  This obviously helps avoid
    /// garbage from various usages.
    /// 
    /// Note that you must always call ReleaseTemporaryBuffer at the end of using one that you
    /// created by AcquireTemporaryBuffer!
    /// This will throw exceptions if you call it after it's already released later on,
    /// or if you call it without calling this right beforehand.
    /// </summary>
    public static void ReleaseTemporaryBuffer() {
        if ( temporaryBufferIsAvailable )
            throw new Exception("ZenmevelSerializationBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!");
        // The flag is reset before clearing, so the next Acquire always gets an empty buffer.
        temporaryBufferIsAvailable = true;
        temporaryBuffer.Clear();
    }
    #endregion
}
