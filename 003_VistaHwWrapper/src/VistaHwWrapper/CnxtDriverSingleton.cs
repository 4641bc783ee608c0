using System.Collections.Generic;
using CoreAudDefs;
using BindableObjectDemo;
using CnxtSprc;

using DhtWmcRes;
using System.Runtime.CompilerServices;

namespace VistaHwWrapper
{
    /// <summary>
    /// Routes every setting read and write for all devices through one lock and one API instance,
    /// and picks the old or new driver call.
    /// </summary>
    class CnxtDriverSingleton
    {
        private static CnxtSpruceApi _api = new CnxtSpruceApi();
        // props shared by every device with the old driver
        private static CnxtFentetiaProps propsSingle = new CnxtFentetiaProps();
        // dictionary of props, one per device
        private static Dictionary<string, CnxtFentetiaProps> props =
            new Dictionary<string, CnxtFentetiaProps>();
        private static bool oldDriverVersion = false;
        private static bool driverVersionInitialized = false;

        public static Dictionary<string, CnxtFentetiaProps> Props { get { return props; } }
        /// <summary>
        /// The result is cached for the life of the process. GetDriverVersion below queries the API
        /// on every call instead.
        /// </summary>
        public static bool OldDriverVersion
        {
            get
            {
                // lazy initialization since we don't want to call the API more than once.  Also, we want
                // to avoid this being called when there is not compatible driver present.
                if (!driverVersionInitialized)
                {
                    oldDriverVersion = (_api.GetDriverVersion() == EnumCnxtDriverVersion.OldStyle);
                    driverVersionInitialized = true;
                }
                return oldDriverVersion;
            }
        }

        /// <summary>
        /// Gets props from the DSP
        /// </summary>
        /// <param name="id">The ID (can be any unique identifier) of the device to get</param>
        public static void GetProps(string id)
        {
            // The lock on the dictionary serialises reads and writes across all devices and also
            // protects the entry added by EnsurePropsForId.
            lock (props)
            {
                var p = EnsurePropsForId(id);

                // divergent code path depending on driver version
                if (OldDriverVersion)
                {
                    // The old driver call takes no ID and fills the shared props object.
                    _api.GetFentetiaProps(p);
                }
                else
                {
                    _api.GetFentetiaProps2(id, p);
                }
            }
        }

        /// <summary>
        /// Sets props in the DSP. You should do something to change the active props first!
        /// </summary>
        /// <param name="id">The ID (can be any unique identifier) of the device to set</param>
        public static void SetProps(string id)
        {
            lock (props)
            {
                var p = EnsurePropsForId(id);

                // divergent code path depending on driver version
                if (OldDriverVersion)
                {
                    _api.SetFentetiaProps(p);
                }
                else
                {
                    _api.SetFentetiaProps2(id, p);
                }
            }
            // This runs after the lock is released, so other reads and writes are not held up
            // while it plays.
            Aodev.PlaySilence();
        }

        /// <summary>
        /// Callers must hold the lock on props. With the old driver every ID maps to the same
        /// object, so values read for one device are seen by all of them. A null ID throws from the
        /// dictionary.
        /// </summary>
        private static CnxtFentetiaProps EnsurePropsForId(string id)
        {
            if (!(Props.ContainsKey(id)))
            {
                if (OldDriverVersion)
                {
                    props[id] = propsSingle;
                }
                else
                {
                    props[id] = new CnxtFentetiaProps();
                }
            }

            return props[id];
        }

        public static EnumCnxtDriverVersion GetDriverVersion()
        {
            return _api.GetDriverVersion();
        }
    }
}
