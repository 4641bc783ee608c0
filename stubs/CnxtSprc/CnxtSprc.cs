// Stand-in for CnxtSprc, the interface of the CNXT driver family's audio effects. There is no such
// driver here: the settings of each endpoint are kept for the machine (Machine.Settings), and each
// write is reported through the endpoint API as the driver's property store does. Every call fails
// unless FENTETIA_DRIVER names this family (cnxt). The driver is a new one, which keeps settings
// per endpoint, on the Home Theater platform.
namespace CnxtSprc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using CoreAudDefs;
    using CoreAudLib;

    public enum EnumCnxtDriverVersion { OldStyle, NewStyle }

    /// <summary>
    /// The platforms are named by board and by tier: Mia64 is the Sound Room board, Cinema4 the Home
    /// Theater one.
    /// </summary>
    public enum EnumFentetiaPlus_FentetiaPlatform
    {
        eFentetiaPlus_FentetiaPlatform_None,
        EnumFentetiaPlus_FentetiaPlatform_Mia64,
        EnumFentetiaPlus_FentetiaPlatform_Cinema4,
        eFentetiaPlus_FentetiaPlatform_SoundRoom = EnumFentetiaPlus_FentetiaPlatform_Mia64,
        eFentetiaPlus_FentetiaPlatform_HomeTheater = EnumFentetiaPlus_FentetiaPlatform_Cinema4
    }

    /// <summary>
    /// The driver's dimension runs 4..10.
    /// </summary>
    public enum EnumFentetiaPlus_Dimension_Control { Minus3 = 4, Minus2, Minus1, Zero, Plus1, Plus2, Plus3 }
    public enum EnumFentetiaPlus_Prologic_Center_Width { Width0, Width1, Width2, Width3, Width4, Width5, Width6, Width7 }
    public enum EnumFentetiaPlus_Boost { Boost0, Boost1, Boost2, Boost3, Boost4, Boost5, Boost6 }

    public class CnxtFentetiaProps
    {
        public bool bSoundSpace;
        public bool bNaturalBass;
        public bool bHPOn;
        public bool bProLogicIIOn;
        public bool bDigitalLiveOn;
        public bool bIsHPMode;
        public EnumFentetiaPlus_Prologic_Center_Width ulProLogicIICenterWidth;
        public EnumFentetiaPlus_Dimension_Control ulProLogicIIDimControl = EnumFentetiaPlus_Dimension_Control.Zero;
        public EnumFentetiaPlus_Boost ulNBBoost;
        public EnumFentetiaPlus_FentetiaPlatform uFentetiaPlatform = EnumFentetiaPlus_FentetiaPlatform.eFentetiaPlus_FentetiaPlatform_HomeTheater;

        /// <summary>
        /// Copies the settings a caller may change; the platform and the headphone mode are the
        /// driver's own.
        /// </summary>
        internal void CopySettings(CnxtFentetiaProps to)
        {
            to.bSoundSpace = bSoundSpace;
            to.bNaturalBass = bNaturalBass;
            to.bHPOn = bHPOn;
            to.bProLogicIIOn = bProLogicIIOn;
            to.bDigitalLiveOn = bDigitalLiveOn;
            to.ulProLogicIICenterWidth = ulProLogicIICenterWidth;
            to.ulProLogicIIDimControl = ulProLogicIIDimControl;
            to.ulNBBoost = ulNBBoost;
        }
    }

    public class CnxtSpruceApi
    {
        private static readonly Guid PropertySet = new Guid("D4EF3098-C967-4a4e-B219-ACB6DA1DC373");
        private const uint PropsPid = 4;

        public EnumCnxtDriverVersion GetDriverVersion()
        {
            Machine.RequireDriver("cnxt");
            return EnumCnxtDriverVersion.NewStyle;
        }

        /// <summary>
        /// The old driver's calls, which take no endpoint; this driver is a new one.
        /// </summary>
        public void GetFentetiaProps(CnxtFentetiaProps props)
        {
            throw new NotSupportedException("The driver keeps settings per endpoint.");
        }

        public void SetFentetiaProps(CnxtFentetiaProps props)
        {
            throw new NotSupportedException("The driver keeps settings per endpoint.");
        }

        public void GetFentetiaProps2(string id, CnxtFentetiaProps props)
        {
            CnxtFentetiaProps p = Of(id);
            p.CopySettings(props);
            props.bIsHPMode = p.bIsHPMode;
            props.uFentetiaPlatform = p.uFentetiaPlatform;
        }

        public void SetFentetiaProps2(string id, CnxtFentetiaProps props)
        {
            CnxtFentetiaProps p = Of(id);
            props.CopySettings(p);
            Machine.SaveSettings("cnxt", id, typeof(CnxtFentetiaProps).GetFields().ToDictionary(f => f.Name, f => f.GetValue(p).ToString()));
            CoreAudEvents.RaiseDevicePropertyChanged(id, new PropKey { Fmtid = PropertySet, Pid = PropsPid });
        }

        private static CnxtFentetiaProps Of(string id)
        {
            Machine.RequireDriver("cnxt");
            new CoreAud().GetDeviceFormFactor(id);
            CnxtFentetiaProps p = new CnxtFentetiaProps();
            foreach (KeyValuePair<string, string> setting in Machine.Settings("cnxt", id))
            {
                FieldInfo f = typeof(CnxtFentetiaProps).GetField(setting.Key);
                f.SetValue(p, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, setting.Value) : bool.Parse(setting.Value));
            }
            return p;
        }
    }
}
