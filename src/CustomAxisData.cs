/*
 * Turns the two halves of each raw input axis into separate bindable directions, such as Left and
 * Right, which both read the Horizontal axis and are told apart by AxisGreaterThan0. Initialize
 * builds one entry per CustomAxis into Lookup. Language.Current must already be set, because the
 * constructor reads names from it. CustomAxisInternalData.Initialize should run first, or
 * InternalAxisData stays null and the entry never fires. After the raw axes are polled,
 * CheckStatusForKeyBind compares the shared value against a dead zone and reports first and held
 * presses to Game.Instance.
 */
using System;
using UnityEngine;

public class CustomAxisData {
	public CustomAxis Type;
	private string Name = "";
	private string VeryShortName = "";
	public CustomAxisInternalData InternalAxisData = null;
	/// <summary>
	/// True means this entry fires on positive axis values and false means it fires on negative
	/// ones, so each pair of entries shares one internal axis.
	/// </summary>
	public bool AxisGreaterThan0 = false;
	/// <summary>
	/// Set only for the two scroll wheel entries, so that wheel movement outside the window never
	/// counts.
	/// </summary>
	private bool ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = false;
	/// <summary>
	/// Indexed by (int)CustomAxis and filled by Initialize, including the None slot.
	/// </summary>
	public static CustomAxisData[] Lookup = new CustomAxisData[(int)CustomAxis.Length];
	
	public CustomAxisData ( CustomAxis Type ) {
		this.Type = Type;
		CustomAxisInternal InternalValue = CustomAxisInternal.None;
		switch ( this.Type ) {
			case CustomAxis.Left: InternalValue = CustomAxisInternal.Horizontal; break;
			// Right and Down take the positive side. For the numbered axes, the entry called
			// Positive is the one above zero.
			case CustomAxis.Right: InternalValue = CustomAxisInternal.Horizontal; AxisGreaterThan0 = true; break;
			case CustomAxis.Up: InternalValue = CustomAxisInternal.Vertical; break;
			case CustomAxis.Down: InternalValue = CustomAxisInternal.Vertical; AxisGreaterThan0 = true; break;
			
			case CustomAxis.Positive3rd: InternalValue = CustomAxisInternal.a3rd; AxisGreaterThan0 = true; break;
			case CustomAxis.Negative3rd: InternalValue = CustomAxisInternal.a3rd; break;
			
			case CustomAxis.Positive4th: InternalValue = CustomAxisInternal.a4th; AxisGreaterThan0 = true; break;
			case CustomAxis.Negative4th: InternalValue = CustomAxisInternal.a4th; break;
			
			case CustomAxis.Positive5th: InternalValue = CustomAxisInternal.a5th; AxisGreaterThan0 = true; break;
			case CustomAxis.Negative5th: InternalValue = CustomAxisInternal.a5th; break;
			
			case CustomAxis.Positive6th: InternalValue = CustomAxisInternal.a6th; AxisGreaterThan0 = true; break;
			case CustomAxis.Negative6th: InternalValue = CustomAxisInternal.a6th; break;
			
			case CustomAxis.Positive7th: InternalValue = CustomAxisInternal.a7th; AxisGreaterThan0 = true; break;
			case CustomAxis.Negative7th: InternalValue = CustomAxisInternal.a7th; break;
			
			case CustomAxis.Positive8th: InternalValue = CustomAxisInternal.a8th; AxisGreaterThan0 = true; break;
			case CustomAxis.Negative8th: InternalValue = CustomAxisInternal.a8th; break;
			
			
			case CustomAxis.ScrollwheelUp: InternalValue = CustomAxisInternal.Scrollwheel; AxisGreaterThan0 = true; ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = true; break;
			case CustomAxis.ScrollwheelDown: InternalValue = CustomAxisInternal.Scrollwheel; ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow = true; break;
			
			
			// None, and any type not handled (default), keep InternalValue at None. They link to
			// the internal None entry, whose value stays 0, so they never cross a dead zone.
			case CustomAxis.None: break;

			
			default: ZenmevelDebugging.TellTheDeveloper( "Missing CustomAxisData initialization for " + this.Type ); break;
		}
		this.InternalAxisData = CustomAxisInternalData.Lookup[(int)InternalValue];
		// Keys are built from the enum name, for example "CustomAxis_Name_Left". Missing keys come
		// back as GetValue's "MISSING LOCALIZATION:" text.
		this.Name = Language.Current.GetValue( "CustomAxis_Name_" + this.Type );
		this.VeryShortName = Language.Current.GetValue( "CustomAxis_VeryShortName_" + this.Type );
	}
	
