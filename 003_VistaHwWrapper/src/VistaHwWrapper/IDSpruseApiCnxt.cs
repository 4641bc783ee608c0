/*
 * Adapts the effect-settings interface to the CNXT driver by reading and writing fields of the
 * per-id record in CnxtDriverSingleton.Props. Switches go in with any nonzero value meaning on and
 * come back normalized to 0 or 1. Level settings pass through as casts between uint and the
 * driver's enums. The SKU query instead derives its answer from the driver version and the
 * platform field.
 */
namespace VistaHwWrapper 
{
	using System;
	using CoreAudDefs;
	using RtkApoApiLib;
    using CnxtSprc;

    /// <summary>
    /// Effect settings for one device on the CNXT driver family. Setters change one field of the
    /// shared cached record for this id and then pass the id to SetProps. Getters first refresh
    /// that record through GetProps, so they report what the driver holds. Initialize must run
    /// before any other call, because every access is keyed by the id; it reads the record first,
    /// so a setter may come before any getter.
    /// </summary>
    class IDSpruseApiCnxt : RtkApoApiLib.IDSpruseApi
	{
		/// <summary>
		/// The key into CnxtDriverSingleton.Props for every call; Initialize sets it.
		/// </summary>
		private string id;

		void GetProps() 
		{
            CnxtDriverSingleton.GetProps(id);
        }
        void SetProps() 
		{
            CnxtDriverSingleton.SetProps(id);
        }
        public void Initialize(string pwszDeviceId) 
		{
            id = pwszDeviceId;
            GetProps();
        }

        /// <summary>
        /// Old driver versions report the licensed, no-watermark SKU without reading the record.
        /// Otherwise the platform field decides: Sound Room gives the registry Sound Room SKU, Home
        /// Theater gives licensed no-watermark, and any other value leaves PCEE_SKU_NONE.
        /// </summary>
        public uint GetPceeSku() 
		{
            uint retVal = (uint)SpruceEnum.EnumPceeSku.PCEE_SKU_NONE;

            if (CnxtDriverSingleton.OldDriverVersion) 
			{
                retVal = (uint)SpruceEnum.EnumPceeSku.PCEE_SKU_LICENSED_NO_WATERMARK;    
            }
            else 
			{
                GetProps();
                switch (CnxtDriverSingleton.Props[id].uFentetiaPlatform) 
				{
                    case EnumFentetiaPlus_FentetiaPlatform.eFentetiaPlus_FentetiaPlatform_SoundRoom:
                        retVal = (uint)SpruceEnum.EnumPceeSku.PCEE_SKU_FROM_REGISTRY_SOUNDROOM;
                        break;

                    case EnumFentetiaPlus_FentetiaPlatform.eFentetiaPlus_FentetiaPlatform_HomeTheater:
                        retVal = (uint)SpruceEnum.EnumPceeSku.PCEE_SKU_LICENSED_NO_WATERMARK;
                        break;

                    default:
                        break;
                }
            }
            
            return retVal;
        }
        /// <summary>
        /// Any nonzero value turns the effect on, so 2 and -1 both count as on; only this one field
        /// changes before SetProps.
        /// </summary>
        public void EnableSoundSpaceExpander(int bEnabled) 
		{
            CnxtDriverSingleton.Props[id].bSoundSpace = (0 != bEnabled);
            SetProps();
        }
        public int GetSoundSpaceExpander() 
		{
            GetProps();
            // Returns exactly 0 or 1, whatever integer was passed to the setter.
            return (CnxtDriverSingleton.Props[id].bSoundSpace == false) ? 0 : 1;
        }
        public void EnableNatureBass(int bEnabled) 
		{
            CnxtDriverSingleton.Props[id].bNaturalBass = (0 != bEnabled);
            SetProps();
        }
        public int GetNatureBass() 
		{
            GetProps();
            return (CnxtDriverSingleton.Props[id].bNaturalBass == false) ? 0 : 1;
        }
        public void EnableFentetiaHeadphone(int bEnabled) 
		{
            CnxtDriverSingleton.Props[id].bHPOn = (0 != bEnabled);
            SetProps();
        }
        public int GetFentetiaHeadphone() 
		{
            GetProps();
            return (CnxtDriverSingleton.Props[id].bHPOn == false) ? 0 : 1;
        }
        public void EnablePrologicIIx(int bEnabled) 
		{
            CnxtDriverSingleton.Props[id].bProLogicIIOn = (0 != bEnabled);
            SetProps();
        }
        public int GetPrologicIIx() 
		{
            GetProps();
            return (CnxtDriverSingleton.Props[id].bProLogicIIOn == false) ? 0 : 1;
        }
        public void SetCenterWidth(uint dwCenterWidth) 
		{
            // The enum cast does not check range, so a number with no matching member is stored in
            // the record unchanged.
            CnxtDriverSingleton.Props[id].ulProLogicIICenterWidth = (EnumFentetiaPlus_Prologic_Center_Width)dwCenterWidth;
            SetProps();
        }
        public uint GetCenterWidth() 
		{ 
            GetProps();
            // Casting back gives the stored number, so a value set out of range is returned as it
            // was set.
            return ((uint)CnxtDriverSingleton.Props[id].ulProLogicIICenterWidth);
        }
        public void SetDimension(uint dwDimension) 
		{ 
            CnxtDriverSingleton.Props[id].ulProLogicIIDimControl = (EnumFentetiaPlus_Dimension_Control)dwDimension;
            SetProps();
        }
        public uint GetDimension() 
		{
            GetProps();
            return ((uint)CnxtDriverSingleton.Props[id].ulProLogicIIDimControl);
        }
        public void SetNatureBassBoost(uint nBoost) 
		{
            CnxtDriverSingleton.Props[id].ulNBBoost = (EnumFentetiaPlus_Boost)nBoost;
            SetProps();
        }
        public uint GetNatureBassBoost() 
		{ 
            GetProps();
            return ((uint)CnxtDriverSingleton.Props[id].ulNBBoost);
        }

        public void IsEnableSoundSpaceExpanderChanged(RtkApoApiLib._tagpropertykey key, out int pbEnabled) 
        {
            throw new NotImplementedException();
        }
        
        public void IsEnableNatureBassChanged(RtkApoApiLib._tagpropertykey key, out int pbEnabled) 
        {
            throw new NotImplementedException();
        }
        
        public void IsEnableFentetiaHeadphoneChanged(RtkApoApiLib._tagpropertykey key, out int pbEnabled) 
        {
            throw new NotImplementedException();
        }
        
        public void IsEnablePrologicIIxChanged(RtkApoApiLib._tagpropertykey key, out int pbEnabled) 
        {
            throw new NotImplementedException();
        }

        public void IsCenterWidthChanged(RtkApoApiLib._tagpropertykey key, out uint pdwCenterWidth) 
        {
            throw new NotImplementedException();
        }
        
        public void IsDimensionChanged(RtkApoApiLib._tagpropertykey key, out uint pdwDimension) 
        {
            throw new NotImplementedException();
        }
        
        public void IsNatureBassBoostChanged(RtkApoApiLib._tagpropertykey key, ref uint pnBoost) 
        {
            throw new NotImplementedException();
        }
    }
}
