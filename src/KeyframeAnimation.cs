/*
 * Builds a frame-by-frame transform animation from a text script and steps through it on a
 * wall-clock timer. The constructor parses lines of the form number:Property:value into sparse
 * keyframes in KeyFrameDictionary. It then fills FullFramesList with one frame for every index
 * from 0 to the highest keyed number, blending unkeyed frames between their neighbouring
 * keyframes. FixedTimingUpdate moves CurrentFrame at most once per TimeInMSBetweenFrames, either
 * looping or bouncing back and forth, and Reset rewinds it. It indexes FullFramesList, so it
 * relies on the constructor having built that list.
 */
using System;
using System.Collections.Generic;

public class KeyframeAnimation
{
    #region constructor
    /// <summary>
    /// Bad numbers and property values are logged, with the optional name in parentheses, rather
    /// than thrown. Besides frame lines, a line FrameMS:n sets the frame delay and a line
    /// GoToStartAtEnd switches playback to looping.
    /// </summary>
    public KeyframeAnimation( string CommandsToParse, string NameToShowWithErrors )
    {
        // Every space is stripped, so no value can contain one, and each line ending becomes a
        // newline. The single collapsing pass can still leave empty lines, which the loop skips.
        CommandsToParse = CommandsToParse.Replace( " ", "" ).Replace( "\r", "\n" ).Replace( "\n\n", "\n" );
        string[] splitLines = CommandsToParse.Split( '\n' );
        if (NameToShowWithErrors.Length > 0)
            NameToShowWithErrors = "(" + NameToShowWithErrors + ") ";
        KeyframeAnimationFrame kf = null;
        foreach (string line in splitLines)
        {
            if (line.Length == 0) continue;
            // A line splits into frame number, property name and value; anything after a third
            // colon is ignored.
            string[] segments = line.Split( ':' );
            string propName = segments[ 0 ];
            int frameIndex;
            // FrameMS and GoToStartAtEnd set animation-wide values and continue to the next line
            // without creating a frame.
            switch (propName)
            {
                case "FrameMS":
                    try
                    {
                        TimeInMSBetweenFrames = Convert.ToInt32( segments[ 1 ] );
                    }
                    catch
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( NameToShowWithErrors + "Invalid FrameMS '" + (segments.Length > 1 ? segments[ 1 ] : "") + "'", Verbosity.Displayed );
                    }
                    continue;
                case "GoToStartAtEnd":
                    GoToStartAtEnd = true;
                    continue;
                // Any other first part must be an integer frame number; otherwise the line is
                // logged and dropped without touching the keyframes.
                default:
                    try
                    {
                        frameIndex = Convert.ToInt32( propName );
                    }
                    catch
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( NameToShowWithErrors + "Invalid Overall Command '" + propName + "'", Verbosity.Displayed );
                        continue;
                    }
                    break;
            }
            // Several lines may name the same frame and merge into one keyframe, with a later line
            // overwriting an earlier one for the same property. A new keyframe starts from the
            // identity defaults of KeyframeAnimationFrame.
            if (this.KeyFrameDictionary.ContainsKey( frameIndex ))
                kf = this.KeyFrameDictionary[ frameIndex ];
            else
            {
                kf = new KeyframeAnimationFrame( frameIndex );
                this.KeyFrameDictionary[ frameIndex ] = kf;
            }
            // The highest number, not the count of keyframes, sets the animation length. Negative
            // numbers are stored but never reach FullFramesList, which is filled from 0 upward.
            if (frameIndex > this.HighestFrameIndex)
                this.HighestFrameIndex = frameIndex;
            // A line holding only a frame number has no command part; indexing it throws inside
            // the try and is only logged.
            string command = "";
            string argument = "";
            try
            {
                // The value part is read before the switch, so FlipX and FlipY also need a third
                // part, whose content is ignored. Without it this line throws and the flag stays
                // unset. Unknown property names fall through with no effect.
                command = segments[ 1 ];
                argument = segments[ 2 ];
                switch (command)
                {
                    // Alpha and the scales are parsed as invariant-culture decimals, so 0.5 reads
                    // the same under any system locale. Rotation and the offsets must be whole
                    // numbers.
                    case "Alpha":
                        kf.Alpha = FInt.CreateFromDoubleNonSim( double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture) );
                        break;
                    case "Rotation":
                        kf.RotationDegrees = (FInt)Convert.ToInt32( argument );
                        // DoesRotation, DoesScaling and DoesMovement record that some keyframe set
                        // that group; they are copied onto every frame once the list is built.
                        DoesRotation = true;
                        break;
                    case "ScaleX":
                        kf.ScaleX = FInt.CreateFromDoubleNonSim( double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture) );
                        DoesScaling = true;
                        break;
                    case "ScaleY":
                        kf.ScaleY = FInt.CreateFromDoubleNonSim( double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture) );
                        DoesScaling = true;
                        break;
                    case "ScaleAnchor":
                        // The value must match an AnchorLocation member name exactly, because this
                        // Enum.Parse overload is case-sensitive.
                        kf.ScaleAnchor = (AnchorLocation)Enum.Parse( typeof( AnchorLocation ), argument );
                        break;
                    case "RotateAnchor":
                        kf.RotateAnchor = (AnchorLocation)Enum.Parse( typeof( AnchorLocation ), argument );
                        break;
                    case "XOffset":
                        kf.XOffset = (FInt)Convert.ToInt32( argument );
                        DoesMovement = true;
                        break;
                    case "YOffset":
                        kf.YOffset = (FInt)Convert.ToInt32( argument );
                        DoesMovement = true;
                        break;
                    case "FlipX":
                        kf.FlipX = true;
                        break;
                    case "FlipY":
                        kf.FlipY = true;
                        break;
                }
            }
            catch
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( NameToShowWithErrors + "Invalid Value '" + argument + "' for property '" + command + "'", Verbosity.Displayed );
            }
        }
        // If no keyframe is above 0, construction ends here and FullFramesList stays null.
        if (HighestFrameIndex <= 0) return;

        //ok, at this point we have a semi-ok keyframe animation, but it won't have any non-keyed frames, or may be missing some of them.
        //we want to fit those in, to fill up the rest, set the animation going
        HighestFrameIndex++;
        this.FullFramesList = new KeyframeAnimationFrame[HighestFrameIndex];
        // An unkeyed frame 0 becomes a default frame that borrows its anchors from the first later
        // keyframe. FindNextKeyframe is bounded by FullFramesList.Length, so it can only run after
        // the allocation above.
        if (this.KeyFrameDictionary.ContainsKey( 0 ))
            this.FullFramesList[ 0 ] = this.KeyFrameDictionary[ 0 ];
        else
        {
            FullFramesList[ 0 ] = new KeyframeAnimationFrame( 0 );
            KeyframeAnimationFrame firstAnchors = FindNextKeyframe( 1 );
            if (firstAnchors != null)
            {
                FullFramesList[ 0 ].RotateAnchor = firstAnchors.RotateAnchor;
                FullFramesList[ 0 ].ScaleAnchor = firstAnchors.ScaleAnchor;
            }
        }
        KeyframeAnimationFrame LastKeyframe = FullFramesList[ 0 ];
        KeyframeAnimationFrame NextKeyframe = null;
        // LastKeyframe is the latest keyed frame at or before i. NextKeyframe is the first keyed
        // frame after it; it is found once per gap and cleared whenever a keyed frame is reached.
        for (int i = 1; i < this.FullFramesList.Length; i++)
        {
            if (this.KeyFrameDictionary.ContainsKey( i ))
            {
                this.FullFramesList[ i ] = this.KeyFrameDictionary[ i ];
                LastKeyframe = this.FullFramesList[ i ];
                NextKeyframe = null;
            }
            else
            {
                if (NextKeyframe == null)
                    NextKeyframe = FindNextKeyframe( i + 1 );
                kf = new KeyframeAnimationFrame( i );
                this.FullFramesList[ i ] = kf;
                // The fraction rises from 0 at the last keyframe toward 1 at the next. With alpha
                // 1 at frame 0 and 0 at frame 4, frame 1 gets 0.25, so its alpha is 1 + (0 - 1) *
                // 0.25 = 0.75, and frame 3 gets 0.25.
                FInt percentageBetweenTheTwoKeyframes = (NextKeyframe == null || NextKeyframe.FrameIndex <= LastKeyframe.FrameIndex) ? Mat.Zero : (FInt)(i - LastKeyframe.FrameIndex) / (FInt)(NextKeyframe.FrameIndex - LastKeyframe.FrameIndex);
                kf.Alpha = NextKeyframe == null ? LastKeyframe.Alpha : GetAdjustedValue( LastKeyframe.Alpha, NextKeyframe.Alpha, percentageBetweenTheTwoKeyframes );
                kf.RotationDegrees = NextKeyframe == null ? LastKeyframe.RotationDegrees : GetAdjustedValue( LastKeyframe.RotationDegrees, NextKeyframe.RotationDegrees, percentageBetweenTheTwoKeyframes );
                // Anchors and flips are stepped, not blended. Anchors jump to the coming
                // keyframe's value at the start of a gap, while flips keep the previous keyframe's
                // value until the next keyed frame.
                kf.RotateAnchor = NextKeyframe == null ? LastKeyframe.RotateAnchor : NextKeyframe.RotateAnchor; //DO NOT LERP THIS
                kf.ScaleX = NextKeyframe == null ? LastKeyframe.ScaleX : GetAdjustedValue( LastKeyframe.ScaleX, NextKeyframe.ScaleX, percentageBetweenTheTwoKeyframes );
                kf.ScaleY = NextKeyframe == null ? LastKeyframe.ScaleY : GetAdjustedValue( LastKeyframe.ScaleY, NextKeyframe.ScaleY, percentageBetweenTheTwoKeyframes );
                kf.ScaleAnchor = NextKeyframe == null ? LastKeyframe.ScaleAnchor : NextKeyframe.ScaleAnchor; //DO NOT LERP THIS
                kf.XOffset = NextKeyframe == null ? LastKeyframe.XOffset : GetAdjustedValue( LastKeyframe.XOffset, NextKeyframe.XOffset, percentageBetweenTheTwoKeyframes );
                kf.YOffset = NextKeyframe == null ? LastKeyframe.YOffset : GetAdjustedValue( LastKeyframe.YOffset, NextKeyframe.YOffset, percentageBetweenTheTwoKeyframes );
                kf.FlipX = LastKeyframe.FlipX;
                kf.FlipY = LastKeyframe.FlipY;
            }
        }

        // Afterwards each frame records whether the animation as a whole rotates, scales or moves,
        // even where its own values are identity.
        if (DoesRotation)
            foreach (KeyframeAnimationFrame newKF in FullFramesList)
                newKF.DoesRotation = true;
        if (DoesScaling)
            foreach (KeyframeAnimationFrame newKF in FullFramesList)
                newKF.DoesScaling = true;
        if (DoesMovement)
            foreach (KeyframeAnimationFrame newKF in FullFramesList)
                newKF.DoesMovement = true;
    }

    private int HighestFrameIndex = 0;
    private bool DoesRotation = false;
    private bool DoesScaling = false;
    private bool DoesMovement = false;

    /// <summary>
    /// Blends linearly from Last to Next by Percentage in fixed point. When the raw values are
    /// equal it returns Last directly, so a property held across a gap comes out exactly unchanged.
    /// </summary>
    private FInt GetAdjustedValue( FInt Last, FInt Next, FInt Percentage )
    {
        if (Next.RawValue == Last.RawValue) return Last;
        return Last + ((Next - Last) * Percentage);
    }

    /// <summary>
    /// Returns the first keyed frame at or after SearchFromIndex within the full list's length, or
    /// null if there is none.
    /// </summary>
    private KeyframeAnimationFrame FindNextKeyframe( int SearchFromIndex )
    {
        for (; SearchFromIndex < this.FullFramesList.Length; SearchFromIndex++)
        {
            if ( this.KeyFrameDictionary.ContainsKey( SearchFromIndex ) )
                return this.KeyFrameDictionary[ SearchFromIndex ];
        }
        return null;
    }
    #endregion

    #region public variables
    //DO NOT ALTER AT RUNTIME, calculated once at beginning from the keyframes
    public KeyframeAnimationFrame[] FullFramesList;
    //these two properties can be altered at runtime and take effect immediately
    public int TimeInMSBetweenFrames = 60;
    public bool GoToStartAtEnd = false;
    #endregion

    #region private variables
    //will be LESS than the length of the full frames list
    public Dictionary<int,KeyframeAnimationFrame> KeyFrameDictionary = new Dictionary<int, KeyframeAnimationFrame>();
    #endregion

    #region timing datas
    /// <summary>
    /// Playback state: the current index into FullFramesList, the direction for back-and-forth
    /// play, and when the frame last changed.
    /// </summary>
    public int CurrentFrame = 0;
    public bool IsFrameCountingUp = true;
    public DateTime TimeOfLastFrameChange = DateTime.Now;
    #endregion

    #region reset
    public void Reset()
    {
        this.CurrentFrame = 0;
        this.IsFrameCountingUp = true;
        this.TimeOfLastFrameChange = DateTime.Now;
    }
    #endregion

    #region fixed timing update
    /// <summary>
    /// Moves at most one frame per call, however much time has passed. The timer restarts from now
    /// rather than from when the frame was due, so a late call delays the following frames instead
    /// of catching up.
    /// </summary>
    public void FixedTimingUpdate()
    {
        int timeSinceLastFrameChangeInMS = (int)Math.Round((DateTime.Now - TimeOfLastFrameChange).TotalMilliseconds);

        if ( timeSinceLastFrameChangeInMS < TimeInMSBetweenFrames ) return;

        TimeOfLastFrameChange = DateTime.Now;
        if ( this.IsFrameCountingUp )
        {
            CurrentFrame++;
            // Past the end it either wraps to 0 or turns around. With five frames, the step to 5
            // is replaced by frame 3 and counting down begins, so frame 4 is not shown twice;
            // dropping below 0 turns back at 1 the same way. The order is 0,1,2,3,4,3,2,1,0,1 and
            // so on.
            if ( CurrentFrame >= FullFramesList.Length )
            {
                if (GoToStartAtEnd)
                    CurrentFrame = 0;
                else
                {
                    CurrentFrame = FullFramesList.Length-2;
                    IsFrameCountingUp = false;
                }
            }
        }
        else
        {
            CurrentFrame--;
            if (CurrentFrame < 0)
            {
                CurrentFrame = 1;
                IsFrameCountingUp = true;
            }
        }
    }
    #endregion
}