	public string GetName( ResponseType ResponseType ) {
		// In Xbox label mode, fixed English labels override the localized names. Cases that break
		// out of the switch fall back to those names.
		if ( InputBindings.IsCurrentlyXBox360LabelMode ) {
			switch ( this.Type ) {
				case CustomAxis.Left: if ( ResponseType == ResponseType.Short ) return "A1 Left"; else return "Analog 1 Left";
				case CustomAxis.Right: if ( ResponseType == ResponseType.Short ) return "A1 Right"; else return "Analog 1 Right";
				case CustomAxis.Up: if ( ResponseType == ResponseType.Short ) return "A1 Up"; else return "Analog 1 Up";
				case CustomAxis.Down: if ( ResponseType == ResponseType.Short ) return "A1 Down"; else return "Analog 1 Down";
				case CustomAxis.Positive3rd: if ( ResponseType == ResponseType.Short ) return "LT"; else return "XBOX LT";
				case CustomAxis.Negative3rd: if ( ResponseType == ResponseType.Short ) return "RT"; else return "XBOX RT";
				case CustomAxis.Positive4th: if ( ResponseType == ResponseType.Short ) return "A2 Right"; else return "Analog 2 Right";
				case CustomAxis.Negative4th: if ( ResponseType == ResponseType.Short ) return "A2 Left"; else return "Analog 2 Left";
				case CustomAxis.Positive5th: if ( ResponseType == ResponseType.Short ) return "A2 Down"; else return "Analog 2 Down";
				case CustomAxis.Negative5th: if ( ResponseType == ResponseType.Short ) return "A2 Up"; else return "Analog 2 Up";
					
				// These four labels ignore ResponseType and are the same for short and long
				// requests.
				case CustomAxis.Positive6th: return "Right";
				case CustomAxis.Negative6th: return "Left";
				case CustomAxis.Positive7th: return "Up";
				case CustomAxis.Negative7th: return "Down";
				case CustomAxis.Positive8th: break;
				case CustomAxis.Negative8th: break;
				
				case CustomAxis.ScrollwheelUp: break;
				case CustomAxis.ScrollwheelDown: break;
				
			}			
		}
		if ( ResponseType == ResponseType.Short ) return this.VeryShortName;
		else return this.Name;
		
	}
	
	public static void CheckStatusForKeyBind( CustomAxis Type, KeyBind Bind, int AxisNoiseCancelingIndex ) {
        // Out-of-range values are rejected before indexing Lookup, which holds one entry per
        // CustomAxis below Length.
        if (Type <= CustomAxis.None || Type >= CustomAxis.Length) return;
        if (CustomAxisData.Lookup == null) return;
        CustomAxisData Data = CustomAxisData.Lookup[(int)Type];
        if (Data != null)
            Data.CheckStatusForKeyBind(Bind, AxisNoiseCancelingIndex);
	}
	public void CheckStatusForKeyBind( KeyBind Bind, int AxisNoiseCancelingIndex ) {
		if ( this.InternalAxisData == null ) return;
		if ( this.ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow && !Game.Instance.GetIsMouseCursorInsideGameWindow() ) return;
		
		// The index steps the dead zone by 0.05. For example, index 4 gives a threshold of 0.2.
		float NoiseCanceling = 1.0f * AxisNoiseCancelingIndex * 0.05f;
		if ( this.InternalAxisData.CurrentValue > NoiseCanceling && this.AxisGreaterThan0 ) {
			// A first press needs the previous reading to sit 0.1 inside the threshold. With a
			// threshold of 0.2, a prior of 0.1 then a current of 0.25 fires it, but a prior of
			// 0.15 only logs a held press. With index 0, the prior must be at most -0.1.
			if ( this.InternalAxisData.PriorValue <= NoiseCanceling - 0.1f ) 
				Game.Instance.OnKeyDownFirst( Bind, InputSource.Gamepad );
			// The magnitude passed on is always positive, because the negative branch below
			// negates CurrentValue.
			Game.Instance.LogKeyDown( Bind, InputSource.Gamepad, this.InternalAxisData.CurrentValue );
		} else if ( this.InternalAxisData.CurrentValue < -NoiseCanceling && !this.AxisGreaterThan0 ){
			if ( this.InternalAxisData.PriorValue >= -( NoiseCanceling - 0.1f ) ) 
				Game.Instance.OnKeyDownFirst( Bind, InputSource.Gamepad );
			Game.Instance.LogKeyDown( Bind, InputSource.Gamepad, -this.InternalAxisData.CurrentValue );
		}
	}
    /// <summary>
    /// Takes the dead zone as a float, not an index, and has no first-press check, so it only
    /// reports whether the axis is past the threshold right now.
    /// </summary>
    public bool GetIsCurrentlyActivated(float AxisNoiseCanceling)
    {
        if (this.InternalAxisData == null) return false;
        if (this.ShouldBeCompletelyIgnoredIfMouseCursorIsOutsideGameWindow && !Game.Instance.GetIsMouseCursorInsideGameWindow()) return false;
        if (this.InternalAxisData.CurrentValue > AxisNoiseCanceling && this.AxisGreaterThan0) return true;
        if (this.InternalAxisData.CurrentValue < -AxisNoiseCanceling && !this.AxisGreaterThan0) return true;
        return false;
    }
	
    public static void Initialize()
    {
        for (CustomAxis Type = CustomAxis.None; Type < CustomAxis.Length; Type++)
        {
            CustomAxisData NewValue = new CustomAxisData(Type);
            CustomAxisData.Lookup[(int)Type] = NewValue;
        }
    }
}
