using System;
using System.Collections.Generic;

/// <summary>
/// Breadth-first layering over any node graph; subclasses say what the neighbours are and which
/// nodes can be passed through.
/// </summary>
public abstract class ZenmevelPathfinder<N> where N : class
{
    /// <summary>
    /// Keeps the per-distance lists alive between calls so they can be reused.
    /// 
    /// WARNING: Contents are only valid until we re-write, obviously!
    /// </summary>
    public readonly List<List<N>> LastWrittenDistanceFloodResult = new List<List<N>>();
    private readonly List<N> openList = new List<N>();

    protected abstract int GetNeighborCount(N node);
    protected abstract N GetNeighborOfNodeByIndex(N node, int neighborIndex);
    protected abstract bool GetIsNodePassable(N node);

    protected ZenmevelPathfinder() { }

    /// <summary>
    /// This is a modified flood-fill.  
    /// It will write nodes you can path to by distance, incrementally, into a List of Lists.
    /// 
    /// List 0 is always everything with 0 distance.
    /// List 1 is always everything with 1 distance.
    /// etc
    /// 
    /// It will only traverse through passable nodes, but it will include a depth of the impassable nodes connected,
    /// because they might be other construction sites, and we want those included.
    /// 
    /// The Distance is the number of nodes away it will go out to.  1 = immediate neighbors only.
    /// 
    /// </summary>
    protected void WriteDistanceFloodFor(N Origin, int Distance)
    {
        int totalDistancesScoured;
        int baseIndexOfDistanceWeAreCurrentlyScouring;

        //blank out items...
        for (int i = 0; i < this.LastWrittenDistanceFloodResult.Count; i++)
            this.LastWrittenDistanceFloodResult[i].Clear();

        if (Origin == null)
            return;

        this.openList.Clear();
        this.openList.Add(Origin);

        totalDistancesScoured = 0;
        baseIndexOfDistanceWeAreCurrentlyScouring = 0;

        // A negative Distance means no limit; the search then stops only when a layer finds
        // nothing new.
        while (Distance < 0 || totalDistancesScoured <= Distance)
        {
            int numberOfTilesAdjacentAtThisDistance = this.openList.Count;

            // Layer lists are kept and reused between calls; layers deeper than this run reached
            // are cleared but stay in the list, empty.
            if (this.LastWrittenDistanceFloodResult.Count == totalDistancesScoured)
                this.LastWrittenDistanceFloodResult.Add(new List<N>());
            List<N> tilesForThisDistance = this.LastWrittenDistanceFloodResult[totalDistancesScoured];

            while (baseIndexOfDistanceWeAreCurrentlyScouring < numberOfTilesAdjacentAtThisDistance)
            {
                N currentNode = this.openList[baseIndexOfDistanceWeAreCurrentlyScouring];

                tilesForThisDistance.Add(currentNode);

                if (totalDistancesScoured == Distance)
                {
                    //if we're at the exit, just add it and don't go further
                    //we do that at the top, so we'll have moved onto the next distance after this
                }
                else
                {
                    // Impassable nodes are listed at their distance but are never expanded, so the
                    // fill reaches them but does not go through them.
                    if (!this.GetIsNodePassable(currentNode))
                    {
                        //it's also being added into the output up above, but we don't want to go any further
                    }
                    else
                    {
                        //start filling in surrounding tiles
                        int neighborsToLookForCount = this.GetNeighborCount(currentNode);
                        for (int neighborIndex = 0; neighborIndex < neighborsToLookForCount; neighborIndex++)
                        {
                            N neighbor = this.GetNeighborOfNodeByIndex(currentNode, neighborIndex);
                            if (neighbor == null)
                                continue;

                            // The open list keeps every node seen this call, so this check stops
                            // repeats but costs a linear scan per neighbour.
                            if (this.openList.Contains(neighbor))
                                continue;

                            //OK, now add it...
                            this.openList.Add(neighbor);
                        }
                    }
                }

                baseIndexOfDistanceWeAreCurrentlyScouring++;
            }

            totalDistancesScoured++;

            //if this last layer we were scouring had no more things on it than before, we are done
            if (this.openList.Count <= numberOfTilesAdjacentAtThisDistance)
                break;     //we don't actually need to continue to search, as all findable things have been found now w/ no movements
        }
        //ok, just clean up
        this.openList.Clear();
    }
}
