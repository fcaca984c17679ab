/*
 * Builds a lookup array with one entry for each KeyBind value, each holding a localized name and
 * description; Initialize must run before GetDataForBind, which otherwise returns null.
 */
using UnityEngine;

public class KeyBindData
{
	private static readonly KeyBindData[] internalArray = new KeyBindData[(int) KeyBind.Length];
	public readonly string Description;
	public readonly KeyBind Bind;
	public readonly string Name;

	public KeyBindData( KeyBind Bind )
	{
		this.Bind = Bind;

		if ( Bind == KeyBind.None )
		{
			this.Name = "";
			this.Description = "";
		}
		else
		{
			string sourceString = Bind.ToString();
			// Everything from _UKB onward is dropped from the key, so Foo_UKB2 looks up
			// KeyBind_Name_Foo. Binds starting with Unused keep a null name and description.
			int size = sourceString.IndexOf( "_UKB" );
			string cleaned;
			if ( size < 0 )
				cleaned = sourceString;
			else
				cleaned = sourceString.Substring( 0, size );
			if ( !Bind.ToString().StartsWith( "Unused" ) )
			{
				this.Name = Language.Current.GetValueOnce( "KeyBind_Name_" + cleaned );
				this.Description = Language.Current.GetValueOnce("KeyBind_Description_" + cleaned);
			}
		}
	}

	public static void Initialize()
	{
		for ( KeyBind key = KeyBind.None; key < KeyBind.Length; key++ )
			internalArray[(int) key] = new KeyBindData(key);
	}

	public static KeyBindData GetDataForBind( KeyBind Bind )
	{
		return internalArray[(int) Bind];
	}
}
