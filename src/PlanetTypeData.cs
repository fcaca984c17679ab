/*
 * Builds one immutable descriptor per PlanetType. Each holds a combat location, image variants,
 * land-area and starting-moon ranges and an expansion link, plus localized text and three loaded
 * images when that expansion is installed. Initialize constructs an instance for each value from
 * None up to Length - 1 and stores it in the static Lookup array at the enum's integer index, so
 * readers index Lookup by (int)type after Initialize has run. The constructor's switch sets the
 * gameplay numbers. The block after it resolves image paths by checking files on disk, falling
 * back to another type's image when a file is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class PlanetTypeData
{
	public readonly PlanetType Type;

	/// <summary>
	/// Name and Description stay empty for None, Length and any type whose expansion Game does not
	/// report as Installed. Otherwise they come from the PlanetType_Name_&lt;Type&gt; and
	/// PlanetType_Desc_&lt;Type&gt; language keys.
	/// </summary>
	public readonly string Name = "";

	public readonly string Description = "";

	/// <summary>
	/// Three variants per real planet type, added in order 1 to 3; empty for None and Length.
	/// </summary>
	public readonly List<NodeImageType> ImageTypes = new List<NodeImageType>();

	/// <summary>
	/// Set to 1, 2, 4 or 5 depending on the type; stays -1 for None and Length.
	/// </summary>
	public readonly int AppliesToXMLOrdinal = -1;

	/// <summary>
	/// Minimum and maximum form a per-type range, e.g. 130 to 170 for Terrestrial and 15000 to
	/// 26000 for HypertonicGasGiant; both stay 0 for None and Length.
	/// </summary>
	public readonly int MinimumLandArea;

	public readonly int MaximumLandArea;

	/// <summary>
	/// Starting-moon range per type, e.g. 0 to 1 for Molten and 20 to 75 for HypertonicGasGiant.
	/// </summary>
	public readonly int MinimumStartingMoons;

	public readonly int MaximumStartingMoons;

	/// <summary>
	/// True for every real type except Terrestrial and OverIndustrialized, which leave it false.
	/// </summary>
	public readonly bool StartsWithUnusableLandArea;

	/// <summary>
	/// The constructor adds no entries to this list for any type.
	/// </summary>
	public readonly List<RefPair<PlanetRawResourceType, RefPair<float, float>>> ResourceFrequencyMultipliers = new List<RefPair<PlanetRawResourceType, RefPair<float, float>>>();

	/// <summary>
	/// The three images stay null when the text-and-image block is skipped; otherwise each is
	/// chosen through a fallback chain in the constructor.
	/// </summary>
	public readonly GameImage OrbitImage;

	public readonly GameImage CityImage;

	public readonly GameImage SmallPortraitImage;

	public readonly CombatLocationType CombatLocationType;

	/// <summary>
	/// Expansion.None for every type except RingWorld, which links to LostTechnologies and is also
	/// the only type with fragileEnvironment set to true.
	/// </summary>
	public readonly Expansion associatedExpansion;

	public readonly bool fragileEnvironment;

	/// <summary>
	/// Sized to PlanetType.Length by the static constructor and indexed by (int)type; slots are
	/// null until Initialize fills them.
	/// </summary>
	public static PlanetTypeData[] Lookup;

	private static bool HasInitialized;

	static PlanetTypeData()
	{
		PlanetTypeData.Lookup = new PlanetTypeData[(int)PlanetType.Length];
		PlanetTypeData.HasInitialized = false;
	}

	/// <summary>
	/// Throws for any enum value without a case, so a new PlanetType needs its own case here before
	/// Initialize runs.
	/// </summary>
	public PlanetTypeData(PlanetType Type)
	{
		this.Type = Type;
		this.fragileEnvironment = false;
		this.associatedExpansion = Expansion.None;
		// Cleared only for None and Length, which get no text or images.
		bool useDecompiledCode = true;
		switch (this.Type)
		{
			case PlanetType.None:
			case PlanetType.Length:
			{
				useDecompiledCode = false;
				break;
			}
			case PlanetType.Terrestrial:
			{
				this.CombatLocationType = CombatLocationType.Orbit_Terrestrial;
				this.ImageTypes.Add(NodeImageType.Terrestrial1);
				this.ImageTypes.Add(NodeImageType.Terrestrial2);
				this.ImageTypes.Add(NodeImageType.Terrestrial3);
				this.AppliesToXMLOrdinal = 2;
				this.MinimumLandArea = 130;
				this.MaximumLandArea = 170;
				this.MinimumStartingMoons = 1;
				this.MaximumStartingMoons = 4;
				break;
			}
			case PlanetType.TransitionDesert:
			{
				this.CombatLocationType = CombatLocationType.Orbit_TransitionDesert;
				this.ImageTypes.Add(NodeImageType.TransitionDesert1);
				this.ImageTypes.Add(NodeImageType.TransitionDesert2);
				this.ImageTypes.Add(NodeImageType.TransitionDesert3);
				this.AppliesToXMLOrdinal = 2;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 110;
				this.MaximumLandArea = 130;
				this.MinimumStartingMoons = 2;
				this.MaximumStartingMoons = 10;
				break;
			}
			case PlanetType.OverIndustrialized:
			{
				this.CombatLocationType = CombatLocationType.Orbit_OverIndustrialized;
				this.ImageTypes.Add(NodeImageType.OverIndustrialized1);
				this.ImageTypes.Add(NodeImageType.OverIndustrialized2);
				this.ImageTypes.Add(NodeImageType.OverIndustrialized3);
				this.AppliesToXMLOrdinal = 2;
				this.MinimumLandArea = 180;
				this.MaximumLandArea = 200;
				this.MinimumStartingMoons = 0;
				this.MaximumStartingMoons = 3;
				break;
			}
			case PlanetType.IceDwarf:
			{
				this.CombatLocationType = CombatLocationType.Orbit_IceDwarf;
				this.ImageTypes.Add(NodeImageType.IceDwarf1);
				this.ImageTypes.Add(NodeImageType.IceDwarf2);
				this.ImageTypes.Add(NodeImageType.IceDwarf3);
				this.AppliesToXMLOrdinal = 5;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 8;
				this.MaximumLandArea = 20;
				this.MinimumStartingMoons = 1;
				this.MaximumStartingMoons = 3;
				break;
			}
			case PlanetType.DenseTurbulent:
			{
				this.CombatLocationType = CombatLocationType.Orbit_DenseTurbulent;
				this.ImageTypes.Add(NodeImageType.DenseTurbulent1);
				this.ImageTypes.Add(NodeImageType.DenseTurbulent2);
				this.ImageTypes.Add(NodeImageType.DenseTurbulent3);
				this.AppliesToXMLOrdinal = 5;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 2000;
				this.MaximumLandArea = 3000;
				this.MinimumStartingMoons = 10;
				this.MaximumStartingMoons = 35;
				break;
			}
			case PlanetType.HeliosalDesert:
			{
				this.CombatLocationType = CombatLocationType.Orbit_HeliosalDesert;
				this.ImageTypes.Add(NodeImageType.HeliosalDesert1);
				this.ImageTypes.Add(NodeImageType.HeliosalDesert2);
				this.ImageTypes.Add(NodeImageType.HeliosalDesert3);
				this.AppliesToXMLOrdinal = 1;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 28;
				this.MaximumLandArea = 40;
				this.MinimumStartingMoons = 2;
				this.MaximumStartingMoons = 6;
				break;
			}
			case PlanetType.IronSilicate:
			{
				this.CombatLocationType = CombatLocationType.Orbit_IronSilicate;
				this.ImageTypes.Add(NodeImageType.IronSilicate1);
				this.ImageTypes.Add(NodeImageType.IronSilicate2);
				this.ImageTypes.Add(NodeImageType.IronSilicate3);
				this.AppliesToXMLOrdinal = 1;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 42;
				this.MaximumLandArea = 60;
				this.MinimumStartingMoons = 12;
				this.MaximumStartingMoons = 42;
				break;
			}
			case PlanetType.Molten:
			{
				this.CombatLocationType = CombatLocationType.Orbit_Molten;
				this.ImageTypes.Add(NodeImageType.Molten1);
				this.ImageTypes.Add(NodeImageType.Molten2);
				this.ImageTypes.Add(NodeImageType.Molten3);
				this.AppliesToXMLOrdinal = 1;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 20;
				this.MaximumLandArea = 32;
				this.MinimumStartingMoons = 0;
				this.MaximumStartingMoons = 1;
				break;
			}
			case PlanetType.HypertonicGasGiant:
			{
				this.CombatLocationType = CombatLocationType.Orbit_HypertonicGasGiant;
				this.ImageTypes.Add(NodeImageType.HypertonicGasGiant1);
				this.ImageTypes.Add(NodeImageType.HypertonicGasGiant2);
				this.ImageTypes.Add(NodeImageType.HypertonicGasGiant3);
				this.AppliesToXMLOrdinal = 4;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 15000;
				this.MaximumLandArea = 26000;
				this.MinimumStartingMoons = 20;
				this.MaximumStartingMoons = 75;
				break;
			}
			case PlanetType.GaussGasGiant:
			{
				this.CombatLocationType = CombatLocationType.Orbit_GaussGasGiant;
				this.ImageTypes.Add(NodeImageType.GaussGasGiant1);
				this.ImageTypes.Add(NodeImageType.GaussGasGiant2);
				this.ImageTypes.Add(NodeImageType.GaussGasGiant3);
				this.AppliesToXMLOrdinal = 4;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 7000;
				this.MaximumLandArea = 9000;
				this.MinimumStartingMoons = 22;
				this.MaximumStartingMoons = 63;
				break;
			}
			case PlanetType.EquatorialRing:
			{
				this.CombatLocationType = CombatLocationType.Orbit_EquatorialRing;
				this.ImageTypes.Add(NodeImageType.EquatorialRing1);
				this.ImageTypes.Add(NodeImageType.EquatorialRing2);
				this.ImageTypes.Add(NodeImageType.EquatorialRing3);
				this.AppliesToXMLOrdinal = 4;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 3000;
				this.MaximumLandArea = 4000;
				this.MinimumStartingMoons = 9;
				this.MaximumStartingMoons = 24;
				break;
			}
			case PlanetType.RingWorld:
			{
				this.associatedExpansion = Expansion.LostTechnologies;
				// RingWorld reuses the terrestrial combat location instead of having an Orbit_
				// value of its own.
				this.CombatLocationType = CombatLocationType.Orbit_Terrestrial;
				this.ImageTypes.Add(NodeImageType.RingWorld1);
				this.ImageTypes.Add(NodeImageType.RingWorld2);
				this.ImageTypes.Add(NodeImageType.RingWorld3);
				this.AppliesToXMLOrdinal = 5;
				this.StartsWithUnusableLandArea = true;
				this.MinimumLandArea = 100;
				this.MaximumLandArea = 120;
				this.MinimumStartingMoons = 1;
				this.MaximumStartingMoons = 4;
				this.fragileEnvironment = true;
				break;
			}
			default:
			{
				throw new Exception(string.Concat("PlanetTypeData.ctor: no switch case defined for '", this.Type.ToString(), "'!"));
			}
		}
		// The && short-circuits, so None and Length never query Game.Instance. A type whose
		// expansion is not Installed keeps empty text and null images.
		if (useDecompiledCode && Game.Instance.GetExpansionStatus(this.associatedExpansion) == ExpansionsStatus.Installed)
		{
			string currentDirectory = Configuration.CurrentDirectory;
			// Types tied to an expansion look for their files under Expansions/<the expansion's
			// integer value>/ inside the current directory; Expansion.None uses the directory
			// itself.
			if (this.associatedExpansion != Expansion.None)
			{
				currentDirectory = string.Concat(currentDirectory, "Expansions/", (int)this.associatedExpansion, "/");
			}
			this.Name = Language.Current.GetValue(string.Concat("PlanetType_Name_", this.Type));
			this.Description = Language.Current.GetValue(string.Concat("PlanetType_Desc_", this.Type));
			// The orbit image falls back in three steps: <Type>Orbit, then <Type>City, then
			// TransitionDesertOrbit. For example, Molten with neither MoltenOrbit.png nor
			// MoltenCity.png loads TransitionDesertOrbit; that last choice is not checked on disk.
			string orbitPath = string.Concat("PlanetPortraits/", this.Type, "Orbit");
			string orbitFinalPath = string.Concat(new string[] { currentDirectory, "Images/", orbitPath, ".png" });
			if (!File.Exists(orbitFinalPath))
			{
				orbitPath = string.Concat("PlanetPortraits/", this.Type, "City");
			}
			// Rebuilt so the second check tests the possibly changed path; when the first file
			// existed this repeats the same check and keeps it.
			orbitFinalPath = string.Concat(new string[] { currentDirectory, "Images/", orbitPath, ".png" });
			if (!File.Exists(orbitFinalPath))
			{
				orbitPath = string.Concat("PlanetPortraits/", PlanetType.TransitionDesert, "Orbit");
			}
			// LoadImage gets the relative path without "Images/" or ".png"; only the existence
			// checks above build the full file path.
			this.OrbitImage = Game.Instance.LoadImage(orbitPath, 1920, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, this.associatedExpansion, false, false);
			// The city image uses the same chain in the other order: <Type>City, then <Type>Orbit,
			// then OverIndustrializedCity.
			string cityPath = string.Concat("PlanetPortraits/", this.Type, "City");
			string cityFinalPath = string.Concat(new string[] { currentDirectory, "Images/", cityPath, ".png" });
			if (!File.Exists(cityFinalPath))
			{
				cityPath = string.Concat("PlanetPortraits/", this.Type, "Orbit");
			}
			cityFinalPath = string.Concat(new string[] { currentDirectory, "Images/", cityPath, ".png" });
			if (!File.Exists(cityFinalPath))
			{
				cityPath = string.Concat("PlanetPortraits/", PlanetType.OverIndustrialized, "City");
			}
			this.CityImage = Game.Instance.LoadImage(cityPath, 1920, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, this.associatedExpansion, false, false);
			// The small portrait has a single fallback, the OverIndustrialized portrait, which is
			// not checked on disk.
			string portraitPath = string.Concat("PlanetPortraits/SmallPortraits/", this.Type);
			string portraitFinalPath = string.Concat(new string[] { currentDirectory, "Images/", portraitPath, ".png" });
			if (!File.Exists(portraitFinalPath))
			{
				portraitPath = string.Concat("PlanetPortraits/SmallPortraits/", PlanetType.OverIndustrialized);
			}
			this.SmallPortraitImage = Game.Instance.LoadImage(portraitPath, 256, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, this.associatedExpansion, false, false);
		}
	}

	/// <summary>
	/// Repeated calls return at once. HasInitialized is set before the loop, so if a constructor
	/// throws, later calls also return and the remaining Lookup slots stay null.
	/// </summary>
	public static void Initialize()
	{
		if (PlanetTypeData.HasInitialized)
		{
			return;
		}
		PlanetTypeData.HasInitialized = true;
		// Runs from None through Length - 1, so None also gets an instance, with empty text, no
		// images and AppliesToXMLOrdinal -1.
		for (PlanetType i = PlanetType.None; i < PlanetType.Length; i = (PlanetType)((int)i + 1))
		{
			PlanetTypeData.Lookup[(int)i] = new PlanetTypeData(i);
		}
	}

	public void PreloadAllImages()
	{
	}
}
