/*
 * Wraps the first headphone endpoint in Aodev.AllDevices as a lazily created singleton and exposes
 * its Fentetia switch. HeadphonesStubs keeps the flag in a field, so it works without a device
 * core.
 */
using CoreAudDefs;

namespace VistaHwWrapper
{
  // Inherits from Aodev
  public class Headphones : Aodev
  {

    public Headphones(IAodevCore dev) : base(dev) { }

    public virtual bool EnableFentetiaVirtualHeadphone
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

    /// <summary>
    /// Only the first endpoint with IsHeadphones is used. If none exists, or AllDevices is null,
    /// the result stays null and the search repeats on the next read.
    /// </summary>
    public static Headphones Instance
    {
      get
      {
        if ((instance == null) && (AllDevices != null))
        {
          foreach (IAodevCore aodevCore in AllDevices)
          {
            if (aodevCore.IsHeadphones)
            {
              instance = new Headphones(aodevCore);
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

    static Headphones instance;
  }

  // Stubs class for testing
  public class HeadphonesStubs : Headphones
  {
    /// <summary>
    /// Passes a null core. The override below keeps the flag locally and never reads DeviceCore.
    /// </summary>
    public HeadphonesStubs() : base(null) { }

    public override bool EnableFentetiaVirtualHeadphone
    {
      get
      {
        return enableFentetiaVirtualHeadphone;
      }
      set
      {
        enableFentetiaVirtualHeadphone = value;
      }
    }
    private bool enableFentetiaVirtualHeadphone = true;
  }
 
}
