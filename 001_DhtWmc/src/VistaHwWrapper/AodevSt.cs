/*
 * Implements the audio-device controls for one endpoint on top of the STACAPILib driver interface,
 * routing each control through ApiWrapST with a device handle resolved from Id. The control
 * getters query the driver on every read. Setters skip the write when the driver already holds the
 * value; otherwise they store the new value in the matching Note_ field, write it to the driver
 * and raise the property change. FentetiaPropChangeHandledInDerivedClass handles driver change
 * notices by property id and raises a change only when a fresh reading differs from its Note_
 * field. Because setters update Note_ first, the notice that follows a local write finds no
 * difference, and no second event is raised.
 */
using System;

// Maps to the Sigmatel implementation of accessing Fentetia controls at the hardware driver level.
// The naming of STAC reflects currently only the chip that Sigmatel made back then. 
using STACAPILib;
using CoreAudDefs;

namespace VistaHwWrapper
{ 
  public class AodevST : AodevRtk
  {
    /// <summary>
    /// Passed as the mode flag to every BassMgrHDA2 call in this class, so bypass and boost reads
    /// and writes address the same bass-management mode.
    /// </summary>
    private const int BASSMGMT_MODEFLAG_FENTETIA = 2;

    #region Construction

    public AodevST(string id)
      : base(id)
    {
    }

    /// <summary>
    /// -1 marks a handle that has not been resolved yet. Assigning -1 makes the next read look the
    /// handle up again from Id.
    /// </summary>
    private int handle=-1;
    public int Handle { get { if (handle == -1) { handle = VistaHwWrapper.ApiWrapST.GetDeviceHandleFromId(Id); } return handle; } 
      set { handle=value; }
    }

    protected override bool HpMode
    {
      get
      {
        // Headphone mode means a headphone device, or a speaker device configured as Fentetia stereo.
        // Each call makes up to three driver queries.
        bool bHpMode = 
          (DeviceType.DEVICE_HEADPHONE == ApiWrapST.GetDeviceType(Handle))
          ||
          ((DeviceType.DEVICE_SPEAKER == ApiWrapST.GetDeviceType(Handle))
          &&
          (FentetiaSpeakerConfig.FENTETIA_SPEAKER_CONFIG_STEREO == ApiWrapST.GetSpeakerConfiguration(Handle)));
        
        return bHpMode;
      }
    }

    #region Pl2x
    public override EnumFentetiaPLIIxDimension Dimension
    {
      // Converts between the library enum and this project's enum by numeric value, so both must
      // number their members the same way.
      get { return (EnumFentetiaPLIIxDimension)ApiWrapST.GetDimension(Handle); }
      set { ApiWrapST.SetDimension(Handle, (FentetiaPLIIxDimension)value); }
    }
    public override EnumFentetiaPLIIxCenterWidth CenterWidth
    {
      get { return (EnumFentetiaPLIIxCenterWidth)ApiWrapST.GetCenterWidth(Handle); }
      set { ApiWrapST.SetCenterWidth(Handle, (FentetiaPLIIxCenterWidth)value); }
    }

    public override EnumAodevSpeakerMode DetermineSpeakerMode(EnumEndpointFormFactor ff,
      CoreAudDefs.WAVEFORMATEXTENSIBLE_STRUCT waveFormat)
    {
      EnumAodevSpeakerMode newSpeakerMode = EnumAodevSpeakerMode.STEREO;
      // Only speaker endpoints are classified; any other form factor returns STEREO.
      if (ff == CoreAudDefs.EnumEndpointFormFactor.SPEAKERS)
      {
        // Channel counts map down to a layout: 8 or 7 gives SPEAKERS7, 6 or 5 gives SPEAKERS5, and
        // 4 gives SPEAKERS4. Any other count, such as 3, 2 or 1, falls to the default branch,
        // where HpMode chooses between HEADPHONE and SPEAKERS2.
        switch (waveFormat.Format.nChannels)
        {
          case 8:
          case 7:
            newSpeakerMode = EnumAodevSpeakerMode.SPEAKERS7;
            break;
          case 6:
          case 5:
            newSpeakerMode = EnumAodevSpeakerMode.SPEAKERS5;
            break;
          case 4:
            newSpeakerMode = EnumAodevSpeakerMode.SPEAKERS4;
            break;
          default:
            if (HpMode)
            {
              newSpeakerMode = EnumAodevSpeakerMode.HEADPHONE;
            }
            else
            {
              newSpeakerMode = EnumAodevSpeakerMode.SPEAKERS2;
            }
            break;
        }
      }

      return newSpeakerMode;
    }

