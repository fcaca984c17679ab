using System;

public class ZenmevelDeserializationBuffer {
		private string buffer;
		private int nextDataIndex;
		private int savedDataIndex = 0; //default is 0

		#region Constructors 
		private ZenmevelDeserializationBuffer( string Input ) {
			this.buffer = Input;
			this.nextDataIndex = 0;
		}

		/// <summary>
		/// Create an instance of ZenmevelDeserializationBuffer
		/// </summary>
		public static ZenmevelDeserializationBuffer Create( string Input ) {
			return new ZenmevelDeserializationBuffer( Input );
		}

		/// <summary>
		/// Re-use this stream for another load, without reallocating any memory (or doing anything but shifting a few bytes, really)
		/// </summary>
		public void ClearAndSwitchTo(string Input) {
			// Points the reader at a new string and rewinds to the start. savedDataIndex is left
			// as it was, so a saved read point from the previous input still applies to the new
			// one.
			this.buffer = Input;
			this.nextDataIndex = 0;
		}
		#endregion

		#region Specific readers and writers
		#region Int
		/// <summary>
		/// WARNING: If the next item up is not an int, this will die in a screaming fireball.  Only do this when you have a reader and a writer both written by you as strictly typed to support just such a thing, and which are checked in as part of the same checkin, if possible.
		/// </summary>
		public int ReadInt32() {
			bool WasSuccessful;
			return TryReadInt32( out WasSuccessful, true );
		}
		
		/// <summary>
		/// Alternative to the standard ReadInt.  If the value is not possible to read, it will throw an exception as default (pass bool true)
		/// If you pass false, false will be the Out value, and 0 will be returned from the method.  This is strictly an INPUT measure 
		/// to let you try and read something BEFORE it is completely reliable.  If you know something CANNOT fail to parse, 
		/// just use the ReadInt.
		/// </summary>
		public int TryReadInt32( out bool WasSuccessful, bool ThrowExceptionOnFailure ) {
			// An empty buffer, or a read that has already passed the end, fails here before any
			// tag check. Only this case and a missing digit obey ThrowExceptionOnFailure; a wrong
			// type tag always throws.
			if ( NoMoreData() ) {
				if ( ThrowExceptionOnFailure )
					throw Helper_FormatException( "TryReadInt32: Data.Length <= DataStringIndex" );
				WasSuccessful = false;
				return 0;
			}
			//check our setter
			if (buffer[ this.nextDataIndex++ ] != 'i')
				throw Helper_FormatException( "TryReadInt32: did not start with i!" );
			//we are now able to run the main loop
			int integralPart = 0;
			bool hadFirstDigit = false;
			bool isNegative = false;
			// The minus sign is checked without a bounds test, so a buffer that ends right after
			// the 'i' tag throws IndexOutOfRangeException instead of the FormatException.
			if ( buffer[ this.nextDataIndex ] == '-' ) { //it is 
				isNegative = true;
				this.nextDataIndex++;
			}

			// Digits run until the first non-digit. That character is the value's terminator and
			// is consumed with it, so "i42;" leaves the index just after the ';'. At the end of
			// the buffer nothing is skipped.
			for ( ; this.nextDataIndex < buffer.Length ; this.nextDataIndex++ ) {
				char Current = buffer[ this.nextDataIndex ];
				if ( Current < '0' || Current > '9' ) {
					this.nextDataIndex++; //skip the buffer, because this character was the tell
					break;
				}
				// Subtracting 48, the code for '0', turns the character into its digit value, so
				// '7' becomes 7.
				int CurrentValue = Current - 48; //0 is 48 in the ASCII character set...so, this will give us the true value
				// There is no overflow check. More than ten digits for an int, or nineteen for a
				// long, wraps silently.
				integralPart = integralPart * 10; //move to the decimal column
				integralPart = integralPart + CurrentValue; //add in the digit
				hadFirstDigit = true;
			}

			// A tag with no digits, such as "i;", counts as a failure even though the terminator
			// has already been consumed.
			if ( !hadFirstDigit ) {
				//WTH, no integral part to the integral part?!
				if ( ThrowExceptionOnFailure ) {
					if ( ThrowExceptionOnFailure ) throw Helper_FormatException( "TryReadInt32: No Valid Integer Found" );
				}
				WasSuccessful = false;
				return 0;
			}

			//handle negatives
			if ( isNegative )
				integralPart = -integralPart; //its a negative

			//now, we are done with the "integer part" of the number

			//last, return it
			WasSuccessful = true;
			return integralPart;
		}
		#endregion

		#region Long
		/// <summary>
		/// WARNING: If the next item up is not a long, this will die in a screaming fireball.  Only do this when you have a reader and a writer both written by you as strictly typed to support just such a thing, and which are checked in as part of the same checkin, if possible.  Otherwise, hand-ender headbug conditions will result!
		/// </summary>
		public long ReadInt64() {
			bool WasSuccessful;
			return TryReadInt64( out WasSuccessful, true );
		}
		
