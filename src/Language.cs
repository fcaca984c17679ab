using System;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections.Generic;

public class Language {
	public static Language Current = null;
	public static Language TranslatedDynamicText = null;
	
	public Dictionary<string, string> Dictionary { get { return valuesDictionary; } }
	
	public string LanguageName = "";
	public string LanguageFile = "";
	public bool WasFileOpened = false;
	public Language(string LanguageName, string LanguageFile) {
		this.LanguageName = LanguageName;
		this.LanguageFile = LanguageFile;
		bool TransOnly = File.Exists(Configuration.CurrentDirectory + "Language/trans/transonly.txt");
		OpenLanguageFile(true);
		if ( !TransOnly ) OpenLanguageFile(false);
	}
	public Language(string LanguageName, string LanguageFile, bool IncludeInUILess) {
		this.LanguageName = LanguageName;
		this.LanguageFile = LanguageFile;
		if ( Game.IsUILess && !IncludeInUILess ) return;
		
		bool TransOnly = File.Exists(Configuration.CurrentDirectory + "Language/trans/transonly.txt");
		for ( Expansion i = Expansion.None; i < Expansion.Length; i++ ) {
			OpenLanguageFile( (int)i, true );
			if ( !TransOnly ) OpenLanguageFile( (int)i, false );
		}
	}
	/// <summary>
	/// Opens the language file... the translation is read first, the base file afterwards only fills in what the translation lacks
	/// </summary>
	private void  OpenLanguageFile ( bool Trans ) {
		string TestFile;
		if ( Trans ) {
			TestFile = Configuration.CurrentDirectory + "Language/trans/" + this.LanguageFile + ".xml";
		} else {
			TestFile = Configuration.CurrentDirectory + "Language/" + this.LanguageName + "/" + this.LanguageFile + ".xml";
		}
		if ( !File.Exists( TestFile ) ) {
			if ( !Trans ) Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing file", TestFile );
			return;
		}
		
		XmlDocument XmlDocument = null;
		XmlElement nRootElement = null;
		try {
			XmlDocument = new XmlDocument();
			XmlDocument.Load(TestFile);
			nRootElement = XmlDocument.DocumentElement;
		} catch {
			if ( !Trans ) Configuration.WriteToErrorFile( LanguageErrorsFile, "Error Opening file", TestFile );
			return;
		}
		if ( Trans ) HasLoadedTrans = true;
		else this.WasFileOpened = true;
		
		if ( nRootElement == null ) {
			Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing root xml element in file", TestFile );
			return;
		}
		char[] separators = new char[] { ' ', '.', ',', '-' };
		
		foreach ( XmlNode nXmlNode in nRootElement.GetElementsByTagName("ln") ) {
			try {

                if (Trans || !HasLoadedTrans)
                {
                    valuesDictionary.Add(nXmlNode.Attributes["id"].Value, Language.FormatInnerText(nXmlNode.InnerText));
                    if (Game.Instance.TestMode)
                        Language.WordsLoaded += nXmlNode.InnerText.Split(separators, System.StringSplitOptions.RemoveEmptyEntries).Length;
                }
                else
                {
                    if (!valuesDictionary.ContainsKey(nXmlNode.Attributes["id"].Value))
                    {
                        valuesDictionary.Add(nXmlNode.Attributes["id"].Value, Language.FormatInnerText(nXmlNode.InnerText));
                        if (Game.Instance.TestMode)
                            Language.WordsLoaded += nXmlNode.InnerText.Split(separators, System.StringSplitOptions.RemoveEmptyEntries).Length;
                    }
                }
			} catch ( Exception e ) {
				Configuration.WriteToErrorFile( LanguageErrorsFile, "Node add error", "Error adding " + ( nXmlNode.Attributes["id"] != null ? nXmlNode.Attributes["id"].Value : "" ) + "(" + TestFile + "): " + e );
			}
		}
		
	}
	/// <summary>
	/// Opens the language file of an expansion; expansion files carry the expansion number in front of the file name
	/// </summary>
	private void OpenLanguageFile( int ExpansionNumber, bool Trans ) {
		string TestFile;
		if ( Trans ) {
			if ( ExpansionNumber <= 0 )
				TestFile = Configuration.CurrentDirectory + "Language/trans/" + this.LanguageFile + ".xml";
			else
				TestFile = Configuration.CurrentDirectory + "Language/trans/" + ExpansionNumber + this.LanguageFile + ".xml";
		} else {
			if ( ExpansionNumber <= 0 )
				TestFile = Configuration.CurrentDirectory + "Language/" + this.LanguageName + "/" + this.LanguageFile + ".xml";
			else
				TestFile = Configuration.CurrentDirectory + "Language/" + this.LanguageName + "/" + ExpansionNumber + this.LanguageFile + ".xml";
		}
		if ( !File.Exists( TestFile ) ) {
			if ( ExpansionNumber <= 0 && !Trans && this.LanguageFile != "translateddynamictext" ) {
				ZenmevelDebugging.ZenmevelDebugLog( "Missing LF: " + this.LanguageFile + " : " + ExpansionNumber, Verbosity.Displayed );
				Configuration.WriteToErrorFile( LanguageErrorsFile, "MISSING FILE", TestFile );
			}
			return;
		}
		
		XmlDocument XmlDocument = null;
		XmlElement nRootElement = null;
		try {
			XmlDocument = new XmlDocument();
			XmlDocument.Load(TestFile);
			nRootElement = XmlDocument.DocumentElement;
		} catch {
			if ( !Trans ) Configuration.WriteToErrorFile( LanguageErrorsFile, "Error Opening file", TestFile );
			return;
		}
		if ( Trans ) HasLoadedTrans = true;
		else this.WasFileOpened = true;
		
		if ( nRootElement == null ) {
			Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing root xml element in file", TestFile );
			return;
		}
		char[] separators = new char[] { ' ', '.', ',', '-' };
		string ID = "";
		
		foreach ( XmlNode nXmlNode in nRootElement.GetElementsByTagName("ln") ) {
			try {
				ID = nXmlNode.Attributes["id"].Value;
                if (Trans || !HasLoadedTrans)
                {
                    valuesDictionary.Add(ID, Language.FormatInnerText(nXmlNode.InnerText));
                    if (Game.Instance.TestMode)
                        Language.WordsLoaded += nXmlNode.InnerText.Split(separators, System.StringSplitOptions.RemoveEmptyEntries).Length;
                }
                else
                {
                    if (!valuesDictionary.ContainsKey(ID))
                    {
                        valuesDictionary.Add(ID, Language.FormatInnerText(nXmlNode.InnerText));
                        if (Game.Instance.TestMode)
                            Language.WordsLoaded += nXmlNode.InnerText.Split(separators, System.StringSplitOptions.RemoveEmptyEntries).Length;
                    }
                }
			} catch ( Exception e ) {
				Configuration.WriteToErrorFile( LanguageErrorsFile, "Error adding node " + ID, "Error adding " + ID + "(" + TestFile + "): " + e );
			}
		}
	}
	public static string LanguageErrorsFile = "";
    public static int WordsLoaded = 0;


