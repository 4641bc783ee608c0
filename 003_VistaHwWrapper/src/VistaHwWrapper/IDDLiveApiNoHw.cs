using RtkApoApiLib;
using VistaHwWrapper;
using Aodev = VistaHwWrapper.Aodev;

// this wrapper is a no-op wrapper on the IDDLiveApi
// it returns values as if the hardware supports it, but performs no hardware calls
namespace VistaHwWrapper
{
    class IDDLiveApiNoHw : IDDLiveApi
    {
        /// <summary>
        /// Holds the last value given to EnableFentetiaDigitalLive, starting at 0, so a get returns
        /// exactly what the previous set stored.
        /// </summary>
        int ddEnable = 0;
        /// <summary>
        /// The device id is ignored because no hardware is ever addressed.
        /// </summary>
        public void Initialize(string pwszDeviceId){}
        public void EnableFentetiaDigitalLive(int fEnable) { ddEnable = fEnable; }
        public void GetFentetiaDigitalLive(out int pfEnable) { pfEnable = ddEnable; }
    }
}
