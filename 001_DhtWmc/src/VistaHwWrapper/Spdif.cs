/*
 * Wraps the first S/PDIF output endpoint as a lazy singleton and routes the generic
 * EnableFentetiaTech switch to FentetiaDigitalLiveEnabled. Reads come from the device core and
 * refresh a local copy. Writes update that copy and reach the device only when
 * UseRealEnableFunction is true; otherwise only a warning is logged. SpdifStubs keeps the flag in
 * a field.
 */
using CoreAudDefs;

namespace VistaHwWrapper
{
  // Inherits from Aodev
  public class Spdif : Aodev
  {
    /// <summary>
    /// Defaults to false, so writes to FentetiaDigitalLiveEnabled do not reach the device until this
    /// is switched on.
    /// </summary>
    private bool useRealEnableFunction;

    public Spdif(IAodevCore dev) : base(dev) { }

    /// <summary>
    /// Overriding the generic switch sends callers that use EnableFentetiaTech through the gated
    /// path below.
    /// </summary>
    public override bool EnableFentetiaTech
    {
      get
      {
        return FentetiaDigitalLiveEnabled;
      }
      set
      {
        FentetiaDigitalLiveEnabled = value;
      }
    }

    public virtual bool FentetiaDigitalLiveEnabled
    {
      get
      {
        fentetiaDigitalLiveEnabled = DeviceCore.EnableFentetiaTech;
        return fentetiaDigitalLiveEnabled;
      }
      set
      {
        fentetiaDigitalLiveEnabled = value;
        if (UseRealEnableFunction)
        {
          DeviceCore.EnableFentetiaTech = value;
        }
        else
        {
          LogLine("Warning: SPDIF DDL enable functionality is currently disconnected");
        }
      }
    }
    private bool fentetiaDigitalLiveEnabled = true;

    /// <summary>
    /// Both accessors log the value before and after through the Aodev log helpers.
    /// </summary>
    public bool UseRealEnableFunction
    {
      get { LogPropGetBefore(); LogPropAfter(useRealEnableFunction); return useRealEnableFunction; }
      set { LogPropBefore(value); useRealEnableFunction = value; LogPropAfter(useRealEnableFunction); }
    }

    /// <summary>
    /// Only the first endpoint with IsSpdifOut is used. It stays null and is searched again on each
    /// read if none matches.
    /// </summary>
    public static Spdif Instance
    {
      get
      {
        if ((instance == null) && (AllDevices != null))
        {
          foreach (IAodevCore aodevCore in AllDevices)
          {
            if (aodevCore.IsSpdifOut)
            {
              instance = new Spdif(aodevCore);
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
    static Spdif instance;
  }

  // Stubs class for testing
  public class SpdifStubs : Spdif
  {
    public SpdifStubs() : base(null) { }

    public override bool FentetiaDigitalLiveEnabled
    {
      get
      {
        return fentetiaDigitalLiveEnabled;
      }
      set
      {
        fentetiaDigitalLiveEnabled = value;
      }
    }
    private bool fentetiaDigitalLiveEnabled = true;
  }
}
