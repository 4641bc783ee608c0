/*
 * Builds a device that behaves like the RTK variant but gets in-memory effect and live-setting
 * objects from its API accessors instead of driver-backed ones. Aodev creates it for every id when
 * the hardware mode is HW_AGNOSTIC. Its dimension range, headphone mode and platform levels come
 * from fixed values or static switches, not from hardware.
 */
namespace VistaHwWrapper 
{
    using CoreAudDefs;
	using RtkApoApiLib;

	internal class AodevRtkNoHardware : AodevRtk
	{
		public AodevRtkNoHardware(string id) : base(id) {}

		public override int MIN_DPL_DIMENSION 
		{
			get { return 0; }
		}

		/// <summary>
		/// Together with MIN_DPL_DIMENSION, this gives a dimension range of 0 to 6.
		/// </summary>
		public override int MAX_DPL_DIMENSION 
		{
			get { return 6; }
		}

		protected override bool HpMode 
		{
			// Follows a static switch, so changing it affects every instance at once.
			get { return HwSimForceStereoToBeHeadphones; }
		}

        protected override RtkApoApiLib.IDSpruseApi SpruceApi
        {
            get
            {
                // Created on first read, then initialized with this device's Id and reused.
                if (null == spruceApi)
                {
                    spruceApi = new IDSpruseApiNoHw();
                    spruceApi.Initialize(Id);
                }
                return spruceApi;
            }
        }

        protected override RtkApoApiLib.IDDLiveApi DdLive
        {
            get
            {
                if (null == ddLive)
                {
                    ddLive = new IDDLiveApiNoHw();
                    ddLive.Initialize(Id);
                }
                return ddLive;
            }
        }

        static bool hwSimForceStereoToBeHeadphones = false;
        public static bool HwSimForceStereoToBeHeadphones 
		{
			get { return hwSimForceStereoToBeHeadphones; }
			set { hwSimForceStereoToBeHeadphones = value; }
		}

        public override bool PlatformAtLeastFentetiaSoundRoom
        {
            get { return Aodev.PlatformAtLeastFentetiaHomeTheaterOverride; }
        }

        public override bool PlatformAtLeastFentetiaHomeTheater
        {
            get
            {
                return Aodev.PlatformAtLeastFentetiaHomeTheaterOverride;
            }
        }
	}
}
