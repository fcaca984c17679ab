/*
 * Builds a fixed table of rules for each alliance type: whether members may fight each other,
 * forced joint war, hostility to the player, influence limits, tech-sharing thresholds and
 * formation bans. Initialize fills Lookup once, and GetData reads from it, so Lookup entries are
 * null until Initialize has run. The constructor starts every field at a neutral default, lets the
 * switch override only what an alliance changes, then applies two implied rules and loads the
 * localized text and icons. None and Length get entries that keep the defaults and have no text or
 * images.
 */
using System;
using UnityEngine;

public class AllianceTypeData
{
    public readonly AllianceType Type;
    public readonly GameImage Icon32;
    public readonly GameImage Icon24;

    /// <summary>
    /// Sized by Length, with one slot for each value including None.
    /// </summary>
    public static AllianceTypeData[] Lookup = new AllianceTypeData[(int)AllianceType.Length];
    /// <summary>
    /// Later calls return at once and keep the first table.
    /// </summary>
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( AllianceType i = AllianceType.None; i < AllianceType.Length; i++ )
            { Lookup[(int)i] = new AllianceTypeData(i); }
    }

    /// <summary>
    /// Name and Description stay empty for None and Length.
    /// </summary>
    public readonly string Name = "";
    public readonly string Description = "";

    public readonly bool ForbidHostilitiesBetweenMembers = false;
    public readonly bool ForceMutualWar = false;
    public readonly bool PreventsInfluenceGainWithOtherRaces = false;
    public readonly bool IsHostileToPlayer = false;
    public readonly bool PreventsJoiningFederation = false;
    public readonly bool PreventsInfluenceGainWithOwnRaces = false;
    public readonly bool IsSoloAlliance = false;
    public readonly bool IsIndividualizedAlliance = false;
    public readonly bool IsScaryNonSoloAlliance = false;
    public readonly bool WillNotFormBetweenRacesThatEverTookPlanetsFromOneAnother = false;
    public readonly int WillNotFormBetweenRacesThatWereAtWarWithEachOtherWithinTheLastXMonths = 0;
    public readonly int LosesInfluenceIfGreaterThan = 1000000;
    public readonly InfluenceFactorType HostileAllianceInfluenceLossType = InfluenceFactorType.None;
    /// <summary>
    /// Default 1. FearEmpire and Technocracy set it to 4.
    /// </summary>
    public readonly int PositiveInfluenceShiftDivisor = 1;
    /// <summary>
    /// The default of 100000 is far above every value set below, which range from 70 to 600.
    /// </summary>
    public readonly int TechSharingMutualAttitudeThreshold = 100000;
    /// <summary>
    /// Divides a race's summed attitude towards the members when it is weighed for joining. No
    /// case sets it, and at 1 it leaves the sum as it is.
    /// </summary>
    public readonly int MustBeAttitude = 1;

    public AllianceTypeData(AllianceType Type)
    {
        this.Type = Type;

        // Cleared for None and Length so that no text or images are loaded for them.
        bool proceed = true;
        switch ( this.Type )
        {
            case AllianceType.None:
            case AllianceType.Length:
                proceed = false;
                break;
            case AllianceType.Federation:
                ForbidHostilitiesBetweenMembers = true;
                TechSharingMutualAttitudeThreshold = 250;
                break;
            case AllianceType.SolarAxisPact:
                ForbidHostilitiesBetweenMembers = true;
                ForceMutualWar = true;
                LosesInfluenceIfGreaterThan = -50;
                HostileAllianceInfluenceLossType = InfluenceFactorType.HostileAlliance_SolarAxisPact;
                IsHostileToPlayer = true;
                IsScaryNonSoloAlliance = true;
                TechSharingMutualAttitudeThreshold = 250;
                WillNotFormBetweenRacesThatEverTookPlanetsFromOneAnother = true;
                WillNotFormBetweenRacesThatWereAtWarWithEachOtherWithinTheLastXMonths = 40;
                break;
            case AllianceType.FearEmpire:
                PreventsInfluenceGainWithOwnRaces = true;
                PositiveInfluenceShiftDivisor = 4;
                IsHostileToPlayer = true;
                IsSoloAlliance = true;
                IsIndividualizedAlliance = true;
                break;
            case AllianceType.ThoraxianProtectorate:
                ForbidHostilitiesBetweenMembers = true;
                ForceMutualWar = true;
                LosesInfluenceIfGreaterThan = -50;
                HostileAllianceInfluenceLossType = InfluenceFactorType.HostileAlliance_ThoraxianProtectorate;
                IsHostileToPlayer = true;
                IsScaryNonSoloAlliance = true;
                TechSharingMutualAttitudeThreshold = 400;
                WillNotFormBetweenRacesThatWereAtWarWithEachOtherWithinTheLastXMonths = 40;
                break;
            case AllianceType.UnionOfIndependentStates:
                ForbidHostilitiesBetweenMembers = true;
                ForceMutualWar = true;
                LosesInfluenceIfGreaterThan = -50;
                HostileAllianceInfluenceLossType = InfluenceFactorType.HostileAlliance_UnionOfIndependentStates;
                IsHostileToPlayer = true;
                IsScaryNonSoloAlliance = true;
                TechSharingMutualAttitudeThreshold = 250;
                WillNotFormBetweenRacesThatEverTookPlanetsFromOneAnother = true;
                WillNotFormBetweenRacesThatWereAtWarWithEachOtherWithinTheLastXMonths = 40;
                break;
            case AllianceType.TrifectaOfSuperiority:
                ForbidHostilitiesBetweenMembers = true;
                ForceMutualWar = true;
                LosesInfluenceIfGreaterThan = -75;
                HostileAllianceInfluenceLossType = InfluenceFactorType.HostileAlliance_TrifectaOfSuperiority;
                IsHostileToPlayer = true;
                PreventsJoiningFederation = true;
                IsScaryNonSoloAlliance = true;
                TechSharingMutualAttitudeThreshold = 250;
                WillNotFormBetweenRacesThatEverTookPlanetsFromOneAnother = true;
                break;
            case AllianceType.SocietyOfGentlepersons:
                ForbidHostilitiesBetweenMembers = true;
                ForceMutualWar = true;
                IsHostileToPlayer = true;
                PreventsJoiningFederation = true;
                TechSharingMutualAttitudeThreshold = 70;
                WillNotFormBetweenRacesThatEverTookPlanetsFromOneAnother = true;
                break;
            case AllianceType.TheBetrayed:
                ForbidHostilitiesBetweenMembers = true;
                IsIndividualizedAlliance = true;
                ForceMutualWar = true;
                IsHostileToPlayer = true;
                PreventsJoiningFederation = true;
                PreventsInfluenceGainWithOwnRaces = true;
                TechSharingMutualAttitudeThreshold = 600;
                break;
            case AllianceType.SmugglerEmpire:
                ForbidHostilitiesBetweenMembers = true;
                IsIndividualizedAlliance = true;
                ForceMutualWar = true;
                IsHostileToPlayer = true;
                PreventsJoiningFederation = true;
                TechSharingMutualAttitudeThreshold = 600;
                break;
            case AllianceType.PerfectUtopia:
                ForbidHostilitiesBetweenMembers = true;
                ForceMutualWar = true;
                IsHostileToPlayer = true;
                PreventsJoiningFederation = true;
                TechSharingMutualAttitudeThreshold = 70;
                break;
            case AllianceType.Technocracy:
                PreventsInfluenceGainWithOwnRaces = true;
                PositiveInfluenceShiftDivisor = 4;
                IsHostileToPlayer = true;
                IsSoloAlliance = true;
                IsIndividualizedAlliance = true;
                break;
            // Any enum value without a case throws here, which stops Initialize partway through
            // the table.
            default:
                throw new Exception("AllianceTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!");
        }

        // Hostility to the player always implies PreventsJoiningFederation, so FearEmpire and
        // Technocracy get that flag here without setting it. A solo alliance always becomes
        // individualized.
        if ( proceed )
        {
            if ( IsHostileToPlayer )
                PreventsJoiningFederation = true;
            if ( IsSoloAlliance )
                IsIndividualizedAlliance = true;

            // Keys and paths are built from the enum name, such as "AllianceType_Name_Federation"
            // and "Misc/Alliances/24/Federation". Description uses GetValueOnce while Name uses
            // GetValue.
            Name = Language.Current.GetValue("AllianceType_Name_" + this.Type);
            Description = Language.Current.GetValueOnce("AllianceType_Desc_" + this.Type);
            Icon32 = Game.Instance.LoadImage("Misc/Alliances/" + this.Type, 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
            Icon24 = Game.Instance.LoadImage("Misc/Alliances/24/" + this.Type, 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
        }
    }

    public void PreloadAllImages()
    {
    }
}
