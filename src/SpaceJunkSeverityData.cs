/*
 * Holds the spawn timing, junk cap and speed range for each space-junk severity from 0 to 10,
 * built once into the static Lookup by Initialize. Debris.Create indexes Lookup by the combat's
 * severity and multiplies 200 by a random value between MinSpeedMultiplier and MaxSpeedMultiplier.
 * Initialize must therefore run before any space junk is created.
 */
using System;

public class SpaceJunkSeverityData
{
    /// <summary>
    /// Eleven slots, one for each severity from 0 through 10; enlarging the array without a
    /// matching switch case makes Initialize throw.
    /// </summary>
    public static SpaceJunkSeverityData[] Lookup = new SpaceJunkSeverityData[11];

    public readonly float MinSpawnInterval;
    public readonly float MaxSpawnInterval;
    public readonly int MaxJunk;
    public readonly float MinSpeedMultiplier;
    public readonly float MaxSpeedMultiplier;
    /// <summary>
    /// Higher severity shortens the spawn intervals, raises MaxJunk from 2 at severity 1 to 24 at
    /// severity 10, and widens the speed range. Severity 0 allows no junk and has 1000-second
    /// intervals.
    /// </summary>
    public SpaceJunkSeverityData(int Severity)
    {
        switch (Severity)
        {
            case 0: //disabled
                this.MinSpawnInterval = 1000000;
                this.MaxSpawnInterval = 1000000;
                this.MaxJunk = 0;
                this.MinSpeedMultiplier = 1.0f;
                this.MaxSpeedMultiplier = 1.2f;
                break;
            case 1:
                this.MinSpawnInterval = 1400;
                this.MaxSpawnInterval = 2800;
                this.MaxJunk = 2;
                this.MinSpeedMultiplier = 1.0f;
                this.MaxSpeedMultiplier = 1.2f;
                break;
            case 2:
                this.MinSpawnInterval = 1200;
                this.MaxSpawnInterval = 2600;
                this.MaxJunk = 4;
                this.MinSpeedMultiplier = 1.0f;
                this.MaxSpeedMultiplier = 1.2f;
                break;
            case 3:
                this.MinSpawnInterval = 1200;
                this.MaxSpawnInterval = 2400;
                this.MaxJunk = 6;
                this.MinSpeedMultiplier = 1.1f;
                this.MaxSpeedMultiplier = 1.3f;
                break;
            case 4:
                this.MinSpawnInterval = 1000;
                this.MaxSpawnInterval = 2200;
                this.MaxJunk = 8;
                this.MinSpeedMultiplier = 1.1f;
                this.MaxSpeedMultiplier = 1.3f;
                break;
            case 5:
                this.MinSpawnInterval = 1000;
                this.MaxSpawnInterval = 2000;
                this.MaxJunk = 10;
                this.MinSpeedMultiplier = 1.1f;
                this.MaxSpeedMultiplier = 1.3f;
                break;
            case 6:
                this.MinSpawnInterval = 1000;
                this.MaxSpawnInterval = 1800;
                this.MaxJunk = 12;
                this.MinSpeedMultiplier = 1.1f;
                this.MaxSpeedMultiplier = 1.4f;
                break;
            case 7:
                this.MinSpawnInterval = 800;
                this.MaxSpawnInterval = 1600;
                this.MaxJunk = 15;
                this.MinSpeedMultiplier = 1.1f;
                this.MaxSpeedMultiplier = 1.4f;
                break;
            case 8:
                this.MinSpawnInterval = 800;
                this.MaxSpawnInterval = 1400;
                this.MaxJunk = 18;
                this.MinSpeedMultiplier = 1.3f;
                this.MaxSpeedMultiplier = 1.8f;
                break;
            case 9:
                this.MinSpawnInterval = 600;
                this.MaxSpawnInterval = 1000;
                this.MaxJunk = 21;
                this.MinSpeedMultiplier = 1.3f;
                this.MaxSpeedMultiplier = 1.8f;
                break;
            case 10:
                this.MinSpawnInterval = 400;
                this.MaxSpawnInterval = 800;
                this.MaxJunk = 24;
                this.MinSpeedMultiplier = 1.3f;
                this.MaxSpeedMultiplier = 1.8f;
                break;
            // Any severity outside 0 to 10 throws rather than leaving the fields at zero.
            default:
                throw new Exception( "SpaceJunkSeverityData.ctor: no switch case defined for '" + Severity + "'!" );
        }
        // The intervals are written in thousandths and converted here, so 1400 becomes 1.4 and
        // severity 0's 1000000 becomes 1000.
        this.MinSpawnInterval /= 1000f;
        this.MaxSpawnInterval /= 1000f;
    }

    private static bool HasInitialized = false;
    public static void Initialize()
    {
        // Repeat calls return at once, so only the first call fills Lookup.
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( int i = 0; i < SpaceJunkSeverityData.Lookup.Length; i++ )
            SpaceJunkSeverityData.Lookup[i] = new SpaceJunkSeverityData( i );
    }

}