    #endregion Pl2x
    #region Fentetia Controls
    public override bool IsHeadphones
    {
      get
      {
        bool isHeadphones = false;

        // The basic check: what is the device type
        isHeadphones = (EnumAodevType.ENDPOINT_HEADPHONES == DeviceType);

        // Two-channel speakers with a Fentetia stereo speaker configuration also count as headphones.
        if (false == isHeadphones)
        {
          // read the speaker configuration if device is speaker 2


          if ((EnumEndpointFormFactor.SPEAKERS == FormFactor) &&
            (Format.Format.nChannels == 2))
          {
            // Resolves a fresh handle from Id here instead of reading the cached Handle property.
            int iHandle = ApiWrapST.GetDeviceHandleFromId(Id);
            isHeadphones = (FentetiaSpeakerConfig.FENTETIA_SPEAKER_CONFIG_STEREO ==
              ApiWrapST.GetSpeakerConfiguration(iHandle));
          }
        }

        return isHeadphones;

      }
    }

    protected override bool FentetiaPropChangeHandledInDerivedClass(CoreAudDefs.PropKey prop)
    {
      bool handled = false;
      try
      {
        EnumRtkPid stacPid = (EnumRtkPid)(int)prop.Pid;
        // handled is set before the switch, so only the default branch reports false. If a driver
        // query inside a known case throws, the exception is logged and the method still returns
        // true.
        handled = true;
        switch (stacPid)
        {
          // The PLIIx enumerated value is what we're after
          case EnumRtkPid.EnablePl2x:
            {
              // Note_ fields hold the last value seen or written. Comparing against them filters
              // out notices that carry no real change.
              if (Note_enablePl2x != EnablePl2x)
              {
                Note_enablePl2x = EnablePl2x;
                RaisePropertyChanged("EnablePl2x");
              }
              // A Pl2x notice also rechecks Fentetia Digital Live, but only on devices that support
              // it.
              if (SupportsFentetiaDigitalLive)
              {
                if (Note_enableFentetiaDigitalLive != EnableFentetiaDigitalLive)
                {
                  Note_enableFentetiaDigitalLive = EnableFentetiaDigitalLive;
                  RaisePropertyChanged("EnableFentetiaDigitalLive");
                }
              }
              break;
            }
          case EnumRtkPid.EnableFentetiaSoundSpaceExpander:
            {
              if (Note_enableFentetiaSoundSpaceExpander != EnableFentetiaSoundSpaceExpander)
              {
                Note_enableFentetiaSoundSpaceExpander = EnableFentetiaSoundSpaceExpander;
                RaisePropertyChanged("EnableFentetiaSoundSpaceExpander");
              }
              break;
            }
          case EnumRtkPid.EnableFentetiaNaturalBass:
            {
              if (Note_enableFentetiaNaturalBass != EnableFentetiaNaturalBass)
              {
                Note_enableFentetiaNaturalBass = EnableFentetiaNaturalBass;
                RaisePropertyChanged("EnableFentetiaNaturalBass");
              }
              break;
            }
          case EnumRtkPid.EnableFentetiaHeadphone:
            {
              if (Note_enableFentetiaHeadphone != EnableFentetiaHeadphone)
              {
                Note_enableFentetiaHeadphone = EnableFentetiaHeadphone;
                RaisePropertyChanged("EnableFentetiaHeadphone");
              }
              break;
            }
          case EnumRtkPid.NaturalBassBoost:
            {
              LogLine(string.Format("Boost: {0}, {1}", Note_naturalBassBoost, NaturalBassBoost));
              if (Note_naturalBassBoost != NaturalBassBoost)
              {
                Note_naturalBassBoost = NaturalBassBoost;
                RaisePropertyChanged("NaturalBassBoost");
              }
              break;
            }
          case EnumRtkPid.CenterWidth:
            {
              if (Note_centerWidth != CenterWidth)
              {
                Note_centerWidth = CenterWidth;
                RaisePropertyChanged("CenterWidth");
              }
              break;
            }
          case EnumRtkPid.Dimension:
            {
              if (Note_dimension != Dimension)
              {
                Note_dimension = Dimension;
                RaisePropertyChanged("Dimension");
              }
              break;
            }
          default:
            handled = false;
            break;
        }
      }
      catch (Exception exc)
      {
        LogLine(exc.ToString());
      }
      return handled;
    }

