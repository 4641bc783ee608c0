// Stand-in for RtkApoApiLib, the COM interface of the RTK driver family's audio effects. There is
// no such driver here: the settings of each endpoint are kept for the machine (Machine.Settings), and
// each write is reported through the endpoint API as the driver's property store does. Every object fails to start unless
// FENTETIA_DRIVER names this family (rtk).
namespace RtkApoApiLib
{
    using System;
    using System.Collections.Generic;
    using CoreAudDefs;
    using CoreAudLib;

    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    public static class SpruceEnum
    {
        public enum EnumPceeSku : uint
        {
            PCEE_SKU_NONE = 0,
            PCEE_SKU_LICENSED_NO_WATERMARK = 2,
            PCEE_SKU_FROM_REGISTRY_SOUNDROOM = 3
        }
    }

    public interface IDSpruseApi
    {
        void Initialize(string pwszDeviceId);
        uint GetPceeSku();
        void EnableSoundSpaceExpander(int bEnabled);
        int GetSoundSpaceExpander();
        void EnableNatureBass(int bEnabled);
        int GetNatureBass();
        void EnableFentetiaHeadphone(int bEnabled);
        int GetFentetiaHeadphone();
        void EnablePrologicIIx(int bEnabled);
        int GetPrologicIIx();
        void SetCenterWidth(uint dwCenterWidth);
        uint GetCenterWidth();
        void SetDimension(uint dwDimension);
        uint GetDimension();
        void SetNatureBassBoost(uint nBoost);
        uint GetNatureBassBoost();
        void IsEnableSoundSpaceExpanderChanged(_tagpropertykey key, out int pbEnabled);
        void IsEnableNatureBassChanged(_tagpropertykey key, out int pbEnabled);
        void IsEnableFentetiaHeadphoneChanged(_tagpropertykey key, out int pbEnabled);
        void IsEnablePrologicIIxChanged(_tagpropertykey key, out int pbEnabled);
        void IsCenterWidthChanged(_tagpropertykey key, out uint pdwCenterWidth);
        void IsDimensionChanged(_tagpropertykey key, out uint pdwDimension);
        void IsNatureBassBoostChanged(_tagpropertykey key, ref uint pnBoost);
    }

    public interface IDDLiveApi
    {
        void Initialize(string pwszDeviceId);
        void EnableFentetiaDigitalLive(int fEnable);
        void GetFentetiaDigitalLive(out int pfEnable);
    }

    /// <summary>
    /// The driver's settings of one endpoint, by property id. Dimension runs 4..10 and starts in the
    /// middle.
    /// </summary>
    internal static class RtkDriver
    {
        public static readonly Guid PropertySet = new Guid("b6af177a-f166-475a-86a6-e7a85186321d");
        public const uint Dimension = 4, CenterWidth = 5, PrologicIIx = 8, Headphone = 12,
            SoundSpaceExpander = 15, NatureBass = 16, NatureBassBoost = 17;

        public static string Open(string id)
        {
            Machine.RequireDriver("rtk");
            new CoreAud().GetDeviceFormFactor(id);
            return id;
        }

        public static uint Get(string id, uint pid)
        {
            string value;
            return Machine.Settings("rtk", id).TryGetValue(pid.ToString(), out value) ? uint.Parse(value) : pid == Dimension ? 7u : 0u;
        }

        public static void Set(string id, uint pid, uint value, uint reportedPid)
        {
            Machine.SaveSettings("rtk", id, new Dictionary<string, string> { { pid.ToString(), value.ToString() } });
            CoreAudEvents.RaiseDevicePropertyChanged(id, new PropKey { Fmtid = PropertySet, Pid = reportedPid });
        }

        public static void Set(string id, uint pid, uint value)
        {
            Set(id, pid, value, pid);
        }

        /// <summary>
        /// Reads the setting that a change notification names; a key of another setting is refused.
        /// </summary>
        public static uint Changed(string id, _tagpropertykey key, uint pid)
        {
            if (key.fmtid != PropertySet || key.pid != pid)
                throw new ArgumentException("The key names another property.", "key");
            return Get(id, pid);
        }
    }

    public class DSpruseApiClass : IDSpruseApi
    {
        private string id;

        public void Initialize(string pwszDeviceId) { id = RtkDriver.Open(pwszDeviceId); }

        /// <summary>
        /// The licence tier of this machine's driver: Home Theater.
        /// </summary>
        public uint GetPceeSku() { return (uint)SpruceEnum.EnumPceeSku.PCEE_SKU_LICENSED_NO_WATERMARK; }