		/// <summary>
		/// Alternative to the standard ReadInt64.  If the value is not possible to read, it will throw an exception as default (pass bool true)
		/// If you pass false, false will be the Out value, and 0 will be returned from the method.  This is strictly an INPUT measure 
		/// to let you try and read something BEFORE it is completely reliable.  If you know something CANNOT fail to parse, 
		/// just use the ReadInt64.
		/// </summary>
		public long TryReadInt64( out bool WasSuccessful, bool ThrowExceptionOnFailure ) {
			if ( NoMoreData() ) {
				if ( ThrowExceptionOnFailure )
					throw Helper_FormatException( "TryReadInt64: Data.Length <= DataStringIndex" );
				WasSuccessful = false;
				return 0;
			}
			//check our setter
			if (buffer[ this.nextDataIndex++ ] != 'I')
				throw Helper_FormatException( "TryReadInt64: did not start with I" );

			//we are now able to run the main loop
			long integralPart = 0;
			bool hadFirstDigit = false;
			bool isNegative = false;
			if ( buffer[ this.nextDataIndex ] == '-' ) { //it is 
				isNegative = true;
				this.nextDataIndex++;
			}

			for ( ; this.nextDataIndex < buffer.Length ; this.nextDataIndex++ ) {
				char Current = buffer[ this.nextDataIndex ];
				if ( Current < '0' || Current > '9' ) {
					this.nextDataIndex++; //skip the buffer, because this character was the tell
					break;
				}
				int CurrentValue = Current - 48; //0 is 48 in the ASCII character set...so, this will give us the true value
				integralPart = integralPart * 10; //move to the decimal column
				integralPart = integralPart + CurrentValue; //add in the digit
				hadFirstDigit = true;
			}

			if ( !hadFirstDigit ) {
				//WTH, no integral part to the integral part?!
				if ( ThrowExceptionOnFailure ) {
					throw Helper_FormatException( "TryReadInt64: No Valid Integer Found" );
				}
				WasSuccessful = false;
				return 0;
			}

			//handle negatives
			if ( isNegative )
				integralPart = -integralPart; //its a negative

			//now, we are done with the "integer part" of the number

			//last, return it
			WasSuccessful = true;
			return integralPart;
		}
		#endregion

		#region Float
		/// <summary>
		/// WARNING: If the next item up is not a float, this will die in a screaming fireball.  Only do this when you have a reader and a writer both written by you as strictly typed to support just such a thing, and which are checked in as part of the same checkin, if possible.  Otherwise, hand-ender headbug conditions will result!
		/// </summary>
		public float ReadFloat() {
			bool WasSuccessful;
			return TryReadFloat( out WasSuccessful, true );
		}
		
