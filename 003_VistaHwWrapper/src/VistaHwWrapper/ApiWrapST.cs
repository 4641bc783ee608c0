/*
 * Gives static access to the driver control library. Each control object is created on first use
 * and then shared by every caller in the process, and each Get wrapper turns the library's
 * out-parameter call into a return value. AodevST passes its device handle into these methods, so
 * handles from GetDeviceHandleFromId identify the device in every call. The logging helpers take
 * the calling method's name from the stack, but Logging is false, so each returns at its first
 * check.
 */
using System;
using System.Diagnostics;

using STACAPILib;
using CoreAudDefs;

namespace VistaHwWrapper
{
    public class ApiWrapST
    {
        #region Static Member Variables

        /// <summary>
        /// Each field is null until its property or Initialize creates it; after that the same
        /// instance serves every device handle.
        /// </summary>
        private static DeviceCtrlClass deviceControls;

        private static FentetiaDLCtrlsClass fentetiaDlCtrls;

        private static FentetiaMSCtrlsClass fentetiaMsCtrls;

        private static EventManagerClass eventMgr;

        private static BassMgrHDA2 bassMgrHda2;

        private static MixerCtrl mixerCtrl;

        private static int[] allDeviceHandles;

        #endregion Static Member Variables

        #region Properties

        /// <summary>
        /// Created on first read and then kept; nothing in this class reads it.
        /// </summary>
        public static EventManagerClass EventMgr
        {
            get 
            {
                if (eventMgr == null)
                {
                    eventMgr = new EventManagerClass();
                }

                return eventMgr;
            }
        }

        /// <summary>
        /// Creates the device control object on first read; Initialize, GetDeviceHandleFromId,
        /// GetDeviceType and GetDeviceName all use it.
        /// </summary>
        private static DeviceCtrlClass DeviceControls
        {
            get
            {
                LogPropGetBefore();

                if (deviceControls == null)
                {
                    deviceControls = new DeviceCtrlClass();
                }

                LogPropAfter(deviceControls);

                return deviceControls; 
            }
        } 
        #endregion Properties

        #region Static Functions

        /// <summary>
        /// Forces creation of the device controls, and makes a new mixer control on every call,
        /// replacing any earlier one.
        /// </summary>
        public static void Initialize()
        {
            if (DeviceControls == null) throw new Exception();
            mixerCtrl = new MixerCtrlClass();
        }

