using RtkApoApiLib;

namespace VistaHwWrapper
{
    /// <summary>
    /// Static wrapper over the RTK driver's own interface, created on first use and shared by every
    /// device.
    /// </summary>
    public class ApiWrapRtk
    {
        private static FentetiaApiClass fentetiaApi;

        public static FentetiaApiClass FentetiaApi
        {
            get
            {
                if (fentetiaApi == null)
                {
                    fentetiaApi = new FentetiaApiClass();
                }
                return fentetiaApi;
            }
        }

        /// <summary>
        /// True when the endpoint's jack is set to headphones.
        /// </summary>
        public static bool GetHeadphoneMode(string id)
        {
            int hpMode;
            FentetiaApi.GetHeadphoneMode(id, out hpMode);
            return 0 != hpMode;
        }
    }
}
