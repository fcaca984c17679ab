using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public static class ZenmevelXML {

    public static XmlElement ZenmevelLoadRootElement( string Filepath ) {
        if ( Filepath == null || Filepath == "" )
            return null;
        XmlDocument XMLDoc = null;
        XmlElement rootElement = null;
        try {
            XMLDoc = new XmlDocument();
            // Resolving external entities is turned off while data files are loaded.
            XMLDoc.XmlResolver = null;
            XMLDoc.Load( Filepath );
            rootElement = XMLDoc.DocumentElement;
        } catch ( Exception e ) {
            // A missing or malformed file is logged and turned into a null return, so callers must
            // check for null.
            ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelXML::ZenmevelLoadRootElement(), error opening file " + Filepath + ":" + e.ToString(), Verbosity.Displayed );
            return null;
        }

        if ( rootElement == null ) {
            ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelXML::ZenmevelLoadRootElement(), Missing root xml element in file " + Filepath, Verbosity.Displayed );
            return null;
        }
        return rootElement;
    }

    /// <summary>
    /// A helper method to make it easier to do foreach on the children, to locate child elements.
    /// </summary>
    public static List<XmlElement> ZenmevelGetChildrenOfType( this XmlElement Element, string Type ) {
        List<XmlElement> toReturn = new List<XmlElement>();
        // Guards against ChildNodes being null.
        if ( Element.ChildNodes == null )
            return toReturn; //return an empty list, rather than throwing an unguarded exception

        foreach ( XmlNode child in Element.ChildNodes ) {
            // Matching is by exact, case-sensitive element name.
            if ( child is XmlElement && child.Name == Type )
                toReturn.Add( (XmlElement)child );
        }
        return toReturn;
    }
    
    /// <summary>
    /// A helper method to make it easier to do foreach on the children, to locate child elements.
    /// </summary>
    public static List<XmlElement> ZenmevelGetChildren( this XmlElement Element ) {
        List<XmlElement> toReturn = new List<XmlElement>();

        foreach ( XmlNode node in Element.ChildNodes ) {
            if ( !( node is XmlElement ) )
                continue;
            toReturn.Add( (XmlElement)node );
        }
        return toReturn;
    }

    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as a bool.  If the attribute AttributeName is missing, or isn't
    /// bool parseable, false is returned.
    /// </summary>
    public static bool ZenmevelGetAttributeAsBool( this XmlElement Element, string AttributeName ) {
        return Element.ZenmevelGetAttributeAsBool( AttributeName, false );
    }
    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as a bool.  If the attribute AttributeName is missing, or isn't
    /// bool parseable, DefaultValue is returned.
    /// </summary>
    public static bool ZenmevelGetAttributeAsBool( this XmlElement Element, string AttributeName, bool DefaultValue ) {
        // While remembering is on, each requested name is recorded once, even when the attribute
        // is missing.
        if ( rememberingRequestedAttributeNames && !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );
        if ( Element.HasAttribute( AttributeName ) ) {
            // Only the exact lowercase "true" and "false" are accepted; "True" or "1" gives the
            // default.
            if ( Element.GetAttribute( AttributeName ) == "false" )
                return false;
            if ( Element.GetAttribute( AttributeName ) == "true" )
                return true;
        }
        return DefaultValue;
    }
    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as a string.  If the attribute AttributeName is missing, the empty
    /// string is returned.
    /// </summary>
    public static string ZenmevelGetAttributeAsString( this XmlElement Element, string AttributeName ) {
        return Element.ZenmevelGetAttributeAsString( AttributeName, "" );
    }
    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as a string.  If the attribute AttributeName is missing,
    /// DefaultValue is returned.
    /// </summary>
    public static string ZenmevelGetAttributeAsString( this XmlElement Element, string AttributeName, string DefaultValue ) {
        if ( rememberingRequestedAttributeNames && !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );
        // A present but empty attribute returns an empty string, not DefaultValue.
        if ( Element.HasAttribute( AttributeName ) )
            return Element.GetAttribute( AttributeName );
        else
            return DefaultValue;
    }
    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as an int.  If the attribute AttributeName is missing, or isn't
    /// int parseable, the value 0 (zero) is returned.
    /// </summary>
    public static int ZenmevelGetAttributeAsInt( this XmlElement Element, string AttributeName ) {
        return Element.ZenmevelGetAttributeAsInt( AttributeName, 0 );
    }
    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as an int.  If the attribute AttributeName is missing, or isn't
    /// int parseable, DefaultValue is returned.
    /// </summary>
    public static int ZenmevelGetAttributeAsInt( this XmlElement Element, string AttributeName, int DefaultValue ) {
        if ( rememberingRequestedAttributeNames && !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );
        if ( Element.HasAttribute( AttributeName ) ) {
            int result;
            // Uses the current culture and the default number style, so "1,000" or hex text fails
            // and gives the default.
            if ( int.TryParse( Element.GetAttribute( AttributeName ), out result ) )
                return result;
        }
        return DefaultValue; //an attribute that does not contain a parseable int returns the def value
    }
    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as an float.  If the attribute AttributeName is missing, or isn't
    /// float parseable, DefaultValue is returned.
    /// </summary>
    public static float ZenmevelGetAttributeAsFloat( this XmlElement Element, string AttributeName, float DefaultValue ) {
        if ( rememberingRequestedAttributeNames && !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );
        if ( Element.HasAttribute( AttributeName ) ) {
            float result;
            // Parses with the invariant culture, so a decimal point is accepted on every system.
            if ( float.TryParse( Element.GetAttribute( AttributeName ), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result ) )
                return result;
        }
        return DefaultValue; //an attribute that does not contain a parseable float returns the def value
    }

    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as an list of floats.  Assumes comma separation for all values.
    /// </summary>
    public static float[] ZenmevelGetAttributeAsFloatList( this XmlElement Element, string AttributeName ) {
        if ( rememberingRequestedAttributeNames && !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );
        if ( Element.HasAttribute( AttributeName ) ) {
            // Splits on commas; each value is read with a decimal point, whatever the locale.
            string[] split = Element.GetAttribute( AttributeName ).Split( new char[] { ',' } );
            float[] toReturn = new float[split.Length];
            for ( int i = 0; i < split.Length; i++ ) {
                float val;
                // A single bad element fails the whole list; an empty entry such as in "1,,2" does
                // this too.
                if ( float.TryParse( split[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val ) )
                    toReturn[ i ] = val;
                else
                    return null;
            }
            // Returns null, not an empty array, when the attribute is missing or any part fails to
            // parse.
            return toReturn;
        } else
            return null;
    }

    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as an Enum (with type as described within the XML file).  If the attribute AttributeName is missing, or isn't
    /// an Enum of type T, default(T) is returned.
    /// </summary>
    public static T ZenmevelGetAttributeAsEnum<T>( this XmlElement Element, string AttributeName ) {
        return Element.ZenmevelGetAttributeAsEnum<T>( AttributeName, default(T) );
    }
    /// <summary>
    /// A helper method to get the Element's attribute AttributeName, as an Enum (with type as described within the XML file).  If the attribute AttributeName is missing, or isn't
    /// an Enum of type T, DefaultValue is returned.
    /// </summary>
    public static T ZenmevelGetAttributeAsEnum<T>( this XmlElement Element, string AttributeName, T DefaultValue ) {
        if ( rememberingRequestedAttributeNames && !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );
        T result;
        if ( Element.HasAttribute( AttributeName ) ) {
            try {
                // Also accepts numeric text and comma-separated flag names, since Enum.Parse takes
                // those.
                result = (T)Enum.Parse( typeof( T ), Element.GetAttribute( AttributeName ), true ); //not case-sensitive parse
                return result;
            } catch {
                // A bad value is shown to the player and logged, then DefaultValue is returned.
                ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown " + typeof( T ) + " '" + AttributeName + "'", ColorMath.LightRed );
                ZenmevelDebugging.ZenmevelDebugLog( "Unknown " + typeof( T ) + " '" + AttributeName + "'", Verbosity.Displayed );
            }
        }
        result = DefaultValue;
        return result;
    }

    /// <summary>
    /// Returns the names of all the attributes on Element.  The returned list is shared and is reused by the next call.
    /// </summary>
    public static List<string> ZenmevelGetAllAttributeNames( this XmlElement Element ) {
        // The shared list is cleared here, so a list returned by an earlier call changes too.
        tempList_ZenmevelGetAllAttributeNames.Clear();
        for ( int i = 0; i < Element.Attributes.Count; i++ )
            tempList_ZenmevelGetAllAttributeNames.Add( Element.Attributes[i].Name );
        return tempList_ZenmevelGetAllAttributeNames;
    }
    private static readonly List<string> tempList_ZenmevelGetAllAttributeNames = new List<string>();
    
    public static void StartRememberingRequestedAttributeNames() {
        // Starting again drops any names remembered by an earlier session.
        tempList_StartRememberingRequestedAttributeNames.Clear();
        rememberingRequestedAttributeNames = true;
    }
    private static readonly List<string> tempList_StartRememberingRequestedAttributeNames = new List<string>();
    private static bool rememberingRequestedAttributeNames = false;
    public static List<string> GetRememberedRequestedAttributeNames() {
        // Stops recording but returns the live shared list, which the next Start call will clear.
        rememberingRequestedAttributeNames = false;
        return tempList_StartRememberingRequestedAttributeNames;
    }
}