		/// <summary>
		/// Alternative to the standard ReadFloat.  If the value is not possible to read, it will throw an exception as default (pass bool true)
		/// If you pass false, false will be the Out value, and 0 will be returned from the method.  This is strictly an INPUT measure 
		/// to let you try and read something BEFORE it is completely reliable.  If you know something CANNOT fail to parse, 
		/// just use the ReadFloat.
		/// </summary>
		public float TryReadFloat( out bool WasSuccessful, bool ThrowExceptionOnFailure ) {
			if ( NoMoreData() ) {
				if ( ThrowExceptionOnFailure )
					throw Helper_FormatException( "TryReadFloat: Data.Length <= DataStringIndex" );
				WasSuccessful = false;
				return 0;
			}
			//check our setter
			if (buffer[ this.nextDataIndex++ ] != 'f')
				throw Helper_FormatException( "TryReadFloat: did not start with f!" );
			// A float can also be written as 'f' followed by a whole string value ("fs...") and
			// parsed with float.TryParse. This form always throws on a bad value, whatever
			// ThrowExceptionOnFailure says. float.TryParse uses the current culture, so the
			// decimal separator depends on it.
			if ( buffer[ this.nextDataIndex ] == 's' ) {
				string DataContent = ReadString();
				//we need backup because the float writer sometimes writes out straight up strings, because for some things that actually works better than any other format
				float PotentialResult;
				WasSuccessful = float.TryParse(DataContent, out PotentialResult);
				if ( !WasSuccessful )
					throw Helper_FormatException("TryReadFloat: string-style float encoding was not a valid float (" + DataContent + ")!");
				return PotentialResult;
			}
			//check our setter for the int part
			if (buffer[ this.nextDataIndex++ ] != 'i')
				throw Helper_FormatException( "TryReadFloat: pre-decimal part did not start with i!" );
			//we are now able to run the main loop
			int integralPart = 0;
			bool hadFirstDigit = false;
			bool isNegative = false;
			if ( buffer[ this.nextDataIndex ] == '-' ) { //it is 
				isNegative = true;
				this.nextDataIndex++;
			}

			// decimalPoints is -1 before the '.' is seen. After it, the value counts the fraction
			// digits. The state where it equals 0 and the second 'i' has not yet been seen is what
			// forces that 'i'.
			int decimalPoints = -1;
			bool hasHadPostDecimalIntegerSetter = false;
			// Every fraction digit multiplies this by 10. The whole and fraction digits build one
			// int, so a value such as 123456.7890 overflows it and the result is wrong.
			int integralPartDecimalDivider = 1;
			while (this.nextDataIndex < buffer.Length) {
				char current = buffer[ this.nextDataIndex ];
				//check for the post-decimal integralPart marker, which
				//is a second i between the decimal point and the
				//post-decimal value
				if ( decimalPoints == 0 
						&& !hasHadPostDecimalIntegerSetter ) {
					if ( current != 'i' )
						throw Helper_FormatException("TryReadFloat: post-decimal part did not start with i!");
					hasHadPostDecimalIntegerSetter = true;
				} else if ( current == '.' ) {
					//too many decimals?
					if ( decimalPoints != -1 ) {
						if ( ThrowExceptionOnFailure ) throw Helper_FormatException("TryReadFloat: Multiple Decimals from");
						WasSuccessful = false;
						return 0;
					}
					//no integral before decimal?
					if ( !hadFirstDigit ) {
						if ( ThrowExceptionOnFailure ) throw Helper_FormatException("TryReadFloat: Number Started With A Decimal");
						WasSuccessful = false;
						return 0;
					}
					decimalPoints = 0;
				} else if ( current < '0' || current > '9' ) {
					this.nextDataIndex++; //skip the buffer, because this character was the tell
					break;
				} else {
					int val = current - 48; //0 is 48 in the ASCII character set...so, this will give us the true value
					integralPart = integralPart * 10; //move to the decimal column
					integralPart = integralPart + val; //add in the digit
					hadFirstDigit = true;
					if ( decimalPoints >= 0 ) //is after a decimal
						integralPartDecimalDivider = integralPartDecimalDivider * 10;
					if ( decimalPoints != -1 )
						decimalPoints++;
				}
				this.nextDataIndex++;
			}
			//Check the result
			if (decimalPoints == 0) {
				//Number Ended With A Decimal, so call this an exception, too
				if (ThrowExceptionOnFailure)
					throw Helper_FormatException("TryReadFloat: Number Ended With A Decimal");
				WasSuccessful = false;
				return 0;
			} else if (!hadFirstDigit) {
				//WTH, no integral part?!
				if ( ThrowExceptionOnFailure )
					throw Helper_FormatException("TryReadFloat: No Valid Integer Found");
				WasSuccessful = false;
				return 0;
			}

			//handle negatives
			if ( isNegative )
				integralPart = -integralPart; //its a negative

			//do the divide
			var result = (float)integralPart;
			if (integralPartDecimalDivider > 1) {
				result /= integralPartDecimalDivider;
			}

			//last, return it
			WasSuccessful = true;
			return result;
		}
		#endregion

		#region helper methods for Parsing, do not use
		private FormatException Helper_FormatException(string prefix) {
			//Insert a marker at the current read position and return that whole thing
			return new FormatException( prefix + " \n" + buffer.Insert(nextDataIndex, "~*~") );
		}
		#endregion

		#region Bool
		/// <summary>
		/// WARNING: If the next item up is not a bool, this will die in a screaming fireball.  Only do this when you have a reader and a writer both written by you as strictly typed to support just such a thing, and which are checked in as part of the same checkin, if possible.  Otherwise, hand-ender headbug conditions will result!
		/// </summary>
		public bool ReadBool() {
			bool WasSuccessful;
			return TryReadBool(out WasSuccessful, true);
		}

		/// <summary>
		/// Alternative to the standard ReadBool.  If the value is not possible to read, it will throw an exception as default (pass bool true),
		/// because this can ONLY mean something has gone horribly wrong.  You can also pass in false, and then instead of an exception, false will be
		/// the Out value, and false will be returned from the method.  If you pass false, that is strictly an INPUT measure 
		/// to let you try and read something BEFORE it is completely reliable.  If you know something CANNOT fail to parse, 
		/// just use the ReadBool.
		/// </summary>
		public bool TryReadBool( out bool WasSuccessful, bool ThrowExceptionOnFailure ) {
			if ( NoMoreData() ) {
				if ( ThrowExceptionOnFailure )
					throw Helper_FormatException("TryReadBool: Data.Length <= DataStringIndex");
				WasSuccessful = false;
				return false;
			} else {
				// A wrong tag is ignored when ThrowExceptionOnFailure is false, and the next two
				// characters are read anyway.
				if ( this.buffer[ this.nextDataIndex++ ] != 'b' && ThrowExceptionOnFailure )
					throw Helper_FormatException("ReadBool: did not start with b!");
				// A bool takes exactly three characters: 'b', the digit '0' or '1', and a
				// terminator that is skipped without being checked.
				char num = this.buffer[ this.nextDataIndex++ ];
				this.nextDataIndex++;
				bool result;
				switch ( num ) {
					case '0':
						result = false;
						break;
					case '1':
						result = true;
						break;
					default:
						if ( ThrowExceptionOnFailure )
							throw Helper_FormatException("ReadBool: Can Only Accept 0 or 1, found:" + num);
						WasSuccessful = false;
						return false;
				}
				WasSuccessful = true;
				return result;
			}
		}
		#endregion
		
