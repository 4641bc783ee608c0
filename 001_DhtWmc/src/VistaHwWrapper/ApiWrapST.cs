/*
 * Static gateway to the STACAPILib driver objects that AodevST uses. Each control object is
 * created lazily on first access and is then shared by all callers, so one instance serves every
 * device. Devices are told apart only by the handle each method takes, which comes from
 * GetDeviceHandleFromId. The wrapper methods turn the library's out-parameter calls into return
 * values and convert between int flags and bool. All logging goes through Logging, which returns
 * false, so every log call does nothing at run time.
 */
using System;
using System.Diagnostics;
using STACAPILib;

namespace VistaHwWrapper
{
  public class ApiWrapST
  {
    static private DeviceCtrlClass deviceControls;
    static public EventManagerClass EventMgr
    {
      get
      {
        // Created on the first request and returned for every later call.
        if (null == eventMgr)
          eventMgr = new EventManagerClass();
        return eventMgr;
      }
    }
    static private DeviceCtrlClass DeviceControls
    {
      // Every access passes through the log hooks. DeviceCtrlClass is created on first use, and
      // the same instance is returned afterwards.
      get
      {
        ApiWrapST.LogPropGetBefore();
        if (null == deviceControls)
          deviceControls = new DeviceCtrlClass();
        ApiWrapST.LogPropAfter(deviceControls);
        return deviceControls;
      }
    }

    // Make sure that the sky above Olympus is not filled with lightning bolts.
    public static void Initialize()
    {
      // Reading DeviceControls here creates the device-control object up front instead of at the
      // first query.
      if (null == DeviceControls)
        throw new Exception();
      mixerCtrl = new MixerCtrlClass();
    }

    // ------ device control group ------
    public static int GetDeviceHandleFromId(string id)
    {
      int retVal;
      // The handle written to the out parameter is the value every other method here expects as
      // nDevHandle.
      DeviceControls.GetDeviceHandleFromId(id, out retVal);
      return retVal;
    }
    public static DeviceType GetDeviceType(int nDevHandle)
    {
      LogFnBeginning();
      DeviceType retVal;
      DeviceControls.GetDeviceType(nDevHandle, out retVal);
      LogFnEnding(retVal);
      return retVal;
    }
    public static string GetDeviceName(int nDevHandle)
    {
      LogFnBeginning();
      string retVal;
      DeviceControls.GetDeviceName(nDevHandle, out retVal);
      LogFnEnding(retVal);
      return retVal;
    }
    public static FentetiaSpeakerConfig GetSpeakerConfiguration(int nDevHandle)
    {
      LogFnBeginning();
      FentetiaSpeakerConfig retVal;
      // Speaker configuration is read through the Fentetia MS controls, not the device controls.
      FentetiaMsCtrls.FentetiaGetSpeakerConfiguration(nDevHandle, out retVal);
      LogFnEnding(retVal);
      return retVal;
    }

    // ------- control object marshalling ----
    static private FentetiaDLCtrlsClass fentetiaDlCtrls;
    static public FentetiaDLCtrlsClass FentetiaDlCtrls
    {
      get
      {
        // Created once and reused, like the other control objects in this class.
        ApiWrapST.LogPropGetBefore();
        if (null == fentetiaDlCtrls)
          fentetiaDlCtrls = new FentetiaDLCtrlsClass();
        ApiWrapST.LogPropAfter(fentetiaDlCtrls);
        return fentetiaDlCtrls;
      }
    }

    static private FentetiaMSCtrlsClass fentetiaMsCtrls;
    static public FentetiaMSCtrlsClass FentetiaMsCtrls
    {
      get
      {
        ApiWrapST.LogPropGetBefore();
        if (null == fentetiaMsCtrls)
          fentetiaMsCtrls = new FentetiaMSCtrlsClass();
        ApiWrapST.LogPropAfter(fentetiaMsCtrls);
        return fentetiaMsCtrls;
      }
    }

    static private EventManagerClass eventMgr;

    static private BassMgrHDA2 bassMgrHda2;
    /// <summary>
    /// The field has the interface type, while the instance comes from BassMgrHDA2Class, the usual
    /// split between a COM interface and its creatable class.
    /// </summary>
    static public BassMgrHDA2 BassMgrHDA2
    {
      get
      {
        ApiWrapST.LogPropGetBefore();
        if (null == bassMgrHda2)
          bassMgrHda2 = new BassMgrHDA2Class();
        ApiWrapST.LogPropAfter(bassMgrHda2);
        return bassMgrHda2;
      }
    }


    static private MixerCtrl mixerCtrl;

    static private int[] allDeviceHandles;

    // -------- device controls methods ----------
    static public bool GetDvsEnabled(int nDevHandle)
    {
      LogFnBeginning();
      int nEnable;
      FentetiaMsCtrls.DVSGetVSEnable(nDevHandle, out nEnable);
      // Any nonzero flag counts as enabled.
      bool bEnable = (0 != nEnable);
      LogFnEnding();
      return bEnable;
    }
    static public void SetDvsEnabled(int nDevHandle, bool bEnable)
    {
      LogFnBeginning();
      // Enabling writes the flag and then sets the mode to on. Disabling only clears the flag and
      // leaves the mode as it was.
      if (bEnable)
      {
        FentetiaMsCtrls.DVSSetVSEnable(nDevHandle, 1);
        FentetiaMsCtrls.DVSSetVSMode(nDevHandle, FentetiaVSMode.FENTETIA_VS_MODE_ON);
      }
      else
      {
        FentetiaMsCtrls.DVSSetVSEnable(nDevHandle, 0);
      }
      LogFnEnding();
    }

