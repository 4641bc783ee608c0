/*
 * Speaker wrappers over an Aodev device core. SpeakersCommon forwards the ProLogic II enable,
 * dimension, center width and panorama settings straight to DeviceCore. Speakers_7_1 adds a lazy
 * singleton for the first 7.1 endpoint, and Speakers_7_1Stubs keeps all four settings in fields
 * for use without hardware.
 */
using CoreAudDefs;

namespace VistaHwWrapper
{
  /// <summary>
  /// The constructor is protected, so only layout-specific subclasses create instances. These
  /// members are what HelperSpeaker's MyHwTyped reads and writes.
  /// </summary>
  public class SpeakersCommon : Aodev
  {
    protected SpeakersCommon(IAodevCore dev) : base(dev) { }

    /// <summary>
    /// Uses the device core's generic Fentetia switch.
    /// </summary>
    public virtual bool ProLogicIIEnabled
    {
      get
      {
        return DeviceCore.EnableFentetiaTech;
      }
      set
      {
        DeviceCore.EnableFentetiaTech = value;
      }
    }
    public virtual EnumFentetiaPLIIxDimension Dimension
    {
      get
      {
        return DeviceCore.Dimension;
      }
      set
      {
        DeviceCore.Dimension = value;
      }
    }
    public virtual EnumFentetiaPLIIxCenterWidth CenterWidth
    {
      get
      {
        return DeviceCore.CenterWidth;
      }
      set
      {
        DeviceCore.CenterWidth = value;
      }
    }
    public virtual bool PanoramaEnabled
    {
      get
      {
        return DeviceCore.PanoramaEnabled;
      }
      set
      {
        DeviceCore.PanoramaEnabled = value;
      }
    }
  }

  // Inherits from Aodev
  public class Speakers_7_1 : SpeakersCommon
  {
    public Speakers_7_1(IAodevCore dev) : base(dev) { }

    /// <summary>
    /// Takes the first endpoint reporting IsSpeakers7_1. The setter lets a caller replace the
    /// cached wrapper or clear it to force a new search.
    /// </summary>
    public static Speakers_7_1 Instance
    {
      get
      {
        if ((instance == null) && (AllDevices != null))
        {
          foreach (IAodevCore aodevCore in AllDevices)
          {
            if (aodevCore.IsSpeakers7_1)
            {
              instance = new Speakers_7_1(aodevCore);
              break;
            }
          }
        }
        return instance;
      }
      set
      {
        instance = value;
      }
    }

    static Speakers_7_1 instance;
  }

  // Stubs class for testing
  public class Speakers_7_1Stubs : Speakers_7_1
  {
    public Speakers_7_1Stubs() : base(null) { }

    public override bool ProLogicIIEnabled
    {
      get
      {
        return proLogicIIEnabled;
      }
      set
      {
        proLogicIIEnabled = value;
      }
    }
    
    public override EnumFentetiaPLIIxDimension Dimension
    {
      get
      {
        return dimension;
      }
      set
      {
        dimension = value;
      }
    }
    
    public override EnumFentetiaPLIIxCenterWidth CenterWidth
    {
      get
      {
        return centerWidth;
      }
      set
      {
        centerWidth = value;
      }
    }

    public override bool PanoramaEnabled
    {
      get
      {
        return panoramaEnabled;
      }
      set
      {
        panoramaEnabled = value;
      }
    }
    /// <summary>
    /// Stub starting state: enabled, DIMENSION_MINUS_1 (index 2 in HelperSpeaker's table), center
    /// width at the enum's default value, and panorama on.
    /// </summary>
    private bool proLogicIIEnabled = true;
    private EnumFentetiaPLIIxDimension dimension = EnumFentetiaPLIIxDimension.DIMENSION_MINUS_1;
    private EnumFentetiaPLIIxCenterWidth centerWidth;
    private bool panoramaEnabled = true;
  }
}
