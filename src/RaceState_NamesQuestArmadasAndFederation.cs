/*
 * Builds this race's generated names and answers a set of per-race questions and actions used by
 * diplomacy, quests, fleets and graphs. Several methods scan the race's planets, armadas or attack
 * fleets through DoFor callbacks and stop at the first match by setting a captured flag or result.
 * A few methods reuse fields as scratch lists: workingArmadas, workingTechTypes and
 * tempStatic_GetIsEligibleForBoarineManipulation. Each is cleared at the start of the method that
 * uses it. The two Boarine checks return that shared list itself, so a later call overwrites what
 * an earlier caller holds. The quest armada methods come in a check and an act form: one only
 * reports whether an armada or reserve qualifies, the other splits, moves or creates a skirmisher
 * fleet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class RaceState
{
    /// <summary>
    /// Picks a name format by race type, retries random combinations until one is not in
    /// PreviouslyGeneratedNames, then records it. Skylaxian, Thoraxian and Boarine names come from
    /// counters or a fixed localized string and skip the retry check. Any race type not listed in
    /// the switch gets an empty string, which is then recorded like any other name.
    /// </summary>
    public string GenerateNewName()
    {
        string toReturn = "";
        // Invaded and controlled races return a fixed localized name straight away, so these names
        // are never added to PreviouslyGeneratedNames.
        if ( this.IsObscuraInvadedRace ) return Language.Current.GetValue( "ObscuraName" );
        else if ( this.IsBetrayalControlledRace ) return Language.Current.GetValue( "HydralName" );
        switch ( this.TypeData.Type )
        {
            case RaceType.Burlust:
                // Burlust names join two different entries of FirstNamePartList and capitalize
                // only the first. The inner loop redraws the second part until it differs from the
                // first.
                while ( true )
                {
                    string firstPart = this.TypeData.FirstNamePartList[Configuration.PermanentRandom.Next( 0, this.TypeData.FirstNamePartList.Count )];
                    string secondPart = "";
                    while ( true )
                    {
                        secondPart = this.TypeData.FirstNamePartList[Configuration.PermanentRandom.Next( 0, this.TypeData.FirstNamePartList.Count )];
                        if ( secondPart != firstPart )
                            break;
                    }
                    toReturn = char.ToUpper( firstPart[0] ) + firstPart.Substring( 1 ) + secondPart;
                    if ( !PreviouslyGeneratedNames.Contains( toReturn ) )
                        break;
                }
                break;
            case RaceType.Peltian:
                while ( true )
                {
                    string firstPart = this.TypeData.FirstNamePartList[Configuration.PermanentRandom.Next( 0, this.TypeData.FirstNamePartList.Count )];
                    // Peltian parts are drawn independently, so both halves may be the same entry.
                    string secondPart = this.TypeData.FirstNamePartList[Configuration.PermanentRandom.Next( 0, this.TypeData.FirstNamePartList.Count )];
                    toReturn = firstPart + secondPart;
                    if ( !PreviouslyGeneratedNames.Contains( toReturn ) )
                        break;
                }
                break;
            case RaceType.Andor:
                while ( true )
                {
                    // Draws uppercase letter, digit, digit, uppercase letter; the character codes
                    // 65 to 90 are A to Z and 48 to 57 are 0 to 9, giving names such as "K47B".
                    toReturn = ( (char)Configuration.PermanentRandom.Next( 65, 90 + 1 ) ).ToString() + ( (char)Configuration.PermanentRandom.Next( 48, 57 + 1 ) ).ToString() +
                        ( (char)Configuration.PermanentRandom.Next( 48, 57 + 1 ) ).ToString() + ( (char)Configuration.PermanentRandom.Next( 65, 90 + 1 ) ).ToString();
                    if ( !PreviouslyGeneratedNames.Contains( toReturn ) )
                        break;
                }
                break;
            case RaceType.Acutian:
                while ( true )
                {
                    // Two uppercase letters, a dash and two digits, for example "QX-08".
                    toReturn = ( (char)Configuration.PermanentRandom.Next( 65, 90 + 1 ) ).ToString() + ( (char)Configuration.PermanentRandom.Next( 65, 90 + 1 ) ).ToString() +
                        "-" + ( (char)Configuration.PermanentRandom.Next( 48, 57 + 1 ) ).ToString() + ( (char)Configuration.PermanentRandom.Next( 48, 57 + 1 ) ).ToString();
                    if ( !PreviouslyGeneratedNames.Contains( toReturn ) )
                        break;
                }
                break;
            case RaceType.Evuck:
                while ( true )
                {
                    // Evuck names use one part from FirstNamePartList and two parts from
                    // SecondNamePartList. The second part must differ from the first, and the
                    // third must differ from both. The result is "first Second+third", with only
                    // the second word capitalized.
                    string firstPart = this.TypeData.FirstNamePartList[Configuration.PermanentRandom.Next( 0, this.TypeData.FirstNamePartList.Count )];
                    string secondPart = "";
                    while ( true )
                    {
                        secondPart = this.TypeData.SecondNamePartList[Configuration.PermanentRandom.Next( 0, this.TypeData.SecondNamePartList.Count )];
                        if ( secondPart != firstPart )
                            break;
                    }
                    string thirdPart = "";
                    while ( true )
                    {
                        thirdPart = this.TypeData.SecondNamePartList[Configuration.PermanentRandom.Next( 0, this.TypeData.SecondNamePartList.Count )];
                        if ( thirdPart != firstPart && thirdPart != secondPart )
                            break;
                    }
                    toReturn = firstPart + " " + char.ToUpper( secondPart[0] ) + secondPart.Substring( 1 ) + thirdPart;
                    if ( !PreviouslyGeneratedNames.Contains( toReturn ) )
                        break;
                }
                break;
            case RaceType.Skylaxian:
                // Each root keeps its own counter in CurrentSuffixIntegerByName. A new root starts
                // at a random 1 to 9, and every later use adds one. If the first draw is 4, the
                // names are "Root IV", then "Root V".
                string root = this.TypeData.FirstNamePartList[Configuration.PermanentRandom.Next( 0, this.TypeData.FirstNamePartList.Count )];
                if ( !this.CurrentSuffixIntegerByName.GetHasKey( root ) )
                    this.CurrentSuffixIntegerByName[root] = Configuration.PermanentRandom.NextInclus( 1, 9 );
                int curSuffixInt = this.CurrentSuffixIntegerByName[root];
                this.CurrentSuffixIntegerByName[root]++;
                toReturn = root + " " + Configuration.GetRomanNumeralStringForInteger( curSuffixInt );
                break;
            case RaceType.Thoraxian: toReturn = Language.Current.GetValue( "ThoraxianName" );
                break;
            case RaceType.Boarine:
                // The localized format is filled with the running counter, which then grows by 3
                // or 4, so consecutive Boarine names never repeat a number.
                toReturn = string.Format( Language.Current.GetValue( "BoarineName" ), this.CurrentSuffixItntegerForAllNames );
                this.CurrentSuffixItntegerForAllNames += Configuration.PermanentRandom.NextInclus( 3, 4 );
                break;
        }
        // The Contains guard keeps a name from being recorded twice, because the Skylaxian,
        // Thoraxian and Boarine cases can return a name that is already in the list.
        if ( !this.PreviouslyGeneratedNames.Contains( toReturn ) )
            this.PreviouslyGeneratedNames.Add( toReturn );
        return toReturn;
    }
    /// <summary>
    /// True as soon as any owned planet carries a disease whose data has CausesPacifism set.
    /// Planets with no disease are skipped before their disease data is looked up.
    /// </summary>
    public bool GetIsPacifist()
    {
        bool result = false;
        DoForPlanets( ( MetaMapNode planet ) =>
        {
            if ( result ) return;
            if ( planet.CurrentDisease == DiseaseType.None ) return;
            if ( !planet.CurrentDisease.GetData().CausesPacifism ) return;
            result = true;
        } );
        return result;
    }
    /// <summary>
    /// Appends blocking reasons to the caller's list without clearing it, so results add to
    /// whatever the caller already put there. An empty list after the call means no reason was
    /// found here.
    /// </summary>
    public void GetCanJoinFederation( List<AbilityUseResultType> WhyThisIsInvalidList, int RequiredInfluence, bool IsDirectInvitationFromPlayer )
    {
        switch ( this.TypeData.Type )
        {
            case RaceType.Thoraxian:
                // A Thoraxian race is blocked if any one of its planets reports being queenless.
                // The flag stops further checks once one is found.
                bool foundQueenlessPlanet = false;
                DoForPlanets( ( MetaMapNode node ) =>
                {
                    if ( foundQueenlessPlanet == true ) return;
                    if ( !node.GetIsQueenless() ) return;
                    foundQueenlessPlanet = true;
                } );
                if ( foundQueenlessPlanet )
                    WhyThisIsInvalidList.Add( AbilityUseResultType.CV_CannotJoinFedBecause_QueenlessPlanet );
                break;
            case RaceType.Burlust:
                // A Burlust race stays blocked until the player has killed at least one prime
                // warlord in a duel, counted world-wide.
                if ( World.Instance.NumberOfPrimeWarlordsKilledByPlayerInDuels < 1 )
                    WhyThisIsInvalidList.Add( AbilityUseResultType.CV_CannotJoinFedBecause_NoPrimeWarlordsSuccessfulyDueled );
                break;
        }

        //alliances
        if ( this.CurrentAlliance != AllianceType.None && this.CurrentAlliance.GetData().PreventsJoiningFederation )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_CannotJoinFedBecause_InAntiFederationAlliance );

        if ( IsDirectInvitationFromPlayer )
        {
            for ( int i = 0; i < World.Instance.Races.Count; i++ )
            {
                if ( World.Instance.Races[i].CurrentAlliance == AllianceType.Federation )
                    RequiredInfluence += this.TypeData.InfluenceAdjustmentsToJoiningFedBasedOnOtherRacesInFed[(int)World.Instance.Races[i].TypeData.Type];
            }
        }

        // The false argument is passed through to the war check unchanged; being at war with the
        // Federation adds its own separate reason.
        if ( GetIsAtWarWithAlliance( AllianceType.Federation, false ) )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_CannotJoinFedBecause_IsAtWarWithFed );
    }
    /// <summary>
    /// Counts the spacefaring races among those DoForRacesMeeting visits and posts one racial bleat
    /// for this race based on that count.
    /// </summary>
    public void CheckForGainedSpacefaringBleat()
    {
        int spacefaringCount = 0;
        World.Instance.DoForRacesMeeting( null, ( RaceState race ) =>
        {
            if ( race.IsNotSpacefaring )
                return;
            spacefaringCount++;
        } );
        BleatType bleatToShow = BleatType.None;
        // A count of 1 posts the first-race bleat, 2 the second, and 8 the last. Every other
        // count, including 0, posts the generic one.
        switch ( spacefaringCount )
        {
            case 1: bleatToShow = BleatType.FirstRaceInSpace;
                break;
            case 2: bleatToShow = BleatType.SecondRaceGetsIntoSpace;
                break;
            case 8: bleatToShow = BleatType.LastRaceGetsIntoSpace;
                break;
            default: bleatToShow = BleatType.OtherRacesGetIntoSpace;
                break;
        }
        if ( bleatToShow != BleatType.None )
        {
            RacialBleat newBleat = RacialBleat.Create( bleatToShow, this.TypeData.Type, null );
            World.Instance.AddNewBleat( newBleat );
        }
    }
    /// <summary>
    /// Decides whether another party's outpost near this race should be treated as an intrusion.
    /// Planets, major stations and market-dockable sites are never intrusive. The race's own
    /// outposts and outposts held by allies are exempt as well.
    /// </summary>
    public bool GetIsOutpostIntrusive( MetaMapNode Outpost )
    {
        //for planets and major stations, always return false
        if ( Outpost.TypeData.IsMajorDockableNode ) return false;
        //disposal sites are also in the same boat: no intrusion nor desire for conquest
        if ( Outpost.TypeData.IsMarketDockable ) return false;

        if ( Outpost.Owner == this.TypeData ) return false;//don't be intrusive with yourself
        // Allies here means a non-player owner that shares this race's alliance. A race with no
        // alliance has no allies, even with another race that also has none.
        if (!Outpost.GetIsPlayerOwned(true) && Outpost.Owner.State.CurrentAlliance != AllianceType.None && Outpost.Owner.State.CurrentAlliance == CurrentAlliance) return false;//don't be intrusive with allies

        //if the outpost is too far away from your planets, it is not a reason to freak out
        int distanceToMyNearestPlanet = -1;
        // Finds the smallest distance from any owned planet. If the race owns no planets the value
        // stays at -1, which passes the 200 check below, so the outpost still counts as intrusive.
        DoForPlanets( ( MetaMapNode planet ) =>
        {
            int theDist = planet.GetDistanceTo( Outpost, false );
            if ( distanceToMyNearestPlanet == -1 || distanceToMyNearestPlanet > theDist )
                distanceToMyNearestPlanet = theDist;
        } );
        if ( distanceToMyNearestPlanet > 200 ) return false;

        // Player outposts are tolerated when this race is in the Federation or has influence of 50
        // or more. Otherwise they are intrusive, like any other nearby foreign outpost.
        if (Outpost.GetIsPlayerOwned(true))
        {
            if ( this.CurrentAlliance == AllianceType.Federation ) return false;//always be okay about outposts that the player owns
            if (this.Influence >= 50) return false;
        }

        return true;
    }
    /// <summary>
    /// Returns the first planet or outpost, in DoForPlanetsAndOutposts order, that
    /// GetIsOutpostIntrusive flags, or null when none is flagged.
    /// </summary>
    public MetaMapNode FindIntrusiveSpaceInstallation()
    {
        MetaMapNode foundItem = null;
        World.Instance.DoForPlanetsAndOutposts( ( MetaMapNode node ) =>
        {
            if ( foundItem != null ) return;
            if ( !GetIsOutpostIntrusive( node ) ) return;

            foundItem = node;
        } );
        return foundItem;
    }
    /// <summary>
    /// A race is safe from a disease in three cases: it is immune to all diseases, it has
    /// researched the tech the disease data names, or it holds a temporary cure count above zero.
    /// </summary>
    public bool GetIsCurrentlySafeFromThisDisease( DiseaseType Disease )
    {
        if ( this.TypeData.IsImmuneToDiseases ) return true;

        TechType preventingTech = Disease.GetData().PreventedBy;
        if ( preventingTech != TechType.None )
        {
            if ( this.ResearchedTechs[preventingTech] )
                return true;
        }

        if ( this.TemporaryCures[Disease] > 0 )
            return true;

        return false;
    }
    public bool GetHasAnyArmadasThatCanBeYoinkedOrSplitForQuest()
    {
        return GetHasAnyArmadasThatCanBeYoinkedOrSplitForQuest( 30, 30 );
    }
    /// <summary>
    /// Mirrors the armada search in YoinkSplitOrCreateArmadaForQuest without changing anything.
    /// Normal and Skirmisher armadas qualify first; failing those, major planets with enough
    /// emergency reserves. The no-argument overload asks for a remainder of 30, while the yoink
    /// overload asks for only 20.
    /// </summary>
    public bool GetHasAnyArmadasThatCanBeYoinkedOrSplitForQuest( int BasePowerToYoink, int MinRemainingAfterYoink )
    {
        bool foundOne = false;
        DoForArmadas( ( Armada armada ) =>
        {
            if ( foundOne )
                return;
            switch ( armada.GetArmadaType() )
            {
                case ArmadaType.Normal:
                case ArmadaType.Skirmisher:
                    // An armada already in a fleet needs only BasePowerToYoink, but one at a
                    // planet must also leave MinRemainingAfterYoink behind. With 30 and 30, a
                    // planet armada needs at least 60 and a fleet armada at least 30.
                    if ( armada.BasePowerLevel < BasePowerToYoink + ( armada.ParentNode.TypeData.IsFleetNode ? 0 : MinRemainingAfterYoink ) )
                        return;
                    foundOne = true;
                    break;
            }
        } );
        if ( foundOne )
            return foundOne;
        //or look for reserves
        DoForPlanets( ( MetaMapNode Node ) =>
        {
            if ( foundOne )
                return;
            // Only major dockable planets hold reserves that count, and they need at least
            // BasePowerToYoink squadrons.
            if ( !Node.TypeData.IsMajorDockableNode )
                return;

            if ( Node.EmergencyReserveSquadrons < BasePowerToYoink )
                return;
            foundOne = true;
        } );
        return foundOne;
    }
    public Armada YoinkSplitOrCreateArmadaForQuest( ZenmevelPoint LocationToYoinkTo )
    {
        return YoinkSplitOrCreateArmadaForQuest( LocationToYoinkTo, 30, 20 );
    }
    /// <summary>
    /// Returns an armada of roughly BasePowerToYoink power, sitting in a fleet node, for a quest.
    /// It takes the armada from an existing armada when one qualifies, otherwise from planet
    /// reserves, otherwise it creates one from nothing. The donor's fleet is then moved to
    /// LocationToYoinkTo unless that is ZeroZeroPoint.
    /// </summary>
    public Armada YoinkSplitOrCreateArmadaForQuest( ZenmevelPoint LocationToYoinkTo, int BasePowerToYoink, int MinRemainingAfterYoink )
    {
        // workingArmadas is a shared scratch list. It is cleared here, and again once a donor has
        // been picked.
        this.workingArmadas.Clear();
        {
            bool foundAnyFleetBasedOnes = false;
            DoForArmadas( ( Armada armada ) =>
            {
                // After the first qualifying fleet-based armada is seen, armadas sitting at
                // planets are ignored. Fleet armadas can then be handed over whole, without
                // splitting a planet's defense.
                if ( foundAnyFleetBasedOnes ) //we are now only going to look at fleet based ones
                {
                    if ( !armada.ParentNode.TypeData.IsFleetNode )
                        return;
                }
                switch ( armada.GetArmadaType() )
                {
                    case ArmadaType.Normal:
                    case ArmadaType.Skirmisher:
                        if ( armada.BasePowerLevel < BasePowerToYoink + ( armada.ParentNode.TypeData.IsFleetNode ? 0 : MinRemainingAfterYoink ) )
                            return;
                        // The first fleet-based hit throws away any planet-based candidates
                        // gathered so far, so the final pool holds only fleet armadas if any
                        // exist.
                        if ( !foundAnyFleetBasedOnes && armada.ParentNode.TypeData.IsFleetNode )
                        { //we're going to drop all the existing ones and only look at fleet based ones
                            this.workingArmadas.Clear();
                            foundAnyFleetBasedOnes = true;
                        }
                        this.workingArmadas.Add( armada );
                        break;
                }
            } );
        }
        Armada donor = null;
        //if we didn't find anyone, look for reserves
        if ( this.workingArmadas.Count <= 0 )
        {
            MetaMapNode nodeWithMostReserves = null;
            // Picks the major planet holding the most emergency reserves among those with at least
            // BasePowerToYoink. On a tie the earlier planet is kept.
            DoForPlanets( ( MetaMapNode Node ) =>
            {
                if ( !Node.TypeData.IsMajorDockableNode )
                    return;
                if ( Node.EmergencyReserveSquadrons < BasePowerToYoink )
                    return;

                if ( nodeWithMostReserves == null )
                    nodeWithMostReserves = Node;
                else if ( nodeWithMostReserves.EmergencyReserveSquadrons < Node.EmergencyReserveSquadrons )
                    nodeWithMostReserves = Node;
            } );
            // The selection above accepts exactly BasePowerToYoink, but this step needs strictly
            // more. A planet holding exactly 30 against a request of 30 is skipped, and the code
            // falls through to creating a fresh fleet.
            if ( nodeWithMostReserves != null && nodeWithMostReserves.EmergencyReserveSquadrons > BasePowerToYoink )
            {
                MetaMapNode newFleet = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.SkirmisherFleet, nodeWithMostReserves.Location, this.TypeData );
                donor = Armada.Create( BasePowerToYoink );
                newFleet.AddDefenseArmada( donor );

                nodeWithMostReserves.EmergencyReserveSquadrons -= BasePowerToYoink;
                if ( nodeWithMostReserves.EmergencyReserveSquadrons < 0 )
                    nodeWithMostReserves.EmergencyReserveSquadrons = 0;
            }
            if ( donor == null )
            {
                // With no armada and no usable reserve, a fresh fleet is created at the target
                // location with a new armada of BasePowerToYoink.
                MetaMapNode newFleet = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.SkirmisherFleet, LocationToYoinkTo.ToVector2(), this.TypeData );
                donor = Armada.Create( BasePowerToYoink );
                newFleet.AddDefenseArmada( donor );

                //apply the loss of emergency reserves to SOMEONE
                MetaMapNode nodeWithHighestEconomy = null;
                DoForPlanets( ( MetaMapNode Node ) =>
                {
                    if ( !Node.TypeData.IsMajorDockableNode )
                        return;

                    if ( nodeWithHighestEconomy == null )
                        nodeWithHighestEconomy = Node;
                    else if ( nodeWithHighestEconomy.GetRCIImpact( RCIBarType.Economic, RCIImpact.QuestEligibilityOnly_LiteralValue ) < Node.GetRCIImpact( RCIBarType.Economic, RCIImpact.QuestEligibilityOnly_LiteralValue ) )
                        nodeWithHighestEconomy = Node;
                } );
                // The cost of the fresh fleet goes to the major planet with the highest literal
                // economic RCI value, shifted by BasePowerToYoink/4. With 30 that is 7.5. If the
                // race owns no major planet, no shift is made.
                if ( nodeWithHighestEconomy != null )
                    nodeWithHighestEconomy.ShiftRCIValue( RCIBarType.Economic, BasePowerToYoink/4f, false );
            }
        }
        else
        {
            // One candidate is chosen at random, and the scratch list is cleared right away so no
            // stale armadas stay in it.
            Armada newDonor = this.workingArmadas[Configuration.PermanentRandom.Next( 0, this.workingArmadas.Count )];
            this.workingArmadas.Clear();
            // A planet-based donor is never handed over as it is. A new skirmisher fleet is
            // created at the planet's location, and the power moves into it.
            if ( !newDonor.ParentNode.TypeData.IsFleetNode )
            {
                MetaMapNode newFleet = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.SkirmisherFleet, newDonor.ParentNode.Location, this.TypeData );
                // Splits off a new armada of BasePowerToYoink and reduces the donor by the same
                // amount. For example, a 55-power armada with a request of 30 leaves 25 at the
                // planet.
                if ( newDonor.BasePowerLevel > BasePowerToYoink )
                {
                    donor = Armada.Create( BasePowerToYoink );
                    newFleet.AddDefenseArmada( donor );
                    newDonor.BasePowerLevel -= BasePowerToYoink;
                }
                else
                {
                    // Planet candidates had to reach BasePowerToYoink plus MinRemainingAfterYoink,
                    // so this whole-armada move happens only when MinRemainingAfterYoink is zero
                    // or less.
                    newDonor.ParentNode.DefenseArmadas.Remove( newDonor );
                    newFleet.AddDefenseArmada( newDonor );
                    donor = newDonor;
                }
                //now recalculate the bounds
                donor.ParentNode.SetMetaMapBounds();
            }
            else
            { //we can use this one! just need to see if it has enough power
                // A fleet-based donor with more than BasePowerToYoink is split into a new fleet at
                // the same spot. One with exactly that amount or less is returned as it stands,
                // together with its current fleet.
                if ( newDonor.BasePowerLevel > BasePowerToYoink )
                {
                    MetaMapNode newFleet = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.SkirmisherFleet, newDonor.ParentNode.Location, this.TypeData );
                    donor = Armada.Create( BasePowerToYoink );
                    newFleet.AddDefenseArmada( donor );
                    newDonor.BasePowerLevel -= BasePowerToYoink;
                    //now recalculate the bounds
                    donor.ParentNode.SetMetaMapBounds();
                }
                else
                    donor = newDonor;
            }
        }
        //now, if the location to yoink to has been specified, shift to there
        if ( LocationToYoinkTo != ZenmevelPoint.ZeroZeroPoint && donor != null )
        {
            // Moves the donor's parent fleet node. When the donor was an existing fleet armada,
            // that whole fleet is relocated. The bounds are then recomputed for the new position.
            donor.ParentNode.Location = LocationToYoinkTo.ToVector2();
            donor.ParentNode.SetMetaMapBounds();
        }
        return donor;
    }
    /// <summary>
    /// Returns the first attack fleet whose lead armada has Picket or Raiding priority. Null
    /// entries and empty fleets are skipped.
    /// </summary>
    public MetaMapNode GetPicketOrRaidArmada()
    {
        MetaMapNode foundItem = null;
        DoForAttackFleets( ( MetaMapNode fleet ) =>
        {
            if ( foundItem != null ) return;
            if ( fleet == null ) return;
            if ( fleet.DefenseArmadas.Count <= 0 ) return;
            // Only the first defense armada's priority is read, so a fleet with a later picket
            // armada but a different lead does not match.
            switch ( fleet.DefenseArmadas[0].CurrentPriority )
            {
                case ShipPriorityType.Picket:
                case ShipPriorityType.Raiding:
                    break;
                default:
                    return;
            }
            foundItem = fleet;
        } );
        return foundItem;
    }
    
    /// <summary>
    /// Both an intrusive installation and a picket or raid fleet are needed. If either is missing,
    /// nothing happens.
    /// </summary>
    public void SendPicketOrRaidShipAfterIntrusiveSpaceInstallation()
    {
        MetaMapNode destination = this.FindIntrusiveSpaceInstallation();
        if ( destination == null ) return;
        MetaMapNode toSend = this.GetPicketOrRaidArmada();
        if ( toSend == null ) return;

        toSend.SetDestination( destination );
    }
    /// <summary>
    /// Uses the same picket or raid filter as GetPicketOrRaidArmada, but over every attack fleet.
    /// It is true if any such fleet is heading for a destination that GetIsOutpostIntrusive
    /// currently flags.
    /// </summary>
    public bool GetAmSendingShipAfterIntrusiveSpaceInstallation()
    {
        bool foundIt = false;
        DoForAttackFleets( ( MetaMapNode fleet ) =>
        {
            if ( foundIt ) return;
            if ( fleet == null ) return;
            if ( fleet.DefenseArmadas.Count <= 0 ) return;
            switch ( fleet.DefenseArmadas[0].CurrentPriority )
            {
                case ShipPriorityType.Picket:
                case ShipPriorityType.Raiding:
                    break;
                default:
                    return;
            }
            // The intrusion test runs again at call time, so a fleet whose target has stopped
            // counting as intrusive no longer counts here.
            if ( fleet.Destination == null ) return;
            if ( !GetIsOutpostIntrusive( fleet.Destination ) ) return;

            foundIt = true;
        } );
        return foundIt;
    }
    public bool GetIsEligibleForBoarineSubvertRelations()
    {
        List<AbilityUseResultType> whyThisIsInvalidList;
        return GetIsEligibleForBoarineSubvertRelations( out whyThisIsInvalidList );
    }
    /// <summary>
    /// A dead race and the Boarine race itself are blocked with an unspecified reason. Any race
    /// sharing a real alliance with the Boarines is blocked with a specific reason.
    /// </summary>
    public bool GetIsEligibleForBoarineSubvertRelations( out List<AbilityUseResultType> WhyThisIsInvalidList )
    {
        // The out list is the shared static list itself, not a copy. The next call to either
        // Boarine check clears it.
        tempStatic_GetIsEligibleForBoarineManipulation.Clear();
        WhyThisIsInvalidList = tempStatic_GetIsEligibleForBoarineManipulation;

        if ( !this.GetIsStillAlive(true) )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
        if ( this.TypeData.Type == RaceType.Boarine )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_UnspecifiedBlocking );

        // Both must be in the same alliance, and that alliance must not be None; two races with no
        // alliance do not block each other.
        if ( this.CurrentAlliance != AllianceType.None && this.CurrentAlliance == RaceType.Boarine.GetData().State.CurrentAlliance )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_BoarineSubversion_SameAllianceAsBoarine );

        return ( WhyThisIsInvalidList.Count <= 0 );
    }
    public bool GetIsEligibleForBoarineEncourageRelations()
    {
        List<AbilityUseResultType> whyThisIsInvalidList;
        return GetIsEligibleForBoarineEncourageRelations( out whyThisIsInvalidList );
    }
    /// <summary>
    /// Same shared-list contract as the subversion check, but it blocks on open hostility with the
    /// Boarines instead of a shared alliance.
    /// </summary>
    public bool GetIsEligibleForBoarineEncourageRelations( out List<AbilityUseResultType> WhyThisIsInvalidList )
    {
        tempStatic_GetIsEligibleForBoarineManipulation.Clear();
        WhyThisIsInvalidList = tempStatic_GetIsEligibleForBoarineManipulation;

        if ( !this.GetIsStillAlive( true ) )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
        if ( this.TypeData.Type == RaceType.Boarine )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_UnspecifiedBlocking );

        // Hostility in either direction adds the same reason, but only once, because the reverse
        // check sits in an else branch.
        if ( this.GetIsAttacking( RaceType.Boarine.GetData().State ) )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_BoarineEncouragement_AtWarWithBoarines );
        else if (RaceType.Boarine.GetData().State.GetIsAttacking( this ) )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_BoarineEncouragement_AtWarWithBoarines );

        return (WhyThisIsInvalidList.Count <= 0);
    }
    /// <summary>
    /// Positive influence trims the result slightly below 1: 0 gives about 0.999 and 100 gives 0.9.
    /// Negative influence gives a much larger value that falls as influence drops: -1 gives about
    /// 3.94 and -100 gives exactly 1.
    /// </summary>
    public float GetBadInfluenceMultiplier()
    {
        float x = this.Influence;
        if ( x < 0 )
            return 4f * ( 1f - ( ( -x + 1f ) / 101f * 0.75f ) );
        else
            return 1f - ( ( x + 1f ) / 101f * 0.1f );
    }

    /// <summary>
    /// Collects techs for the current game mode that neither this race nor the player has
    /// researched and that raise no invalidating reason for joint research. It returns one of them
    /// at random, or TechType.None when none qualify.
    /// </summary>
    public TechType GetRandomTechTypeThatPlayerAndRaceCouldLearnTogether()
    {
        workingTechTypes.Clear();
        foreach ( TechTypeData data in TechTypeData.SortedByGameMode[(int)World.Instance.GameMode] )
        {
            if ( ResearchedTechs[data.Type] )
                continue;
            if ( World.Instance.PlayerTechs[data.Type] )
                continue;

            if ( data.CheckForInvalidatingReasonsForDirectResearchBy( this, false, TechResearchKind.RaceAndPlayer, true ).Count > 0 )
                continue;

            workingTechTypes.Add( data.Type );
        }
        if ( workingTechTypes.Count == 0 )
            return TechType.None;
        TechType toReturn = workingTechTypes[Configuration.PermanentRandom.Next( 0, workingTechTypes.Count )];
        // The shared scratch list is emptied before returning, so it does not keep entries between
        // calls.
        workingTechTypes.Clear();
        return toReturn;
    }
    /// <summary>
    /// A race holds at most two military actions. When both slots are full, non-attack actions are
    /// ended to free a slot. If both are attack actions, the call returns without declaring war.
    /// </summary>
    public void DeclareWarOn( RaceState Other, RaceActionType WarReasonType )
    {
        if ( this.CurrentMilitaryActions.Count >= 2 )
        {
            //try to drop other militaries actions to make room
            for ( int i = 0; i < this.CurrentMilitaryActions.Count; i++ )
            {
                RaceAction existingAction = this.CurrentMilitaryActions[i];
                if ( existingAction.TypeData.IsAttackAction )
                    continue;
                // When EndAction succeeds, the index is stepped back so the action that moved into
                // slot i is checked next instead of being skipped.
                if ( this.EndAction( i, RaceActionSlot.Military, false ) )
                    i--;
                if ( this.CurrentMilitaryActions.Count < 2 )
                    break;
            }
        }
        if ( this.CurrentMilitaryActions.Count >= 2 )
            return;

        RaceAction newAction = RaceAction.Create( this, WarReasonType );
        TryToAddNewAction( newAction, Other.TypeData.Type );
    }

    /// <summary>
    /// Counts the races from DoForRacesMeeting whose effective armada power is strictly below this
    /// race's. With strict comparison a race never counts itself, and equal powers do not count.
    /// </summary>
    public int GetNumberOfRacesIHaveMoreMilitaryThan()
    {
        int racesIAmBetterThan = 0;
        int myMilitarySize = this.GetTotalEffectiveArmadaPower();
        World.Instance.DoForRacesMeeting( null, ( RaceState race ) =>
        {
            int theirMilitarySize = race.GetTotalEffectiveArmadaPower();
            if ( myMilitarySize > theirMilitarySize )
            {
                racesIAmBetterThan++;
            }
        } );
        return racesIAmBetterThan;
    }
    /// <summary>
    /// Needs both of these: at least one pirate base of an eligible race, and at least one of this
    /// race's armadas on picket duty.
    /// </summary>
    public bool GetCanDoPacifyPirateBase()
    {
        if ( World.Instance.PirateBases.Count < 1 )
            return false;

        //Just one base from an eligible race?
        {
            bool foundEligibleBase = false;
            for ( int i = 0; i < World.Instance.PirateBases.Count; i++ )
            {
                // Only Acutian, Boarine, Evuck, Peltian and Skylaxian bases count here; every
                // other race's base is skipped.
                switch ( World.Instance.PirateBases[i].Race )
                {
                    case RaceType.Acutian:
                    case RaceType.Boarine:
                    case RaceType.Evuck:
                    case RaceType.Peltian:
                    case RaceType.Skylaxian:
                        break;
                    default:
                        continue;
                }
                foundEligibleBase = true;
            }
            if ( !foundEligibleBase ) return false;
        }

        //Any ships currently on picket?
        {
            bool foundEligibleShip = false;
            // The scan does not stop early; any picket armada is enough to set the flag.
            DoForArmadas( ( Armada ship ) =>
            {
                if ( ship.CurrentPriority == ShipPriorityType.Picket )
                    foundEligibleShip = true; 
            } );
            if ( !foundEligibleShip ) return false;
        }

        //looks good!
        return true;
    }
    /// <summary>
    /// Uses the first pirate base whose race is neither Burlust nor Thoraxian. Unless predicting,
    /// it removes that base and records it as destroyed. It then adds one expatriate minority of
    /// that race to this race's most compatible planet. In prediction mode only the consequence
    /// text is produced.
    /// </summary>
    public void DoPacifyPirateBase( bool DoPredictionOnly )
    {
        RaceType eligibleRaceOfBase = RaceType.None;
        //requires at least one eligible base, which it will remove and convert into a minority population
        for ( int i = 0; i < World.Instance.PirateBases.Count; i++ )
        {
            // The continue skips Burlust and Thoraxian bases. Any other race takes the default
            // branch, and the break after the switch then ends the loop, so at most one base is
            // used.
            switch ( World.Instance.PirateBases[i].Race )
            {
                case RaceType.Burlust:
                case RaceType.Thoraxian: continue;
                default: eligibleRaceOfBase = World.Instance.PirateBases[i].Race;
                    if ( !DoPredictionOnly )
                    {
                        World.Instance.PirateBases.RemoveAt( i );
                        StatisticSet.RecordPirateBaseDestroyed();
                    }
                    break;
            }
            break;
        }
        if ( eligibleRaceOfBase != RaceType.None )
        {
            MetaMapNode planet = this.GetMostCompatibleOwnedPlanet();
            // Without a compatible planet, a base removed above stays removed, but no consequence
            // is recorded and no population is added.
            if ( planet != null )
            {
                Contract.AddConsequence( ConsequenceType.PacifyPirateBase, DoPredictionOnly, eligibleRaceOfBase.GetData().Name, planet.IndividualName );
                if (!DoPredictionOnly) planet.MinorityPopulation[eligibleRaceOfBase][MinorityPopulationType.Expatriate]++;
            }
        }
    }
    /// <summary>
    /// Marks the Federation as formed world-wide, fires the join notification, and silently drops
    /// any Evuck gas giant ignition actions. Only then does it set this race's alliance to
    /// Federation.
    /// </summary>
    public void JoinFederation()
    {
        World.Instance.HasFederationFormed = true;
        NotificationTypeData.Hook_RaceJoinsFederation( this.TypeData.Type, false );
        this.RemoveAllActionsOfTypeSilently( RaceActionType.EvuckGasGiantIgnition );
        CurrentAlliance = AllianceType.Federation;
    }
    /// <summary>
    /// Appends one point to every population and fleet graph series. Each series is then trimmed
    /// from the front so it keeps at most the newest 3000 points.
    /// </summary>
    public void RecordHistoricalData()
    {
        double groundPower = GetEffectiveTotalGroundPower();
        int groundPowerForGraph = 0;
        // Ground power is a double, so it is capped at int.MaxValue before rounding up for the
        // integer graph point.
        if ( groundPower > int.MaxValue )
            groundPowerForGraph = int.MaxValue;
        else
            groundPowerForGraph = (int)Math.Ceiling( groundPower );

        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Population].Add( HistoricalDataPoint.Create( GetSystemWideTotalPopulation( true ) ) );
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Buildings].Add( HistoricalDataPoint.Create( GetSystemWideTotalBuildings() ) );
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Outposts].Add( HistoricalDataPoint.Create( GetNumberOfOwnedOutposts() ) );
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Planets].Add( HistoricalDataPoint.Create( GetNumberOfOwnedPlanets( true ) ) );
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.GroundPower].Add( HistoricalDataPoint.Create( groundPowerForGraph ) );

        // The combined series rounds the sum, while the two series below round each part. With 1.4
        // and 1.4, the combined point is 3 but the parts give 1 and 1.
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.AFA_All].Add( HistoricalDataPoint.Create( Mathf.RoundToInt( GetTotalStockpileOfResource( StockpileItemType.AntiFederationDemonstrators )
                    + GetTotalStockpileOfResource( StockpileItemType.AntiFederationInsurgents ) ) ) );
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.AFA_Demonstrators].Add( HistoricalDataPoint.Create( Mathf.RoundToInt( GetTotalStockpileOfResource( StockpileItemType.AntiFederationDemonstrators ) ) ) );
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.AFA_Insurgents].Add( HistoricalDataPoint.Create( Mathf.RoundToInt( GetTotalStockpileOfResource( StockpileItemType.AntiFederationInsurgents ) ) ) );

        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.PersonnelTransports].Add( HistoricalDataPoint.Create( Mathf.RoundToInt( GetTotalStockpileOfResource( StockpileItemType.PersonnelTransports ) ) ) );

        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Wars].Add( HistoricalDataPoint.Create( GetCountOfWars( true ) ) );
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Smugglers].Add( HistoricalDataPoint.Create( Mathf.RoundToInt( GetTotalStockpileOfResource( StockpileItemType.Smugglers ) ) ) );
        HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.EnemySpyProbesAtMyPlanets].Add( HistoricalDataPoint.Create( GetTotalNumberOfEnemySpyProbesOnMyPlanets() ) );

        //clear the oldest ones if we are getting excessive... not that showing 50,000 points on a graph is going to look pretty anyway
        for ( PopulationGraphWindowDisplayType type = PopulationGraphWindowDisplayType.Population; type < PopulationGraphWindowDisplayType.Length; type++ )
        {
            while ( this.HistoricalPopulationGraphData[type].Count > 3000 ) this.HistoricalPopulationGraphData[type].RemoveAt( 0 );
        }

        // The fleet series get the same 3000-point trim as the population series, in the loop that
        // follows.
        HistoricalShipsDataByScale[FleetGraphWindowDisplayType.EffectivePower].Add( HistoricalDataPoint.Create( this.GetTotalEffectiveArmadaPower() ) );
        HistoricalShipsDataByScale[FleetGraphWindowDisplayType.BasePower].Add( HistoricalDataPoint.Create( this.GetTotalBaseArmadaPower() ) );
        HistoricalShipsDataByScale[FleetGraphWindowDisplayType.ArmadaCount].Add( HistoricalDataPoint.Create( this.GetTotalArmadas() ) );

        for ( FleetGraphWindowDisplayType type = FleetGraphWindowDisplayType.EffectivePower; type < FleetGraphWindowDisplayType.Length; type++ )
        {
            while ( this.HistoricalShipsDataByScale[type].Count > 3000 ) this.HistoricalShipsDataByScale[type].RemoveAt( 0 );
        }
    }
    /// <summary>
    /// Adds up spy probes left on this race's planets by every other race.
    /// </summary>
    private int GetTotalNumberOfEnemySpyProbesOnMyPlanets()
    {
        int result = 0;
        DoForPlanets( ( MetaMapNode planet ) =>
        {
            // Walks the RaceType values from Acutian to Thoraxian by number, so it depends on
            // those enum values sitting next to each other in that order.
            for ( RaceType i = RaceType.Acutian; i <= RaceType.Thoraxian; i++ )
            {
                if ( i == this.TypeData.Type )
                    continue;

                result += planet.SpyProbesByRace[i];
            }
        } );
        return result;
    }

    public int GetSystemWideTotalBuildings()
    {
        int result = 0;
        DoForPlanets( ( MetaMapNode planet ) =>
        {
            result += planet.GetTotalNumberOfBuildings();
        } );
        return result;
    }
    /// <summary>
    /// Fires the spacefaring notification, then gives every major planet owned by this race a set
    /// of starting gunboats. The number and power of the gunboats grow with how many races are
    /// spacefaring. IsFirstRace and DeliveredIt are not read here.
    /// </summary>
    public void DoInitialSpacefaringHullUnlocks( bool IsFirstRace, bool DiscoveredNaturally, bool DeliveredIt )
    {
        NotificationTypeData.Hook_RaceBecomesSpacefaring( this.TypeData.Type, DiscoveredNaturally );
        //first, get the count
        int spacefaringRacesCount = 0;
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
            if ( World.Instance.Races[i].IsSpacefaring ) spacefaringRacesCount++;
        // In the two expansion modes the real count is replaced by a random one. In Betrayal,
        // uncontrolled races draw 3 to 6. In Invasion, invaded races draw 4 to 6 and others draw 3
        // to 5.
        switch ( World.Instance.GameMode )
        {
            case GameModeType.Betrayal_EXP1: if ( !this.IsBetrayalControlledRace ) spacefaringRacesCount = Configuration.PermanentRandom.NextInclus( 3, 6 ); break;
            case GameModeType.Invasion_EXP1: if ( this.IsObscuraInvadedRace ) spacefaringRacesCount = Configuration.PermanentRandom.NextInclus( 4, 6 );
                else spacefaringRacesCount = Configuration.PermanentRandom.NextInclus( 3, 5 ); break;
        }
        int startingGunboats = 3;
        int shipPowerInGunboats = 10;
        // For example, a count of 4 gives four gunboats of 30 power each, 120 per planet. Counts
        // not listed, such as 0, 1 or above 12, keep the default of three gunboats at 10 power.
        switch (spacefaringRacesCount )
        {
            case 2: startingGunboats = 3; shipPowerInGunboats = 20; break; //60 total power
            case 3: startingGunboats = 4; shipPowerInGunboats = 20; break;//80 total power
            case 4: startingGunboats = 4; shipPowerInGunboats = 30; break;//120 total power
            case 5: startingGunboats = 5; shipPowerInGunboats = 30; break;//150 total power
            case 6: startingGunboats = 5; shipPowerInGunboats = 40; break;//200 total   power
            case 7: startingGunboats = 6; shipPowerInGunboats = 50; break; //300
            case 8: startingGunboats = 6; shipPowerInGunboats = 60; break; 
            case 9: startingGunboats = 7; shipPowerInGunboats = 70; break; 
            case 10: startingGunboats = 7; shipPowerInGunboats = 80; break; 
            case 11: startingGunboats = 8; shipPowerInGunboats = 90; break; 
            case 12: startingGunboats = 8; shipPowerInGunboats = 100; break; 
        }
        // Only major dockable planets get gunboats, and only those whose owner's type matches this
        // race.
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode planet = World.Instance.AllPlanets[ i ];
            if ( !planet.TypeData.IsMajorDockableNode )
                continue;

            //Give the starting gunboats to the majors owned by this race
            if ( planet.Owner.Type == this.TypeData.Type )
            { //GUN-BOAT DIPLOMACY
                // Each gunboat is created, given its power and added to the planet's defense. It
                // is then checked, and all armada priorities are re-evaluated before the next one
                // is made.
                for ( int j = 0; j < startingGunboats; j++ )
                {
                    Armada newShip = Armada.Create();
                    newShip.AddPower( shipPowerInGunboats );
                    planet.AddDefenseArmada( newShip );
                    newShip.DoConsistencyChecks();
                    this.ReevaluateAllArmadaPriorities();
                }
            }
        }
    }
    /// <summary>
    /// Starts from the precalculated shield or hull multiplier and adds a bonus that depends on the
    /// ship group. Groups other than Normal and Pirate get no bonus.
    /// </summary>
    public float GetShipShieldAndHullMultiplier( ShipScale Scale, bool IsForShield, ShipGroup Group )
    {
        // A zero attack multiplier is taken to mean nothing has been precalculated yet. The
        // recalculation fills in the hull and shield values used below.
        if ( PrecalculatedAutoresolveAttackPowerMultiplier == 0 ) //safety that shouldn't be necessary, but eh
            RecalculateHullAndShieldMultipliers( false );

        float toReturn = IsForShield ? this.PrecalculatedShipShieldMultiplier : this.PrecalculatedShipHullMultiplier;
        switch ( Group )
        {
            case ShipGroup.Normal:
                //apply betrayal change
                if ( World.Instance.GameMode == GameModeType.Betrayal_EXP1 &&
                    World.Instance.HydralMaxPlanetsHeld > 1 && !this.IsBetrayalControlledRace && this.TypeData.Type != RaceType.None )
                {
                    // In Betrayal, normal ships of uncontrolled races gain the per-planet bonus
                    // for every planet the Hydral held above one at their peak. With a peak of 4
                    // and a per-planet bonus of 0.1, that adds 0.3.
                    toReturn += ( World.Instance.HydralMaxPlanetsHeld - 1 ) * World.Instance.DifficultyStrategic.PerPlanetBetrayalPowerAgainstHydral;
                }
                break;
                
                case ShipGroup.Pirate:
                // Pirate ships add the world's pirate power growth value directly.
                toReturn += World.Instance.PirateShipPowerGrowth;
                break;
        }
        return toReturn;
    }
}