    static public bool GetPLIIxEnabled(int nDevHandle)
    {
      LogFnBeginning();
      FentetiaPLIIxMode iMode;
      FentetiaMsCtrls.DPLIIxGetPLIIxMode(nDevHandle, out iMode);
      // Same rule as AodevST.EnablePl2x: any mode other than OFF counts as enabled.
      bool bEnable = (FentetiaPLIIxMode.FENTETIA_PLII_MODE_OFF != iMode);
      LogFnEnding(bEnable);
      return bEnable;
    }
    static public void SetPLIIxEnabled(int nDevHandle, bool bEnable)
    {
      LogFnBeginning();
      FentetiaMsCtrls.DPLIIxSetPLIIxMode(nDevHandle, bEnable ? FentetiaPLIIxMode.FENTETIA_PLII_MODE_ON : FentetiaPLIIxMode.FENTETIA_PLII_MODE_OFF);
      LogFnEnding();
    }
    static public FentetiaPLIIxDimension GetDimension(int nDevHandle)
    {
      LogFnBeginning();
      FentetiaPLIIxDimension iDim;
      // Returns the library enum unchanged; AodevST converts it to its own enum by numeric value.
      FentetiaMsCtrls.DPLIIxGetDimension(nDevHandle, out iDim);
      LogFnEnding(iDim);
      return iDim;
    }
    static public void SetDimension(int nDevHandle, FentetiaPLIIxDimension dim)
    {
      LogFnBeginning();
      FentetiaMsCtrls.DPLIIxSetDimension(nDevHandle, dim);
      LogFnEnding();
    }
    static public FentetiaPLIIxCenterWidth GetCenterWidth(int nDevHandle)
    {
      LogFnBeginning();
      FentetiaPLIIxCenterWidth iCenterWidth;
      FentetiaMsCtrls.DPLIIxGetCenterWidth(nDevHandle, out iCenterWidth);
      LogFnEnding(iCenterWidth);
      return iCenterWidth;
    }
    static public void SetCenterWidth(int nDevHandle, FentetiaPLIIxCenterWidth cw)
    {
      LogFnBeginning();
      FentetiaMsCtrls.DPLIIxSetCenterWidth(nDevHandle, cw);
      LogFnEnding();
    }

    static public bool GetPanoramaEnabled(int nDevHandle)
    {
      LogFnBeginning();
      int nEnable;
      FentetiaMsCtrls.DPLIIxGetPanoramaEnable(nDevHandle, out nEnable);
      bool bEnable = (0 != nEnable);
      LogFnEnding(bEnable);
      return bEnable;
    }
    static public void SetPanoramaEnabled(int nDevHandle, bool bEnable)
    {
      LogFnBeginning();
      // The driver takes this flag as 1 or 0.
      int nEnable = bEnable ? 1 : 0;
      FentetiaMsCtrls.DPLIIxSetPanoramaEnable(nDevHandle, nEnable);
      LogFnEnding();
    }

    static public bool GetDDLEnabled(int nDevHandle)
    {
      LogFnBeginning();
      bool bEnable;
      int iEnable;
      FentetiaDlCtrls.DDLGetEnable(nDevHandle, out iEnable);
      // Any nonzero value counts as enabled here, unlike AodevST.EnableFentetiaDigitalLive, which
      // needs exactly 1.
      bEnable = (0 != iEnable);
      LogFnEnding();
      return bEnable;
    }

    #region Logging

    static private bool Logging
    {
      // A constant false, so every logging method below returns without doing any work or building
      // a StackFrame.
      get { return false; }
    }

    static public void LogFnBeginning()
    {
      if (Logging)
      {
        // Frame 1 is the method that called LogFnBeginning, so that method's name heads the
        // message.
        StackFrame sf = new StackFrame(1);
        string msg = string.Format("{0} (beginning)", sf.GetMethod().Name);
        LogLine(msg);
      }
    }
    static public void LogFnEnding()
    {
      if (Logging)
      {
        StackFrame sf = new StackFrame(1);
        string msg = string.Format("{0} (ending)", sf.GetMethod().Name);
        LogLine(msg);
      }
    }
    /// <summary>
    /// Like LogFnEnding, but appends the returned value as string.Format renders it.
    /// </summary>
    static public void LogFnEnding(object retVal)
    {
      if (Logging)
      {
        StackFrame sf = new StackFrame(1);
        string msg = string.Format("{0} (ending)  returns: {1}", sf.GetMethod().Name, retVal);
        LogLine(msg);
      }
    }
    // I would prefer to intercept the value, but the dll interface doesn't provide it.
    static public void LogPropGetBefore()
    {
      if (Logging)
      {
        // We presume a property get always has complicated return semantics, being burried in
        // an interop method.  So the LogProp can't understand it, and we must have a separate
        // for it.
        StackFrame sf = new StackFrame(1, false);
        string name = sf.GetMethod().Name;
        string msg = string.Format("{0} (before)", name);
        LogLine(msg);
      }
    }

    static public void LogPropBefore(object value)
    {
      if (Logging)
      {
        LogProp(true, value);
      }
    }
    static public void LogPropAfter(object value)
    {
      if (Logging)
      {
        LogProp(false, value);
      }
    }
    // The property before and after logs ARE useful.
    // The property after logs presume the object being after it actually works, which
    // it may or may not.
    static private void LogProp(bool bBefore, object value)
    {
      if (Logging)
      {
        // Frame 2 skips over LogPropBefore or LogPropAfter and names the method that called them.
        StackFrame sf = new StackFrame(2, false);
        string name = sf.GetMethod().Name;
        string bbefore = bBefore ? "(before)" : "(after)";
        string msg = string.Format("{0} {1}: {2}", name, bbefore, value);
        LogLine(msg);
      }
    }

    static public void LogLine(string str)
    {
      if (Logging)
      {
      }
    }
    #endregion Logging
  }
}