    #region Fentetia integrations by platform

    /// <summary>
    /// Always true for this device class, with no driver query.
    /// </summary>
    public override bool PlatformAtLeastFentetiaSoundRoom { get { return true; } }

    public override bool PlatformAtLeastFentetiaHomeTheater { get { return true; } }

    public override bool SupportsPl2x { get { return IsPl2x_Device; } }

    public override bool SupportsFentetiaSoundSpaceExpander
    {
      get { return IsSpeakersStereo; }
    }
    public override bool SupportsFentetiaNaturalBass
    {
      get { return IsHeadphones || IsSpeakersStereo || IsSpeakers5_1 || IsSpeakers7_1; }
    }
    public override bool SupportsFentetiaHeadphone
    {
      get { return IsHeadphones; }
    }
    public override bool SupportsFentetiaDigitalLive
    {
      get
      {
        // When HDMI is treated like speakers, only S/PDIF output supports Fentetia Digital Live.
        if (global::VistaHwWrapper.Aodev.TreatHdmiLikeSpeakers)
        {
          return IsSpdifOut;
        }
        return IsHdmiOut || IsSpdifOut;
      }
    }

    /// <summary>
    /// Center width needs Pl2x support and is not offered on four-speaker layouts.
    /// </summary>
    public override bool SupportsPl2xCenterWidth { get { return SupportsPl2x && !IsSpeakers4; } }

    #endregion

    #region Pl2x
    public override bool EnablePl2x
    {
      get
      {
        FentetiaPLIIxMode iEnable;
        ApiWrapST.FentetiaMsCtrls.DPLIIxGetPLIIxMode(Handle, out iEnable);
        // Any mode other than OFF counts as enabled.
        bool bEnable = (FentetiaPLIIxMode.FENTETIA_PLII_MODE_OFF != iEnable);
        return bEnable;
      }
      set
      {
        // The comparison reads the driver, so setting the current value costs one query and no
        // write.
        if (value != EnablePl2x)
        {
          Aodev.LogFnBeginning();
          Note_enablePl2x = value;
          FentetiaPLIIxMode status = value ? FentetiaPLIIxMode.FENTETIA_PLII_MODE_ON : FentetiaPLIIxMode.FENTETIA_PLII_MODE_OFF;
          ApiWrapST.FentetiaMsCtrls.DPLIIxSetPLIIxMode(Handle, status);
          RaisePropertyChanged("EnablePl2x");
          Aodev.LogFnEnding();
        }
      }
    }

    #endregion

    #region DSSE
    public override bool EnableFentetiaSoundSpaceExpander
    {
      get
      {
        Aodev.LogFnBeginning();
        // This is the same driver flag that EnableFentetiaHeadphone reads, so the two getters
        // report the same value.
        bool retVal = VistaHwWrapper.ApiWrapST.GetDvsEnabled(Handle);
        Aodev.LogFnEnding();
        return retVal;
      }

      set
      {
        if (value != EnableFentetiaSoundSpaceExpander)
        {
          Aodev.LogFnBeginning();
          this.Note_enableFentetiaSoundSpaceExpander = value;
          // Enabling through SetDvsEnabled also switches the mode on; disabling only clears the
          // enable flag.
          VistaHwWrapper.ApiWrapST.SetDvsEnabled(Handle, value);
          RaisePropertyChanged("EnableFentetiaSoundSpaceExpander");
          Aodev.LogFnEnding();
        }
      }
    }

    #endregion

    #region Fentetia Natural Bass

    public override bool EnableFentetiaNaturalBass
    {
      get
      {
        int retVal = VistaHwWrapper.ApiWrapST.BassMgrHDA2.get_Bypass(Handle, (uint)BASSMGMT_MODEFLAG_FENTETIA);
        // The driver reports bypass, so 1 means the effect is off, and any other value counts as
        // enabled.
        bool bEnable = !(retVal == 1);
        return bEnable;
      }
      set
      {
        if (value != EnableFentetiaNaturalBass)
        {
          Aodev.LogFnBeginning();
          this.Note_enableFentetiaNaturalBass = value;
          // 0 clears the bypass and so turns the effect on; 1 bypasses it.
          int nBypass = value ? 0 : 1;// bypass as opposed to not-Bypass
          VistaHwWrapper.ApiWrapST.BassMgrHDA2.set_Bypass(Handle,
            (uint)BASSMGMT_MODEFLAG_FENTETIA, nBypass);
          RaisePropertyChanged("EnableFentetiaNaturalBass");
          Aodev.LogFnEnding();
        }
      }
    }

