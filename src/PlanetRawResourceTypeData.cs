/*
 * Holds one data record per raw planet resource in a Lookup table indexed by the enum's int value,
 * built once by Initialize. Each record's constructor also changes planet data: it appends a min
 * and max frequency multiplier pair for its resource to the list of every planet type it names. It
 * then records which race action a surplus of the resource triggers and loads the localized name
 * and description. GetResourceForSurplusAction maps a surplus action back to its resource. Planet
 * type data must exist before Initialize runs, and Lookup entries stay null until it does.
 */
using System;
using UnityEngine;

#region Extension Methods and Helper Classes
public static class PlanetRawResourceTypeExtensionMethods
{
    /// <summary>
    /// Indexes Lookup directly, so it returns null before Initialize and throws for values outside
    /// 0 to 6, Length included.
    /// </summary>
    public static PlanetRawResourceTypeData GetData( this PlanetRawResourceType Type )
    {
        return PlanetRawResourceTypeData.Lookup[(int)Type];
    }
}
public class ZenmevelEnumIndexedArray_PlanetRawResourceType<T>
{
    private readonly T[] internalArray = null;
    /// <summary>
    /// Do not use PlanetRawResourceType.Length for the array size!  Use PlanetRawResourceType.Length-1 instead... the reason
    /// is that Length is considered a keyword in Visual Studio, so has a different color.  I didn't want to name the type Length,
    /// nor did I feel that something so late in the enum should be even, but PlanetRawResourceType.Length is the statement that means
    /// "last entry in the enum"... meaning that -1 is the actual length of the array, if you were to use Length as the length.  Relying
    /// on people to remember all that each time was ugly, so this array now just takes Length as the size, and sized itself appropriately.
    /// </summary>
    public ZenmevelEnumIndexedArray_PlanetRawResourceType( PlanetRawResourceType Length )
    {
        // Sized by the cast value, so passing PlanetRawResourceType.Length gives 7 slots covering
        // None through Xenotime, and the indexer below maps each key to its int value.
        internalArray = new T[(int)Length];
    }

    public T this[PlanetRawResourceType key]
    {
        get { return internalArray[(int)key]; }
        set { internalArray[(int)key] = value; }
    }
}
#endregion

#region Data Class
public class PlanetRawResourceTypeData
{
    #region Universal Static Lookup
    /// <summary>
    /// Seven slots, one per value from None to Xenotime; Initialize fills every slot, including
    /// None.
    /// </summary>
    public static PlanetRawResourceTypeData[] Lookup = new PlanetRawResourceTypeData[(int)PlanetRawResourceType.Length];
    #endregion

    #region Initialization
    /// <summary>
    /// Guards against a second Initialize, which would rebuild Lookup and append every frequency
    /// pair to the planet lists again.
    /// </summary>
    private static bool HasInitialized = false;
    #endregion

    #region Data References
    public readonly PlanetRawResourceType Type;
    #endregion

    #region Special Variables
    public const int SURPLUS_DRAWDOWN_PER_MONTH = 4000;
    public const int SURPLUS_DRAWDOWN_MIN_CHANCES = 40000;
    public readonly string Name = "";
    #endregion

    #region Text Variables
    public readonly string Description = "";
    #endregion

    #region Action Type
    /// <summary>
    /// Stays None for the None entry. GetResourceForSurplusAction searches this field.
    /// </summary>
    public readonly RaceActionType ActionTypeWhenHasSurplus = RaceActionType.None;
    #endregion

