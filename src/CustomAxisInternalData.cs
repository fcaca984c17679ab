/*
 * Holds one polled Unity input axis per CustomAxisInternal value, keeping both the previous and
 * the current reading so callers can detect threshold crossings. Initialize fills Lookup.
 * CheckAllAxes then refreshes every axis each time it is called, and CustomAxisData entries read
 * the stored values.
 */
using System;
using UnityEngine;

public class CustomAxisInternalData {
	public CustomAxisInternal Type;
	public string InternalAxisName = "";
	public float PriorValue = 0.0f;
	public float CurrentValue = 0.0f;
	/// <summary>
	/// Initialize writes indexes up to CustomAxisInternal.Length, so that count must stay at or
	/// below 19.
	/// </summary>
	public static CustomAxisInternalData[] Lookup = new CustomAxisInternalData[19];
	
	public CustomAxisInternalData ( CustomAxisInternal Type ) {
		this.Type = Type;
		switch ( this.Type ) {
			// Input.GetAxis throws for names not defined as axes in Unity's input settings.
			case CustomAxisInternal.Horizontal: InternalAxisName = "Horizontal"; break;
			case CustomAxisInternal.Vertical: InternalAxisName = "Vertical"; break;
			case CustomAxisInternal.a3rd: InternalAxisName = "3rd Gamepad Axis"; break;
			case CustomAxisInternal.a4th: InternalAxisName = "4th Gamepad Axis"; break;
			case CustomAxisInternal.a5th: InternalAxisName = "5th Gamepad Axis"; break;
			case CustomAxisInternal.a6th: InternalAxisName = "6th Gamepad Axis"; break;
			case CustomAxisInternal.a7th: InternalAxisName = "7th Gamepad Axis"; break;
			case CustomAxisInternal.a8th: InternalAxisName = "8th Gamepad Axis"; break;
			case CustomAxisInternal.Scrollwheel: InternalAxisName = "Scrollwheel"; break;
			case CustomAxisInternal.None: InternalAxisName = ""; break;
			
			default: ZenmevelDebugging.TellTheDeveloper( "Missing CustomAxisInternalData initialization for " + this.Type ); break;
		}
	}
	
	public void CheckAxis() {
		// The None entry has an empty name, so it is never read and its values stay 0.
		if ( this.InternalAxisName == "" ) return;
		// The old value must be saved before the new read, or the crossing checks in
		// CustomAxisData lose the prior frame.
		PriorValue = CurrentValue;
		CurrentValue = Input.GetAxis( this.InternalAxisName );
	}
	
	
	public static void Initialize() {
		for ( CustomAxisInternal Type = CustomAxisInternal.None; Type < CustomAxisInternal.Length; Type++ ) {
			CustomAxisInternalData NewValue = new CustomAxisInternalData( Type );
			CustomAxisInternalData.Lookup[(int)Type] = NewValue;
		}
	}
    public static void CheckAllAxes()
    {
        // Starts after None, which Initialize shows is the lowest value.
        for (CustomAxisInternal Type = CustomAxisInternal.Horizontal; Type < CustomAxisInternal.Length; Type++)
        {
            CustomAxisInternalData Data = CustomAxisInternalData.Lookup[(int)Type];
            if (Data != null)
                Data.CheckAxis();
        }
	}
}