    public static string FormatInnerText(string InnerText)
    {
        if (InnerText.IndexOf('\r') < 0 && InnerText.IndexOf('\n') < 0)
            return InnerText; //it doesn't need it!
        else
            return InnerText
                .Replace("\r\n", "\n")
                .Replace("\n\r", "\n")
                .Replace("\r", "\n")
                .Replace("\t", "     ");
    }
	public bool Contains(string ID) {
		return valuesDictionary.ContainsKey( ID );
	}
	public void LogUselessLocaKeyIfExists( string ID ) {
		if ( !valuesDictionary.ContainsKey( ID ) ) return;
		if ( !missingValues.ContainsKey( ID ) ) {
			missingValues[ID] = true;
			Configuration.WriteToErrorFileSingleLine(LanguageErrorsFile, "USELESS LOCALIZATION KEY", ID);
		}
	}
	public string GetValue(string ID) {
		if (valuesDictionary.ContainsKey(ID)) return valuesDictionary[ID];
		if ( !missingValues.ContainsKey( ID ) ) {
			missingValues[ID] = true;
			Configuration.WriteToErrorFileSingleLine(LanguageErrorsFile, "MISSING LOCALIZATION", ID);
            ZenmevelDebugging.ZenmevelDebugLog("MISSING LOCALIZATION: " + ID, Verbosity.Silent);
		}
		return "MISSING LOCALIZATION:" + ID;
	 }
	/// <summary>Removed from list once it's acquired the first time.  Used to reduce the bulk of the language file in memory for longer-term stuff</summary>
	public string GetValueOnce(string ID) {
		if ( valuesDictionary.ContainsKey( ID ) ) {
			string Result = valuesDictionary[ID];
			valuesDictionary.Remove( ID );
			return Result;
		}
		if ( !missingValues.ContainsKey( ID ) ) {
			missingValues[ID] = true;
			Configuration.WriteToErrorFileSingleLine(LanguageErrorsFile, "MISSING LOCALIZATION", ID);
			ZenmevelDebugging.ZenmevelDebugLog("MISSING LOCALIZATION: " + ID);
		}
		return "MISSING LOCALIZATION:" + ID;
	 }
	public string GetValueIfExists(string ID) {
		if (valuesDictionary.ContainsKey(ID)) return valuesDictionary[ID];
		return "";
	 }
	
