/*
 * Builds one entry per armada type in Lookup the first time Initialize is called, for GetData to
 * read. Each entry gets a force strength of 0 or 100. For every type except None and Length, it
 * also gets race images that are present on disk.
 */
using System;
using System.IO;

public class ArmadaTypeData
{
	public readonly ArmadaType Type;

    public static ArmadaTypeData[] Lookup = new ArmadaTypeData[(int)ArmadaType.Length];
	private static bool HasInitialized = false;
	public static void Initialize()
	{
        if (HasInitialized)
            return;
        HasInitialized = true;

		for ( ArmadaType i = ArmadaType.None; i < ArmadaType.Length; i++ )
			Lookup[(int)i] = new ArmadaTypeData(i);
	}

    /// <summary>
    /// A slot stays null for any race whose image file does not exist.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<GameImage> ImagesByRace = new ZenmevelEnumIndexedArray_RaceType<GameImage>(RaceType.Length);

    /// <summary>
    /// The most power an armada of this type can bring to a fight. Escorts, scouts and transports
    /// are not fighting forces and have none.
    /// </summary>
    public readonly float MyForceStrength;
    
    public ArmadaTypeData(ArmadaType Type)
    {
		this.Type = Type;

        switch (this.Type)
        {
            case ArmadaType.None:
            case ArmadaType.Length:
            case ArmadaType.Scout:
            case ArmadaType.TransportArgosy:
            case ArmadaType.TransportAnteroMini:
            case ArmadaType.TransportAntero:
            case ArmadaType.FreighterEscort:
            case ArmadaType.OutpostConstructorEscort:
                MyForceStrength = 0f;
                break;
            default:
                MyForceStrength = 100f; //the power ceiling that Armada.AddPower keeps every armada under
                break;
        }

		bool proceed = true;
		bool shouldAutogenerateIconAndName = true;
        switch (this.Type)
        {
            case ArmadaType.None:
            case ArmadaType.Length:
                proceed = false;
                break;
        }

        if (proceed)
		{
			if ( shouldAutogenerateIconAndName )
			{
                string baseName = "Ships/MetaMap/Armada_" + this.Type;
                // Race None uses the bare name. Other races append "_" and the race name.
                for (RaceType raceType = RaceType.None; raceType < RaceType.Length; raceType++)
                {
                    string potentialImageName = baseName;
                    if (raceType != RaceType.None)
                        potentialImageName += "_" + raceType.ToString();
                    const string DIR = "Images/";
                    const string EXT = ".png";

                    // Existence is checked on disk, for example
                    // "Images/Ships/MetaMap/Armada_Scout_Peltian.png" under CurrentDirectory.
                    // LoadImage is then given the name without the folder or the extension.
                    string fullFilePath = Configuration.CurrentDirectory + DIR + potentialImageName + EXT;
                    if (!File.Exists(fullFilePath))
                        continue;

                    ImagesByRace[raceType] = Game.Instance.LoadImage(potentialImageName, 48, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp);
                }
            }
		}
	}
}
