namespace VistaHwWrapper 
{
	using RtkApoApiLib;
	using CnxtSprc;
	
    class IDDLiveApiCnxt : RtkApoApiLib.IDDLiveApi
	{
        string id;
        
        public void Initialize(string pwszDeviceId) 
		{
            id = pwszDeviceId;
            GetProps();
        }

        /// <summary>
        /// Any nonzero value enables it. The getter reads fresh from the driver and reports only 0
        /// or 1. Initialize must run first, since it reads the cached record that is looked up by id.
        /// </summary>
        public void EnableFentetiaDigitalLive(int fEnable) 
		{
            CnxtDriverSingleton.Props[id].bDigitalLiveOn = (fEnable != 0);
            SetProps();
        }

        public void GetFentetiaDigitalLive(out int pfEnable) 
		{
            GetProps();
            pfEnable = (CnxtDriverSingleton.Props[id].bDigitalLiveOn == true) ? 1 : 0;
        }

        void GetProps() 
		{
            CnxtDriverSingleton.GetProps(id);
        }
        void SetProps() 
		{
            CnxtDriverSingleton.SetProps(id);
        }     
    }
}