	public static void Initialize( string LanguageSet ) {
		if ( LanguageErrorsFile == "" )
			LanguageErrorsFile = Configuration.GetLocalApplicationDataFolder() + "LocalizationMissingErrors.txt";
		Language current = new Language( LanguageSet, "a_bionic", false );
		Language.Current = current;
		
		current = new Language( LanguageSet, "translateddynamictext", true );
		Language.TranslatedDynamicText = current;
		
        if (Language.TranslatedDynamicText.valuesDictionary.Count > 0)
        {
            ZenmevelDebugging.ZenmevelDebugLog("TranslatedDynamicText Count: " + Language.TranslatedDynamicText.valuesDictionary.Count);
        }

		Language.InitializeFromCurrent();
	}
	
	public static void InitializeFromCurrent() {
		NoneSelected = Current.GetValueOnce( "NoneSelected" );
		LoadingImage = Current.GetValueOnce( "LoadingImage" );
		
		Start_version = Current.GetValueOnce( "Start_version" );
		Start_server = Current.GetValueOnce( "Start_server" );
		Start_client = Current.GetValueOnce( "Start_client" );
		Start_host = Current.GetValueOnce( "Start_host" );
		Start_trial = Current.GetValueOnce( "Start_trial" );
		Start_trial_expansion = Current.GetValueOnce( "Start_trial_expansion" );
		Start_Steam = Current.GetValueOnce( "Start_Steam" );
		ConnectionLost = Current.GetValueOnce( "ConnectionLost" );
		
		FPS = Current.GetValueOnce( "FPS" );
		
		MetersAbbrev = Current.GetValueOnce( "MetersAbbrev" );
		HoursAbbrev = Current.GetValueOnce( "HoursAbbrev" );
		MinutesAbbrev = Current.GetValueOnce( "MinutesAbbrev" );
		SecondsAbbrev = Current.GetValueOnce( "SecondsAbbrev" );
		MillisecondsAbbrev = Current.GetValueOnce( "MillisecondsAbbrev" );
		
		FoundUpdates = Current.GetValueOnce( "FoundUpdates" );
		Official = Current.GetValueOnce( "Official" );
		Beta = Current.GetValueOnce( "Beta" );
	}
	
	public static string NoneSelected = "";
	public static string LoadingImage = "";
	
	public static string Start_version = "";
	public static string Start_server = "";
	public static string Start_client = "";
	public static string Start_host = "";
	public static string Start_trial = "";
	public static string Start_trial_expansion = "";
	public static string Start_Steam = "";
	public static string ConnectionLost = "";
	
	
	public static string FPS = "";
	
	public static string MetersAbbrev = "";
	public static string HoursAbbrev = "";
	public static string MinutesAbbrev = "";
	public static string SecondsAbbrev = "";
	public static string MillisecondsAbbrev = "";
		
	public static string FoundUpdates = "";
	public static string Official = "";
	public static string Beta = "";
	
	public bool HasLoadedTrans = false;
	
	private Dictionary<string, string> valuesDictionary = new Dictionary<string, string>();
	private Dictionary<string, bool> missingValues = new Dictionary<string, bool>();


    public static bool LogMissingTranslations = false;
    public static string GetTranslatedSceneTextIfAny(string SceneFileName,
                                                     int SceneSegmentIndex,
                                                     int SegmentTextDisplayIndex,
                                                     int TextDisplaySegmentIndex)
    {
        string LanguageKey = "SceneLoca_" + SceneFileName + "_"
                             + SceneSegmentIndex + "_"
                             + SegmentTextDisplayIndex + "_"
                             + TextDisplaySegmentIndex;
        if (Language.TranslatedDynamicText.Contains(LanguageKey))
        {
            return Language.TranslatedDynamicText.GetValue(LanguageKey);
        }
        //We don't have a translation... log the missing key once, if asked to
        else
        {
            if (LogMissingTranslations)
            {
                if (!Language.TranslatedDynamicText.missingValues.ContainsKey(LanguageKey))
                {
                    Language.TranslatedDynamicText.missingValues[LanguageKey] = true;
                    Configuration.WriteToErrorFile(Language.LanguageErrorsFile,
                                                   "MISSING TRANSLATION",
                                                   LanguageKey);
                }
            }
            return null; //not translated, so revert to the text we have loaded in the scene
        }
    }
}
