/*
 * Builds a static table of image settings, one entry per NodeImageType value, each holding an
 * image name, a center point and a radius. Initialize fills the Lookup array once, constructing an
 * entry for every value from None up to but not including Length, and GetData in the extension
 * class reads entries back by the enum's int value. Until Initialize runs, every slot in the array
 * is null, so lookups made earlier return null.
 */
using UnityEngine;

public class NodeImageTypeData {
  /// <summary>
  /// Guards Initialize so that repeat calls keep the first table instead of rebuilding it.
  /// </summary>
  private static bool HasInitialized = false;
  /// <summary>
  /// These fields are readonly and set only in the constructor, so each table entry is fixed once
  /// built.
  /// </summary>
  public readonly NodeImageType Type;
  public readonly string ImageName;
  public readonly ZenmevelPoint CenterPoint;
  public readonly int Radius;
  /// <summary>
  /// Sized by the Length sentinel, so each value before Length has a slot; the index is the enum's
  /// int value.
  /// </summary>
  public static NodeImageTypeData[] Lookup = new NodeImageTypeData[ (int)NodeImageType.Length ];
  /// <summary>
  /// Settings are chosen by a switch on the type. Most families come in three numbered variants
  /// that share one center and radius, e.g. DenseTurbulent1 to 3 all use center (128, 128) and
  /// radius 85, while RingWorld1 to 3 share center (90, 90) but use radii 70, 76 and 71.
  /// </summary>
  public NodeImageTypeData( NodeImageType Type ) {
    this.Type = Type;
    bool DoSkipInit = false;
    switch (this.Type){
      // None and Length are placeholders: no image name, center or radius is assigned, so those
      // fields keep their default values.
      case NodeImageType.None: DoSkipInit = true; break;
      case NodeImageType.Length: DoSkipInit = true; break;
      case NodeImageType.DenseTurbulent1:
        this.ImageName = "DenseTurbulent1";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 85;
        break;
      case NodeImageType.DenseTurbulent2:
        this.ImageName = "DenseTurbulent2";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 85;
        break;
      case NodeImageType.DenseTurbulent3:
        this.ImageName = "DenseTurbulent3";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 85;
        break;
      case NodeImageType.EquatorialRing1:
        this.ImageName = "EquatorialRing1";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 58;
        break;
      case NodeImageType.EquatorialRing2:
        this.ImageName = "EquatorialRing2";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 58;
        break;
      case NodeImageType.EquatorialRing3:
        this.ImageName = "EquatorialRing3";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 58;
        break;
      case NodeImageType.GaussGasGiant1:
        this.ImageName = "GaussGasGiant1";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 95;
        break;
      case NodeImageType.GaussGasGiant2:
        this.ImageName = "GaussGasGiant2";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 95;
        break;
      case NodeImageType.GaussGasGiant3:
        this.ImageName = "GaussGasGiant3";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 95;
        break;
      case NodeImageType.HeliosalDesert1:
        this.ImageName = "HeliosalDesert1";
        this.CenterPoint = ZenmevelPoint.Create(64, 64);
        this.Radius = 50;
        break;
      case NodeImageType.HeliosalDesert2:
        this.ImageName = "HeliosalDesert2";
        this.CenterPoint = ZenmevelPoint.Create(64, 64);
        this.Radius = 50;
        break;
      case NodeImageType.HeliosalDesert3:
        this.ImageName = "HeliosalDesert3";
        this.CenterPoint = ZenmevelPoint.Create(64, 64);
        this.Radius = 50;
        break;
      case NodeImageType.HypertonicGasGiant1:
        this.ImageName = "HypertonicGasGiant1";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 90;
        break;
      case NodeImageType.HypertonicGasGiant2:
        this.ImageName = "HypertonicGasGiant2";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 90;
        break;
      case NodeImageType.HypertonicGasGiant3:
        this.ImageName = "HypertonicGasGiant3";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 90;
        break;
      case NodeImageType.IceDwarf1:
        this.ImageName = "IceDwarf1";
        this.CenterPoint = ZenmevelPoint.Create(48, 48);
        this.Radius = 37;
        break;
      case NodeImageType.IceDwarf2:
        this.ImageName = "IceDwarf2";
        this.CenterPoint = ZenmevelPoint.Create(48, 48);
        this.Radius = 37;
        break;
      case NodeImageType.IceDwarf3:
        this.ImageName = "IceDwarf3";
        this.CenterPoint = ZenmevelPoint.Create(48, 48);
        this.Radius = 37;
        break;
      case NodeImageType.IronSilicate1:
        this.ImageName = "IronSilicate1";
        this.CenterPoint = ZenmevelPoint.Create(48, 48);
        this.Radius = 37;
        break;
      case NodeImageType.IronSilicate2:
        this.ImageName = "IronSilicate2";
        this.CenterPoint = ZenmevelPoint.Create(48, 48);
        this.Radius = 37;
        break;
      case NodeImageType.IronSilicate3:
        this.ImageName = "IronSilicate3";
        this.CenterPoint = ZenmevelPoint.Create(48, 48);
        this.Radius = 37;
        break;
      case NodeImageType.Molten1:
        this.ImageName = "Molten1";
        this.CenterPoint = ZenmevelPoint.Create(64, 64);
        this.Radius = 44;
        break;
      case NodeImageType.Molten2:
        this.ImageName = "Molten2";
        this.CenterPoint = ZenmevelPoint.Create(64, 64);
        this.Radius = 44;
        break;
      case NodeImageType.Molten3:
        this.ImageName = "Molten3";
        this.CenterPoint = ZenmevelPoint.Create(64, 64);
        this.Radius = 44;
        break;
      case NodeImageType.OverIndustrialized1:
        this.ImageName = "OverIndustrialized1";
        this.CenterPoint = ZenmevelPoint.Create(73, 73);
        this.Radius = 60;
        break;
      case NodeImageType.OverIndustrialized2:
        this.ImageName = "OverIndustrialized2";
        this.CenterPoint = ZenmevelPoint.Create(73, 73);
        this.Radius = 60;
        break;
      case NodeImageType.OverIndustrialized3:
        this.ImageName = "OverIndustrialized3";
        this.CenterPoint = ZenmevelPoint.Create(73, 73);
        this.Radius = 60;
        break;
      case NodeImageType.Terrestrial1:
        this.ImageName = "Terrestrial1";
        this.CenterPoint = ZenmevelPoint.Create(90, 90);
        this.Radius = 73;
        break;
      case NodeImageType.Terrestrial2:
        this.ImageName = "Terrestrial2";
        this.CenterPoint = ZenmevelPoint.Create(90, 90);
        this.Radius = 73;
        break;
      case NodeImageType.Terrestrial3:
        this.ImageName = "Terrestrial3";
        this.CenterPoint = ZenmevelPoint.Create(90, 90);
        this.Radius = 73;
        break;
      case NodeImageType.TransitionDesert1:
        this.ImageName = "TransitionDesert1";
        this.CenterPoint = ZenmevelPoint.Create(73, 73);
        this.Radius = 62;
        break;
      case NodeImageType.TransitionDesert2:
        this.ImageName = "TransitionDesert2";
        this.CenterPoint = ZenmevelPoint.Create(73, 73);
        this.Radius = 62;
        break;
      case NodeImageType.TransitionDesert3:
        this.ImageName = "TransitionDesert3";
        this.CenterPoint = ZenmevelPoint.Create(73, 73);
        this.Radius = 62;
        break;
      case NodeImageType.RingWorld1:
        this.ImageName = "RingWorld1";
        this.CenterPoint = ZenmevelPoint.Create(90, 90);
        this.Radius = 70;
        break;
      case NodeImageType.RingWorld2:
        this.ImageName = "RingWorld2";
        this.CenterPoint = ZenmevelPoint.Create(90, 90);
        this.Radius = 76;
        break;
      case NodeImageType.RingWorld3:
        this.ImageName = "RingWorld3";
        this.CenterPoint = ZenmevelPoint.Create(90, 90);
        this.Radius = 71;
        break;
      // The last four cases set an empty image name; three of them use uneven centers, such as
      // ManufacturingOutpost's (36, 33) with radius 28.
      case NodeImageType.BlackMarket:
        this.ImageName = "";
        this.CenterPoint = ZenmevelPoint.Create(128, 128);
        this.Radius = 49;
        break;
      case NodeImageType.ManufacturingOutpost:
        this.ImageName = "";
        this.CenterPoint = ZenmevelPoint.Create(36, 33);
        this.Radius = 28;
        break;
      case NodeImageType.MilitaryOutpost:
        this.ImageName = "";
        this.CenterPoint = ZenmevelPoint.Create(49, 52);
        this.Radius = 41;
        break;
      case NodeImageType.ScienceOutpost:
        this.ImageName = "";
        this.CenterPoint = ZenmevelPoint.Create(31, 33);
        this.Radius = 28;
        break;
      // An enum value added without a case here makes the constructor throw, and with it
      // Initialize, so each new NodeImageType needs its own case.
      default: throw new System.Exception( "NodeImageTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
    }
    if ( DoSkipInit )
      return;

  }
  /// <summary>
  /// Must run before any GetData call. The loop starts at None but stops before Length, so None
  /// gets an entry with default fields, and the Length case in the constructor is never reached
  /// from here.
  /// </summary>
  public static void Initialize(){
    if ( NodeImageTypeData.HasInitialized ) return;
    NodeImageTypeData.HasInitialized = true;
    for ( NodeImageType i = NodeImageType.None; i < NodeImageType.Length; i++ )
      NodeImageTypeData.Lookup[(int)i] = new NodeImageTypeData(i);
  }
  public void PreloadAllImages() {
  }
}