        public void EnableSoundSpaceExpander(int bEnabled) { RtkDriver.Set(id, RtkDriver.SoundSpaceExpander, (uint)bEnabled); }
        public int GetSoundSpaceExpander() { return (int)RtkDriver.Get(id, RtkDriver.SoundSpaceExpander); }
        public void EnableNatureBass(int bEnabled) { RtkDriver.Set(id, RtkDriver.NatureBass, (uint)bEnabled); }
        public int GetNatureBass() { return (int)RtkDriver.Get(id, RtkDriver.NatureBass); }
        public void EnableFentetiaHeadphone(int bEnabled) { RtkDriver.Set(id, RtkDriver.Headphone, (uint)bEnabled); }
        public int GetFentetiaHeadphone() { return (int)RtkDriver.Get(id, RtkDriver.Headphone); }
        public void EnablePrologicIIx(int bEnabled) { RtkDriver.Set(id, RtkDriver.PrologicIIx, (uint)bEnabled); }
        public int GetPrologicIIx() { return (int)RtkDriver.Get(id, RtkDriver.PrologicIIx); }
        public void SetCenterWidth(uint dwCenterWidth) { RtkDriver.Set(id, RtkDriver.CenterWidth, dwCenterWidth); }
        public uint GetCenterWidth() { return RtkDriver.Get(id, RtkDriver.CenterWidth); }
        public void SetDimension(uint dwDimension) { RtkDriver.Set(id, RtkDriver.Dimension, dwDimension); }
        public uint GetDimension() { return RtkDriver.Get(id, RtkDriver.Dimension); }
        public void SetNatureBassBoost(uint nBoost) { RtkDriver.Set(id, RtkDriver.NatureBassBoost, nBoost); }
        public uint GetNatureBassBoost() { return RtkDriver.Get(id, RtkDriver.NatureBassBoost); }

        public void IsEnableSoundSpaceExpanderChanged(_tagpropertykey key, out int pbEnabled) { pbEnabled = (int)RtkDriver.Changed(id, key, RtkDriver.SoundSpaceExpander); }
        public void IsEnableNatureBassChanged(_tagpropertykey key, out int pbEnabled) { pbEnabled = (int)RtkDriver.Changed(id, key, RtkDriver.NatureBass); }
        public void IsEnableFentetiaHeadphoneChanged(_tagpropertykey key, out int pbEnabled) { pbEnabled = (int)RtkDriver.Changed(id, key, RtkDriver.Headphone); }
        public void IsEnablePrologicIIxChanged(_tagpropertykey key, out int pbEnabled) { pbEnabled = (int)RtkDriver.Changed(id, key, RtkDriver.PrologicIIx); }
        public void IsCenterWidthChanged(_tagpropertykey key, out uint pdwCenterWidth) { pdwCenterWidth = RtkDriver.Changed(id, key, RtkDriver.CenterWidth); }
        public void IsDimensionChanged(_tagpropertykey key, out uint pdwDimension) { pdwDimension = RtkDriver.Changed(id, key, RtkDriver.Dimension); }
        public void IsNatureBassBoostChanged(_tagpropertykey key, ref uint pnBoost) { pnBoost = RtkDriver.Changed(id, key, RtkDriver.NatureBassBoost); }
    }

    /// <summary>
    /// Live encoding is reported under the upmix property id, as the driver switches both together.
    /// </summary>
    public class DDLiveApiClass : IDDLiveApi
    {
        private const uint DigitalLive = 100;
        private string id;

        public void Initialize(string pwszDeviceId) { id = RtkDriver.Open(pwszDeviceId); }

        public void EnableFentetiaDigitalLive(int fEnable)
        {
            RtkDriver.Set(id, DigitalLive, (uint)fEnable, RtkDriver.PrologicIIx);
        }

        public void GetFentetiaDigitalLive(out int pfEnable) { pfEnable = (int)RtkDriver.Get(id, DigitalLive); }
    }

    /// <summary>
    /// The driver's own interface: whether it is installed, the tier of each endpoint and the
    /// headphone mode of its jack.
    /// </summary>
    public class FentetiaApiClass
    {
        private const uint FentetiaSpruse = 4;

        public void Initialize()
        {
            Machine.RequireDriver("rtk");
        }

        public void GetFentetiaPCEE(string id, out uint pcee)
        {
            RtkDriver.Open(id);
            pcee = FentetiaSpruse;
        }

        /// <summary>
        /// No jack of this machine is retasked to headphones.
        /// </summary>
        public void GetHeadphoneMode(string id, out int hpMode)
        {
            RtkDriver.Open(id);
            hpMode = 0;
        }
    }
}
