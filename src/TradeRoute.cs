/*
 * Models a two-way monthly trade of raw resources between an origin and a destination MetaMapNode.
 * Create sets the endpoints, and the world calls DoTradeRouteMonthLogic once per month. That
 * method returns true when the route should be removed; otherwise it sends one trade fleet each
 * way, moves stored resources, and shifts either RCI or racial attitude. RateTripledForXMonths is
 * saved and counts down the months of tripled trade, while a closing request is kept only in
 * memory.
 */
using UnityEngine;
using System;
using Ionic.Zlib;
using Ionic.Zip;

public class TradeRoute
{

    public MetaMapNode OriginPlanet;
    public PlanetRawResourceType OriginResource;
    public MetaMapNode DestinationPlanet;
    public PlanetRawResourceType DestinationResource;
    /// <summary>
    /// Decremented by one on each traded month while it is positive; each such month triples the
    /// amounts received and both boosts.
    /// </summary>
    public int RateTripledForXMonths;
    /// <summary>
    /// Set by StartClosing; the route then ends at its next month. Not saved.
    /// </summary>
    private bool isClosing;

    private TradeRoute()
    {
    }

    /// <summary>
    /// RateTripledForXMonths starts at 0, so a new route trades at the normal rate.
    /// </summary>
    public static TradeRoute Create( MetaMapNode Origin, PlanetRawResourceType Outgoing, MetaMapNode Destination, PlanetRawResourceType Incoming )
    {
        TradeRoute Result = new TradeRoute();
        Result.OriginPlanet = Origin;
        Result.OriginResource = Outgoing;
        Result.DestinationPlanet = Destination;
        Result.DestinationResource = Incoming;
        return Result;
    }