        /// <summary>
        /// Unlike the other wrappers, this one logs nothing. The handle it returns is what AodevST
        /// caches and passes to the other calls here.
        /// </summary>
        public static int GetDeviceHandleFromId(string id)
        {
            int retVal;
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

        /// <summary>
        /// Together with GetDeviceType, this is what AodevST's HpMode and IsHeadphones combine to
        /// detect a headphone setup.
        /// </summary>
        public static FentetiaSpeakerConfig GetSpeakerConfiguration(int nDevHandle)
        {
            LogFnBeginning();
            FentetiaSpeakerConfig retVal;
            FentetiaMsCtrls.FentetiaGetSpeakerConfiguration(nDevHandle, out retVal);
            LogFnEnding(retVal);
            return retVal;
        }

        /// <summary>
        /// Same lazy pattern as DeviceControls; this object serves the enable read and write calls
        /// for Digital Live.
        /// </summary>
        public static FentetiaDLCtrlsClass FentetiaDlCtrls
        {
            get
            {
                LogPropGetBefore();

                if (fentetiaDlCtrls == null)
                {
                    fentetiaDlCtrls = new FentetiaDLCtrlsClass();
                }

                LogPropAfter(fentetiaDlCtrls);

                return fentetiaDlCtrls;
            }
        }

        /// <summary>
        /// Serves most wrappers below: speaker configuration, PL2x mode, dimension, center width,
        /// panorama and the Dvs enable flag.
        /// </summary>
        public static FentetiaMSCtrlsClass FentetiaMsCtrls
        {
            get
            {
                LogPropGetBefore();

                if (fentetiaMsCtrls == null)
                {
                    fentetiaMsCtrls = new FentetiaMSCtrlsClass();
                }

                LogPropAfter(fentetiaMsCtrls);

                return fentetiaMsCtrls;
            }
        }

        /// <summary>
        /// Lazy like the others; AodevST calls it directly for the bass bypass and boost settings.
        /// </summary>
        public static BassMgrHDA2 BassMgrHDA2
        {
            get
            {
                LogPropGetBefore();

                if (bassMgrHda2 == null)
                {
                    bassMgrHda2 = new BassMgrHDA2Class();
                }

                LogPropAfter(bassMgrHda2);

                return bassMgrHda2;
            }
        }

        public static bool GetDvsEnabled(int nDevHandle)
        {
            LogFnBeginning();
            int result;
            FentetiaMsCtrls.DVSGetVSEnable(nDevHandle, out result);
            // Any nonzero result counts as enabled.
            bool retVal = 0 != result;
            LogFnEnding();
            return retVal;
        }

        public static void SetDvsEnabled(int nDevHandle, bool bEnable)
        {
            LogFnBeginning();

            // Enabling writes the enable flag and then sets mode value 1; disabling writes only
            // the flag and leaves the mode as it was.
            if (bEnable)
            {
                FentetiaMsCtrls.DVSSetVSEnable(nDevHandle, 1);
                FentetiaMsCtrls.DVSSetVSMode(nDevHandle, (STACAPILib.FentetiaVSMode)1);
            }
            else
            {
                FentetiaMsCtrls.DVSSetVSEnable(nDevHandle, 0);
            }
            LogFnEnding();
        }

        public static bool GetPLIIxEnabled(int nDevHandle)
        {
            LogFnBeginning();
            FentetiaPLIIxMode result;
            FentetiaMsCtrls.DPLIIxGetPLIIxMode(nDevHandle, out result);
            // Same rule as AodevST.EnablePl2x: every mode other than PLIIxOff counts as on.
            bool retVal = FentetiaPLIIxMode.PLIIxOff != result;
            LogFnEnding(retVal);
            return retVal;
        }

        public static void SetPLIIxEnabled(int nDevHandle, bool bEnable)
        {
            LogFnBeginning();
            FentetiaMsCtrls.DPLIIxSetPLIIxMode(nDevHandle, bEnable ? FentetiaPLIIxMode.PLIIxOn : FentetiaPLIIxMode.PLIIxOff);
            LogFnEnding();
        }

        public static FentetiaPLIIxDimension GetDimension(int nDevHandle)
        {
            LogFnBeginning();
            FentetiaPLIIxDimension retVal;
            FentetiaMsCtrls.DPLIIxGetDimension(nDevHandle, out retVal);
            LogFnEnding(retVal);
            return retVal;
        }

        public static void SetDimension(int nDevHandle, FentetiaPLIIxDimension dim)
        {
            LogFnBeginning();
            FentetiaMsCtrls.DPLIIxSetDimension(nDevHandle, dim);
            LogFnEnding();
        }

        public static FentetiaPLIIxCenterWidth GetCenterWidth(int nDevHandle)
        {
            LogFnBeginning();
            FentetiaPLIIxCenterWidth retVal;
            FentetiaMsCtrls.DPLIIxGetCenterWidth(nDevHandle, out retVal);
            LogFnEnding(retVal);
            return retVal;
        }

        public static void SetCenterWidth(int nDevHandle, FentetiaPLIIxCenterWidth cw)
        {
            LogFnBeginning();
            FentetiaMsCtrls.DPLIIxSetCenterWidth(nDevHandle, cw);
            LogFnEnding();
        }

        public static bool GetPanoramaEnabled(int nDevHandle)
        {
            LogFnBeginning();
            int result;
            FentetiaMsCtrls.DPLIIxGetPanoramaEnable(nDevHandle, out result);
            bool retVal = 0 != result;
            LogFnEnding(retVal);
            return retVal;
        }

        public static void SetPanoramaEnabled(int nDevHandle, bool bEnable)
        {
            LogFnBeginning();
            // The driver takes 1 for on and 0 for off.
            int nEnable = bEnable ? 1 : 0;
            FentetiaMsCtrls.DPLIIxSetPanoramaEnable(nDevHandle, nEnable);
            LogFnEnding();
        }

        public static bool GetDDLEnabled(int nDevHandle)
        {
            LogFnBeginning();
            bool retVal;
            int result;
            FentetiaDlCtrls.DDLGetEnable(nDevHandle, out result);
            // Any nonzero result counts as enabled.
            retVal = 0 != result;
            LogFnEnding();
            return retVal;
        }

        #endregion Static Functions

        #region Static Logging

        public static void LogFnBeginning()
        {
            if (Logging)
            {
                // Frame 1 is the method that called this helper, so the logged name is the wrapper
                // or accessor being traced.
                StackFrame sf = new StackFrame(1);
                string str = string.Format("{0} (beginning)", sf.GetMethod().Name);
                LogLine(str);
            }
        }

        public static void LogFnEnding()
        {
            if (Logging)
            {
                StackFrame sf = new StackFrame(1);
                string str = string.Format("{0} (ending)", sf.GetMethod().Name);
                LogLine(str);
            }
        }

        public static void LogFnEnding(object retVal)
        {
            if (Logging)
            {
                StackFrame sf = new StackFrame(1);
                string str = string.Format("{0} (ending)  returns: {1}", sf.GetMethod().Name, retVal);
                LogLine(str);
            }
        }

        public static void LogPropGetBefore()
        {
            if (Logging)
            {
                // Frame 1 is the calling property accessor. The false argument skips file and line
                // information, which this log line does not use.
                StackFrame sf = new StackFrame(1, false);
                string fnName = sf.GetMethod().Name;
                string str = string.Format("{0} (before)", fnName);
                LogLine(str);
            }
        }

        public static void LogPropBefore(object value)
        {
            if (Logging)
            {
                LogProp(true, value);
            }
        }

        public static void LogPropAfter(object value)
        {
            if (Logging)
            {
                LogProp(false, value);
            }
        }
        private static void LogProp(bool bBefore, object value)
        {
            if (Logging)
            {
                // Frame 2 skips LogPropBefore or LogPropAfter to reach the accessor that called
                // them, so calling LogProp directly would log the wrong method name.
                StackFrame sf = new StackFrame(2, false);
                string fnName = sf.GetMethod().Name;
                string prepost = bBefore ? "(before)" : "(after)";
                string str = string.Format("{0} {1}: {2}", fnName, prepost, value);
                LogLine(str);
            }
        }

        public static void LogLine(string str)
        {
            if (Logging)
            {
            }
        }

        /// <summary>
        /// Constant false, so each helper above returns at its check without creating a StackFrame
        /// or formatting any text.
        /// </summary>
        private static bool Logging { get { return false; } }

        #endregion Static Logging
    }
}
