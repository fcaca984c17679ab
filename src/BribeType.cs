/*
 * Defines the bribe items and builds one read-only data record per item, holding prices, rarity,
 * per-race effectiveness and localized text. Initialize must run once before GetData, Lookup,
 * SortedByName, SortedByRace or RandomBribesDrawBag are used. It constructs a record for every
 * value from None up to but not including Length and stores it in Lookup by its int value. Each
 * record with nonzero Rarity also goes into the draw bag, the name list and the list of every race
 * it affects, and those lists are then sorted. DoBribeEffects turns a record's effectiveness for
 * the target's race into race-specific gains, either applying them to the target, its race state
 * and the docked node or only describing them as a prediction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// None is 0 and Length sizes BribeTypeData.Lookup; the bribe loops start at
/// RoboticPersonalAssistant.
/// </summary>
public enum BribeType
{
    /// <summary>
    /// The constructor leaves None with zero Rarity and empty text, so Initialize keeps it out of
    /// every list except Lookup.
    /// </summary>
    None,
    RoboticPersonalAssistant,
    BookOfCael,
    WoodValleyVenisonSteak,
    ChaliceOfRikhas,
    DaggerOfArgheg,
    ShieldOfArgheg,
    RawAspMeat,
    NytakMireTeak,
    CircletOfViGrelciol,
    BourForestCocoa,
    RiskelCastlePaleAle,
    UncsannableHandheldPhaser,
    SorulDarkChocolate,
    OorulGoat,
    GiantMarmot,
    DornaFamilyPortrait,
    ElpoStraplessGown,
    KE43Rover,
    KE43Yacht,
    VacationHome,
    Kitchen,
    HydralTopHat,
    /// <summary>
    /// Length equals the number of members before it (23, counting None) and sizes Lookup; the
    /// Initialize loop stops before it, so it never gets a record.
    /// </summary>
    Length
}

public static class BribeTypeExtensionMethods {
  /// <summary>
  /// Reads the record Initialize stored; before Initialize runs the slot is still null, and None's
  /// slot holds a record with empty text and zero prices.
  /// </summary>
  public static BribeTypeData GetData(this BribeType Type){return BribeTypeData.Lookup[(int)Type];}
}

/// <summary>
/// A fixed-size array addressed by a BribeType instead of an int; passing the Length member to the
/// constructor gives one slot per value.
/// </summary>
public class ZenmevelEnumIndexedArray_BribeType<T> {
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_BribeType(BribeType Length) {
	internalArray = new T[(int)Length];
    }

    /// <summary>
    /// A key outside 0 to Length minus 1, such as Length itself, throws IndexOutOfRangeException
    /// from the underlying array.
    /// </summary>
    public T this[BribeType key] {
	get {
	    return internalArray[(int)key];
	}
	set {
	    internalArray[(int)key] = value;
	}
    }
}

/// <summary>
/// Class that contains all the data for a given type of Bribe that you can give to peoples...  
/// </summary>
public class BribeTypeData {
    /// <summary>
    /// HasInitialized is set before any work is done, so a later call returns at once, even if an
    /// earlier call threw partway and left the tables partly filled. Language.Current and the race
    /// data must be ready first, because each constructor reads both.
    /// </summary>
    public static void Initialize() {
	//we do this to ensure we only ever call Initialize once per run
	if ( HasInitialized ) return;
	HasInitialized = true;

	//First, set up the data
	BribeTypeData Data;
	// The loop runs from None up to Length minus 1; None is built but has Rarity 0, so it only
	// lands in Lookup.
	for ( BribeType type = BribeType.None; type < BribeType.Length; type++ ) {
	    Data = new BribeTypeData( type );
	    Lookup[(int)type] = Data;
	    // Zero Rarity is the filter, so only real bribes enter the draw bag, the name list and the
	    // race lists; each item is handed to the bag together with its Rarity.
	    if ( Data.Rarity != 0 ) {
		BribeTypeData.RandomBribesDrawBag.AddItem( Data, Data.Rarity );
		SortedByName.Add( Data );
		// The nine race lists are created when the first bribe with nonzero Rarity is seen, and
		// the sort loop further down depends on this, because it calls Sort on each slot without a
		// null check.
		for ( int i = 0; i < BribeTypeData.SortedByRace.Length; i++ ) {
		    if ( BribeTypeData.SortedByRace[i] == null )
			BribeTypeData.SortedByRace[i] = new List<BribeTypeData>();//first, make sure the list is ready for use
		    // A bribe joins a race list only when its effectiveness is strictly positive; for
		    // example, RoboticPersonalAssistant joins only the list at index
		    // (int)RaceType.Skylaxian.
		    if ( Data.Effectiveness[(RaceType)i] > 0 )
			BribeTypeData.SortedByRace[i].Add( Data );	    
		}
	    }
	    //don't need to do anything with the individual instances
	}
	//sort by name	
	BribeTypeData.SortedByName.Sort(
	    delegate( BribeTypeData Left, BribeTypeData Right ) {
	    //name
	    int Result = Left.Name.CompareTo( Right.Name );
	    // Names are the localized strings, and string.CompareTo compares them in the current
	    // culture, so the order follows the language and not the enum; equal names fall back to
	    // the lower Rarity first.
	    if ( Result != 0 ) return Result;
	    
	    //rarity
	    return Left.Rarity.CompareTo( Right.Rarity );
	} ); //end comparison
	//now sort the individual races
	for ( int i = 0; i < BribeTypeData.SortedByRace.Length; i++ ) {
	    // Each comparer captures the loop variable i, which works because Sort finishes before i
	    // advances. The order is effectiveness from high to low, then BuyPrice from low to high,
	    // then Name, then Rarity. For Thoraxian the list starts with HydralTopHat (100, BuyPrice
	    // -1), then RawAspMeat, OorulGoat and GiantMarmot (all 100 at 3000, ordered by name), then
	    // Kitchen (100 at 20000).
	    BribeTypeData.SortedByRace[i].Sort(
		delegate( BribeTypeData Left, BribeTypeData Right ) {
		    //effectiveness
		    int Result = Right.Effectiveness[(RaceType)i].CompareTo( Left.Effectiveness[(RaceType)i] ); 
		    //note the reversal of Left and Right, so greater goes earlier instead
		    //than the normal way of less goes earlier.		    
		    //note that this is reversed to put larger effectivenesses earlier
		    //than smaller ones
		    if ( Result != 0 ) return Result;

                    //price of buying (not selling, which is not as relevant)
		    Result = Left.BuyPrice.CompareTo( Right.BuyPrice ); 

		    if ( Result != 0 ) return Result;
	    
		    //name
		    Result = Left.Name.CompareTo( Right.Name ); 

		    if ( Result != 0 ) return Result;
	    
		    //rarity
		    return Left.Rarity.CompareTo( Right.Rarity ); 
	    } ); //end comparison
	} 
    }

    /// <summary>
    /// After Initialize this holds every bribe with nonzero Rarity, sorted by Name and then by
    /// Rarity.
    /// </summary>
    public static List<BribeTypeData> SortedByName = new List<BribeTypeData>();
    /// <summary>
    /// The array is indexed by (int)RaceType; slot i lists the bribes with positive effectiveness
    /// for that race, best first. Its size is the literal 9, and every slot is null until
    /// Initialize runs.
    /// </summary>
    public static List<BribeTypeData>[] SortedByRace = new List<BribeTypeData>[9];
    /// <summary>
    /// Initialize fills this with each bribe that has nonzero Rarity, passing that Rarity alongside
    /// the item.
    /// </summary>
    public static ZenmevelRandomDrawBag<BribeTypeData> RandomBribesDrawBag = new ZenmevelRandomDrawBag<BribeTypeData>();

    public readonly BribeType Type;
    /// <summary>
    /// BuyPrice is the second sort key in SortedByRace; HydralTopHat uses -1, which the zero check
    /// does not flag and which puts it ahead of every bribe with equal effectiveness.
    /// </summary>
    public readonly int BuyPrice;
    public readonly int SellPrice;
    /// <summary>
    /// A value of 0 keeps a type out of the lists and the draw bag; the constructor logs a warning
    /// when a real bribe leaves it at 0.
    /// </summary>
    public readonly int Rarity;

    /// <summary>
    /// This comes from the key "BribeType_Name_" plus the enum name, and it stays empty for None.
    /// </summary>
    public readonly string Name = "";
    public readonly string BaseDescription = "";
    public readonly string GeneralizedDescription = "";
    /// <summary>
    /// Holds one score per race, between 0 and 100 in the table below; SortedByRace, the
    /// description lines and DoBribeEffects all read it.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<int> Effectiveness = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);

    /// <summary>
    /// Holds one record per BribeType value, None included, once Initialize has filled it; every
    /// slot is null before that.
    /// </summary>
    public static BribeTypeData[] Lookup = new BribeTypeData[(int)BribeType.Length];
    private static bool HasInitialized = false;
    /// <summary>
    /// Sets the read-only fields from the hard-coded table for the given type, then logs any zero
    /// values and builds the localized texts. A value with no case, such as a newly added enum
    /// member, reaches the default branch and throws, which aborts Initialize.
    /// </summary>
    public BribeTypeData(BribeType Type) {
	this.Type = Type;
	bool Proceed = true;
	switch (this.Type) {
	  case BribeType.None:
	  // None and Length skip the zero checks and the text lookups, so they keep Rarity 0 and empty
	  // strings.
	  case BribeType.Length: Proceed = false; break;
	  case BribeType.RoboticPersonalAssistant:
	    Effectiveness[RaceType.Acutian] = 0;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 0;
	    Effectiveness[RaceType.Burlust] = 0;
	    Effectiveness[RaceType.Evuck] = 0;
	    Effectiveness[RaceType.Peltian] = 0;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 60;
	    
	    //ducats or euro
	    BuyPrice = 1600;
	    SellPrice = 800;
	    //rarity
	    Rarity = 3000;
	    break;
	  case BribeType.BookOfCael:
	    Effectiveness[RaceType.Acutian] = 100;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 100;
	    Effectiveness[RaceType.Burlust] = 0;
	    Effectiveness[RaceType.Evuck] = 100;
	    Effectiveness[RaceType.Peltian] = 100;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 100;

	    //ducats or euro
	    BuyPrice = 5000;
	    SellPrice = 2500;
	    //rarity
	    Rarity = 200;
	    break;
	  case BribeType.WoodValleyVenisonSteak:
Effectiveness[RaceType.Acutian] = 0;
Effectiveness[RaceType.Andor] = 0;
Effectiveness[RaceType.Boarine] = 30;
Effectiveness[RaceType.Burlust] = 40;
Effectiveness[RaceType.Evuck] = 20;
Effectiveness[RaceType.Peltian] = 30;
Effectiveness[RaceType.Thoraxian] = 70;
Effectiveness[RaceType.Skylaxian] = 10;

	    //ducats or euro
	    BuyPrice = 2000;
	    SellPrice = 1000;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.ChaliceOfRikhas:
	    Effectiveness[RaceType.Acutian] = 0;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 100;
	    Effectiveness[RaceType.Burlust] = 75;
	    Effectiveness[RaceType.Evuck] = 15;
	    Effectiveness[RaceType.Peltian] = 0;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 100;

	    //ducats or euro
	    BuyPrice = 5000;
	    SellPrice = 3000;
	    //rarity
	    Rarity = 500;
	    break;
	  case BribeType.DaggerOfArgheg:
	    Effectiveness[RaceType.Acutian] = 100;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 50;
	    Effectiveness[RaceType.Burlust] = 100;
	    Effectiveness[RaceType.Evuck] = 70;
	    Effectiveness[RaceType.Peltian] = 40;
	    Effectiveness[RaceType.Thoraxian] = 10;
	    Effectiveness[RaceType.Skylaxian] = 85;
	
	    //ducats or euro
	    BuyPrice = 5000;
	    SellPrice = 3000;
	    //rarity
	    Rarity = 500;
	    break;
	  case BribeType.ShieldOfArgheg:
	    Effectiveness[RaceType.Acutian] = 100;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 90;
	    Effectiveness[RaceType.Burlust] = 100;
	    Effectiveness[RaceType.Evuck] = 80;
	    Effectiveness[RaceType.Peltian] = 50;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 75;

	    //ducats or euro
	    BuyPrice = 5000;
	    SellPrice = 3000;
	    //rarity
	    Rarity = 500;
	    break;
	  case BribeType.RawAspMeat:
Effectiveness[RaceType.Acutian] = 0;
Effectiveness[RaceType.Andor] = 0;
Effectiveness[RaceType.Boarine] = 30;
Effectiveness[RaceType.Burlust] = 20;
Effectiveness[RaceType.Evuck] = 0;
Effectiveness[RaceType.Peltian] = 0;
Effectiveness[RaceType.Thoraxian] = 100;
Effectiveness[RaceType.Skylaxian] = 0;

	    //ducats or euro
	    BuyPrice = 3000;
	    SellPrice = 1500;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.NytakMireTeak:
Effectiveness[RaceType.Acutian] = 0;
Effectiveness[RaceType.Andor] = 0;
Effectiveness[RaceType.Boarine] = 0;
Effectiveness[RaceType.Burlust] = 80;
Effectiveness[RaceType.Evuck] = 0;
Effectiveness[RaceType.Peltian] = 100;
Effectiveness[RaceType.Thoraxian] = 0;
Effectiveness[RaceType.Skylaxian] = 20;

	    //ducats or euro
	    BuyPrice = 2400;
	    SellPrice = 1200;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.CircletOfViGrelciol:
	    Effectiveness[RaceType.Acutian] = 0;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 2;
	    Effectiveness[RaceType.Burlust] = 10;
	    Effectiveness[RaceType.Evuck] = 60;
	    Effectiveness[RaceType.Peltian] = 5;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 90;

	    //ducats or euro
	    BuyPrice = 2100;
	    SellPrice = 1050;
	    //rarity
	    Rarity = 500;
	    break;
	  case BribeType.BourForestCocoa:
	    Effectiveness[RaceType.Acutian] = 20;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 3;
	    Effectiveness[RaceType.Burlust] = 40;
	    Effectiveness[RaceType.Evuck] = 3;
	    Effectiveness[RaceType.Peltian] = 10;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 5;

	    //ducats or euro
	    BuyPrice = 1600;
	    SellPrice = 800;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.RiskelCastlePaleAle:
	    Effectiveness[RaceType.Acutian] = 0;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 80;
	    Effectiveness[RaceType.Burlust] = 0;
	    Effectiveness[RaceType.Evuck] = 0;
	    Effectiveness[RaceType.Peltian] = 30;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 45;
	
	    //ducats or euro
	    BuyPrice = 2000;
	    SellPrice = 1000;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.UncsannableHandheldPhaser:
	    Effectiveness[RaceType.Acutian] = 70;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 80;
	    Effectiveness[RaceType.Burlust] = 100;
	    Effectiveness[RaceType.Evuck] = 45;
	    Effectiveness[RaceType.Peltian] = 30;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 0;

	    //ducats or euro
	    BuyPrice = 3000;
	    SellPrice = 2600;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.SorulDarkChocolate:
Effectiveness[RaceType.Acutian] = 0;
Effectiveness[RaceType.Andor] = 0;
Effectiveness[RaceType.Boarine] = 5;
Effectiveness[RaceType.Burlust] = 30;
Effectiveness[RaceType.Evuck] = 5;
Effectiveness[RaceType.Peltian] = 25;
Effectiveness[RaceType.Thoraxian] = 0;
Effectiveness[RaceType.Skylaxian] = 25;

	    //ducats or euro
	    BuyPrice = 1200;
	    SellPrice = 400;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.OorulGoat:
	    Effectiveness[RaceType.Acutian] = 0;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 0;
	    Effectiveness[RaceType.Burlust] = 0;
	    Effectiveness[RaceType.Evuck] = 0;
	    Effectiveness[RaceType.Peltian] = 0;
	    Effectiveness[RaceType.Thoraxian] = 100;
	    Effectiveness[RaceType.Skylaxian] = 0;

	    //ducats or euro
	    BuyPrice = 3000;
	    SellPrice = 3000;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.GiantMarmot:
Effectiveness[RaceType.Acutian] = 40;
Effectiveness[RaceType.Andor] = 0;
Effectiveness[RaceType.Boarine] = 0;
Effectiveness[RaceType.Burlust] = 50;
Effectiveness[RaceType.Evuck] = 0;
Effectiveness[RaceType.Peltian] = 0;
Effectiveness[RaceType.Thoraxian] = 100;
Effectiveness[RaceType.Skylaxian] = 43;

	    //ducats or euro
	    BuyPrice = 3000;
	    SellPrice = 1500;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.DornaFamilyPortrait:
	    Effectiveness[RaceType.Acutian] = 0;
	    Effectiveness[RaceType.Andor] = 100;
	    Effectiveness[RaceType.Boarine] = 0;
	    Effectiveness[RaceType.Burlust] = 50;
	    Effectiveness[RaceType.Evuck] = 75;
	    Effectiveness[RaceType.Peltian] = 0;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 100;

	    //ducats or euro
	    BuyPrice = 5000;
	    SellPrice = 3000;
	    //rarity
	    Rarity = 200;
	    break;
	  case BribeType.ElpoStraplessGown:
Effectiveness[RaceType.Acutian] = 30;
Effectiveness[RaceType.Andor] = 0;
Effectiveness[RaceType.Boarine] = 15;
Effectiveness[RaceType.Burlust] = 20;
Effectiveness[RaceType.Evuck] = 0;
Effectiveness[RaceType.Peltian] = 100;
Effectiveness[RaceType.Thoraxian] = 0;
Effectiveness[RaceType.Skylaxian] = 100;

	    //ducats or euro
	    BuyPrice = 5000;
	    SellPrice = 3000;
	    //rarity
	    Rarity = 200;
	    break;
          case BribeType.KE43Rover:
	    Effectiveness[RaceType.Acutian] = 65;
Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 0;
	    Effectiveness[RaceType.Burlust] = 35;
	    Effectiveness[RaceType.Evuck] = 0;
	    Effectiveness[RaceType.Peltian] = 0;
	    Effectiveness[RaceType.Thoraxian] = 0;
	    Effectiveness[RaceType.Skylaxian] = 35;
	
	    //ducats or euro
	    BuyPrice = 1600;
	    SellPrice = 1600;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.KE43Yacht:
	    Effectiveness[RaceType.Acutian] = 50;
	    Effectiveness[RaceType.Andor] = 0;
	    Effectiveness[RaceType.Boarine] = 0;
	    Effectiveness[RaceType.Burlust] = 45;
	    Effectiveness[RaceType.Evuck] = 10;
	    Effectiveness[RaceType.Peltian] = 0;
	    Effectiveness[RaceType.Thoraxian] = 10;
	    Effectiveness[RaceType.Skylaxian] = 50;
	
	    //ducats or euro
	    BuyPrice = 1500;
	    SellPrice = 1500;
	    //rarity
	    Rarity = 5000;
	    break;
	  case BribeType.VacationHome:
Effectiveness[RaceType.Acutian] = 0;
Effectiveness[RaceType.Andor] = 0;
Effectiveness[RaceType.Boarine] = 40;
Effectiveness[RaceType.Burlust] = 10;
Effectiveness[RaceType.Evuck] = 50;
Effectiveness[RaceType.Peltian] = 20;
Effectiveness[RaceType.Thoraxian] = 0;
Effectiveness[RaceType.Skylaxian] = 40;

	    //ducats or euro
	    BuyPrice = 1500;
	    SellPrice = 1000;
	    //rarity
	    Rarity = 2000;
	    break;
	  case BribeType.Kitchen:
	    Effectiveness[RaceType.Acutian] = 100;
	    Effectiveness[RaceType.Andor] = 100;
	    Effectiveness[RaceType.Boarine] = 100;
	    Effectiveness[RaceType.Burlust] = 100;
	    Effectiveness[RaceType.Evuck] = 100;
	    Effectiveness[RaceType.Peltian] = 100;
	    Effectiveness[RaceType.Thoraxian] = 100;
	    Effectiveness[RaceType.Skylaxian] = 100;

	    //ducats or euro
	    BuyPrice = 20000;
	    SellPrice = 1000;
	    //rarity
	    Rarity = 100;
	    break;
	  case BribeType.HydralTopHat:
	    Effectiveness[RaceType.Acutian] = 100;
	    Effectiveness[RaceType.Andor] = 100;
	    Effectiveness[RaceType.Boarine] = 100;
	    Effectiveness[RaceType.Burlust] = 100;
	    Effectiveness[RaceType.Evuck] = 100;
	    Effectiveness[RaceType.Peltian] = 100;
	    Effectiveness[RaceType.Thoraxian] = 100;
	    Effectiveness[RaceType.Skylaxian] = 100;
	
	    //ducats or euro
	    BuyPrice = -1;
	    SellPrice = 20000;
	    //rarity
	    Rarity = 1;
	    break;
	  default:
	    throw new Exception( "BribeTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
	}
	if ( Proceed ) {
	  // The zero checks only log and do not stop construction; a zero Rarity still keeps the bribe
	  // out of every list.
	  if ( this.Rarity == 0 ) ZenmevelDebugging.ZenmevelDebugLogSingleLine("No Rarity defined for BribeTypeData '" + this.Type.ToString() + "'!",Verbosity.Displayed);
	  if ( this.SellPrice == 0 ) ZenmevelDebugging.ZenmevelDebugLogSingleLine("No SellPrice defined for BribeTypeData '" + this.Type.ToString() + "'!",Verbosity.Displayed);
	  if ( this.BuyPrice == 0 ) ZenmevelDebugging.ZenmevelDebugLogSingleLine("No BuyPrice defined for BribeTypeData '" + this.Type.ToString() + "'!",Verbosity.Displayed);

	  // Keys are built from the enum name, for example "BribeType_Name_Kitchen", so renaming an
	  // enum member also requires renaming its language keys.
	  this.Name = Language.Current.GetValue( "BribeType_Name_" + this.Type );
	  this.BaseDescription = Language.Current.GetValue( "BribeType_Desc_" + this.Type );
	  // Race lines are appended in a fixed order (Acutian, Boarine, Burlust, Evuck, Peltian,
	  // Skylaxian, Thoraxian), and Andor never gets one; for example, NytakMireTeak adds lines for
	  // Burlust 80, Peltian 100 and Skylaxian 20.
	  this.GeneralizedDescription = this.BaseDescription + "\n";
	  this.GeneralizedDescription += GetAddedEffectivenessForRace(RaceType.Acutian);
	  this.GeneralizedDescription += GetAddedEffectivenessForRace(RaceType.Boarine);
	  this.GeneralizedDescription += GetAddedEffectivenessForRace(RaceType.Burlust);
	  this.GeneralizedDescription += GetAddedEffectivenessForRace(RaceType.Evuck);
	  this.GeneralizedDescription += GetAddedEffectivenessForRace(RaceType.Peltian);
	  this.GeneralizedDescription += GetAddedEffectivenessForRace(RaceType.Skylaxian);
	  this.GeneralizedDescription += GetAddedEffectivenessForRace(RaceType.Thoraxian);
	}
    }

    /// <summary>
    /// Returns a newline plus the localized effectiveness text, with the race's ColorHex joined to
    /// its plural name and the score as the second argument; it returns an empty string at 0 or
    /// below, so the race adds no line.
    /// </summary>
    private string GetAddedEffectivenessForRace( RaceType Race ) {
	if ( this.Effectiveness[Race] > 0 )
	    return "\n" + string.Format( Language.Current.GetValue("BribeEffectiveness"), Race.GetData().ColorHex + Race.GetData().NamePlural, this.Effectiveness[Race] );
	else
	    return "";
    }

    /// <summary>
    /// Applies (or only predicts) the effects of this bribe and returns the text describing them.
    /// </summary>
    /// <param name="Target">The alien who is being bribed.</param>
    /// <param name="dockedNode">The node in which the target alien is docked.</param>
    public string DoBribeEffects( Alien Target, MetaMapNode dockedNode, bool IsForPredictionOnly ) {
	// When IsForPredictionOnly is true, every branch only builds text; when it is false, the same
	// numbers are also applied to Target, its race state or dockedNode. A race with no case
	// returns the empty Result.
	string Result = "";
	// This local hides the field of the same name, which is why the field is read through this.
	int Effectiveness = 0;
	// Null input returns an error text instead of throwing, with a True or False flag for each
	// argument.
	if ( Target == null || dockedNode == null ) return "ERROR: null passed in. " + (Target == null).ToString() + " " + (dockedNode == null).ToString();
	
	//first, we check to see what effect this bribe has on the target.
	Effectiveness = this.Effectiveness[ Target.Race ];
	switch ( Target.Race ) {
	    case RaceType.Thoraxian:
		// Because of the ceiling, any positive score gives at least 1: 70 gives 2.8, which rounds
		// up to 3, and 10 gives 1. NewMoodMonth scales the months left by 1 minus 0.75 times the
		// score over 100, so 8 months at 70 become round(8 × 0.475) = round(3.8) = 4.
		int InfluenceGain = Mathf.CeilToInt( ((float)Effectiveness) / 25.0f );
		    //so with a bribe of 100%, 4 influence
		int NewMoodMonth = Mathf.RoundToInt( ((float)dockedNode.HiveQueenMonthsUntilNextMoodSwing) * (1.0f - ((((float)Effectiveness)/100.0f) * (0.75f)) ) );
		    //so with a bribe of 100%, 75% less time to your next mood swing
		if ( IsForPredictionOnly ) {
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedInfluence_Prediction"), InfluenceGain );
		    Result += "\n";
		    // The text shows the time cut, old months minus NewMoodMonth (4 months in the example
		    // above), converted to seconds and then to a short time string.
		    Result += String.Format( Language.Current.GetValue("Bribe_TimeUntilMoodSwingDecreased_Prediction"), Configuration.ToVerySmallTimespanString(Mathf.RoundToInt(Configuration.GetSecondsForSolarMonths(dockedNode.HiveQueenMonthsUntilNextMoodSwing - NewMoodMonth))) );
		} else {
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedInfluence"), InfluenceGain );
		    Result += "\n";
		    // This text is built before the node's month count is overwritten below, so the
		    // difference still uses the old value.
		    Result += String.Format( Language.Current.GetValue("Bribe_TimeUntilMoodSwingDecreased"), Configuration.ToVerySmallTimespanString(Mathf.RoundToInt(Configuration.GetSecondsForSolarMonths(dockedNode.HiveQueenMonthsUntilNextMoodSwing - NewMoodMonth))) );
		    // Only this non-prediction path calls ShiftInfluence, and it shifts the whole race's
		    // state rather than the individual alien.
		    Target.Race.GetData().State.ShiftInfluence( InfluenceFactorType.ExcellentBribes, (float)InfluenceGain, false );
		    dockedNode.HiveQueenMonthsUntilNextMoodSwing = NewMoodMonth;
		}
		break;
	    case RaceType.Skylaxian:
		// The divisor is 20 with a ceiling: 90 gives 4.5, which rounds up to 5, and 25 gives 1.25,
		// which rounds up to 2.
		int InfluenceGain_Skylaxian = Mathf.CeilToInt( ((float)Effectiveness) / 20.0f );
		    //so with a bribe of 100%, 5 influence
		if ( IsForPredictionOnly ) {
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedInfluence_Prediction"), InfluenceGain_Skylaxian );
		} else {
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedInfluence"), InfluenceGain_Skylaxian );
		    Target.Race.GetData().State.ShiftInfluence( InfluenceFactorType.ExcellentBribes, (float)InfluenceGain_Skylaxian, false );
		}
		break;
	    case RaceType.Evuck:
		// Evuck points accumulate across bribes in Target.BribePoints, and a total of 1000
		// switches the member to a new disposition.
		int TotalBribePoints = Target.BribePoints + Effectiveness;

		if ( IsForPredictionOnly ) {
		    // A prediction changes nothing and names the current disposition. The partial text
		    // shows this bribe and the running total as percentages of 1000, so 75 points with 900
		    // stored shows 7.5 and 97.5.
		    if ( TotalBribePoints < 1000 )
			Result = String.Format( Language.Current.GetValue("Bribe_PartialEvuckCountilMember_Prediction"), Target.Name, Language.Current.GetValue("EvuckDisposition_"+Target.EvuckDisposition), (((float)Effectiveness)/1000.0f*100.0f).ToString("0.0"), (((float)TotalBribePoints)/1000.0f*100.0f).ToString("0.0") );
		    else
			Result = String.Format( Language.Current.GetValue("Bribe_FullEvuckCountilMember_Prediction"), Target.Name, Language.Current.GetValue("EvuckDisposition_"+Target.EvuckDisposition) );
		} else {
		    Target.BribePoints = TotalBribePoints;
		    EvuckCouncilMemberDisposition PreviousDisposition = Target.EvuckDisposition;
		    // Reaching 1000 picks a new disposition and resets the points to 0, discarding any
		    // excess: 950 stored plus 75 becomes 0, not 25.
		    if ( Target.BribePoints >= 1000 ) {
			Target.EvuckDisposition = Target.EvuckPickNewDisposition();
			Target.BribePoints = 0;
		    }
		    // This tests TotalBribePoints rather than Target.BribePoints, which may have just been
		    // reset to 0; the full text names both the previous and the new disposition.
		    if ( TotalBribePoints < 1000 )
			Result = String.Format( Language.Current.GetValue("Bribe_PartialEvuckCountilMember"), Target.Name, Language.Current.GetValue("EvuckDisposition_"+Target.EvuckDisposition), (((float)Effectiveness)/1000.0f*100.0f).ToString("0.0"), (((float)TotalBribePoints)/1000.0f*100.0f).ToString("0.0") );
		    else 
			Result = String.Format( Language.Current.GetValue("Bribe_FullEvuckCountilMember"), Target.Name, Language.Current.GetValue("EvuckDisposition_"+PreviousDisposition), Language.Current.GetValue("EvuckDisposition_"+Target.EvuckDisposition) );
		}
		break;
	    case RaceType.Peltian:
		// Proxies can be fractional: a score of 25 adds 2.5 to the docked node's
		// PeltianVotingProxies.
		float ExtraShares = ((float)Effectiveness) / 10.0f;
		if ( IsForPredictionOnly ) {
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedVotingProxies_Prediction"), ExtraShares );
		} else {
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedVotingProxies"), ExtraShares );
		    dockedNode.PeltianVotingProxies += ExtraShares;
		}
		break;
	    case RaceType.Boarine:
		// The divisor is 15 with a ceiling: 100 gives 6.67, which rounds up to 7, and the smallest
		// nonzero table value, 2, still gives 1.
		int InfluenceGain_Boarine = Mathf.CeilToInt( ((float)Effectiveness) / 15.0f );
		    //so with a bribe of 100%, 7 influence
		if ( IsForPredictionOnly ) {
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedInfluence_Prediction"), InfluenceGain_Boarine );
		} else {
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedInfluence"), InfluenceGain_Boarine );
		    Target.Race.GetData().State.ShiftInfluence( InfluenceFactorType.ExcellentBribes, (float)InfluenceGain_Boarine, false );
		}
		break;
	    case RaceType.Acutian:
		// Acutian points use the same 1000 threshold as Evuck but are capped at 1000 instead of
		// reset, so 950 plus 100 stores 1000 and every later bribe also reports the full result.
		int TotalBribePoints_Acutian = Target.BribePoints + Effectiveness;

		if ( IsForPredictionOnly ) {
		    if ( TotalBribePoints_Acutian < 1000 )
			Result = String.Format( Language.Current.GetValue("Bribe_PartialAcutianCEO_Prediction"), Target.Name, Language.Current.GetValue("AcutianIndustryType_"+Target.AcutianCEOIndustry), (((float)Effectiveness)/1000.0f*100.0f).ToString("0.0"), (((float)TotalBribePoints_Acutian)/1000.0f*100.0f).ToString("0.0") );
		    else
			Result = String.Format( Language.Current.GetValue("Bribe_FullAcutianCEO_Prediction"), Target.Name, Language.Current.GetValue("AcutianIndustryType_"+Target.AcutianCEOIndustry) );
		} else {
		    Target.BribePoints = TotalBribePoints_Acutian;
		    if ( Target.BribePoints >= 1000 ) {
			Target.BribePoints = 1000; //acutians just move up to 1000 as their max
		    }
		    if ( TotalBribePoints_Acutian < 1000 )
			Result = String.Format( Language.Current.GetValue("Bribe_PartialAcutianCEO"), Target.Name, Language.Current.GetValue("AcutianIndustryType_"+Target.AcutianCEOIndustry), (((float)Effectiveness)/1000.0f*100.0f).ToString("0.0"), (((float)TotalBribePoints_Acutian)/1000.0f*100.0f).ToString("0.0") );
		    else 
			Result = String.Format( Language.Current.GetValue("Bribe_FullAcutianCEO"), Target.Name, Language.Current.GetValue("AcutianIndustryType_"+Target.AcutianCEOIndustry) );
		}
		break;
	    case RaceType.Burlust:
		// The score is multiplied by 15 (100 gives 1500) and passed to Target.ShiftLeverage with
		// the prediction flag; the text shows the amount that call returns, not the raw product.
		int ShiftAmount = Effectiveness * 15;
		ShiftAmount = Target.ShiftLeverage( ShiftAmount, IsForPredictionOnly );
		if ( IsForPredictionOnly )
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedLeverage_Prediction"), Target.Name, ShiftAmount );
		else
		    Result = String.Format( Language.Current.GetValue("Bribe_AddedLeverage"), Target.Name, ShiftAmount );
		break;
	    case RaceType.Andor:
		// Andors get a fixed text at once, and nothing is changed whatever the prediction flag
		// says.
		return Language.Current.GetValue( "Bribe_Andors" );
	} //end race-specific effect
	    
	return Result;
    }

    public void PreloadAllImages() {
    }
}
