using System;
using System.Collections.Generic;

//Below is my bag class.  You use it thusly:

//ZenmevelRandomDrawBag<MysteriousEventPageEntry> TorpedoBag = ZenmevelRandomDrawBag<MysteriousEventPageEntry>.Create();

//Two types of Add calls:
//TorpedoBag.AddItem( Torpedo_trap_HE, 74 );
//TorpedoBag.AddItems( 2, Torpedo_trap_HE, Torpedo_PotDull, Torpedo_PotTerror, Torpedo_PotTrick, Torpedo_PotUnstable );

//The first one adds the first item into the bag 74 times.  The second one adds the given items
//that many times.

//Then when you want a random item:

//TorpedoBag.PickRandomItemAndReplace( MainRand );

//Where you are passing in your random sequence.


public class ZenmevelRandomDrawBag<T> {
		private readonly List<RefPair<T, int>> internalList = new List<RefPair<T, int>>();
		private int totalCount = 0;

		#region Constructors
		public ZenmevelRandomDrawBag() {
		}

		public static ZenmevelRandomDrawBag<T> Create() {
			return new ZenmevelRandomDrawBag<T>();
		}
		#endregion


		public void AddItem( T Item, int Count ) {
			if ( Count <= 0 ) return; //nothing to add
			int index = GetIndexOfItem( Item );
			if ( index >= 0 )
				internalList[ index ].RightItem += Count;
			else
				this.internalList.Add( RefPair<T, int>.Create( Item, Count ) );
			// Adding an existing item raises its weight rather than adding a second entry, so the
			// bag keeps one entry per item.
			this.totalCount += Count;
		}

		/// <summary>
		/// There is one entry in this list for every distinct item added, so do not interpret this as the number of items.
		/// </summary>
		public int InternalListSize {
			get { return internalList.Count; }
		}

		public T GetInternalListItemAtIndex(int Index) {
			return internalList[Index].LeftItem;
		}

		public RefPair<T, int> GetInternalListItemPairAtIndex(int Index) {
			return internalList[Index];
		}
		
		public void AddItems( int Count, params T[] Items ) {
			for (int i = 0; i < Items.Length; i++ )
				AddItem( Items[i], Count);
		}

		public void CopyFrom(ZenmevelRandomDrawBag<T> OtherBag) {
			this.Clear();
			for ( int i = 0; i < OtherBag.internalList.Count; i++ )
				internalList.Add( RefPair<T, int>.Create( OtherBag.internalList[i].LeftItem, OtherBag.internalList[i].RightItem ) );
			// The entries are new pairs, so later changes to one bag's weights do not reach the
			// other.
			this.totalCount = OtherBag.totalCount;
		}

		public T PickRandomItemAndReplace(MersenneTwister RandomToUse) {
			if ( this.internalList.Count == 0 )
				return default( T );

			// The roll covers 1 to totalCount inclusive, and the walk stops at the first entry
			// that brings the value to 0 or below. With weights 2 and 3, rolls 1 to 2 pick the first
			// item (2 of 5) and rolls 3 to 5 pick the second.
			int value = RandomToUse.NextWithInclusiveUpperBound( 1, this.totalCount );
			RefPair<T, int> currentPair;
			for ( int i = 0; i < this.internalList.Count; i++ ) {
				currentPair = this.internalList[i];
				value -= currentPair.RightItem;
				if ( value <= 0 )
					return currentPair.LeftItem;
			}
			//We should never get to this point!
			ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelRandomDrawBag.PickRandomItemAndReplace did not pick an item, returning default value", Verbosity.Silent );
			return default( T );
		}

		public T PickRandomItemAndDoNotReplace(MersenneTwister RandomToUse) {
			//Generate random value between 1 and total count
			if ( this.internalList.Count == 0 )
				return default( T );

			T result;

			int value = RandomToUse.NextWithInclusiveUpperBound( 1, this.totalCount );
			RefPair<T, int> currentPair;
			for ( int i = 0; i < this.internalList.Count; i++ ) {
				currentPair = this.internalList[ i ];
				value -= currentPair.RightItem;
				if ( value <= 0 ) {
					result = currentPair.LeftItem;
					// The pair is changed in place, so someone holding it from
					// GetInternalListItemPairAtIndex sees the lower weight too.
					currentPair.RightItem--;
					this.totalCount--; //if it gets to 0, we will be removing it, and thus we need to decrement the count, so we don't get wonky values later
					// The entry is removed when its weight reaches 0, so a zero weight can never
					// be picked later.
					if ( currentPair.RightItem <= 0 )
						internalList.RemoveAt( i );
					return result;
				}
			}

			//We should never get to this point!
			ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelRandomDrawBag.PickRandomItemAndDoNotReplace did not pick an item, returning default value", Verbosity.Silent );
			return default( T );
		}


		public void Clear() {
			this.internalList.Clear();
			this.totalCount = 0;
		}

		public bool GetHasItems() {
			return this.totalCount > 0;
		}

		public int GetIndexOfItem( T Item ) {
			for ( int i = 0; i < this.internalList.Count; i++ ) {
				// This uses Equals on the stored item, which throws if the stored item is null.
				if ( this.internalList[i].LeftItem.Equals( Item ) )
					return i;
			}
			return -1;
		}

		public T GetItemByIndex(int Index) {
			if ( Index < 0 ||
				 Index >= this.internalList.Count )
				return default( T );
			return this.internalList[Index].LeftItem;
		}

		public bool GetHasItem(T Item) {
			for (int i = 0; i < this.internalList.Count; i++) {
				if (this.internalList[i].LeftItem.Equals(Item))
					return true;
			}
			return false;
		}

		public int GetTotalCountOfItemInListHasItem(T Item) {
			int Result = 0;
			RefPair<T, int> currentPair;
			for (int i = 0; i < this.internalList.Count; i++) {
				currentPair = this.internalList[i];
				if (currentPair.LeftItem.Equals(Item))
					Result += currentPair.RightItem;
			}
			return Result;
				
		}

		public float GetPortionOfTotalThatMatchesItem( T Item ) {
			int matchingCount = 0;
			int totalCount = 0;
			RefPair<T, int> CurrentPair;
			for (int i = 0; i < this.internalList.Count; i++) {
				CurrentPair = this.internalList[i];
				totalCount += CurrentPair.RightItem;
				if ( CurrentPair.LeftItem.Equals( Item ) )
					matchingCount += CurrentPair.RightItem;
			}
			// This adds up the weights again instead of using totalCount. When the bag is empty it
			// divides 0 by 0 and returns NaN.
			return ( (float)matchingCount / totalCount );
		}

		public void RemoveAnyItemsMatching( T Item ) {
			for ( int i = 0; i < internalList.Count; i++ ) {
				if ( !internalList[ i ].LeftItem.Equals( Item ) )
					continue;

				this.totalCount -= internalList[i].RightItem;
				internalList.RemoveAt( i );
				// After RemoveAt the next entry moves into slot i, so i is stepped back to look at
				// it.
				i--; //no longer looking at the same value, so this is OK.  Yes this is slow, but it doesn't matter here
			}
		}
}
