// Stand-in for STACAPILib, the COM interface of the ST driver family's audio effects. There is no
// such driver here: the settings of each endpoint are kept in memory by its driver handle, and each
// write is reported through the endpoint API as the driver's property store does. Every object
// fails to start unless FENTETIA_DRIVER names this family (st).
namespace STACAPILib
{
    using System;
    using System.Collections.Generic;
    using CoreAudDefs;
    using CoreAudLib;

    public enum DeviceType { AudioDevice, SpdifDevice }
    public enum FentetiaSpeakerConfig { DSPKRCONFIG_STEREO, DSPKRCONFIG_HEADPHONE }
    public enum FentetiaPLIIxMode { PLIIxOff, PLIIxOn }
    public enum FentetiaPLIIxDimension { DimMinus3, DimMinus2, DimMinus1, DimZero, DimPlus1, DimPlus2, DimPlus3 }
    public enum FentetiaPLIIxCenterWidth { Width0, Width1, Width2, Width3, Width4, Width5, Width6, Width7 }
    public enum FentetiaVSMode { VSModeOff, VSModeOn }
    public enum FentetiaHPMode { HP_MODE_NORMAL }

    /// <summary>
    /// One endpoint as the driver knows it, by handle.
    /// </summary>
    internal class StDevice
    {
        public static readonly Guid PropertySet = new Guid("5a3a6c2e-6f0b-4d7e-9c55-3f2b8e0a1d40");
        public const uint Dimension = 4, CenterWidth = 5, PLIIx = 8, Headphone = 12,
            VirtualSurround = 15, BassBypass = 16, BassBoost = 17;

        private static readonly List<StDevice> devices = new List<StDevice>();

        public string Id;
        public int VSEnable, PanoramaEnable, DDLEnable;
        public FentetiaVSMode VSMode;
        public FentetiaHPMode HPMode;
        public FentetiaPLIIxMode PLIIxMode;
        public FentetiaPLIIxDimension PLIIxDimension = FentetiaPLIIxDimension.DimZero;
        public FentetiaPLIIxCenterWidth PLIIxCenterWidth;
        public Dictionary<int, int> Bypass = new Dictionary<int, int>();
        public Dictionary<int, float> BoostDb = new Dictionary<int, float>();

        public static int HandleOf(string id)
        {
            Machine.RequireDriver("st");
            new CoreAud().GetDeviceFormFactor(id);
            lock (devices)
            {
                int i = devices.FindIndex(d => d.Id == id);
                if (i < 0)
                {
                    devices.Add(new StDevice { Id = id });
                    i = devices.Count - 1;
                }
                return i + 1;
            }
        }

        public static StDevice Of(int handle)
        {
            lock (devices)
            {
                if (handle < 1 || handle > devices.Count)
                    throw new ArgumentException("Invalid device handle.", "handle");
                return devices[handle - 1];
            }
        }

        /// <summary>
        /// Reports a write to the endpoint's settings under the property ids given.
        /// </summary>
        public void Report(params uint[] pids)
        {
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

        public void DDLGetEnable(int handle, out int enable) { enable = StDevice.Of(handle).DDLEnable; }

        public void DDLSetEnable(int handle, int enable)
        {
            StDevice d = StDevice.Of(handle);
            d.DDLEnable = enable;
            d.Report(StDevice.PLIIx);
        }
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

        public void DVSGetVSEnable(int handle, out int enable) { enable = StDevice.Of(handle).VSEnable; }

        public void DVSSetVSEnable(int handle, int enable)
        {
            StDevice d = StDevice.Of(handle);
            d.VSEnable = enable;
            d.Report(StDevice.VirtualSurround, StDevice.Headphone);
        }

        public void DVSSetVSMode(int handle, FentetiaVSMode mode) { StDevice.Of(handle).VSMode = mode; }

        public void DHPSetHeadphoneMode(int handle, FentetiaHPMode mode) { StDevice.Of(handle).HPMode = mode; }

        public void DPLIIxGetPLIIxMode(int handle, out FentetiaPLIIxMode mode) { mode = StDevice.Of(handle).PLIIxMode; }

        public void DPLIIxSetPLIIxMode(int handle, FentetiaPLIIxMode mode)
        {
            StDevice d = StDevice.Of(handle);
            d.PLIIxMode = mode;
            d.Report(StDevice.PLIIx);
        }

        public void DPLIIxGetDimension(int handle, out FentetiaPLIIxDimension dimension) { dimension = StDevice.Of(handle).PLIIxDimension; }

        public void DPLIIxSetDimension(int handle, FentetiaPLIIxDimension dimension)
        {
            StDevice d = StDevice.Of(handle);
            d.PLIIxDimension = dimension;
            d.Report(StDevice.Dimension);
        }

        public void DPLIIxGetCenterWidth(int handle, out FentetiaPLIIxCenterWidth width) { width = StDevice.Of(handle).PLIIxCenterWidth; }

        public void DPLIIxSetCenterWidth(int handle, FentetiaPLIIxCenterWidth width)
        {
            StDevice d = StDevice.Of(handle);
            d.PLIIxCenterWidth = width;
            d.Report(StDevice.CenterWidth);
        }

        public void DPLIIxGetPanoramaEnable(int handle, out int enable) { enable = StDevice.Of(handle).PanoramaEnable; }

        public void DPLIIxSetPanoramaEnable(int handle, int enable) { StDevice.Of(handle).PanoramaEnable = enable; }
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

        public int get_Bypass(int handle, int modeFlag)
        {
            int bypass;
            return StDevice.Of(handle).Bypass.TryGetValue(modeFlag, out bypass) ? bypass : 1;
        }

        public void set_Bypass(int handle, int modeFlag, int bypass)
        {
            StDevice d = StDevice.Of(handle);
            d.Bypass[modeFlag] = bypass;
            d.Report(StDevice.BassBypass);
        }

        public float get_BassBoostDb(int handle, int modeFlag)
        {
            float boost;
            StDevice.Of(handle).BoostDb.TryGetValue(modeFlag, out boost);
            return boost;
        }

        public void set_BassBoostDb(int handle, int modeFlag, float boostDb)
        {
            StDevice d = StDevice.Of(handle);
            d.BoostDb[modeFlag] = boostDb;
            d.Report(StDevice.BassBoost);
        }
    }
}