		#region String 
		/// <summary>
		/// WARNING: If the next item up is not a string, this will die in a screaming fireball.  Only do this when you have a reader and a writer both written by you as strictly typed to support just such a thing, and which are checked in as part of the same checkin, if possible.  Otherwise, hand-ender headbug conditions will result!
		/// </summary>
		public string ReadString() {
			//check our setter
			if (this.buffer[ this.nextDataIndex++ ] != 's')
				throw Helper_FormatException("ReadString: did not start with s!");

			// The length is stored as an int value, terminator included, right after the 's' tag.
			// The text follows, and then one more terminator. For example "si5;hello;" gives
			// "hello". When the length is zero or negative, the index stops right after the
			// length, and no second terminator is skipped.
			int length = this.ReadInt32();
			if (length <= 0)
				return string.Empty;

			// The text is taken by its length, not by scanning, so it can contain terminator
			// characters.
			var result = this.buffer.Substring(this.nextDataIndex, length);

			//move forward the next read position, and skip past the semi-colon that occurs after every string
			this.nextDataIndex += length;
			this.nextDataIndex++;

			return result;
		}
		#endregion
		#endregion

		#region Data Checks and Queries
		#region Can-you-read methods
		private bool NoMoreData() {
			return this.nextDataIndex >= this.buffer.Length;
		}
		#endregion

		#region Accessors
		//These methods are so debug output will be able to see more of what is going on
		//they also will allow you to show all the string and its marker, if you are daring
		public string DebugOnly_GetInternalBuffer() {
			return this.buffer;
		}


		public int DebugOnly_GetCurrentIndex() {
			return this.nextDataIndex;
		}

		public string DebugOnly_GetContentsStartingFromIndex(int Index) {
			return this.buffer.Substring( Index );
		}

		public string DebugOnly_GetRemainingContentsAsSeparateString() {
			return this.buffer.Substring( this.nextDataIndex );
		}

		public string DebugOnly_GetContentsStartingFromIndexToCurrentIndex( int Index ) {
			int Length = this.nextDataIndex - Index;
			if ( Length <= 0 )
				return "";
			return this.buffer.Substring( Index, Length );
		}

		/// <summary>
		/// Save off the place you are in this buffer if you want to temporarily jump to the beginning, read some stuff, and then return to where you are now
		/// </summary>
		public void SaveCurrentReadPoint() {
			// Only one read point is kept, so a second save overwrites the first.
			this.savedDataIndex = this.nextDataIndex;
		}
		public void RevertToSavedReadPoint() {
			this.nextDataIndex = this.savedDataIndex;
		}
		#endregion
		#endregion


		/// <summary>
		/// Acquire the temporary buffer to use inside without allocating memory.  Throws an exception if you do not release and then acquire again,
		/// or do not release when you are done.
		/// </summary>
		public static ZenmevelDeserializationBuffer AcquireTemporaryBuffer() {
			// The shared instance is given out to only one user at a time. A second acquire
			// releases it, so it becomes usable again, and then throws.
			if ( !temporaryBufferIsAvailable ) {
				ReleaseTemporaryBuffer();
				throw new Exception( "ZenmevelInputBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance." );
			}
			temporaryBufferIsAvailable = false;
			return temporaryBuffer;
		}
		/// <summary>
		/// Release the temporary buffer.  You can then call AcquireTemporaryBuffer to get it back.  Will throw an exception if you call this when there is not a matching
		/// AcquireTemporaryBuffer
		/// </summary>
		public static void ReleaseTemporaryBuffer() {
			if ( temporaryBufferIsAvailable ) throw new Exception( "ZenmevelInputBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!" );
			temporaryBufferIsAvailable = true;
			// The buffer is set to null so it holds no reference to the last input. It must be
			// given input with ClearAndSwitchTo before any read.
			temporaryBuffer.ClearAndSwitchTo( null ); //get rid of the reference
		}
		private static readonly ZenmevelDeserializationBuffer temporaryBuffer = Create( null );
		private static bool temporaryBufferIsAvailable = true;
	}