    /// <summary>
    /// Writes five ints in a fixed order: origin ID, origin resource, destination ID, destination
    /// resource and months left tripled. DeserializeFrom reads them in the same order.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( OriginPlanet.PrimaryKeyID );
        Buffer.AddItem( (int)OriginResource );
        Buffer.AddItem( DestinationPlanet.PrimaryKeyID );
        Buffer.AddItem( (int)DestinationResource );
        Buffer.AddItem( RateTripledForXMonths );
    }

    /// <summary>
    /// Planet IDs are turned back into nodes through World.Instance.FindMetaMapNodeByID, so those
    /// nodes must already be findable when this runs.
    /// </summary>
    public static TradeRoute DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        TradeRoute Result = new TradeRoute();
        Result.OriginPlanet = World.Instance.FindMetaMapNodeByID(InputBuffer.ReadInt32());
        Result.OriginResource = (PlanetRawResourceType)InputBuffer.ReadInt32();
        Result.DestinationPlanet = World.Instance.FindMetaMapNodeByID( InputBuffer.ReadInt32() );
        Result.DestinationResource = (PlanetRawResourceType)InputBuffer.ReadInt32();
        Result.RateTripledForXMonths = InputBuffer.ReadInt32();

        return Result;
    }

    /// <summary>
    /// Returns true when the route should be removed, which happens when the route is closing or
    /// no longer valid; otherwise it runs one month of trade and returns false.
    /// </summary>
    public bool DoTradeRouteMonthLogic(int Month)
    {
        // Closing is checked before validity, so a closing route ends without any last trade.
        if ( this.isClosing )
            return true;
        if (!World.Instance.GetIsTradeRouteValid(this.OriginPlanet, this.DestinationPlanet, this.OriginResource, this.DestinationResource, false))
        {
            return true;//delete me
        }
        // OutgoingAmount is not const because tripling and the Acutian bonus change it later; the
        // incoming base is copied into IncomingAmountInShip for the same reason.
        int OutgoingAmount = 200;
        const int IncomingAmount = 200;

        // Each trading month spawns two new fleets, one in each direction, each carrying a fresh
        // armada from its sender's race. The stored amounts below change in this call, not when
        // the fleets arrive.
        MetaMapNode Shuttle = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.TradeFleet, this.OriginPlanet.Location, this.OriginPlanet.Owner );
        Shuttle.SetDestination( this.DestinationPlanet );
        Shuttle.AddDefenseArmada( this.OriginPlanet.Owner.State.CreateNewRaceArmada() );
        int IncomingAmountInShip = IncomingAmount;

        MetaMapNode Shuttle2 = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.TradeFleet, this.DestinationPlanet.Location, this.DestinationPlanet.Owner );
        Shuttle2.SetDestination( this.OriginPlanet );
        Shuttle2.AddDefenseArmada( this.DestinationPlanet.Owner.State.CreateNewRaceArmada() );

        //dest fleet is leaving, so take those resources away
        this.DestinationPlanet.AddToStoredResourceAmount( this.DestinationResource, -IncomingAmountInShip );
        //origin fleet is leaving, so take those resources away
        this.OriginPlanet.AddToStoredResourceAmount( this.OriginResource, -OutgoingAmount );

        float RCIBoost = 0.05f;
        float AttitudeBoost = 0.1f;
        // The stored amounts were already reduced by the untripled 200, so the tripling here
        // raises only what is received. In a tripled month each planet loses 200 and gains 600,
        // RCIBoost becomes 0.15 and AttitudeBoost becomes 0.3.
        if ( RateTripledForXMonths > 0 )
        {
            RCIBoost *= 3f;
            AttitudeBoost *= 3f;

            RateTripledForXMonths--;

            IncomingAmountInShip *= 3;
            OutgoingAmount *= 3;
        }

        RaceTypeData raceThatBuys = this.OriginPlanet.Owner;
        RaceTypeData raceThatSells = this.DestinationPlanet.Owner;
        RaceState boostedRace = RaceType.Acutian.GetData().State;
        // The tech is checked on the Acutian race state whatever the route's owners are. Each
        // Acutian side then gets 1.25 times what it receives, for example 250 instead of 200, or
        // 750 in a tripled month.
        if ( boostedRace.ResearchedTechs[ TechType.Exp2_Acutian_FavorableTradeDeal ] )
        {
            if ( raceThatBuys.Type == RaceType.Acutian )
                IncomingAmountInShip = Mathf.RoundToInt(IncomingAmountInShip * 1.25f);
            if (raceThatSells.Type == RaceType.Acutian)
                OutgoingAmount = Mathf.RoundToInt(OutgoingAmount * 1.25f);
        }

        // Each planet receives the other's resource: the destination gets the origin's resource,
        // and the origin gets the destination's.
        this.DestinationPlanet.AddToStoredResourceAmount( this.OriginResource, OutgoingAmount );
        this.OriginPlanet.AddToStoredResourceAmount( this.DestinationResource, IncomingAmountInShip );

        // If the destination tariffs the origin, the destination gains Economic RCI; otherwise the
        // origin's race improves its attitude toward the destination's race.
        if ( this.DestinationPlanet.TariffedPlanetIDs.Contains( this.OriginPlanet.PrimaryKeyID ) )
           this.DestinationPlanet.ShiftRCIValue( RCIBarType.Economic, RCIBoost );
        else
           this.OriginPlanet.Owner.State.ShiftAttitude( this.DestinationPlanet.Owner.Type, AttitudeFactorType.CommercePartner, AttitudeBoost );
        
        // The same rule applied the other way: an origin tariff on the destination gives the
        // origin RCI; otherwise the destination's race improves its attitude toward the origin's
        // race.
        if ( this.OriginPlanet.TariffedPlanetIDs.Contains( this.DestinationPlanet.PrimaryKeyID ) )
            this.OriginPlanet.ShiftRCIValue( RCIBarType.Economic, RCIBoost );
        else
            this.DestinationPlanet.Owner.State.ShiftAttitude( this.OriginPlanet.Owner.Type, AttitudeFactorType.CommercePartner, AttitudeBoost );

        return false;
    }


    /// <summary>
    /// Breaks the route off: it trades no more and is removed at its next month.
    /// </summary>
    public void StartClosing()
    {
        this.isClosing = true;
    }

    /// <summary>
    /// Returns the base 200 only, without tripling or the Acutian bonus.
    /// </summary>
    public int GetOutgoingAmount()
    {
        return 200;
    }
    /// <summary>
    /// Returns 600 while tripled months remain and 200 otherwise; the Acutian bonus is not
    /// included.
    /// </summary>
    public int GetIncomingAmount()
    {
        return RateTripledForXMonths > 0 ? 200*3 : 200;
    }
}
