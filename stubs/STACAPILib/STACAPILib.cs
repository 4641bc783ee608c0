// Stand-in for STACAPILib, the COM interface of the ST driver family's audio effects. There is no
// such driver here: the settings of each endpoint are kept for the machine (Machine.Settings), reached
// by the endpoint's driver handle, and each write is reported through the endpoint API as the
// driver's property store does. Every object
// fails to start unless FENTETIA_DRIVER names this family (st).
namespace STACAPILib
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using CoreAudDefs;
    using CoreAudLib;

    public enum DeviceType { AudioDevice, SpdifDevice }
    public enum FentetiaSpeakerConfig { DSPKRCONFIG_STEREO, DSPKRCONFIG_HEADPHONE }
    public enum FentetiaPLIIxMode { PLIIxOff, PLIIxOn }
    public enum FentetiaPLIIxDimension { DimMinus3, DimMinus2, DimMinus1, DimZero, DimPlus1, DimPlus2, DimPlus3 }
    public enum FentetiaPLIIxCenterWidth { Width0, Width1, Width2, Width3, Width4, Width5, Width6, Width7 }
    public enum FentetiaVSMode { VSModeOff, VSModeOn }
    public enum FentetiaHPMode { HP_MODE_NORMAL, HP_MODE_MANUAL_OFF }

    /// <summary>
    /// One endpoint as the driver knows it, by handle.
    /// </summary>
    internal class StDevice
    {
        public static readonly Guid PropertySet = new Guid("5a3a6c2e-6f0b-4d7e-9c55-3f2b8e0a1d40");
        public const uint Dimension = 4, CenterWidth = 5, PLIIx = 8, Headphone = 12,
            VirtualSurround = 15, BassBypass = 16, BassBoost = 17;

        private static readonly List<string> devices = new List<string>();

        public string Id;

        public static int HandleOf(string id)
        {
            Machine.RequireDriver("st");
            new CoreAud().GetDeviceFormFactor(id);
            lock (devices)
            {
                if (!devices.Contains(id))
                    devices.Add(id);
                return devices.IndexOf(id) + 1;
            }
        }

        public static StDevice Of(int handle)
        {
            lock (devices)
            {
                if (handle < 1 || handle > devices.Count)
                    throw new ArgumentException("Invalid device handle.", "handle");
                return new StDevice { Id = devices[handle - 1] };
            }
        }

        /// <summary>
        /// A setting never written reads as unset: the dimension starts at DimZero and a bass stage
        /// bypassed.
        /// </summary>
        public float Get(string name, float unset = 0)
        {
            string value;
            return Machine.Settings("st", Id).TryGetValue(name, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : unset;
        }

        /// <summary>
        /// Writes a setting and reports it under the property ids given.
        /// </summary>
        public void Set(string name, float value, params uint[] pids)
        {
            Machine.SaveSettings("st", Id, new Dictionary<string, string> { { name, value.ToString(CultureInfo.InvariantCulture) } });
            foreach (uint pid in pids)
                CoreAudEvents.RaiseDevicePropertyChanged(Id, new PropKey { Fmtid = PropertySet, Pid = pid });
        }
    }

    public class DeviceCtrlClass
    {
        public DeviceCtrlClass() { Machine.RequireDriver("st"); }

        public void GetDeviceHandleFromId(string id, out int handle) { handle = StDevice.HandleOf(id); }

        public void GetDeviceType(int handle, out DeviceType type)
        {
            type = EnumEndpointFormFactor.Spdif == new CoreAud().GetDeviceFormFactor(StDevice.Of(handle).Id)
                ? DeviceType.SpdifDevice : DeviceType.AudioDevice;
        }

        public void GetDeviceName(int handle, out string name) { name = new CoreAud().GetDeviceFriendlyName(StDevice.Of(handle).Id); }
    }

    public class FentetiaDLCtrlsClass
    {
        public FentetiaDLCtrlsClass() { Machine.RequireDriver("st"); }

        public void DDLGetEnable(int handle, out int enable) { enable = (int)StDevice.Of(handle).Get("DDLEnable"); }

        public void DDLSetEnable(int handle, int enable) { StDevice.Of(handle).Set("DDLEnable", enable, StDevice.PLIIx); }
    }

    /// <summary>
    /// The virtual surround enable is what Sound Space Expander and Fentetia Headphone both read.
    /// The jacks of this machine are not retasked, so the speaker configuration is stereo.
    /// </summary>
    public class FentetiaMSCtrlsClass
    {
        public FentetiaMSCtrlsClass() { Machine.RequireDriver("st"); }

        public void FentetiaGetSpeakerConfiguration(int handle, out FentetiaSpeakerConfig config)
        {
            StDevice.Of(handle);
            config = FentetiaSpeakerConfig.DSPKRCONFIG_STEREO;
        }

        public void DVSGetVSEnable(int handle, out int enable) { enable = (int)StDevice.Of(handle).Get("VSEnable"); }

        public void DVSSetVSEnable(int handle, int enable) { StDevice.Of(handle).Set("VSEnable", enable, StDevice.VirtualSurround, StDevice.Headphone); }

        public void DVSSetVSMode(int handle, FentetiaVSMode mode) { StDevice.Of(handle).Set("VSMode", (int)mode); }

        public void DHPSetHeadphoneMode(int handle, FentetiaHPMode mode) { StDevice.Of(handle).Set("HPMode", (int)mode); }

        public void DPLIIxGetPLIIxMode(int handle, out FentetiaPLIIxMode mode) { mode = (FentetiaPLIIxMode)StDevice.Of(handle).Get("PLIIxMode"); }

        public void DPLIIxSetPLIIxMode(int handle, FentetiaPLIIxMode mode) { StDevice.Of(handle).Set("PLIIxMode", (int)mode, StDevice.PLIIx); }

        public void DPLIIxGetDimension(int handle, out FentetiaPLIIxDimension dimension) { dimension = (FentetiaPLIIxDimension)StDevice.Of(handle).Get("PLIIxDimension", (int)FentetiaPLIIxDimension.DimZero); }

        public void DPLIIxSetDimension(int handle, FentetiaPLIIxDimension dimension) { StDevice.Of(handle).Set("PLIIxDimension", (int)dimension, StDevice.Dimension); }

        public void DPLIIxGetCenterWidth(int handle, out FentetiaPLIIxCenterWidth width) { width = (FentetiaPLIIxCenterWidth)StDevice.Of(handle).Get("PLIIxCenterWidth"); }

        public void DPLIIxSetCenterWidth(int handle, FentetiaPLIIxCenterWidth width) { StDevice.Of(handle).Set("PLIIxCenterWidth", (int)width, StDevice.CenterWidth); }

        public void DPLIIxGetPanoramaEnable(int handle, out int enable) { enable = (int)StDevice.Of(handle).Get("PanoramaEnable"); }

        public void DPLIIxSetPanoramaEnable(int handle, int enable) { StDevice.Of(handle).Set("PanoramaEnable", enable); }
    }

    public class EventManagerClass
    {
        public EventManagerClass() { Machine.RequireDriver("st"); }
    }

    public interface MixerCtrl
    {
    }

    public class MixerCtrlClass : MixerCtrl
    {
        public MixerCtrlClass() { Machine.RequireDriver("st"); }
    }

    /// <summary>
    /// Bass management, kept per mode flag. A bass stage starts bypassed.
    /// </summary>
    public interface BassMgrHDA2
    {
        int get_Bypass(int handle, int modeFlag);
        void set_Bypass(int handle, int modeFlag, int bypass);
        float get_BassBoostDb(int handle, int modeFlag);
        void set_BassBoostDb(int handle, int modeFlag, float boostDb);
    }

    public class BassMgrHDA2Class : BassMgrHDA2
    {
        public BassMgrHDA2Class() { Machine.RequireDriver("st"); }

        public int get_Bypass(int handle, int modeFlag) { return (int)StDevice.Of(handle).Get("Bypass" + modeFlag, 1); }

        public void set_Bypass(int handle, int modeFlag, int bypass) { StDevice.Of(handle).Set("Bypass" + modeFlag, bypass, StDevice.BassBypass); }

        public float get_BassBoostDb(int handle, int modeFlag) { return StDevice.Of(handle).Get("BoostDb" + modeFlag); }

        public void set_BassBoostDb(int handle, int modeFlag, float boostDb) { StDevice.Of(handle).Set("BoostDb" + modeFlag, boostDb, StDevice.BassBoost); }
    }
}
