/*
 * Builds a sorted list and a key-indexed dictionary of screen resolutions for choosing a display
 * size. Initialize runs once and first adds the resolutions the screen reports, marked as
 * definitely supported. It then adds the fixed DefinedResolutions that are not already present,
 * and finally sorts the list from smallest to largest. Both passes drop anything under 1024 wide
 * or 720 tall.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenResolutionData
{
	public string Name = "";
    public string Key = "";
	public int Width = 0;
	public int Height = 0;
	public int TotalPixels = 0;
    public bool IsDefinitelySupported = false;

    public static List<ScreenResolutionData> List = new List<ScreenResolutionData>();
	public static Dictionary<string, ScreenResolutionData> Dictionary = new Dictionary<string, ScreenResolutionData>();
    public static ScreenResolutionData BestMatchingAvailableNativeResolution = null;

	public static int[][] DefinedResolutions = new int[][] {
		new int[] {800,600},
		new int[] {1024,600},
		new int[] {1024,768},
		new int[] {1280,600},
		new int[] {1280,720},
		new int[] {1280,768},
		new int[] {1280,960},
		new int[] {1280,1024},
		new int[] {1400,1050},
		new int[] {1680,1050}
	};

    private static bool HasInitialized = false;


    public ScreenResolutionData(int Width, int Height, bool IsDefinitelySupported)
	{
		this.Width = Width;
		this.Height = Height;
		this.TotalPixels = this.Width * this.Height;
        this.IsDefinitelySupported = IsDefinitelySupported;

        // A Key such as 1280x720 is what the duplicate check uses. Supported entries get a
        // trailing star in Name, so that one shows as 1280x720 *.
        this.Key = this.Width + "x" + this.Height;
        this.Name = this.Key + (this.IsDefinitelySupported ? " *" : "");
	}

    public static void Initialize()
    {
        if ( HasInitialized ) return;
        HasInitialized = true;

        {
            ScreenResolutionData data;
            foreach ( Resolution r in Screen.resolutions)
            {
                if ( r.height < 720 || r.width < 1024 )
                {//don't care about really small ones
                    continue;
                }

                data = new ScreenResolutionData(r.width, r.height, true);
                // Unity can report the same size more than once, for instance at several refresh
                // rates; only the first is kept.
                if ( Dictionary.ContainsKey( data.Key ) )
                {//if it's already there, don't re-add it
                    continue;
                }
                
                Dictionary.Add( data.Key, data );
                List.Add( data );
            }

            //fill in the definitions
            foreach ( int[] definedResolution in DefinedResolutions )
            {
                // Of the fixed list, only 1024x768, 1280x720, 1280x768, 1280x960, 1280x1024,
                // 1400x1050 and 1680x1050 pass; the entries 600 tall are skipped.
                if ( definedResolution[1] < 720 || definedResolution[0] < 1024 )
                {//don't care about really small ones
                    continue;
                }

                data = new ScreenResolutionData( definedResolution[0], definedResolution[1], false );
                // A size the screen already reported keeps its supported flag and its star.
                if ( Dictionary.ContainsKey( data.Key ) )
                {//if it's already there, don't re-add it
                    continue;
                }

                Dictionary.Add( data.Key, data );
                List.Add( data );
            }
        }

        SortListOfResolutions( ScreenResolutionData.List );
    }

    private static void SortListOfResolutions( List<ScreenResolutionData> ListToSort )
    {
        ListToSort.Sort( delegate ( ScreenResolutionData s1, ScreenResolutionData s2 )
        {
            // Order is by pixel count, then height, then width, so 1280x960 (1,228,800 pixels)
            // comes before 1280x1024 (1,310,720 pixels).
            int compare = s1.TotalPixels.CompareTo( s2.TotalPixels );

            if ( compare != 0 )
                return compare;

            compare = s1.Height.CompareTo( s2.Height );

            if ( compare != 0 )
                return compare;

            compare = s1.Width.CompareTo( s2.Width );

            return compare;
        } );
    }
}