    #region Static Initialization
    public PlanetRawResourceTypeData( PlanetRawResourceType Type )
    {
        this.Type = Type;

        bool shouldLoadLanguage = true;
        // None and Length skip language loading and frequency setup. Any other value without a
        // case throws, so each new resource needs a case here.
        switch ( this.Type )
        {
            case PlanetRawResourceType.None:
            case PlanetRawResourceType.Length:
                shouldLoadLanguage = false;
                break;
            case PlanetRawResourceType.Molybdenum:
                // Each call gives every listed planet type the same Min and Max. For example,
                // RingWorld gets Molybdenum (6, 12) and IceDwarf gets (0.25, 0.4).
                SetResourceFrequencyMultipliersOnPlanetTypes( 6.0f, 12.0f, PlanetType.RingWorld );
                SetResourceFrequencyMultipliersOnPlanetTypes( 5.0f, 10.0f, PlanetType.Terrestrial, PlanetType.OverIndustrialized );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.25f, 0.4f, PlanetType.HeliosalDesert,
                    PlanetType.Molten, PlanetType.IronSilicate, PlanetType.TransitionDesert,
                    PlanetType.IceDwarf );
                SetResourceFrequencyMultipliersOnPlanetTypes( 1.00f, 2.0f, PlanetType.DenseTurbulent,
                    PlanetType.HypertonicGasGiant, PlanetType.GaussGasGiant, PlanetType.EquatorialRing );
                this.ActionTypeWhenHasSurplus = RaceActionType.SurplusMolybdenum_BioengineeringFoodBoost;
                break;
            case PlanetRawResourceType.Cesium:
                SetResourceFrequencyMultipliersOnPlanetTypes( 10.0f, 20.0f, PlanetType.IceDwarf );
                SetResourceFrequencyMultipliersOnPlanetTypes( 8.0f, 12.0f, PlanetType.DenseTurbulent );
                SetResourceFrequencyMultipliersOnPlanetTypes( 4.0f, 7.0f, PlanetType.HypertonicGasGiant, PlanetType.GaussGasGiant, PlanetType.EquatorialRing );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.75f, 0.9f, PlanetType.Terrestrial, PlanetType.OverIndustrialized,
                    PlanetType.TransitionDesert );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.25f, 0.4f, PlanetType.HeliosalDesert, PlanetType.IronSilicate,
                    PlanetType.Molten, PlanetType.RingWorld );
                ActionTypeWhenHasSurplus = RaceActionType.SurplusCesium_MedicalMiracles;
                break;
            case PlanetRawResourceType.Xenotime:
                SetResourceFrequencyMultipliersOnPlanetTypes( 10.0f, 20.0f, PlanetType.TransitionDesert,
                    PlanetType.HypertonicGasGiant, PlanetType.GaussGasGiant, PlanetType.EquatorialRing );
                SetResourceFrequencyMultipliersOnPlanetTypes( 5.0f, 8.0f, PlanetType.Terrestrial, PlanetType.OverIndustrialized, PlanetType.HeliosalDesert );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.75f, 0.9f, PlanetType.IronSilicate, PlanetType.DenseTurbulent, PlanetType.RingWorld );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.25f, 0.4f, PlanetType.IceDwarf, PlanetType.Molten );
                ActionTypeWhenHasSurplus = RaceActionType.SurplusXenotime_ManufacturingOverdrive;
                break;
            // Perovskite names ten planet types. HeliosalDesert and IronSilicate are not passed,
            // so they get no Perovskite pair from this constructor.
            case PlanetRawResourceType.Perovskite:
                SetResourceFrequencyMultipliersOnPlanetTypes( 10.0f, 20.0f, PlanetType.Molten );
                SetResourceFrequencyMultipliersOnPlanetTypes( 3.0f, 4.0f, PlanetType.TransitionDesert );
                SetResourceFrequencyMultipliersOnPlanetTypes( 2.0f, 3.0f, PlanetType.Terrestrial, PlanetType.OverIndustrialized, PlanetType.RingWorld );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.25f, 0.4f, PlanetType.IceDwarf,
                    PlanetType.DenseTurbulent );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.90f, 1.50f,
                    PlanetType.HypertonicGasGiant, PlanetType.GaussGasGiant, PlanetType.EquatorialRing );
                ActionTypeWhenHasSurplus = RaceActionType.SurplusPerovskite_EnhancedResearch;
                break;
            case PlanetRawResourceType.Terbium:
                SetResourceFrequencyMultipliersOnPlanetTypes( 20.0f, 30.0f, PlanetType.IronSilicate );
                SetResourceFrequencyMultipliersOnPlanetTypes( 10.0f, 20.0f, PlanetType.EquatorialRing, PlanetType.IceDwarf );
                SetResourceFrequencyMultipliersOnPlanetTypes( 4.0f, 7.0f, PlanetType.TransitionDesert, PlanetType.OverIndustrialized, PlanetType.Terrestrial);
                SetResourceFrequencyMultipliersOnPlanetTypes( 2.0f, 3.0f, PlanetType.DenseTurbulent, PlanetType.HeliosalDesert );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.9f, 1.5f,
                    PlanetType.HypertonicGasGiant, PlanetType.GaussGasGiant,
                    PlanetType.Molten, PlanetType.RingWorld );
                ActionTypeWhenHasSurplus = RaceActionType.SurplusTerbium_SuperchargedSpacePower;
                break;
            case PlanetRawResourceType.Uranium:
                SetResourceFrequencyMultipliersOnPlanetTypes( 20.0f, 30.0f, PlanetType.Terrestrial, PlanetType.OverIndustrialized );
                SetResourceFrequencyMultipliersOnPlanetTypes( 10.0f, 20.0f, PlanetType.TransitionDesert, PlanetType.HeliosalDesert );
                SetResourceFrequencyMultipliersOnPlanetTypes( 4.0f, 7.0f, PlanetType.IronSilicate,
                    PlanetType.GaussGasGiant, PlanetType.HypertonicGasGiant, PlanetType.EquatorialRing, PlanetType.DenseTurbulent );
                SetResourceFrequencyMultipliersOnPlanetTypes( 2.0f, 3.0f, PlanetType.IceDwarf, PlanetType.Molten );
                SetResourceFrequencyMultipliersOnPlanetTypes( 0.7f, 1.00f, PlanetType.RingWorld );
                ActionTypeWhenHasSurplus = RaceActionType.SurplusUranium_ExplosiveGroundFirepower;
                break;
            default: throw new Exception( "PlanetRawResourceTypeData.ctor: no switch case defined for '" + this.Type + "'!" );
        }

        // Keys join a prefix with the enum name, for example 'PlanetRawResourceType_Name_Cesium'.
        if ( shouldLoadLanguage )
        {
            Name = Language.Current.GetValue( "PlanetRawResourceType_Name_" + this.Type );
            Description = Language.Current.GetValue( "PlanetRawResourceType_Desc_" + this.Type );
        }
    }

    /// <summary>
    /// Appends one pair of this resource and its Min/Max range to each listed planet type's list. A
    /// planet type listed twice gets two entries, and each planet's data and list must already
    /// exist.
    /// </summary>
    private void SetResourceFrequencyMultipliersOnPlanetTypes( float Min, float Max, params PlanetType[] IncludedList )
    {
        for( int i = 0; i < IncludedList.Length; i++ )
            IncludedList[i].GetData().ResourceFrequencyMultipliers.Add( RefPair<PlanetRawResourceType, RefPair<float, float>>.Create( this.Type, RefPair<float, float>.Create( Min, Max ) ) );
    }

    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        // Runs from None to Xenotime, so the Length sentinel is never constructed.
        for ( PlanetRawResourceType PlanetRawResourceTypeIndex = PlanetRawResourceType.None;
            PlanetRawResourceTypeIndex < PlanetRawResourceType.Length;
            PlanetRawResourceTypeIndex++ )
        {
            PlanetRawResourceTypeData data = new PlanetRawResourceTypeData( PlanetRawResourceTypeIndex );
            Lookup[(int)PlanetRawResourceTypeIndex] = data;
        }
    }

    /// <summary>
    /// Was just used as an easy hack for Forge stuff.  But, used in a couple of places now.  Don't call this before the rawresources all load.
    /// Returns none if if it didn't identify a proper planet-level raw resource mining.
    /// </summary>
    public static PlanetRawResourceType GetResourceForSurplusAction( RaceActionType Type )
    {
        // Starts at Cesium, so the None record, whose action is None, is never matched. For
        // example, SurplusUranium_ExplosiveGroundFirepower is found on the fifth pass, at Uranium.
        // Lookup must be filled by Initialize first.
        for ( PlanetRawResourceType loop = PlanetRawResourceType.Cesium;
            loop < PlanetRawResourceType.Length;
            loop++ )
        {
            if (loop.GetData().ActionTypeWhenHasSurplus == Type )
                return loop;
        }
        // Returned for RaceActionType.None and for any action that no resource uses for its
        // surplus.
        return PlanetRawResourceType.None;
    }
    #endregion

    #region File Loading and Post Processing
    public void PreloadAllImages()
    {
    }
    #endregion

}
#endregion