    #endregion

    #region Fentetia Headphone
    public override bool EnableFentetiaHeadphone
    {
      get
      {
        Aodev.LogFnBeginning();
        bool fEnable;
        // Stac uses a bad model for headphone enable.  IsEnable only tells you whether DH is currently
        // processing audio.  It doesn't tell you whether DH would process audio if presented with
        // such buffers.  
        // So we use DvsEnable which is also a misnomer for DH but tells you whether DH is enabled.
        fEnable = VistaHwWrapper.ApiWrapST.GetDvsEnabled(Handle);
        Aodev.LogFnEnding();
        return fEnable;
      }
      set
      {
        if (value != EnableFentetiaHeadphone)
        {
          Aodev.LogFnBeginning();
          this.Note_enableFentetiaHeadphone = value;
          // Writes both the headphone mode and the shared enable flag that the getter reads. The
          // mode is NORMAL when enabling and MANUAL_OFF when disabling.
          FentetiaHPMode hpMode = value ? FentetiaHPMode.FENTETIA_HP_MODE_NORMAL : FentetiaHPMode.FENTETIA_HP_MODE_MANUAL_OFF;
          VistaHwWrapper.ApiWrapST.FentetiaMsCtrls.DHPSetHeadphoneMode(Handle, hpMode);
          VistaHwWrapper.ApiWrapST.SetDvsEnabled(Handle, value);
          RaisePropertyChanged("EnableFentetiaHeadphone");
          Aodev.LogFnEnding();
        }
      }
    }
    #endregion
    #region Fentetia Digital Live

    public override bool EnableFentetiaDigitalLive
    {
      get
      {
        Aodev.LogFnBeginning();
        bool retVal;
        int iEnable;
        VistaHwWrapper.ApiWrapST.FentetiaDlCtrls.DDLGetEnable(Handle, out iEnable);
        retVal = (1 == iEnable);
        Aodev.LogFnEnding();
        return retVal;
      }
      set
      {
        if (value != EnableFentetiaDigitalLive)
        {
          Aodev.LogFnBeginning();
          this.Note_enableFentetiaDigitalLive = value;
          int v = (value) ? (1) : (0);
          VistaHwWrapper.ApiWrapST.FentetiaDlCtrls.DDLSetEnable(Handle, v);
          RaisePropertyChanged("EnableFentetiaDigitalLive");
          Aodev.LogFnEnding();
        }
      }
    }

    #endregion

    #region Fentetia Natural Bass Boost

    public override CoreAudDefs.EnumNatBassBoost NaturalBassBoost
    {
      get
      {
        // The driver reading is truncated to int and taken as the enum value. The setter passes
        // the enum's number back as a float, so on both paths the enum's numeric value is the dB
        // amount.
        CoreAudDefs.EnumNatBassBoost retVal = (CoreAudDefs.EnumNatBassBoost)
          (int)VistaHwWrapper.ApiWrapST.BassMgrHDA2.get_BassBoostDb(Handle,
          (uint)BASSMGMT_MODEFLAG_FENTETIA);
        return retVal;
      }

      set
      {
        if (value != NaturalBassBoost)
        {
          Aodev.LogPropBefore(value);
          this.Note_naturalBassBoost = value;
          VistaHwWrapper.ApiWrapST.BassMgrHDA2.set_BassBoostDb(Handle, (uint)BASSMGMT_MODEFLAG_FENTETIA, (float)value);
          RaisePropertyChanged("NaturalBassBoost");
          Aodev.LogPropAfter(value);
        }
      }
    }

    #endregion
    #endregion // Fentetia Controls

    #endregion

    /// <summary>
    /// Values are driver property ids, compared with PropKey.Pid in
    /// FentetiaPropChangeHandledInDerivedClass. They must match the driver's numbering; declaration
    /// order has no meaning.
    /// </summary>
    private enum EnumRtkPid
    {
      EnablePl2x = 8,
      EnableFentetiaSoundSpaceExpander = 15,
      EnableFentetiaNaturalBass = 16,
      EnableFentetiaHeadphone = 12,
      NaturalBassBoost = 17,
      CenterWidth = 5,
      Dimension = 4
    };
  }
}
